/*
 * Handles the product lines, order total, GPS capture and the button, picker and list events of
 * the service-order edit page, along with code-built cells for the equipment lists. Choosing a
 * product fills the quantity and price through ObterPreco, and saving goes through SALVAR_PROD,
 * then ATUALIZAR_PROD, then TOTALIZAR_OS, so each list change also refreshes and stores the order
 * total. State is shared through App.OS, App.USR, App.EMP and the page's controls. An order with
 * os_flg_send "S" opened by a user of service level "1" is treated as integrated, and product
 * save, product delete and cancel are refused for it.
 */
using System;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Graphics;
using System.Collections.Generic;
using SQLite;
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using System.Linq;
using Newtonsoft.Json;
using Microsoft.Maui.Platform;
using System.Net;
using System.Net.NetworkInformation;
using static System.Net.WebRequestMethods;
using System.Threading.Tasks;
using Microsoft.Maui.Devices.Sensors;

namespace ZenroRix;

public partial class EditarOrdemServ : TabbedPage
{
    /// <summary>
    /// Stores one product line for the current order. Quantity and unit price arrive already parsed
    /// from the text fields, and the item value is their product: 2.5 × 10.00 = 25.00. Any
    /// exception is shown through Funcoes.Aviso instead of being rethrown.
    /// </summary>
    private async Task SALVAR_PROD(int _tprc_id, int _prod_id, double _qtde, double _vlr_unit)
    {
        try
        {
            // An order with id 0 is not stored yet, so it is saved first to get the os_id used as
            // osp_os_id; if that save fails, nothing is written.
            if (App.OS.os_id == 0)
            {
                if (!await SALVAR_OS(false))
                {
                    return;
                }
            }

            if (App.OS.os_flg_send == "S" && App.USR.usr_nivel_serv == "1")
            {
                await Funcoes.Mensagem("ALTERAÇÃO INVÁLIDA. ORDEM DE SERVIÇO JÁ INTEGRADA", "ATENÇÃO");
                return;
            }

            using var db = new SQLiteConnection(App.DatabaseLocation, true);

            // Any existing line for the same order and product is deleted before the insert. Each
            // product therefore appears at most once per order, and saving it again replaces its
            // quantity and price instead of adding a second line.
            OrdemServP ped = db.Table<OrdemServP>().Where(i => i.osp_os_id == App.OS.os_id && i.osp_prod_id == _prod_id).FirstOrDefault();
            DB.Delete(ref ped);
            // The price table and product rows supply the ids and description copied into the new
            // line.
            TabPreco _tprc = db.Table<TabPreco>().FirstOrDefault(X => X.tprc_id == _tprc_id);
            Produto _produto = db.Table<Produto>().FirstOrDefault(X => X.prod_id == _prod_id);

            // osp_dta_cad is stored as text in dd/MM/yyyy form, not as a DateTime.
            ped = new OrdemServP()
            {
                osp_os_id = App.OS.os_id,
                osp_tprc_id = _tprc.tprc_id,
                osp_prod_emp_id = _produto.prod_emp_id,
                osp_prod_id = _produto.prod_id,
                prod_descr = _produto.prod_descr,
                osp_qtde = _qtde,
                osp_vlr_unit = _vlr_unit,
                osp_vlr_item = _qtde * _vlr_unit,
                osp_usr_id = Funcoes.Get_Int(App.USR.usr_id),
                osp_dta_cad = DateTime.Now.ToString("dd/MM/yyyy")
            };
            DB.Insert(ref ped);

            // Rebinds the list, which also recomputes and persists the order total.
            await ATUALIZAR_PROD();
        }
        catch (Exception ex)
        {
            Funcoes.Aviso(ex.Message);
        }
    }

