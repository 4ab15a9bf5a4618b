/*
 * Code-behind for a tabbed page that edits the current order held in App.PEDF: it adds tabs of
 * configurable fields, packs their values into one string, fills automatic discounts, filters
 * payment and term pickers by the chosen operation, saves and checks the order when the page
 * disappears, and deletes it locally and on the server. Custom fields travel through
 * App.PEDF.pedf_custom_fields as "field:value;" pairs. MONTAR_CUSTOM_FIELDS reads them back with
 * OBTER_CUSTOM_VALUE while it builds the controls, and OBTER_CUSTOM_FIELDS walks the same
 * controls, keyed by AutomationId, to rebuild the string. Most methods open their own SQLite
 * connection on App.DatabaseLocation, disposed when the method ends. Exceptions are written to the
 * console and swallowed, so a failing step leaves the page as far as it got.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using ZenroRix.Services;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SQLite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace ZenroRix
{
    public partial class EditarPedido : TabbedPage
    {
        /// <summary>
        /// Builds one extra tab for each distinct fcfg_folder among the FormCfg rows of table
        /// "ORC_VDA", with a label and an input control for each row in fcfg_ordem order. Each
        /// control carries fcfg_field as its AutomationId, the key OBTER_CUSTOM_FIELDS later writes
        /// back. Each control starts with the value stored under that key in App.PEDF, so App.PEDF
        /// must be set before this runs.
        /// </summary>
        protected void MONTAR_CUSTOM_FIELDS()
        {
            try
            {
                // The second argument makes sqlite-net store DateTime values as ticks; the
                // connection stays open until every tab is built.
                using var conexao = new SQLiteConnection(App.DatabaseLocation, true);

                // The rows are materialised before Select and Distinct run in memory, so each
                // folder appears once, in the order its first row is returned.
                var result = conexao.Table<FormCfg>().Where(t => t.fcfg_table == "ORC_VDA").ToList().Select(x => x.fcfg_folder).Distinct().ToList();
                foreach (var _folder in result)
                {
                    var dados = conexao.Table<FormCfg>()
                                   .Where(t => t.fcfg_table == "ORC_VDA" && t.fcfg_folder == _folder).ToList()
                                   .OrderBy(o => o.fcfg_ordem);

                    var stack = new VerticalStackLayout { Padding = 10 };
                    foreach (var i in dados)
                    {
                        var label = new Label
                        {
                            Text = i.fcfg_rotulo,
                        };
                        // Required fields are only coloured here; nothing in this method stops
                        // them from being left empty.
                        if (i.fcfg_flg_req == "S")
                        {
                            label.TextColor = Color.Parse("DarkOrange");
                        }
                        stack.Children.Add(label);

                        // Type "C" makes a text Entry; the fcfg_mascara checks below only change
                        // its keyboard or attach a Utils mask.
                        if (i.fcfg_tipo == "C")
                        {
                            var field = new Entry
                            {
                                Placeholder = i.fcfg_rotulo,
                                MaxLength = i.fcfg_size,
                                AutomationId = i.fcfg_field,
                                Text = OBTER_CUSTOM_VALUE(i.fcfg_field)
                            };
                            if (i.fcfg_mascara == "email")
                            {
                                field.Keyboard = Microsoft.Maui.Keyboard.Email;
                            }
                            if (i.fcfg_mascara == "cnpj")
                            {
                                field.Keyboard = Microsoft.Maui.Keyboard.Email;
                            }
                            if (i.fcfg_mascara == "phone")
                            {
                                Utils.AddMask(field, "XX (XX) XXXX.XXXX", "");
                            }
                            if (i.fcfg_mascara == "cellphone")
                            {
                                Utils.AddMask(field, "XX (XX) X XXXX.XXXX", "");
                            }
                            stack.Children.Add(field);
                        }

                        // Types "N" and "I" share one numeric Entry; the masks "#0" and "moeda"
                        // attach the integer or currency mask.
                        if (i.fcfg_tipo == "N" || i.fcfg_tipo == "I")
                        {
                            var field = new Entry
                            {
                                Placeholder = i.fcfg_rotulo,
                                MaxLength = i.fcfg_size,
                                AutomationId = i.fcfg_field,
                                Text = OBTER_CUSTOM_VALUE(i.fcfg_field),
                                Keyboard = Microsoft.Maui.Keyboard.Numeric
                            };
                            if (i.fcfg_mascara == "#0")
                            {
                                Utils.AddMask(field, "integer", "");
                            }
                            if (i.fcfg_mascara == "moeda")
                            {
                                Utils.AddMask(field, "currency", "");
                            }
                            stack.Children.Add(field);
                        }

                        if (i.fcfg_tipo == "D")
                        {
                            var field = new DatePicker
                            {
                                AutomationId = i.fcfg_field
                            };
                            // In both "dd/MM/yyyy" formats the "/" stands for the current
                            // culture's date separator, so writing and reading agree as long as
                            // the culture does not change between them.
                            string sValor = OBTER_CUSTOM_VALUE(i.fcfg_field);
                            // Stored dates are written as "dd/MM/yyyy" by OBTER_CUSTOM_FIELDS.
                            // They are read back with that exact format, so day and month keep
                            // their places whatever the culture's order.
                            if (DateTime.TryParseExact(sValor, "dd/MM/yyyy", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime dtValor))
                            {
                                field.Date = dtValor;
                            }
                            else
                            {
                                // An empty or unreadable stored value shows today's date, and
                                // OBTER_CUSTOM_FIELDS will save that date unless the user changes
                                // it.
                                field.Date = DateTime.Now;
                            }
                            stack.Children.Add(field);
                        }

                        // Type "M" makes an Editor 100 units tall for longer text, limited to
                        // fcfg_size characters like the entries.
                        if (i.fcfg_tipo == "M")
                        {
                            var field = new Editor
                            {
                                AutomationId = i.fcfg_field,
                                MaxLength = i.fcfg_size,
                                Placeholder = i.fcfg_rotulo,
                                HeightRequest = 100,
                                Text = OBTER_CUSTOM_VALUE(i.fcfg_field)
                            };
                            stack.Children.Add(field);
                        }

                        if (i.fcfg_tipo == "L")
                        {
                            var field = new Picker
                            {
                                AutomationId = i.fcfg_field
                            };
                            // fcfg_valor lists the choices separated by ';', and pieces that
                            // Funcoes.Vazio rejects are skipped, so "A-First;B-Second;" gives two
                            // items.
                            foreach (var item in i.fcfg_valor.Split(';'))
                            {
                                if (!Funcoes.Vazio(item))
                                {
                                    field.Items.Add(item);
                                }
                            }
                            // With no stored value the picker falls back to fcfg_default. The "-"
                            // passed to PosicionaPicker matches OBTER_CUSTOM_FIELDS, which saves
                            // only the text before the first "-".
                            string sVal = OBTER_CUSTOM_VALUE(i.fcfg_field);
                            if (Funcoes.Vazio(sVal))
                            {
                                sVal = i.fcfg_default;
                            }
                            Funcoes.PosicionaPicker(field, "-", sVal);
                            stack.Children.Add(field);
                        }

                    }
                    // The stack goes inside a ScrollView, the exact shape OBTER_CUSTOM_FIELDS
                    // casts back to when it reads the values.
                    var scroll = new ScrollView();
                    scroll.Content = stack;
                    // Every folder tab is inserted at index 4 and pushes the previous one right,
                    // so folders met as A then B end up as B, A. The page needs at least four tabs
                    // already; otherwise Insert throws, the catch logs it and no later folder is
                    // added.
                    this.Children.Insert(4, new ContentPage
                    {
                        Title = _folder,
                        IconImageSource = "more_h.png",
                        AutomationId = "custom_folder",
                        Content = scroll
                    });
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Serialises every custom tab into one string of "AutomationId:value;" pairs, the format
        /// OBTER_CUSTOM_VALUE parses. Tabs are recognised by the AutomationId "custom_folder" given
        /// in MONTAR_CUSTOM_FIELDS, and each is expected to hold a ScrollView wrapping a
        /// VerticalStackLayout.
        /// </summary>
        private string OBTER_CUSTOM_FIELDS()
        {
            string sCustomFields = "";
            try
            {
                // The foreach casts every child to ContentPage. Any exception inside the loop is
                // caught, and the method then returns the pairs built up to that point.
                foreach (ContentPage tab in this.Children)
                {
                    if (tab.AutomationId == "custom_folder")
                    {
                        var ct = tab.Content as ScrollView;
                        var st = ct.Content as VerticalStackLayout;
                        // Labels match none of the control types tested below, so they add nothing
                        // to the string.
                        foreach (var ctrl in st.Children)
                        {
                            if (!Funcoes.Vazio(ctrl.AutomationId))
                            {
                                if (ctrl is Entry)
                                {
                                    string result = (ctrl as Entry).Text;
                                    // Separators are stripped so the pair can be split again
                                    // later: text "a;b:c" in field "obs" is saved as "obs:abc;".
                                    result = result.Replace(";", "");
                                    result = result.Replace(":", "");
                                    sCustomFields += ctrl.AutomationId + ":" + result + ";";
                                }
                                if (ctrl is DatePicker)
                                {
                                    // Written as "dd/MM/yyyy", the format MONTAR_CUSTOM_FIELDS
                                    // parses back with TryParseExact.
                                    string result = (ctrl as DatePicker).Date?.ToString("dd/MM/yyyy");
                                    result = result.Replace(";", "");
                                    result = result.Replace(":", "");
                                    sCustomFields += ctrl.AutomationId + ":" + result + ";";
                                }
                                if (ctrl is Editor)
                                {
                                    string result = (ctrl as Editor).Text;
                                    result = result.Replace(";", "");
                                    result = result.Replace(":", "");
                                    sCustomFields += ctrl.AutomationId + ":" + result + ";";
                                }
                                if (ctrl is Picker)
                                {
                                    // A picker with nothing selected writes no pair, so its field
                                    // reads back as empty and falls back to fcfg_default the next
                                    // time the tab is built.
                                    if ((ctrl as Picker).SelectedItem != null)
                                    {
                                        string result = (ctrl as Picker).SelectedItem.ToString();
                                        // Only the code before the first "-" is kept, so
                                        // "02-Boleto" is saved as "02"; an item without "-" is
                                        // saved whole.
                                        int intIndex = result.IndexOf("-");
                                        if (intIndex >= 0)
                                        {
                                            result = result.Substring(0, intIndex);
                                            result = result.Replace(";", "");
                                            result = result.Replace(":", "");
                                            sCustomFields += ctrl.AutomationId + ":" + result + ";";
                                        }
                                        else
                                        {
                                            result = result.Replace(";", "");
                                            result = result.Replace(":", "");
                                            sCustomFields += ctrl.AutomationId + ":" + result + ";";
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return sCustomFields;
        }

        /// <summary>
        /// Returns the value stored for sFIELD in App.PEDF.pedf_custom_fields, or "" when the
        /// string is null or has no such key. The scan never stops early, so with a repeated key
        /// the last pair wins: "a:1;a:2;" gives "2" for "a". A piece that passes Funcoes.Vazio but
        /// has no ':' makes index 1 throw; the catch logs it, and whatever value was found before
        /// that piece is returned.
        /// </summary>
        private string OBTER_CUSTOM_VALUE(string sFIELD)
        {
            string sValor = "";
            try
            {
                if (App.PEDF.pedf_custom_fields != null)
                {
                    var fields = App.PEDF.pedf_custom_fields.Split(';');

                    foreach (var fld in fields)
                    {
                        if (!Funcoes.Vazio(fld))
                        {
                            // Only the first two parts are read; OBTER_CUSTOM_FIELDS strips ':'
                            // from values, so a pair it wrote splits into exactly two.
                            var sField = fld.Split(':')[0];
                            var sValue = fld.Split(':')[1];
                            if (sField == sFIELD)
                            {
                                sValor = sValue;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return sValor;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        /// <summary>
        /// When the page disappears, the order goes through SALVAR_PEDF unless pedf_flg_end is "S".
        /// The method then warns when the order's item values add up to zero or less. The check
        /// uses the total, not the count: an order with no items and one whose items sum to 0 both
        /// trigger the warning.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            try
            {
                if (App.PEDF.pedf_flg_end != "S")
                { 
                    SALVAR_PEDF(false);
                }

                double dTotal = 0;
                using var conexao = new SQLiteConnection(App.DatabaseLocation, true);            
                // The whole item table is loaded and filtered in memory on both company id and
                // order id.
                var itens = conexao.Table<PedidoItem>().ToList().Where(i => i.pedi_pedf_emp_id == App.PEDF.pedf_emp_id && i.pedi_pedf_id == App.PEDF.pedf_id).ToList();
                foreach (var item in itens)
                {
                    dTotal += item.pedi_vlr_item;
                }

                if (dTotal <= 0)
                {
                    Funcoes.Aviso("*** PEDIDO SEM ITENS ***");
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

        }

        /// <summary>
        /// The first tab becomes current before the default back handling runs, and the base result
        /// is returned unchanged.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            this.CurrentPage = this.Children[0];
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Deletes the order on the server when it has a server id (pedf_pedf_id &gt; 0), then
        /// deletes its items and the order itself locally. For such an order the local delete
        /// runs when the server status is "true" (its message is shown) or "false" (the server
        /// does not hold the order); on any other answer its message is shown and nothing is deleted.
        /// </summary>
        private async Task EXCLUIR_PEDF()
        {
            try
            {
                using var conexao = new SQLiteConnection(App.DatabaseLocation, true);

                // Only an order with a server id above zero is sent to the server; any other order
                // goes straight to the local delete.
                if (Funcoes.Get_Int(App.PEDF.pedf_pedf_id) > 0)
                {
                    var status = await _db.Excluir_Pedido(App.PEDF.pedf_emp_id.ToString(), App.PEDF.pedf_pedf_id.ToString());
                    if (status.status == "true")
                    {
                        await Funcoes.Mensagem(status.message, "ATENÇÃO");
                    }
                    else if (status.status != "false")
                    {
                        await Funcoes.Mensagem(status.message, "ATENÇÃO");
                        return;
                    }
                }

                // Items are deleted before the order itself, matched on both company id and local
                // order id.
                var _itens = conexao.Table<PedidoItem>().ToList().Where(i => i.pedi_pedf_emp_id == App.PEDF.pedf_emp_id && i.pedi_pedf_id == App.PEDF.pedf_id).ToList();
                foreach (var item in _itens)
                {
                    // A foreach iteration variable can't be passed by ref, so each item is first
                    // copied into a local.
                    var _item = item;
                    DB.Delete(ref _item);
                }
                // Because a local is passed, anything DB.Delete assigns through ref lands in
                // _pedf, and App.PEDF itself is not reassigned here.
                var _pedf = App.PEDF;
                DB.Delete(ref _pedf);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Fills the discount percent and the hidden price fields from the customer's automatic
        /// discount, picked by sTABELA_DESC: "1" looks it up by product line, "2" by product group,
        /// "3" by the product's own last sale. The values are distinct literals, so at most one
        /// branch runs. _custo is mvda_vlr_tprc from the client's latest sale (highest
        /// mvda_pedf_id) for the same price table, and it stays 0 when there is none. A branch with
        /// no matching discount row, or for "3" no earlier sale, leaves the fields as they were.
        /// </summary>
        private void DESCONTO_AUTOMATICO(int _tprc, int _prod, Double _preco)
        {
            try
            {
                double _custo = 0;
                using var conexao = new SQLiteConnection(App.DatabaseLocation, true);
                if (sTABELA_DESC == "1")
                {
                    // POR GRUPO DE PRODUTO
                    int _prod_grp_id = App.ProdutoApp.prod_grp_id;
                    // Ordering happens in the query and only the first row is kept, which is the
                    // latest matching sale for this client, price table and product group.
                    var _movVda = conexao.Table<MovVda>().Where(c => c.mvda_cli_emp_id == App.PEDF.pedf_emp_id &&
                                                                     c.mvda_cli_id      == App.PEDF.pedf_cli_id &&
                                                                     c.mvda_tprc_id     == _tprc &&
                                                                     c.mvda_grp_id      == _prod_grp_id)
                                                        .OrderByDescending(o => o.mvda_pedf_id).ToList().FirstOrDefault();
                    if (_movVda != null)
                    {
                        _custo = Funcoes.Get_Number(_movVda.mvda_vlr_tprc);
                    }

                    var _desc = conexao.Table<ClienteDesc>().Where(c => c.cdes_cli_emp_id  == App.PEDF.pedf_emp_id &&
                                                                        c.cdes_cli_id      == App.PEDF.pedf_cli_id  &&
                                                                        c.cdes_tprc_emp_id == App.PEDF.pedf_emp_id  &&
                                                                        c.cdes_tprc_id     == _tprc                 &&
                                                                        c.cdes_lin_emp_id  == App.PEDF.pedf_emp_id  &&
                                                                        c.cdes_lin_id      == App.ProdutoApp.prod_lin_id)
                                                          .ToList().FirstOrDefault();
                    if (_desc != null)
                    {
                        // APLICA O DESCONTO AUTOMÁTICO DO CLIENTE 
                        pedi_pc_desc.Text = _desc.cdes_pc_desc.ToString("#0.00");
                        pedi_pc_desc_h.Text = _desc.cdes_pc_desc.ToString("#0.00");
                        Double _preco_base = _custo;
                        // Example: _custo 50 and cdes_pc_desc 10 give 50 * 10 / 100 = 5 in
                        // pedi_vlr_unit_h. With no earlier sale, _custo is 0 and both hidden
                        // values show zero.
                        Double _vlr_unit_r = Math.Round(_custo * Funcoes.Get_Number(_desc.cdes_pc_desc) / 100, 2);
                        pedi_vlr_tprc_h.Text = _preco_base.ToString("#0.00");
                        pedi_vlr_unit_h.Text = _vlr_unit_r.ToString("#0.00");
                    }
                }

                // Like "1", but the discount row comes from ClienteDescGrp by product group, and
                // it may hold a fixed reference value instead of a percent.
                if (sTABELA_DESC == "2")
                {
                    // POR GRUPO DE PRODUTO
                    int _prod_grp_id = App.ProdutoApp.prod_grp_id;
                    var _movVda = conexao.Table<MovVda>().Where(c => c.mvda_cli_emp_id == App.PEDF.pedf_emp_id &&
                                                                     c.mvda_cli_id      == App.PEDF.pedf_cli_id &&
                                                                     c.mvda_tprc_id     == _tprc &&
                                                                     c.mvda_grp_id      == _prod_grp_id)
                                                        .OrderByDescending(o => o.mvda_pedf_id).ToList().FirstOrDefault();
                    if (_movVda != null)
                    {
                        _custo = Funcoes.Get_Number(_movVda.mvda_vlr_tprc);
                    }
                    var _desc = conexao.Table<ClienteDescGrp>().Where(c => c.cdes_cli_emp_id  == App.PEDF.pedf_emp_id  &&
                                                                           c.cdes_cli_id      == App.PEDF.pedf_cli_id  &&
                                                                           c.cdes_tprc_emp_id == App.PEDF.pedf_emp_id  &&
                                                                           c.cdes_tprc_id     == _tprc                 &&
                                                                           c.cdes_grp_emp_id  == App.PEDF.pedf_emp_id  &&
                                                                           c.cdes_grp_id      == _prod_grp_id)
                                                          .ToList().FirstOrDefault();
                    if (_desc != null)
                    {
                        // APLICA O DESCONTO AUTOMÁTICO DO CLIENTE 
                        string sTipoDesc = _desc.cdes_tipo_desc;
                        double dPercDesc = _desc.cdes_pc_desc;
                        double dVlrRef = _desc.cdes_vlr_ref;
                        // DESCONTO COM VALOR FIXO 
                        if (sTipoDesc == "V")
                        {
                            // The fixed reference value becomes a percent of the price without
                            // freight. With _preco 110, freight 10 and cdes_vlr_ref 90, the prices
                            // become 100 and 80, so the discount is 100 - 80 = 20 percent.
                            double _frete = ObterFrete(_prod, false);
                            double _preco_nf = _preco - _frete;
                            double _vlr_tprc = dVlrRef - _frete;
                            dPercDesc = 100 - ((_vlr_tprc * 100 / _preco_nf));
                            // Rounded to six places for the calculation below, while the text
                            // boxes show two.
                            dPercDesc = Math.Round(dPercDesc, 6);
                            // A reference value above the price gives a negative percent, which is
                            // clamped to 0.
                            if (dPercDesc < 0)
                            {
                                dPercDesc = 0;
                            }

                        }
                        pedi_pc_desc.Text = dPercDesc.ToString("#0.00");
                        pedi_pc_desc_h.Text = dPercDesc.ToString("#0.00");
                        // APLICA O DESCONTO AUTOMÁTICO DO CLIENTE 
                        Double _preco_base = _custo;
                        // Same percent-of-cost formula as branch "1", now applied with the
                        // possibly derived dPercDesc.
                        Double _vlr_unit_r = Math.Round(_custo * dPercDesc / 100, 2);
                        pedi_vlr_tprc_h.Text = _preco_base.ToString("#0.00");
                        pedi_vlr_unit_h.Text = _vlr_unit_r.ToString("#0.00");
                    }
                }

                // Here both the cost and the percent come from the client's latest sale of this
                // exact product with this price table, so nothing is filled for a product never
                // sold to the client that way.
                if (sTABELA_DESC == "3")
                {
                    // POR ITEM 
                    var _movVda = conexao.Table<MovVda>().Where(c => c.mvda_cli_emp_id == App.PEDF.pedf_emp_id &&
                                                                     c.mvda_cli_id      == App.PEDF.pedf_cli_id &&
                                                                     c.mvda_tprc_id     == _tprc &&
                                                                     c.mvda_prod_id     == _prod)
                                                        .OrderByDescending(o => o.mvda_pedf_id).ToList().FirstOrDefault();
                    if (_movVda != null)
                    {
                        _custo = Funcoes.Get_Number(_movVda.mvda_vlr_tprc);
                        double dPercDesc = Funcoes.Get_Number(_movVda.mvda_pc_desc);
                        pedi_pc_desc.Text = dPercDesc.ToString("#0.00");
                        pedi_pc_desc_h.Text = dPercDesc.ToString("#0.00");
                        // APLICA O DESCONTO AUTOMÁTICO DO CLIENTE 
                        Double _preco_base = _custo;
                        Double _vlr_unit_r = Math.Round(_custo * dPercDesc / 100, 2);
                        pedi_vlr_tprc_h.Text = _preco_base.ToString("#0.00");
                        pedi_vlr_unit_h.Text = _vlr_unit_r.ToString("#0.00");
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Applies the rules of the operation selected in pedf_opft_id. It shows or hides the
        /// reference-sale and reference-client blocks and narrows the payment forms and conditions
        /// by tbRedeRegra. It then lists the payment-term tables linked to the operation and
        /// finally keeps only the payment forms allowed for it. With no operation selected, the
        /// cast gives null, the member access throws and the catch logs it, so nothing on the page
        /// changes.
        /// </summary>
        private void REGRA_OPERACAO()
        {
            try 
            { 
                int iOpft = (this.pedf_opft_id.SelectedItem as OperFat).opft_id;

                string sFlgVda = (this.pedf_opft_id.SelectedItem as OperFat).opft_flg_vda;
                int iTipoFat   = (this.pedf_opft_id.SelectedItem as OperFat).opft_tipo_fat;

                if (sFlgVda == "S")
                {
                    this.GET_PEDF_VDA(iOpft);
                    // GET_PEDF_VDA fills pedf_nr_ctrl_vda for this operation, and the block is
                    // shown only if that produced at least one item.
                    this.slVdaRef.IsVisible = this.pedf_nr_ctrl_vda.Items.Count() > 0;
                }
                else
                {
                    this.slVdaRef.IsVisible = false;
                }

                // Only opft_tipo_fat 21 shows the reference-client block.
                if (iTipoFat == 21)
                {
                    this.slCliRef.IsVisible = true;
                }
                else
                {
                    this.slCliRef.IsVisible = false;
                }

                var pedf_fpg_list = new List<FormaPgto>();

                // LISTA API REGRA
                if (tbRedeRegra.Count() > 0)
                {
                    var tbFp = new List<FormaPgto>();
                    var tbCv = new List<CondVcto>();
                    // Each rule may name a payment form, a condition or both. The matching entries
                    // of tbFormaPgto and tbCondVcto are copied once each, checked by id, so
                    // several rules naming form 3 add it a single time.
                    foreach (var item in tbRedeRegra)
                    {
                        var _r = item;
                        if (_r.redr_fpg_id > 0)
                        {
                            foreach (var _fpg in tbFormaPgto)
                            {
                                if (_fpg.fpg_id == _r.redr_fpg_id)
                                {
                                    if (tbFp.FirstOrDefault(f => f.fpg_id == _r.redr_fpg_id) == null)
                                    {
                                        tbFp.Add(new FormaPgto { fpg_emp_id = _fpg.fpg_emp_id,
                                                                 fpg_id = _fpg.fpg_id,
                                                                 fpg_descr = _fpg.fpg_descr,
                                                                 fpg_usr_id = _fpg.fpg_usr_id,
                                                                 fpg_dta_cad = _fpg.fpg_dta_cad });
                                    }
                                }
                            }
                        }
                        if (_r.redr_cvto_id > 0)
                        {
                            foreach (var _cvto in tbCondVcto)
                            {
                                if (_cvto.cvto_id == _r.redr_cvto_id)
                                {
                                    if (tbCv.FirstOrDefault(f => f.cvto_id == _r.redr_cvto_id) == null)
                                    {
                                        tbCv.Add(new CondVcto { cvto_emp_id = _cvto.cvto_emp_id,
                                                                cvto_id = _cvto.cvto_id,
                                                                cvto_descr = _cvto.cvto_descr,
                                                                cvto_nr_parc = _cvto.cvto_nr_parc,
                                                                cvto_usr_id = _cvto.cvto_usr_id,
                                                                cvto_dta_cad = _cvto.cvto_dta_cad });
                                    }
                                }
                            }
                        }
                    }
                    // FILTRA OS ITENS QUE VEM DA REGRA
                    if (tbFp.Count > 0)
                    {
                        tbFp = tbFp.OrderBy(o => o.fpg_id).ToList();
                        // Replacing the tbFormaPgto field means the operation filter below, and
                        // any later call of this method, only sees the forms the rules allowed.
                        tbFormaPgto = tbFp;
                        // This ItemsSource is replaced by pedf_fpg_list at the end of the method,
                        // while the display binding set here stays in place.
                        this.pedf_fpg_id.ItemsSource = tbFp;
                        this.pedf_fpg_id.ItemDisplayBinding = new Binding("fpg_descr");
                    }
                    if (tbCv.Count > 0)
                    {
                        // Conditions are sorted by description, while the forms above are sorted
                        // by id.
                        tbCv = tbCv.OrderBy(o => o.cvto_descr).ToList();
                        this.pedf_cvto_id.ItemsSource = tbCv;
                        this.pedf_cvto_id.ItemDisplayBinding = new Binding("cvto_descr");
                    }
                }

                // An empty tbOperFatTP leaves dpPrazo untouched. Otherwise term tables are linked
                // to the operation through rows for the current company App.EMP.
                if (tbOperFatTP.Count > 0)
                {
                    var isEncontrado = false;
                    var lstTabPrz    = new List<TabPrazo>();
                    foreach (var item in tbOperFatTP)
                    {
                        if (item.optp_opft_emp_id == App.EMP.emp_id && item.optp_opft_id == iOpft)
                        {
                            foreach (var item0 in tbTabPrazo)
                            {
                                if (item0.tprz_emp_id == item.optp_tprz_emp_id && item0.tprz_id == item.optp_tprz_id)
                                {
                                    lstTabPrz.Add(item0);
                                    isEncontrado = true;
                                }
                            }
                        }
                    }
                    // When links exist, only the linked tables are listed, but the default is
                    // looked up in all of tbTabPrazo, and index 0 is used when no table is flagged
                    // "S".
                    if (isEncontrado)
                    {
                        this.dpPrazo.ItemsSource = lstTabPrz;
                        this.dpPrazo.ItemDisplayBinding = new Binding("tprz_descr");
                        var def = tbTabPrazo.FirstOrDefault(x => x.tprz_flg_def == "S");
                        if (def != null)
                        {
                            Funcoes.PosicionaPicker(this.dpPrazo, Funcoes.Get_Str(def.tprz_descr));
                        }
                        else
                        {
                            this.dpPrazo.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        // Without any link, every term table is listed and only a table flagged
                        // "S" is positioned.
                        this.dpPrazo.ItemsSource = tbTabPrazo;
                        this.dpPrazo.ItemDisplayBinding = new Binding("tprz_descr");
                        var def = tbTabPrazo.FirstOrDefault(x => x.tprz_flg_def == "S");
                        if (def != null)
                        {
                            Funcoes.PosicionaPicker(this.dpPrazo, Funcoes.Get_Str(def.tprz_descr));
                        }
                    }
                }

                // RESTRIÇÃO FORMA PAGTO
                foreach (var item in this.tbOperFatF)
                {
                    // A form is allowed when a tbOperFatF row for this company and operation names
                    // it; the list follows the order of those rows.
                    if (item.opfp_opft_emp_id == App.EMP.emp_id && item.opfp_opft_id == iOpft)
                    {
                        foreach (var pg in this.tbFormaPgto)
                        {
                            if (pg.fpg_id == item.opfp_fpg_id)
                            {
                                pedf_fpg_list.Add(pg);
                            }
                        }
                    }
                }

                // An empty list leaves the picker with no items and shows a warning; otherwise the
                // first allowed form is selected.
                this.pedf_fpg_id.ItemsSource = pedf_fpg_list;

                if (pedf_fpg_list.Count > 0)
                {
                    this.pedf_fpg_id.SelectedIndex = 0;
                }
                else
                {
                    Funcoes.Aviso("FORMAS DE PAGAMENTO NÃO LIBERADAS PARA ESSA OPERAÇÃO");
                }
            } catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
