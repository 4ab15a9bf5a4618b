/*
 * Shows a client's cut-order rows (PedColC) and turns the checked ones into a new order. The rows
 * are downloaded for the current company and client, stored in a local SQLite table and listed
 * grouped by origin order and product, each with a checkbox. The constructor builds the page and
 * calls Sincronizar when online. Sincronizar rebuilds the local table and then calls CONSULTAR to
 * fill oPEDC, or first goes through CARREGAR_COMBOS when rows carry reference clients; choosing a
 * reference client sets _cli_ref_id and calls CONSULTAR again. CRIAR_PEDIDO reads the _flag_sel
 * values left in oPEDC to build order items and send cut flags before the page is replaced by
 * EditarPedido.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using ZenroRix.Services;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace ZenroRix
{
    public class ConsPedCorte : ContentPage
    {
        /// <summary>
        /// Remote service that supplies the download query and receives the cut flags sent by
        /// CRIAR_PEDIDO.
        /// </summary>
        DataService _db = new DataService();
        Label lbCLI;
        ToolbarItem btREFRESH;
        ListView lstPEDS;
        Label lbTT;
        /// <summary>
        /// Only decides whether lbCLI is shown; every query filters by App.CLI.cli_id instead.
        /// </summary>
        int _cli_id;
        Button btPEDF = null;
        /// <summary>
        /// Grouped rows loaded by CONSULTAR and bound to the list. The checkboxes write their state
        /// back into _flag_sel, and CRIAR_PEDIDO reads it from here, so this list must be loaded
        /// before an order is created.
        /// </summary>
        List<PedColC> oPEDC = null;
        List<PedidoCorte> oPEDC_ENVIAR;
        Picker dpCliRef;
        VerticalStackLayout slCliRef;
        string pedc_id_org;
        /// <summary>
        /// Stays 0 until a client is chosen in dpCliRef; 0 means the queries add no pedc_cli_ref_id
        /// filter.
        /// </summary>
        int _cli_ref_id;
        bool isConnected;
        /// <summary>
        /// Builds the whole page in code. A failure while building is caught and ignored, which
        /// leaves the page partly built.
        /// </summary>
        public ConsPedCorte(int cli_id)
        {
            lbTT = new Label { Text = "", FontSize = 22, FontAttributes = FontAttributes.Bold };
            btPEDF = new Button { Margin = new Thickness(2), Text = "GERAR PEDIDO", ImageSource = "check.png" };
            dpCliRef = new Picker { FontAttributes = FontAttributes.Bold, Margin = 0 };
            slCliRef = new VerticalStackLayout { HorizontalOptions = LayoutOptions.Fill, IsVisible = false };
            pedc_id_org = "";

            Title = "Pedidos";
            _cli_id = cli_id;
            oPEDC = null;
            try
            {
                // Starts a fresh shared order object each time this page opens.
                App.PEDF = new Pedido();
                isConnected = Funcoes.IsConnected();
                // Shown only when a client id above 0 was passed in.
                lbCLI = new Label { Text = App.CLI.cli_fantasia, Margin = new Thickness(5), FontSize = 16, FontAttributes = FontAttributes.Bold, IsVisible = _cli_id > 0 };


                btREFRESH = new ToolbarItem
                {
                    Text = "",
                    IconImageSource = "download.png"
                };
                btREFRESH.Clicked += async (s, e) => { await Sincronizar(); };
                ToolbarItems.Add(btREFRESH);

                VerticalStackLayout _Lay = new VerticalStackLayout();
                _Lay.Add(btPEDF);
                // Asks for confirmation, then pops this page and opens EditarPedido. The third
                // argument is true when not every row was checked. Example: 5 rows with 3 checked
                // gives 5 != 3, so true. When CRIAR_PEDIDO returns no items, including after a
                // send error, an empty EditarPedido opens with true.
                btPEDF.Clicked += async (s, e) =>
                {
                    if (await Funcoes.Sn("CRIAR PEDIDO", "Confirma a Inclusão do Pedido?"))
                    {
                        List<PedidoItem> _pedi = await CRIAR_PEDIDO();
                        if (_pedi.Count > 0)
                        {
                            var _nAll = oPEDC.Count();
                            var _nSel = oPEDC.Count(x => x._flag_sel);

                            await Navigation.PopAsync();
                            await Funcoes.NavigateTo(new EditarPedido(_pedi, false, _nAll != _nSel));
                        }
                        else
                        {
                            await Navigation.PopAsync();
                            await Funcoes.NavigateTo(new EditarPedido(new List<PedidoItem>(), false, true));
                        }

                    }

                };

                // Container for the reference-client picker. It stays hidden until Sincronizar
                // finds rows linked to reference clients.
                VerticalStackLayout sl0 = slCliRef;
                sl0.Add(new Label { Text = "CLIENTE REMESSA CONTA E ORDEM", Margin = 0, HorizontalOptions = LayoutOptions.Center });
                slCliRef.Add(dpCliRef);
                // Selecting a reference client filters the list to that client and shows it right
                // away.
                dpCliRef.SelectedIndexChanged += (s, e) =>
                {
                    if (dpCliRef.SelectedItem != null)
                    {
                        _cli_ref_id = (dpCliRef.SelectedItem as Cliente).cli_id;
                        CONSULTAR(true);
                    }
                };


                lstPEDS = new ListView { HasUnevenRows = true, SeparatorVisibility = SeparatorVisibility.Default
                ,
                    ItemTemplate = new DataTemplate(() =>
                    {
                        Label lbEMP_ID = new Label { FontSize = 16, FontAttributes = FontAttributes.Bold };
                        lbEMP_ID.SetBinding(Label.TextProperty, "pedc_id_org");
                        Label lbNOME = new Label { FontSize = 16, FontAttributes = FontAttributes.Bold };
                        lbNOME.SetBinding(Label.TextProperty, "pedc_prod_id_org");
                        Label lbCOR = new Label { FontSize = 16, FontAttributes = FontAttributes.Bold };
                        lbCOR.SetBinding(Label.TextProperty, "pedc_prod_descr");
                        Label lbQTDE = new Label { FontSize = 13, HorizontalOptions = LayoutOptions.Start };
                        // Quantity is shown with three decimals and price as currency, from the
                        // SUM and AVG columns that CONSULTAR computes.
                        lbQTDE.SetBinding(Label.TextProperty, "pedc_qtde", stringFormat: "Qtde {0:#0.000}");
                        Label lbVLR = new Label { FontSize = 13, HorizontalOptions = LayoutOptions.Center };
                        lbVLR.SetBinding(Label.TextProperty, "pedc_vlr_unit", stringFormat: "Preço {0:c2}");
                        CheckBox chbSel = new CheckBox { HorizontalOptions = LayoutOptions.End };

                        // IsChecked binds two-way by default, so unchecking a row clears _flag_sel
                        // on the matching oPEDC object.
                        chbSel.SetBinding(CheckBox.IsCheckedProperty, "_flag_sel");
                        HorizontalStackLayout stk = new HorizontalStackLayout { Spacing = 10 };
                        stk.Add(lbEMP_ID);
                        stk.Add(lbNOME);
                        stk.Add(lbCOR);
                        Grid grd = new Grid();
                        grd.Add(lbQTDE);
                        grd.Add(lbVLR);
                        grd.Add(chbSel);
                        VerticalStackLayout stk1 = new VerticalStackLayout { Margin = new Thickness(2), Padding = new Thickness(2) };
                        stk1.Add(stk);
                        stk1.Add(grd);
                        stk1.Add(new BoxView() { HeightRequest = 1, });

                        return new ViewCell { View = stk1 };
                    })

                };
                // Handles taps only by returning when no item is selected; any exception is shown
                // as a message.
                lstPEDS.ItemTapped += async (sender, e) =>
                {
                    try
                    {
                        var lista = sender as ListView;
                        if (lista.SelectedItem == null) { return; }

                    }
                    catch (Exception ex)
                    {
                        await Funcoes.Mensagem(ex.Message, "ATENÇÃO");
                    }
                };



                ScrollView _Scroll0 = new ScrollView(); this.Content = _Scroll0;
                StackLayout _StackLayout1 = new StackLayout { Padding = new Thickness(5) }; _Scroll0.Content = _StackLayout1;
                _StackLayout1.Children.Add(lbCLI);
                _StackLayout1.Children.Add(slCliRef);
                _StackLayout1.Children.Add(_Lay);
                _StackLayout1.Children.Add(lstPEDS);
                // Sincronizar is started here without being awaited, so the constructor returns
                // before the download ends.
                if (isConnected)
                {
                    Sincronizar();
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills the picker with the company's clients whose cli_ref_id is the current client,
        /// narrowed to ids that occur as pedc_cli_ref_id in oPEDC and sorted by name. Example:
        /// oPEDC reference ids 12, 0, 12 become "12*0", which splits into "12" and "0", so only
        /// client 12 stays. It needs oPEDC to be loaded first, as Sincronizar does.
        /// </summary>
        void CARREGAR_COMBOS()
        {
            try
            {
                var _clis = DB.GetTable<Cliente>().Where(c => c.cli_emp_id == App.EMP.emp_id && c.cli_ref_id == App.CLI.cli_id).ToList();
                string _cli_pedc = string.Join("*", oPEDC.Select(x => x.pedc_cli_ref_id).Distinct());
                if (_cli_pedc != null)
                {
                    string[] _ids = _cli_pedc.Split('*');
                    _clis = _clis.Where(x => _ids.Contains(x.cli_id.ToString())).ToList();
                }
                _clis = _clis.OrderBy(c => c.cli_nome).ToList();
                dpCliRef.ItemsSource = _clis;
                dpCliRef.ItemDisplayBinding = new Binding("cli_detalhe_sep");
                // Picking the first entry raises SelectedIndexChanged when the list has items, so
                // the handler sets _cli_ref_id and shows the filtered rows.
                dpCliRef.SelectedIndex = 0;

                Funcoes.Aviso("CARGA FINALIZADA!");
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Reloads oPEDC from the local table. Rows are grouped by origin order, reference client,
        /// price table and product, with quantities summed and unit prices averaged, newest origin
        /// order first. With lShow false the list is loaded but not bound to the ListView.
        /// </summary>
        public void CONSULTAR(bool lShow = false)
        {
            try
            {
                using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
                {
                    StringBuilder _qr = new StringBuilder();
                    _qr.Clear();
                    _qr.AppendLine("SELECT DISTINCT pedc_id_org, pedc_cli_ref_id,  pedc_tprc_id, pedc_prod_id, pedc_prod_id_org, pedc_prod_descr, sum(pedc_qtde) as pedc_qtde, avg(pedc_vlr_unit) As pedc_vlr_unit");
                    _qr.AppendLine("FROM");
                    _qr.AppendLine("    PedColC");
                    _qr.AppendLine("WHERE");
                    // Ids are written straight into the SQL text; only _cli_ref_id is added
                    // conditionally.
                    _qr.AppendLine($"    pedc_cli_emp_id = {App.EMP.emp_id}");
                    _qr.AppendLine($"And pedc_cli_id     = {App.CLI.cli_id}");
                    if (_cli_ref_id > 0)
                    {
                        _qr.AppendLine("And pedc_cli_ref_id  = " + _cli_ref_id);
                    }
                    _qr.AppendLine("GROUP BY");
                    _qr.AppendLine("    pedc_id_org");
                    _qr.AppendLine("   ,pedc_cli_ref_id");
                    _qr.AppendLine("   ,pedc_tprc_id");
                    _qr.AppendLine("   ,pedc_prod_id");
                    _qr.AppendLine("   ,pedc_prod_id_org");
                    _qr.AppendLine("   ,pedc_prod_descr");
                    _qr.AppendLine("ORDER BY");
                    _qr.AppendLine("    pedc_id_org desc, pedc_prod_descr");
                    oPEDC = conexao.Query<PedColC>(_qr.ToString(), "");

                    // Every reload marks all rows as selected again, so earlier unchecks are lost
                    // after a refresh or a picker change.
                    oPEDC.ForEach(x =>
                    {
                        x._flag_sel = true;

                    });

                    if (lShow)
                    {
                        lstPEDS.ItemsSource = oPEDC;
                    }

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Downloads the current client's PED_COL_C rows through the remote query service, then
        /// drops, recreates and refills the local PedColC table. Local rows from earlier loads are
        /// discarded each time.
        /// </summary>
        public async Task Sincronizar()
        {
            try
            {
                using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
                {
                    Funcoes.Aviso("Aguarde.\nSincronizando Cortes!");
                    List<PedColC> _pedsCOL = JsonConvert.DeserializeObject<List<PedColC>>(await _db.Get_Query("query", "pedcolc", $"qry=SELECT * FROM PED_COL_C WHERE PEDC_EMP_ID = {App.EMP.emp_id} And PEDC_CLI_ID={App.CLI.cli_id}&usuario={App.USR.usr_id.ToString()}"));

                    conexao.DropTable<PedColC>();
                    conexao.CreateTable<PedColC>();
                    conexao.InsertAll(_pedsCOL);
                    if (_pedsCOL.Count > 0)
                    {
                        // A joined value of exactly "0" means every row has reference client 0.
                        // Example: ids {0,0} give "0", so the picker is hidden and all rows are
                        // shown; ids {0,7} give "0*7", so the picker is shown instead.
                        CONSULTAR(); if (string.Join("*", oPEDC.Select(x => x.pedc_cli_ref_id).Distinct()) == "0")
                        {
                            slCliRef.IsVisible = false;
                            CONSULTAR(true);
                        }
                        else
                        {
                            slCliRef.IsVisible = true;
                            CARREGAR_COMBOS();
                        }


                    }
                    else
                    {
                        // When no rows come back, this page is replaced by an empty EditarPedido.
                        await Navigation.PopAsync();
                        await Funcoes.NavigateTo(new EditarPedido(new List<PedidoItem>(), false, true));
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure in the download or the table rebuild ends up here, and the message
                // blames the connection.
                await Funcoes.Mensagem("Erro na Carga de Pedidos de Corte. Verifique Conexão !!! " + ex.Message, "ATENÇÃO");
            }
        }
        /// <summary>
        /// Builds order items from the selected groups and sends a cut flag for every raw row. It
        /// returns an empty list when sending fails or any exception occurs, and callers read that
        /// empty list as the failure case.
        /// </summary>
        public async Task<List<PedidoItem>> CRIAR_PEDIDO()
        {
            List<PedidoItem> _pedi = new List<PedidoItem>();
            try
            {
                string xIdOrigens = "";
                string S = "";
                List<object> _args = new List<object>();
                // Each distinct selected "origin|product" key gets one "?" placeholder. Example:
                // keys "100|A1" and "101|B2" produce "?,?" with both keys as arguments.
                foreach (string _id_org_prod in oPEDC.Where(x => x._flag_sel).Select(x => x.pedc_id_org + "|" + x.pedc_prod_id_org).Distinct())
                {
                    xIdOrigens = xIdOrigens + S + "?";
                    _args.Add(_id_org_prod);
                    S = ",";
                }



                StringBuilder _qr = new StringBuilder();
                using (SQLiteConnection _conn = new SQLiteConnection(App.DatabaseLocation, true))
                {
                    _qr.Clear();
                    // Unlike CONSULTAR, this grouping uses pedc_opft_id rather than origin order,
                    // so the same product from several selected origin orders merges into one
                    // item. Quantities are summed, and price and discount take the maximum.
                    _qr.AppendLine("SELECT pedc_opft_id, pedc_cli_ref_id, pedc_tprc_id, pedc_prod_id, pedc_prod_id_org, pedc_prod_descr, sum(pedc_qtde) as pedc_qtde, max(pedc_vlr_unit) As pedc_vlr_unit, max(pedc_pc_desc) as pedc_pc_desc");
                    _qr.AppendLine("FROM");
                    _qr.AppendLine("    PedColC");
                    _qr.AppendLine("WHERE");
                    _qr.AppendLine($"    pedc_cli_emp_id = {App.EMP.emp_id}");
                    _qr.AppendLine($"And pedc_cli_id     = {App.CLI.cli_id}");
                    // The concatenated origin and product key is matched against the placeholders
                    // built above.
                    _qr.AppendLine("And pedc_id_org || '|' || pedc_prod_id_org IN(" + xIdOrigens + ")");
                    _qr.AppendLine("GROUP BY");
                    _qr.AppendLine("    pedc_opft_id");
                    _qr.AppendLine("   ,pedc_cli_ref_id");
                    _qr.AppendLine("   ,pedc_tprc_id");
                    _qr.AppendLine("   ,pedc_prod_id");
                    _qr.AppendLine("   ,pedc_prod_id_org");
                    _qr.AppendLine("   ,pedc_prod_descr");

                    foreach (PedColC _item in _conn.Query<PedColC>(_qr.ToString(), _args.ToArray()))
                    {
                        PedidoItem _PItem = new PedidoItem();
                        _PItem.pedi_pedf_emp_id = App.EMP.emp_id;
                        _PItem.pedi_opft_emp_id = App.EMP.emp_id;
                        _PItem.pedi_opft_id = _item.pedc_opft_id;
                        _PItem.pedi_cli_ref_id = _item.pedc_cli_ref_id;
                        _PItem.pedi_tprc_emp_id = App.EMP.emp_id;
                        _PItem.pedi_tprc_id = _item.pedc_tprc_id;
                        _PItem.pedi_prod_emp_id = App.EMP.emp_id;
                        _PItem.pedi_prod_id = _item.pedc_prod_id;
                        _PItem.pedi_prod_descr = _item.pedc_prod_descr;
                        _PItem.pedi_qtde = _item.pedc_qtde;
                        _PItem.pedi_vlr_unit = _item.pedc_vlr_unit;
                        _PItem.pedi_pc_desc = _item.pedc_pc_desc;
                        // Every item built here is marked "S".
                        _PItem.pedi_ind_corte = "S";
                        _pedi.Add(_PItem);
                    }
                    List<PedidoCorte> _COLC = new List<PedidoCorte>();
                    _qr.Clear();
                    _qr.Clear();
                    _qr.AppendLine("SELECT *");
                    _qr.AppendLine("FROM");
                    _qr.AppendLine("    PedColC");
                    _qr.AppendLine("WHERE");
                    _qr.AppendLine($"    pedc_cli_emp_id = {App.EMP.emp_id}");
                    _qr.AppendLine($"And pedc_cli_id     = {App.CLI.cli_id}");
                    if (_cli_ref_id > 0)
                    {
                        _qr.AppendLine("And pedc_cli_ref_id  = " + _cli_ref_id);
                    }
                    _qr.AppendLine("ORDER BY");
                    _qr.AppendLine("    pedc_prod_descr");
                    // Lists every raw row for the client, limited to the chosen reference client
                    // when one is set, so a flag is sent for unselected rows too.
                    foreach (PedColC _item in _conn.Query<PedColC>(_qr.ToString(), ""))
                    {
                        PedidoCorte _PItem = new PedidoCorte();
                        _PItem.pedi_pedf_emp_id = App.EMP.emp_id;
                        _PItem.pedi_pedf_id_org = _item.pedc_id_org;
                        _PItem.pedi_prod_id_org = _item.pedc_prod_id_org;
                        _PItem.pedi_ind_corte = "S";
                        // A row gets "S" if a checked oPEDC group has the same origin order and
                        // product id, and "N" otherwise. Example: if group 100/product 5 is
                        // unchecked, each raw row of it is sent as "N".
                        if (oPEDC.Where(x => x.pedc_id_org == _item.pedc_id_org && x.pedc_prod_id == _item.pedc_prod_id && x._flag_sel).ToList().Count > 0)
                        {
                            _PItem.pedi_ind_corte = "S";
                        }
                        else
                        {
                            _PItem.pedi_ind_corte = "N";
                        }


                        _COLC.Add(_PItem);
                    }
                    if (_COLC.Count > 0)
                    {
                        Funcoes.ShowPopup("Aguarde. Enviando Cortes...", "", true, true);

                        PedidoCorteRet _ret = await _db.Enviar_PedidoCorte(_COLC);
                        // A missing response or a null pedidocorte counts as failure, and the
                        // items are dropped so the caller opens an empty order.
                        if (_ret?.pedidocorte == null) { await Funcoes.Mensagem("ERRO NO ENVIO DO CORTE!!!", "ATENÇÃO"); _pedi = new List<PedidoItem>(); }

                        Funcoes.HidePopup();
                    }

                }
            }
            catch (Exception ex)
            {
                // Hides the popup in case the exception came after it was shown.
                Funcoes.HidePopup();
                await Funcoes.Mensagem("ERRO NO ENVIO DO CORTE!!!\n" + ex.Message, "ATENÇÃO");
                _pedi = new List<PedidoItem>();
            }
            return _pedi;
        }

        /// <summary>
        /// Runs the same synchronization as the toolbar button.
        /// </summary>
        private async void btSINCRO_Clicked(object sender, EventArgs e)
        {
            await Sincronizar();
        }

        /// <summary>
        /// Does the same as the btPEDF lambda in the constructor, but opens EditarPedido with
        /// Navigation.PushAsync rather than Funcoes.NavigateTo.
        /// </summary>
        private async void btPEDF_ClickedAsync(object sender, EventArgs e)
        {
            if (await Funcoes.Sn("CRIAR PEDIDO", "Confirma a Inclusão do Pedido?"))
            {
                List<PedidoItem> _pedi = await CRIAR_PEDIDO();
                if (_pedi.Count > 0)
                {
                    var _nAll = oPEDC.Count();
                    var _nSel = oPEDC.Count(x => x._flag_sel);

                    await Navigation.PopAsync();
                    await Navigation.PushAsync(new EditarPedido(_pedi, false, _nAll != _nSel));
                }
                else
                {
                    await Navigation.PopAsync();
                    await Navigation.PushAsync(new EditarPedido(new List<PedidoItem>(), false, true));
                }

            }
        }

        /// <summary>
        /// Does the same as the picker lambda in the constructor: stores the chosen client id and
        /// shows the filtered rows.
        /// </summary>
        private void dpCliRef_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (dpCliRef.SelectedItem != null)
            {
                _cli_ref_id = (dpCliRef.SelectedItem as Cliente).cli_id;
                CONSULTAR(true);
            }
        }
    }
}
