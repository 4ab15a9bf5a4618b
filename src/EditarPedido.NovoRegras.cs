/*
 * Starts a new order on the edit page. New_PEDF builds a fresh Pedido in App.PEDF from the current
 * company, client and user. It then sets each picker, switch and frame of the form by the string
 * rule codes and default ids that Get_REGRAS loads from the company's "PMOB" Parametro rows, so
 * New_PEDF acts on the values of the last Get_REGRAS call. When _pedi_ref holds items, New_PEDF
 * also prices each one and adds it through SALVAR_PEDI. App.PEDF, App.CLI, App.EMP, App.USR and
 * App.ProdutoApp are the shared state both sides read or change.
 */
using Microsoft.Maui.Controls;
using ZenroRix.Models;
using ZenroRix.Aplicacao;

namespace ZenroRix
{
    public partial class EditarPedido : TabbedPage
    {
        /// <summary>
        /// Any exception outside the carrier lookup jumps to the outer catch, which only logs it,
        /// so the form can be left half set up with App.PEDF already replaced.
        /// </summary>
        async Task New_PEDF()
        {
            // The field shows "NOVO" while the model id is 0, marking an order not yet saved.
            pedf_id.Text = "NOVO";

            try
            {
                App.PEDF = new ZenroRix.Models.Pedido();
                App.PEDF.pedf_emp_id = App.EMP.emp_id;
                App.PEDF.pedf_id = 0;
                // The branch picker is reset first, so if no Filial matches the chosen branch id
                // it stays on index 0.
                pedf_fil_id.SelectedIndex = 0;
                // The client's origin branch wins; the user's default branch is used only when the
                // client has none.
                if (!Funcoes.Vazio(App.CLI.cli_fil_id_org))
                {
                    App.PEDF.pedf_fil_id = Funcoes.Get_Int(App.CLI.cli_fil_id_org);
                }
                else
                {
                    App.PEDF.pedf_fil_id = Funcoes.Get_Int(App.USR.usr_fil_default);
                }
                // Finds the Filial with the chosen id and selects it in the picker by its name.
                foreach (Filial item in DB.GetTable<Filial>().ToList())
                {
                    if (item.fil_id == App.PEDF.pedf_fil_id)
                    {
                        Funcoes.PosicionaPicker(pedf_fil_id, item.fil_nome);
                        break;
                    }
                }
                 pedf_fil_id.IsEnabled = true;
                // Every new order starts with situation "P".
                App.PEDF.pedf_situacao = "P";
                App.PEDF.pedf_cli_id = App.CLI.cli_id;
                // Falls back to the CPF when the client has no CNPJ, so pedf_cli_cnpj holds
                // whichever document the client has.
                string sCli_CNPJ = App.CLI.cli_cnpj;
                if (Funcoes.Vazio(sCli_CNPJ))
                {
                    sCli_CNPJ = App.CLI.cli_cpf;
                }
                App.PEDF.pedf_cli_cnpj = sCli_CNPJ;
                App.PEDF.pedf_cli_fant = App.CLI.cli_fantasia;
                App.PEDF.pedf_cli_nome = App.CLI.cli_nome;
                App.PEDF.pedf_cidade = App.CLI.cli_cidade;
                App.PEDF.pedf_uf = App.CLI.cli_uf;
                pedf_dta_emis.Date = DateTime.Now;
                pedf_dta_emis.Format = "dd/MM/yyyy";
                pedf_obs.Text = "";
                pedf_obs_nf.Text = "";
                pedf_vend_id.SelectedIndex = 0;
                 pedf_vend_id.IsEnabled = true;
                fraFrete.IsVisible = false;
                // The default payment term is the first TabPrazo flagged "S"; with none, the
                // null-conditional hands null on to Get_Str.
                TabPrazo tpz_padrao = tbTabPrazo.FirstOrDefault(x => x.tprz_flg_def == "S");
                Funcoes.PosicionaPicker(dpPrazo, Funcoes.Get_Str(tpz_padrao?.tprz_descr));
                dpPrazo.IsEnabled = true;
                // The term frame is shown only under prazo rule "2"; the picker itself stays
                // enabled either way.
                fraPrazo.IsVisible = (Funcoes.Get_Str(sREGRA_PRAZO) == "2");
                // Freight is reset to a locked CIF, no-pickup state with the city frame hidden,
                // and the freight type is recomputed from that state.
                pedf_tfre_id.SelectedIndex = 0;
                lbFrete.Text = "Frete CIF";
                pedf_flg_frete.IsToggled = false;
                pedf_flg_frete.IsEnabled = false;
                fraCidade.IsVisible = false;
                ObterTipoFrete();
                lbRetira.Text = "Retira NÃO";
                pedf_flg_retira.IsToggled = false;
                pedf_flg_retira.IsEnabled = false;
                pedf_tra_id.SelectedIndex = 0;
                // Freight rules "2" and "3" unlock the freight controls and preselect the carrier
                // whose id is stored in the TRA_CIF setting. Any rule other than "2" or "3" keeps
                // the locked defaults.
                if ((sREGRA_FRETE == "2") || (sREGRA_FRETE == "3"))
                {
                    fraFrete.IsVisible = true;
                    pedf_flg_frete.IsEnabled = true;
                    pedf_tipo_frete.IsEnabled = true;
                    pedf_flg_retira.IsEnabled = true;
                    // The carrier lookup has its own try, so a failure there is logged and setup
                    // goes on with the carrier picker left at index 0.
                    try
                    {
                        using (SQLite.SQLiteConnection cnn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
                        {
                            Int32 _tra_id = Funcoes.Get_Int(sREGRA_TRA_CIF);
                            Transp itemTransp = cnn.Table<Transp>().FirstOrDefault(x => x.tra_id == _tra_id);
                            Funcoes.PosicionaPicker(pedf_tra_id, itemTransp.tra_descr);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
                // Selects the client's own salesperson, matched on ec_id, and reads the picker's
                // ItemsSource as a List<EstrCom>. With no match, the picker stays on index 0.
                foreach (EstrCom item in pedf_vend_id.ItemsSource as List<EstrCom>)
                {
                    if (item.ec_id == App.CLI.cli_vend_id)
                    {
                        Funcoes.PosicionaPicker(pedf_vend_id, item.ec_descr);
                        break;
                    }
                }
                // Rules "1" and "2" keep the salesperson picker enabled, as it already is from
                // above; only "3" locks it, and any other value leaves it enabled.
                if (sREGRA_VEND == "1") // POR CLIENTE/VENDEDOR(ITM)	
                {
                     pedf_vend_id.IsEnabled = true;
                }
                if (sREGRA_VEND == "2") // VENDEDOR ABERTO	
                {
                    pedf_vend_id.IsEnabled = true;
                }
                if (sREGRA_VEND == "3") // BLOQUEADO
                {
                    pedf_vend_id.IsEnabled = false;
                }
                pedf_opft_id.SelectedIndex = 0;
                pedf_cvto_id.SelectedIndex = 0;
                // Under price-table rule "3" the client's own table is selected when it has one
                // (cli_tprc_id > 0), else the default nTPRC_ID. nPos starts at -1 and is raised
                // before each test, so it is the zero-based index of the match. With no match the
                // selection is left as it was.
                if (sREGRA_TPRC == "3")
                {
                    if (App.CLI.cli_tprc_id > 0)
                    {
                        Int32 nPos = -1;
                        foreach (TabPreco item in pedf_tprc_id.ItemsSource)
                        {
                            nPos += 1;
                            if (item.tprc_id == App.CLI.cli_tprc_id)
                            {
                                pedf_tprc_id.SelectedIndex = nPos;
                                break;
                            }
                        }
                    }
                    else
                    {
                        Int32 nPos = -1;
                        foreach (TabPreco item in pedf_tprc_id.ItemsSource)
                        {
                            nPos += 1;
                            if (item.tprc_id == nTPRC_ID)
                            {
                                pedf_tprc_id.SelectedIndex = nPos;
                                break;
                            }
                        }
                    }
                     // The table is then locked, except for clients flagged cli_flg_constr "S".
                     // For them it stays editable, the city frame opens on the client's city, and
                     // the freight type is recomputed now that the city is shown.
                     pedf_tprc_id.IsEnabled = false;
                    if (Funcoes.Get_Str(App.CLI.cli_flg_constr) == "S")
                    {
                         pedf_tprc_id.IsEnabled = true;
                        Funcoes.PosicionaPicker(pedf_cidade, App.CLI.cli_cidade);
                        fraCidade.IsVisible = true;
                        ObterTipoFrete();
                    }
                }
                else
                {
                    // Under any other price-table rule the first table is taken and the picker
                    // keeps its current enabled state.
                    pedf_tprc_id.SelectedIndex = 0;
                }
                // Payment form follows the same pattern: under rule "3" the client's cli_forma
                // wins when above 0, else the default nFPG_ID.
                if (sREGRA_FORMA == "3")
                {
                    if (App.CLI.cli_forma > 0)
                    {
                        Int32 nPos = -1;
                        foreach (FormaPgto item in pedf_fpg_id.ItemsSource)
                        {
                            nPos += 1;
                            if (item.fpg_id == App.CLI.cli_forma)
                            {
                                pedf_fpg_id.SelectedIndex = nPos;
                                break;
                            }
                        }
                    }
                    else
                    {
                        Int32 nPos = -1;
                        foreach (FormaPgto item in pedf_fpg_id.ItemsSource)
                        {
                            nPos += 1;
                            if (item.fpg_id == nFPG_ID)
                            {
                                pedf_fpg_id.SelectedIndex = nPos;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Under any other rule, picks the first item whose text contains "DINHEIRO" in
                    // any letter case, else index 0. Here nPos starts at 0 and rises after the
                    // test, so Items ["BOLETO", "DINHEIRO"] give index 1.
                    pedf_fpg_id.SelectedIndex = 0;
                    Int32 nPos = 0;
                    foreach (string item in pedf_fpg_id.Items)
                    {
                        if (item.ToUpper().Contains("DINHEIRO"))
                        {
                            pedf_fpg_id.SelectedIndex = nPos;
                            break;
                        }
                        nPos += 1;
                    }
                }
                // The item list starts empty; injected items below are added to the order through
                // SALVAR_PEDI.
                lstPEDI.ItemsSource = new List<PedidoItem>();
                // The id of the payment form just selected is passed to REGRA_FORMA_CVTO, so that
                // call sees the payment form the rules chose.
                dynamic elemento = (pedf_fpg_id.SelectedItem as FormaPgto);
                int _fpg_id = elemento.fpg_id;
                REGRA_FORMA_CVTO(_fpg_id);
                // Items in _pedi_ref are injected into the new order. When lPodeAlterar is false
                // the operation comes from the first item's pedi_opft_id; otherwise it is the
                // company's first operation with opft_tipo_fat 1.
                if (_pedi_ref.Count > 0)
                {
                    if (!lPodeAlterar)
                    {
                        OperFat itmOperFat = DB.GetTable<OperFat>().Where(x => x.opft_emp_id == App.EMP.emp_id && x.opft_id == _pedi_ref.FirstOrDefault().pedi_opft_id).FirstOrDefault();
                        Funcoes.PosicionaPicker(pedf_opft_id, itmOperFat.opft_descr);
                    }
                    else
                    {
                        OperFat itmOperFat = DB.GetTable<OperFat>().Where(x => x.opft_emp_id == App.EMP.emp_id && x.opft_tipo_fat == 1).FirstOrDefault();
                        Funcoes.PosicionaPicker(pedf_opft_id, itmOperFat.opft_descr);
                    }
                    // A reference client is positioned only when the first item carries
                    // pedi_cli_ref_id above 0.
                    if (Funcoes.Get_Int(_pedi_ref.FirstOrDefault().pedi_cli_ref_id) > 0)
                    {
                        Cliente _cli = DB.GetTable<Cliente>().Where(x => x.cli_emp_id == App.EMP.emp_id && x.cli_id == _pedi_ref.FirstOrDefault().pedi_cli_ref_id).FirstOrDefault();
                        PosicionaCliRef(_cli.cli_id.ToString());
                    }
                    // Injected orders switch the freight type to FOB.
                    Funcoes.PosicionaPicker(pedf_tfre_id,"FOB");
                    // Each item copies its reference client and operation into App.PEDF, so after
                    // the loop they hold the last item's values.
                    foreach (var _item in _pedi_ref)
                    {
                        App.PEDF.pedf_cli_ref_id = _item.pedi_cli_ref_id;
                        App.PEDF.pedf_opft_id = _item.pedi_opft_id;
                        Int32 nTprc_id = _item.pedi_tprc_id;
                        Int32 nProd_id = _item.pedi_prod_id;
                        // Term discount and surcharge come from the payment term selected above
                        // and feed ObterPreco with the item's price table and product.
                        double pc_desc = (dpPrazo.SelectedItem as TabPrazo).tprz_pc_desc;
                        double pc_acresc = (dpPrazo.SelectedItem as TabPrazo).tprz_pc_acresc;
                        double nPreco = ObterPreco(nTprc_id, nProd_id, pc_desc, pc_acresc);
                        using (SQLite.SQLiteConnection cnn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
                        {
                            App.ProdutoApp = cnn.Table<Produto>().Where(x => x.prod_emp_id == _item.pedi_prod_emp_id && x.prod_id == _item.pedi_prod_id).FirstOrDefault();
                        }
                        // Quantity is raised to the product's box factor when smaller: factor 12
                        // with quantity 5 gives "12.00", while quantity 20 stays "20.00".
                        if (App.ProdutoApp.prod_fator_cx > _item.pedi_qtde)
                        {
                            pedi_qtde.Text = App.ProdutoApp.prod_fator_cx.ToString("#0.00");
                        }
                        else
                        {
                            pedi_qtde.Text = _item.pedi_qtde.ToString("#0.00") ?? "";
                        }
                        pedi_pc_desc.Text = "0,00";
                        if (_item.pedi_pc_desc > 0)
                        {
                            pedi_pc_desc.Text = _item.pedi_pc_desc.ToString("#0.00");
                        }
                        pedi_vlr_tprc.Text = nPreco.ToString("#0.00") ?? "";
                        // With an item discount, the item's own unit price is kept. Otherwise a
                        // stored unit price below the table price is applied as a percentage cut:
                        // table 50 and unit 45 give pcdiff 10 and 50 - 5 = 45.00. A unit price of
                        // 55 gives pcdiff -10, so the table price 50 stays.
                        double nPrc = nPreco;
                        if (_item.pedi_pc_desc > 0)
                        {
                            nPrc = _item.pedi_vlr_unit;
                        }
                        else
                        {
                            if (_item.pedi_vlr_unit > 0)
                            {
                                double pcdiff = 100 - ((_item.pedi_vlr_unit * 100) / nPreco);
                                if (pcdiff > 0 )
                                {
                                    nPrc = Math.Round(nPreco - ((nPreco * pcdiff) / 100), 2);
                                }
                            }
                        }
                        pedi_vlr_unit.Text = nPrc.ToString("#0.00") ?? "";
                        // The text fields are filled before SALVAR_PEDI is awaited. Items are
                        // saved one at a time in list order, and the keyboard is hidden after
                        // each.
                        await SALVAR_PEDI(nTprc_id, nProd_id, _item.pedi_ind_corte);
                        await HideKeyboard();
                    }
                    // Cleared only after every item is saved, so the flag stays set for the whole
                    // injection.
                    lInjecaoItem = false;
                }
                // Resets App.ProdutoApp so it no longer holds the last product loaded in the loop;
                // this is skipped when an exception ends the method early.
                App.ProdutoApp = new Produto();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Loads each order rule as one Parametro row of the current company in table "PMOB", keyed
        /// by sys_campo, over one SQLite connection. String codes go through Get_Str, ids through
        /// Get_Int and the two PC_ settings through Get_Number.
        /// </summary>
        void Get_REGRAS()
        {
            // All reads share one try block. A missing row reads as empty or 0.
            try
            {
                // If one read throws, the reads after it are skipped: settings already read hold
                // new values and the later ones keep what they held before.
                using (SQLite.SQLiteConnection cnn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
                {
                    // These string codes are compared in New_PEDF against "1", "2" and "3".
                    sREGRA_VEND = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_VEND")?.sys_valor);
                    sREGRA_TPRC = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_TPRC")?.sys_valor);
                    sREGRA_FORMA = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_FORMA")?.sys_valor);
                    sREGRA_PRAZO = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_PRAZO")?.sys_valor);
                    sREGRA_BON = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_BON")?.sys_valor);
                    sREGRA_VLR_MIN = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_VLR_MIN")?.sys_valor);
                    sREGRA_PRECO = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_PRECO")?.sys_valor);
                    // TRA_CIF and TRA_FOB hold carrier ids kept as strings; New_PEDF turns TRA_CIF
                    // into an int to find the carrier.
                    sREGRA_TRA_CIF = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "TRA_CIF")?.sys_valor);
                    sREGRA_TRA_FOB = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "TRA_FOB")?.sys_valor);
                    sREGRA_DESC = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_DESC")?.sys_valor);
                    sTABELA_DESC = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "TABELA_DESC")?.sys_valor);
                    sREGRA_IMPOSTO = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_IMPOSTO")?.sys_valor);
                    sREGRA_MARGEM = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_MARGEM")?.sys_valor);
                    sREGRA_FRETE = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_FRETE")?.sys_valor);
                    sREGRA_FRETE_UF = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_FRETE_UF")?.sys_valor);
                    sREGRA_FRAC = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_FRAC")?.sys_valor);
                    sREGRA_ABREV = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_ABREV")?.sys_valor);
                    sREGRA_ESTQ = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_ESTQ")?.sys_valor);
                    sREGRA_GEO_PEDF = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_GEO_PEDF")?.sys_valor);
                    nOPFT_ID = Funcoes.Get_Int(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "TPRC_ID")?.sys_valor);
                    // FORMA and TPRC_ID are the fallback payment form and price table New_PEDF
                    // uses under rule "3" when the client has none of its own.
                    nFPG_ID = Funcoes.Get_Int(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "FORMA")?.sys_valor);
                    nCVTO_ID = Funcoes.Get_Int(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "CVTO_ID")?.sys_valor);
                    nTPRC_ID = Funcoes.Get_Int(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "TPRC_ID")?.sys_valor);
                    nPC_MIX_QUAL = Funcoes.Get_Number(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "PC_MIX_QUAL")?.sys_valor);
                    nPC_ITEM_ENTR = Funcoes.Get_Number(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "PC_ITEM_ENTR")?.sys_valor);
                    sREGRA_ESTAT_VDA = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_ESTAT_VDA")?.sys_valor);
                    sREGRA_ESTAT_ESTR = Funcoes.Get_Str(cnn.Table<Parametro>().FirstOrDefault(p => p.sys_emp_id == App.EMP.emp_id && p.sys_tabela == "PMOB" && p.sys_campo == "REGRA_ESTAT_ESTR")?.sys_valor);
                }
            }

            catch (Exception ex)
            {
                // The error is only logged, so the page goes on with whatever rule values were
                // set.
                Console.WriteLine(ex);
            }
        }
    }
}