    /// <summary>
    /// Deletes every line of lstOSP whose _flag is set, then reloads the list. The integrated-order
    /// check runs first, and any exception is swallowed silently.
    /// </summary>
    private async Task EXCLUIR_PROD()
    {
        try
        {
            if (App.OS.os_flg_send == "S" && App.USR.usr_nivel_serv == "1")
            {
                await Funcoes.Mensagem("EXCLUSÃO INVÁLIDA. ORDEM DE SERVIÇO JÁ INTEGRADA !!!", "ATENÇÃO");
                return;
            }

            using (var db = new SQLiteConnection(App.DatabaseLocation, true))
            {
                // ItemsSource holds the List<OrdemServP> bound by ATUALIZAR_PROD, so each item
                // casts to OrdemServP.
                foreach (var item in lstOSP.ItemsSource)
                {
                    OrdemServP _item = item as OrdemServP;
                    if (_item._flag)
                    {
                        DB.Delete(ref _item);
                    }
                }
                db.Close();
            }

            await ATUALIZAR_PROD();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Loads every OrdemServP row and filters it in memory to the current order. It binds the
    /// result to lstOSP and only then recomputes the total, so the displayed list and the total
    /// come from the same data.
    /// </summary>
    private async Task ATUALIZAR_PROD()
    {
        try
        {
            using var db = new SQLiteConnection(App.DatabaseLocation, true);
            List<OrdemServP> _lista = db.Table<OrdemServP>().ToList();
            _lista = _lista.Where(i => i.osp_os_id == App.OS.os_id).ToList();

            lstOSP.ItemsSource = _lista;

            await TOTALIZAR_OS();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Returns the sale price for the current company, the given price table and the product,
    /// parsed with Funcoes.Get_Number. When no row matches, reading tprc_prc_vda from the null
    /// FirstOrDefault throws. The exception is written to the console and 0 is returned.
    /// </summary>
    private double ObterPreco(int _tprc, int _prod)
    {
        double _result = 0;
        try
        {
            List<TabPrecoP> _lst = DB.GetTable<TabPrecoP>().Where(x => x.tprc_tprc_emp_id == App.EMP.emp_id && x.tprc_tprc_id == _tprc && x.tprc_prod_emp_id == App.EMP.emp_id && x.tprc_prod_id == _prod).ToList();
            if (_lst != null)
            {
                _result = Funcoes.Get_Number(_lst.FirstOrDefault().tprc_prc_vda);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
        return _result;
    }

    /// <summary>
    /// Recomputes the order total as the sum of labor and product item values for App.OS, shows it,
    /// copies it into App.OS.os_vlr_tot and persists the order with DB.Update. nVLR_TOT_OS is reset
    /// first so repeated calls do not accumulate. Example: labor 120.00 + products 25.00 = 145.00.
    /// Errors are shown in a message box.
    /// </summary>
    public async Task TOTALIZAR_OS()
    {
        nVLR_TOT_OS = 0;
        try
        {
            using var db = new SQLiteConnection(App.DatabaseLocation, true);

            List<OrdemServM> _lstMaoObra = db.Table<OrdemServM>().ToList();
            _lstMaoObra = _lstMaoObra.Where(i => i.osm_os_id == App.OS.os_id).ToList();

            List<OrdemServP> _lstProduto = db.Table<OrdemServP>().ToList();
            _lstProduto = _lstProduto.Where(i => i.osp_os_id == App.OS.os_id).ToList();

            nVLR_TOT_OS += _lstMaoObra.Sum(x => x.osm_vlr_item);
            nVLR_TOT_OS += _lstProduto.Sum(x => x.osp_vlr_item);

            // The format groups thousands with the current culture's separators, e.g. 1234.5 gives
            // "1,234.50" or "1.234,50".
            os_vlr_tot.Text = "R$ " + nVLR_TOT_OS.ToString("###,###,##0.00");

            App.OS.os_vlr_tot = nVLR_TOT_OS;
            DB.Update(ref App.OS);
        }
        catch (Exception e)
        {
            await Funcoes.Mensagem(e.Message, "ATENÇÃO");
        }
    }

    /// <summary>
    /// Clears _lat and _lng, then asks for a high-accuracy fix with a 5-second timeout. It returns
    /// true only when a location came back. On a null result or any exception the coordinates stay
    /// 0 and the result is false.
    /// </summary>
    public async Task<bool> GravarPosicaoGPS()
    {
        bool _ret = false;
        try
        {
            _lat = 0;
            _lng = 0;

            var request = new GeolocationRequest(GeolocationAccuracy.High, TimeSpan.FromSeconds(5));
            Location _location = await Geolocation.GetLocationAsync(request);

            if (_location != null)
            {
                _lat = _location.Latitude;
                _lng = _location.Longitude;

                _ret = true;
            }
        }
        catch (Exception)
        {
        }
        return _ret;
    }

    /// <summary>
    /// Saves the order with the true argument. On success it confirms and leaves the page;
    /// otherwise it asks the user to check the tabs.
    /// </summary>
    private async void btSALVAR_Clicked(object s, EventArgs e)
    {
        if (await SALVAR_OS(true))
        {
            await Funcoes.Mensagem("*** ORDEM DE SERVIÇO SALVA ***", "ATENÇÃO");
            await this.Navigation.PopAsync();
        }
        else
        {
            await Funcoes.Mensagem("*** ORDEM DE SERVIÇO NÃO SALVA. VERIFIQUE INFORMAÇÕES DAS ABAS ***", "ATENÇÃO");
        }
    }

    /// <summary>
    /// After the user confirms, the page is closed unless the order is integrated and the user has
    /// level "1".
    /// </summary>
    private async void btCANCELAR_Clicked(object s, EventArgs e)
    {
        if (await Funcoes.Sn("CANCELAR EDIÇÃO", "Confirma o Cancelamento da Ordem de Serviço"))
        {
            if (!(App.OS.os_flg_send == "S" && App.USR.usr_nivel_serv == "1"))
            {
                await this.Navigation.PopAsync();
            }
            else
            {
                await Funcoes.Mensagem("*** ORDEM DE SERVIÇO JÁ INTEGRADA. AÇÃO INVÁLIDA ***", "ATENÇÃO");
            }
        }
    }

    /// <summary>
    /// Requires a selected row in the equipment search list before saving it to the order.
    /// </summary>
    private async void btEqptSalvar_Clicked(object s, EventArgs e)
    {
        if (lstEQPT.SelectedItem == null)
        {
            await Funcoes.Mensagem("SELECIONE EQUIPAMENTO", "ATENÇÃO");
            return;
        }

        int _eqpt_id = (lstEQPT.SelectedItem as Equipamento).eqpt_id;
        await SALVAR_EQPT(_eqpt_id);
    }

    private async void btEqptExcluir_Clicked(object s, EventArgs e)
    {
        await EXCLUIR_EQPT();
    }

    private async void btEqptConfirmar_Clicked(object s, EventArgs e)
    {
        await CONFIRMAR_EQPT();
    }

    /// <summary>
    /// Searches only when the text is longer than 3 characters, and reloads with empty text when
    /// the field is cleared. Lengths 1 to 3 do nothing: "bomb" searches, "bom" does not.
    /// </summary>
    private async void edEQPT_DESCR_TextChanged(object s, TextChangedEventArgs e)
    {
        if (edEQPT_DESCR.Text.Length > 3)
        {
            await Get_Eqpt(edEQPT_DESCR.Text);
        }

        if (edEQPT_DESCR.Text.Length == 0)
        {
            await Get_Eqpt(edEQPT_DESCR.Text);
        }
    }

    /// <summary>
    /// Shows the tapped equipment with its id padded to four digits, e.g. id 7 gives
    /// "0007.&lt;descr&gt; NrPat: &lt;nr&gt;", then refreshes the order's equipment.
    /// </summary>
    private async void lstEQPT_ItemTapped(object s, ItemTappedEventArgs e)
    {
        lstEQPT.SelectedItem = (s as ListView).SelectedItem;
        Equipamento eqpt = lstEQPT.SelectedItem as Equipamento;
        lbEQPT_DESCR.Text = $"{eqpt.eqpt_id.ToString("0000")}.{eqpt.eqpt_descr} NrPat: {eqpt.eqpt_nr_pat}";
        await ATUALIZAR_EQPT();
    }

    /// <summary>
    /// Keeps the tapped order equipment in _eqpt_sel for later equipment actions and shows its
    /// description, patrimony and plate.
    /// </summary>
    private async void lstOSE_ItemTapped(object s, ItemTappedEventArgs e)
    {
        lstOSE.SelectedItem = (s as ListView).SelectedItem;
        _eqpt_sel = lstOSE.SelectedItem as OrdemServE;
        lbEQPT_DESCR.Text = $"{_eqpt_sel.eqpt_descr} NrPat: {_eqpt_sel.eqpt_nr_pat} Placa: {_eqpt_sel.eqpt_placa}";
        await ATUALIZAR_EQPT();
    }

    /// <summary>
    /// A new labor choice resets the quantity to 1 and proposes its hourly rate as the value.
    /// </summary>
    private void dpMaob_SelectedIndexChanged(object s, EventArgs e)
    {
        if (dpMaob.SelectedItem == null)
        {
            return;
        }
        maob_qtde.Text = "1";
        maob_valor.Text = (dpMaob.SelectedItem as MaoObra).maob_vlr_hora.ToString("0.00");
    }

    /// <summary>
    /// The stepper value is written with at least one integer digit and two decimals: 0.5 gives
    /// "0.50".
    /// </summary>
    private void stMaob_ValueChanged(object s, ValueChangedEventArgs e)
    {
        maob_qtde.Text = e.NewValue.ToString("#0.00");
    }

    private async void btMaobSalvar_Clicked(object s, EventArgs e)
    {
        if (dpMaob.SelectedItem == null)
        {
            await Funcoes.Mensagem("SELECIONE MAO DE OBRA", "ATENÇÃO");
            return;
        }
        int _maob = (dpMaob.SelectedItem as MaoObra).maob_id;

        // Quantity and value are read back from the text fields, so manual edits override the
        // stepper and the proposed rate.
        await SALVAR_MAOB(_maob, Funcoes.Get_Number(maob_qtde.Text), Funcoes.Get_Number(maob_valor.Text));
    }

    private async void btMaobExcluir_Clicked(object s, EventArgs e)
    {
        await EXCLUIR_MAOB();
    }

    /// <summary>
    /// Needs both a price table and a product. It then resets the quantity to 1 and fills the price
    /// from ObterPreco, which is 0.00 when the table has no price for the product.
    /// </summary>
    private void dpProd_SelectedIndexChanged(object s, EventArgs e)
    {
        if (dpTprc.SelectedItem == null)
        {
            return;
        }
        if (dpProd.SelectedItem == null)
        {
            return;
        }
        prod_qtde.Text = "1";
        int _tprc = (dpTprc.SelectedItem as TabPreco).tprc_id;
        int _prod = (dpProd.SelectedItem as Produto).prod_id;
        double _valor = ObterPreco(_tprc, _prod);

        prod_valor.Text = _valor.ToString("0.00");
    }

    void stProd_ValueChanged(object s, ValueChangedEventArgs e)
    {
        prod_qtde.Text = e.NewValue.ToString("#0.00");
    }

    /// <summary>
    /// Both pickers must be chosen; quantity and value come from the editable text fields.
    /// </summary>
    private async void btProdSalvar_Clicked(object s, EventArgs e)
    {
        if (dpTprc.SelectedItem == null)
        {
            await Funcoes.Mensagem("SELECIONE TABELA", "ATENÇÃO");
            return;
        }

        if (dpProd.SelectedItem == null)
        {
            await Funcoes.Mensagem("SELECIONE PRODUTO", "ATENÇÃO");
            return;
        }

        int _tprc = (dpTprc.SelectedItem as TabPreco).tprc_id;
        int _prod = (dpProd.SelectedItem as Produto).prod_id;
        await SALVAR_PROD(_tprc, _prod, Funcoes.Get_Number(prod_qtde.Text), Funcoes.Get_Number(prod_valor.Text));
    }

    private async void btProdExcluir_Clicked(object s, EventArgs e)
    {
        await EXCLUIR_PROD();
    }

    /// <summary>
    /// Uses the same length rule as the equipment search: more than 3 characters filters, and empty
    /// reloads.
    /// </summary>
    private void edPROD_DESCR_TextChanged(object s, TextChangedEventArgs e)
    {
        if (edPROD_DESCR.Text.Length > 3)
        {
            CarregarPROD();
        }

        if (edPROD_DESCR.Text.Length == 0)
        {
            CarregarPROD();
        }
    }

    private async void btConfirmarAcao_Clicked(object s, EventArgs e)
    {
        await CONFIRMAR_ACAO();
    }

    /// <summary>
    /// Refreshes data that depends on the billing operation, choosing by the current tab title.
    /// Only "Equipamentos" and "Mão-Obra" react, and any exception, such as having no selected
    /// operation, is ignored.
    /// </summary>
    private async void os_opft_id_SelectedIndexChanged(object s, EventArgs e)
    {
        try
        {
            int opft_id = (os_opft_id.SelectedItem as OperFat).opft_id;
            string opft_flg_vda = (os_opft_id.SelectedItem as OperFat).opft_flg_vda;
            string opft_tipo_fat = (os_opft_id.SelectedItem as OperFat).opft_tipo_fat.ToString();
            string _page_name = this.CurrentPage.Title;

            if (_page_name == "Equipamentos")
            {
                await Get_Eqpt("");
                await ATUALIZAR_EQPT();
            }

            if (_page_name == "Mão-Obra")
            {
                await ATUALIZAR_MAOB();
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Opens the photo page for the order's signature only when os_os_id is positive, which the
    /// message treats as the order having been sent.
    /// </summary>
    private static async void btFotoOS_Clicked(object s, EventArgs e)
    {
        if (App.OS.os_os_id > 0)
        {
            await Funcoes.NavigateTo(new Foto("os", "ASSINATURA OS"));
        }
        else
        {
            await Funcoes.Mensagem("OS AINDA NÃO FOI ENVIADA !", "ATENÇÃO");
        }
    }

    /// <summary>
    /// Builds the equipment search list's cell in code. The description and the "NrPat
    /// {0}"-formatted patrimony number sit in two rows above a 1-unit-high BoxView separator.
    /// </summary>
    private static object CriarCelulaEquipamento()
    {
        var layout = new VerticalStackLayout();

        var lbDescr = new Label();
        lbDescr.SetBinding(Label.TextProperty, new Binding("eqpt_descr"));

        var lbNrPat = new Label() { HorizontalOptions = LayoutOptions.Start };
        lbNrPat.SetBinding(Label.TextProperty, "eqpt_nr_pat", BindingMode.Default, null, "NrPat {0}");

        var grid = new Grid() { Margin = new Thickness(0, 0) };
        grid.RowDefinitions.Add(new RowDefinition());
        grid.RowDefinitions.Add(new RowDefinition());
        grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
        grid.Add(lbDescr, 0, 0);
        grid.Add(lbNrPat, 0, 1);

        layout.Add(grid);
        layout.Add(new BoxView() { HeightRequest = 1 });
        return new ViewCell() { View = layout };
    }

    /// <summary>
    /// Builds the order-equipment cell as one row of four columns: a 30-wide _flag_conf checkbox,
    /// the bold description, the patrimony number, and a 50-wide _flag checkbox.
    /// </summary>
    private static object CriarCelulaEquipamentoOS()
    {
        var layout = new VerticalStackLayout();

        var lbDescr = new Label() { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Start };
        lbDescr.SetBinding(Label.TextProperty, new Binding("eqpt_descr"));

        var lbNrPat = new Label() { HorizontalOptions = LayoutOptions.Start };
        lbNrPat.SetBinding(Label.TextProperty, "eqpt_nr_pat", BindingMode.Default, null, "NrPat {0}");

        var ckFlag = new CheckBox() { HorizontalOptions = LayoutOptions.End };
        ckFlag.SetBinding(CheckBox.IsCheckedProperty, "_flag", BindingMode.Default, null, null);

        var ckConf = new CheckBox() { HorizontalOptions = LayoutOptions.Start };
        ckConf.SetBinding(CheckBox.IsCheckedProperty, "_flag_conf", BindingMode.Default, null, null);
        // Only users whose service level parses to 2 or more can tick the confirmation box; level
        // "1" sees it disabled.
        ckConf.IsEnabled = Funcoes.Get_Int(App.USR.usr_nivel_serv) >= 2;

        var grid = new Grid();
        grid.RowDefinitions.Add(new RowDefinition());
        grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(30) });
        grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50) });
        grid.Add(ckConf, 0, 0);
        grid.Add(lbDescr, 1, 0);
        grid.Add(lbNrPat, 2, 0);
        grid.Add(ckFlag, 3, 0);

        layout.Add(grid);
        layout.Add(new BoxView() { HeightRequest = 1 });
        return new ViewCell() { View = layout };
    }
}
