/*
 * Loads the order-editing page from the local SQLite database into its controls. Get_COMBOS fills
 * the header pickers and caches lookup lists in fields, all filtered by the current company in
 * App.EMP. Get_PROD fills the product list from one price table, with an optional search text and
 * product line. Get_PEDF fills the header from App.PEDF when editing (pedf_id > 0) or awaits
 * New_PEDF otherwise, then applies the sREGRA_* rule strings and stores a snapshot in objHASH_ALT.
 * Get_PEDF relies on ItemsSource already being set, so Get_COMBOS has to run first.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using System.Text;
using Color = Microsoft.Maui.Graphics.Color;

namespace ZenroRix;

public partial class EditarPedido : TabbedPage
{
    /// <summary>
    /// Opens one connection, loads every lookup table for the current company, and binds each list
    /// to its picker with the column shown as text. Some lists are only kept in fields and are not
    /// bound to a picker here.
    /// </summary>
    private void Get_COMBOS()
    {
        try
        {
            using (SQLite.SQLiteConnection cn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
            {
                // All queries filter by App.EMP.emp_id, so App.EMP must be set before this runs.
                List<ZenroRix.Models.Filial> TFILIAL = cn.Table<Filial>().Where(e => e.fil_emp_id == App.EMP.emp_id).OrderBy(e => e.fil_nome).ToList();
                pedf_fil_id.ItemsSource = TFILIAL;
                pedf_fil_id.ItemDisplayBinding = new Binding("fil_nome");

                List<ZenroRix.Models.EstrCom> TESTRCOM = cn.Table<EstrCom>().Where(e => e.ec_emp_id == App.EMP.emp_id && e.ec_tipo == 1).OrderBy(e => e.ec_descr).ToList();
                pedf_vend_id.ItemsSource = TESTRCOM;
                pedf_vend_id.ItemDisplayBinding = new Binding("ec_descr");

                List<OperFat> tbOperFat = cn.Table<ZenroRix.Models.OperFat>().Where(o => o.opft_emp_id == App.EMP.emp_id).OrderBy(o => o.opft_tipo_fat).OrderBy(o => o.opft_descr).ToList();
                pedf_opft_id.ItemsSource = tbOperFat;
                pedf_opft_id.ItemDisplayBinding = new Binding("opft_descr");

                List<Transp> tbTransp = cn.Table<Transp>().Where(f => f.tra_emp_id == App.EMP.emp_id).OrderBy(f => f.tra_descr).ToList();
                pedf_tra_id.ItemsSource = tbTransp;
                pedf_tra_id.ItemDisplayBinding = new Binding("tra_descr");

                // Lists only the clients whose cli_ref_id points to the current client, that is,
                // the clients that can be chosen as the reference client of this order.
                List<ZenroRix.Models.Cliente> tbCliente = cn.Table<ZenroRix.Models.Cliente>().Where(c => c.cli_emp_id == App.EMP.emp_id && c.cli_ref_id == App.CLI.cli_id).ToList();
                //Adicionando o cliente atual
                ZenroRix.Models.Cliente aCli2 = new ZenroRix.Models.Cliente();
                // The blank entry with cli_id 0 means "no reference client". After sorting by name
                // it comes ahead of non-empty names, so SelectedIndex 0 picks it. For example, "",
                // "ANA" and "BETO" keep that order.
                aCli2.cli_emp_id = App.EMP.emp_id; aCli2.cli_id = 0; aCli2.cli_nome = "";
                tbCliente.Add(aCli2);
                //Ordenando
                tbCliente = tbCliente.OrderBy(c => c.cli_nome).ToList();
                //Atribuindo ao Picker
                dpCliRef.ItemsSource = tbCliente;
                dpCliRef.ItemDisplayBinding = new Binding("cli_detalhe_sep");
                dpCliRef.SelectedIndex = 0;

                // Kept in fields only, with no picker bound to them in this method.
                tbOperFatF = cn.Table<ZenroRix.Models.OperFatF>().Where(c => c.opfp_opft_emp_id == App.EMP.emp_id).OrderBy(c => c.opfp_fpg_id).ToList();
                tbOperFatTP = cn.Table<OperFatTP>().Where(c => c.optp_opft_emp_id == App.EMP.emp_id).OrderBy(c => c.optp_tprz_id).ToList();

                tbFormaPgto = cn.Table<FormaPgto>().Where(f => f.fpg_emp_id == App.EMP.emp_id).OrderBy(f => f.fpg_id).ToList();
                pedf_fpg_id.ItemsSource = tbFormaPgto;
                pedf_fpg_id.ItemDisplayBinding = new Binding("fpg_descr");

                tbCondVcto = cn.Table<ZenroRix.Models.CondVcto>().Where(c => c.cvto_emp_id == App.EMP.emp_id).OrderBy(c => c.cvto_descr).ToList();
                pedf_cvto_id.ItemsSource = tbCondVcto;
                pedf_cvto_id.ItemDisplayBinding = new Binding("cvto_descr");

                tbCondVctoF = cn.Table<ZenroRix.Models.CondVctoF>().Where(c => c.cvfp_cvto_emp_id == App.EMP.emp_id).OrderBy(c => c.cvfp_cvto_id).ToList();
                // Filtered by both the company and the current client's network (cli_rede_id), so
                // the rules depend on which client is loaded.
                tbRedeRegra = cn.Table<RedeRegra>().Where(c => c.redr_rede_emp_id == App.EMP.emp_id).Where(c => c.redr_rede_id == App.CLI.cli_rede_id).OrderBy(c => c.redr_cvto_id).ToList();

                List<ZenroRix.Models.TabPreco> _lista = cn.Table<ZenroRix.Models.TabPreco>().Where(t => t.tprc_emp_id == App.EMP.emp_id).OrderBy(t => t.tprc_id).ToList();
                pedf_tprc_id.ItemsSource = _lista;
                pedf_tprc_id.ItemDisplayBinding = new Binding("tprc_descr");
                //Tabela de Prazo (se estiver vazia, cria um prazo padrão):
                tbTabPrazo = cn.Table<ZenroRix.Models.TabPrazo>().Where(t => t.tprz_emp_id == App.EMP.emp_id).OrderBy(t => t.tprz_id).ToList();
                // A company with no payment terms gets an in-memory default (id 1, 100 as maximum
                // discount, flag "S"). It is added only to the list, not to the database. This
                // keeps dpPrazo from being empty, so PosicionaPrazo and the cast when the snapshot
                // is built always find a selected item.
                if (tbTabPrazo.Count == 0)
                {
                    TabPrazo objPrazo = new TabPrazo();
                    objPrazo.tprz_fpg_emp_id = App.EMP.emp_id;
                    objPrazo.tprz_id = 1;
                    objPrazo.tprz_descr = "PRAZO DEFAULT";
                    objPrazo.tprz_pc_desc_max = 100;
                    objPrazo.tprz_flg_def = "S";
                    tbTabPrazo.Add(objPrazo);
                }
                //Picker
                dpPrazo.ItemsSource = tbTabPrazo;
                dpPrazo.ItemDisplayBinding = new Binding("tprz_descr");

                // These generic tables are filtered by tb_tipo only, not by company.
                tbMotvTroca = cn.Table<ZenroRix.Models.TabGen>().Where(m => m.tb_tipo == "MOTV_TROCA").OrderBy(o => o.tb_descr).ToList();
                tbMotvRota = cn.Table<ZenroRix.Models.TabGen>().Where(m => m.tb_tipo == "MOTV_ROTA").OrderBy(o => o.tb_descr).ToList();

                tbLinProd = cn.Table<LinProd>().Where(m => m.lin_emp_id == App.EMP.emp_id).OrderBy(o => o.lin_descr).ToList();
                // The "-- TODAS --" entry has lin_id 0 and sits at index 0. Get_PROD treats a
                // lin_id of 0 as "no line filter".
                tbLinProd.Insert(0, new LinProd() { lin_id = 0, lin_descr = "-- TODAS --" });
                dpLin.ItemsSource = tbLinProd;
                dpLin.ItemDisplayBinding = new Binding("lin_descr");

                List<TabFreteLoc> tbCidade = cn.Table<TabFreteLoc>().Where(t => t.tflo_tfre_emp_id == App.EMP.emp_id).OrderBy(t => t.tflo_cidade).ToList();
                pedf_cidade.ItemsSource = tbCidade;
                pedf_cidade.ItemDisplayBinding = new Binding("tflo_cidade");
            }
        }
        catch (Exception ex)
        {
            // Failures are only written to the console. Pickers filled before the failing query
            // keep their items, and the remaining pickers stay unfilled.
            Console.WriteLine(ex);
        }
    }
    /// <summary>
    /// Builds a parameterized SELECT over TabPrecoP joined to Produto, so each row carries the
    /// price from the given price table. It narrows the rows by the search box and the selected
    /// line, then binds the result to lstPROD.
    /// </summary>
    public void Get_PROD(string _tprc_id)
    {
        try
        {
            // Spaces become SQL wildcards. "CAF PO" turns into "CAF%PO" and, after wrapping at the
            // LIKE step, "%CAF%PO%". That matches both words in that order with anything between
            // them.
            string sPesq = Funcoes.Get_Str(edPROD_DESCR.Text).Replace(" ", "%");
            int lin_id = 0;
            if (dpLin.SelectedItem != null)
            {
                lin_id = (dpLin.SelectedItem as LinProd).lin_id;
            }
            using (SQLite.SQLiteConnection cn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
            {
                List<object> lstParam = new List<object>();
                StringBuilder sql = new StringBuilder();
                sql.Clear();
                sql.AppendLine("SELECT");
                sql.AppendLine("     p.prod_id");
                sql.AppendLine("    ,p.prod_descr");
                sql.AppendLine("    ,p.prod_descr_com");
                sql.AppendLine("    ,p.prod_abrev");
                sql.AppendLine("    ,p.prod_und_vda");
                sql.AppendLine("    ,p.prod_lin_id");
                sql.AppendLine("    ,p.prod_grp_id");
                sql.AppendLine("    ,p.prod_saldo");
                sql.AppendLine("    ,p.prod_fator_cx");
                sql.AppendLine("    ,p.prod_peso_liq");
                sql.AppendLine("    ,p.prod_peso_brt");
                sql.AppendLine("    ,p.prod_flg_fl");
                sql.AppendLine("    ,p.prod_flg_promo");
                sql.AppendLine("    ,p.prod_flg_qualif");
                sql.AppendLine("    ,p.flag_cor");
                sql.AppendLine("    ,p.prod_cor_id");
                sql.AppendLine("    ,p.flag_cor_promo");
                sql.AppendLine("    ,p.flag_cor_qualif");
                sql.AppendLine("    ,t.tprc_prc_vda      as prod_preco_tprc");
                sql.AppendLine("    ,t.tprc_flg_promocao as prod_flg_promocao");
                sql.AppendLine("FROM");
                sql.AppendLine("      TabPrecoP t");
                sql.AppendLine("Inner Join Produto p on p.prod_emp_id = t.tprc_prod_emp_id and p.prod_id = t.tprc_prod_id");
                sql.AppendLine("WHERE");
                sql.AppendLine($"    tprc_tprc_emp_id = {App.EMP.emp_id}");
                sql.AppendLine("And tprc_tprc_id     = ?");
                // Parameters are added in the same order as the "?" placeholders appear in the
                // SQL. Each branch below must keep these two in step.
                lstParam.Add(_tprc_id);
                if (!Funcoes.Vazio(sPesq))
                {
                    // A numeric search is treated as a product code and compared exactly with
                    // prod_id instead of with LIKE. For example, "123" finds only product 123.
                    if (Funcoes.IsNumeric(sPesq))
                    {
                        sql.AppendLine("And prod_id = ?");
                        lstParam.Add(sPesq);
                    }
                    else
                    {
                        string sLike = $"%{sPesq.Trim().ToUpper()}%";
                        // When sREGRA_ABREV is "S", the first column searched is the abbreviation
                        // instead of the description. Either branch has three placeholders, which
                        // is why sLike is added three times.
                        if (sREGRA_ABREV == "S")
                        {
                            sql.AppendLine("And (  (prod_abrev     like ?)");
                            sql.AppendLine("    Or (prod_descr_com like ?)");
                            sql.AppendLine("    Or (prod_id_org    like ?)");
                            sql.AppendLine("    )");
                        }
                        else
                        {
                            sql.AppendLine("And (  (prod_descr     like ?)");
                            sql.AppendLine("    Or (prod_descr_com like ?)");
                            sql.AppendLine("    Or (prod_id_org    like ?)");
                            sql.AppendLine("    )");
                        }
                        lstParam.Add(sLike);
                        lstParam.Add(sLike);
                        lstParam.Add(sLike);
                    }
                }
                if (lin_id > 0)
                {
                    sql.AppendLine($"And prod_lin_id = {lin_id}");
                }
                sql.AppendLine("ORDER BY prod_descr");
                // sqlite-net maps result columns to Produto properties by name. That is why the
                // price columns are aliased to prod_preco_tprc and prod_flg_promocao.
                var TPRODUTO = cn.Query<ZenroRix.Models.Produto>(sql.ToString(), lstParam.ToArray());
                lstPROD.ItemsSource = TPRODUTO;
                // The app-wide current product is reset to an empty instance after every search.
                App.ProdutoApp = new ZenroRix.Models.Produto();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }
    /// <summary>
    /// Editing fills every header control from App.PEDF, applies the client rules, stores the
    /// snapshot and loads the items. Both editing and new orders then go on to GPS capture, the
    /// payment-condition rule and the highlight colours. Any exception is shown to the user through
    /// Funcoes.Aviso.
    /// </summary>
    public async Task Get_PEDF()
    {
        try
        {
            //Inicializando variáveis
            _lat = 0; _lng = 0;

            //EDIÇÃO PEDIDO
            if (App.PEDF.pedf_id > 0)
            {
                //CABEÇALHO
                pedf_id.Text = App.PEDF.pedf_id.ToString("000000");
                pedf_cli_nome.Text = App.CLI.cli_fantasia;
                // The stored dates are strings parsed with the current culture. A value that
                // cannot be parsed throws and ends the whole load in the catch block.
                pedf_dta_emis.Date = DateTime.Parse(App.PEDF.pedf_dta_emis);
                pedf_obs.Text = App.PEDF.pedf_obs;
                pedf_obs_nf.Text = App.PEDF.pedf_obs_nf;
                pedf_obs_entr.Text = App.PEDF.pedf_obs_entr;
                pedf_dta_entr.Date = DateTime.Parse(App.PEDF.pedf_dta_entr);
                pedf_oc_id.Text = App.PEDF.pedf_oc_id;
                pedf_token.Text = App.PEDF._token_ret;
                // Pads the number to six digits, so 42 becomes "000042".
                pedf_pedf_id.Text = App.PEDF.pedf_pedf_id.ToString("000000");
                pedf_id_int.Text = App.PEDF.pedf_id_int;
                pedf_msg_int.Text = App.PEDF.pedf_msg_int;
                //Combos
                Funcoes.PosicionaPicker(pedf_fil_id, App.PEDF.pedf_fil_nome);
                Funcoes.PosicionaPicker(pedf_vend_id, App.PEDF.pedf_vend_descr);
                Funcoes.PosicionaPicker(pedf_opft_id, App.PEDF.pedf_opft_descr);
                Funcoes.PosicionaPicker(pedf_tprc_id, App.PEDF.pedf_tprc_descr);
                Funcoes.PosicionaPicker(pedf_fpg_id, App.PEDF.pedf_fpg_descr);
                Funcoes.PosicionaPicker(pedf_cvto_id, App.PEDF.pedf_cvto_descr);

                //Se a operação for de venda
                if (App.PEDF.pedf_opft_flg_vda == "S")
                {
                    GET_PEDF_VDA(App.PEDF.pedf_opft_id);
                    // The sales-reference section is shown only when the sales-control picker has
                    // items after GET_PEDF_VDA.
                    slVdaRef.IsVisible = (pedf_nr_ctrl_vda.Items.Count > 0);
                }
                else
                    slVdaRef.IsVisible = false;

                //Se for lançamento de referência
                if (App.PEDF.pedf_cli_ref_id != 0)
                {
                    slCliRef.IsVisible = true;
                    PosicionaCliRef(App.PEDF.pedf_cli_ref_id.ToString());
                }
                else
                {
                    this.slCliRef.IsVisible = false;
                }

                //Regras de bloqueio associadas a cliente
                if (this.sREGRA_VEND == "1") { pedf_vend_id.IsEnabled = true; };
                if (this.sREGRA_VEND == "2") { pedf_vend_id.IsEnabled = true; };
                if (this.sREGRA_VEND == "3") { pedf_vend_id.IsEnabled = false; };

                //Tabela de Preço
                fraCidade.IsVisible = false;
                // Rule "3" locks the price table, unless the client is flagged cli_flg_constr "S".
                // In that case the table is unlocked and the city frame is shown.
                if (this.sREGRA_TPRC == "3") { pedf_tprc_id.IsEnabled = false; };
                if (this.sREGRA_TPRC == "3" && Funcoes.Get_Str(App.CLI.cli_flg_constr) == "S")
                {
                    pedf_tprc_id.IsEnabled = true;
                    Funcoes.PosicionaPicker(pedf_cidade, App.PEDF.pedf_cidade);
                    fraCidade.IsVisible = true;
                }

                //Preço
                if (this.sREGRA_PRECO == "2") { pedi_vlr_unit.IsEnabled = false; };

                //Tipo de Frete
                ObterTipoFrete();

                //Prazo          
                fraFrete.IsVisible = false;
                // The payment term is preselected by id, and its frame is shown only when
                // sREGRA_PRAZO is "2".
                dpPrazo.IsEnabled = true;
                PosicionaPrazo(App.PEDF.pedf_flg_prazo);
                fraPrazo.IsVisible = (Funcoes.Get_Str(sREGRA_PRAZO) == "2");
                pedf_flg_frete.IsEnabled = false;
                lbFrete.Text = "Frete CIF";
                // Each label is first set to its off text and replaced only when the toggle is on.
                pedf_flg_frete.IsToggled = (App.PEDF.pedf_flg_frete == "S");
                if (pedf_flg_frete.IsToggled) { lbFrete.Text = "Frete FOB"; };
                pedf_tipo_frete.IsEnabled = false;
                lbTipoFrete.Text = "Frota PRÓPRIA";
                // A pedf_tipo_frete of 1 means own fleet, and any other value turns the toggle on.
                // For example, 2 shows "Frota TERCEIROS".
                pedf_tipo_frete.IsToggled = !(App.PEDF.pedf_tipo_frete == 1);
                if (pedf_tipo_frete.IsToggled) { lbTipoFrete.Text = "Frota TERCEIROS"; };
                lbRetira.Text = "Retira NÃO";
                pedf_flg_retira.IsEnabled = false;
                pedf_flg_retira.IsToggled = (App.PEDF.pedf_flg_retira == "S");
                if (pedf_flg_retira.IsToggled) { lbRetira.Text = "Retira SIM"; };
                Funcoes.PosicionaPicker(pedf_tfre_id, App.PEDF.pedf_tfre_descr);
                Funcoes.PosicionaPicker(pedf_tra_id, App.PEDF.pedf_tra_descr);
                //Regras associadas ao Cliente, para bloqueio:
                if (sREGRA_FRETE == "2" || sREGRA_FRETE == "3")
                {
                    // Rules "2" and "3" show the freight frame and unlock all three freight
                    // toggles. Otherwise they stay locked, as set above.
                    fraFrete.IsVisible = true;
                    pedf_flg_frete.IsEnabled = true;
                    pedf_tipo_frete.IsEnabled = true;
                    pedf_flg_retira.IsEnabled = true;
                }

                //HASH PARA ALTERAÇÕES
                objHASH_ALT.pedf_tprc_id = App.PEDF.pedf_tprc_id;
                objHASH_ALT.pedf_cidade = App.PEDF.pedf_cidade;
                // Takes the id from the selected payment term, not from App.PEDF. When no item
                // matched, this holds the id of the first item.
                objHASH_ALT.pedf_flg_prazo = (dpPrazo.SelectedItem as TabPrazo).tprz_id.ToString();
                objHASH_ALT.pedf_flg_frete = App.PEDF.pedf_flg_frete;
                objHASH_ALT.pedf_tipo_frete = App.PEDF.pedf_tipo_frete;
                objHASH_ALT.pedf_flg_retira = App.PEDF.pedf_flg_retira;

                //ÍTENS
                Get_PEDI();
            }
            //INCLUSÃO
            else
            {
                //NOVO CABEÇALHO
                await New_PEDF();
            }

            //Gravar Geo
            if (this.sREGRA_GEO_PEDF == "S")
            {
                // The position is recorded only on Android and iOS. On those platforms a false
                // result from GravarPosicaoGPS asks the user to enable GPS.
                if (Device.RuntimePlatform == "Android" || Device.RuntimePlatform == "iOS")
                {
                    if (!await GravarPosicaoGPS()) { await Funcoes.Mensagem("*** HABILITE O GPS DO DISPOSITIVO ***", "ATENÇÃO"); }
                }
            }

            //Condição de pagamento (montagem automática)
            if (pedf_fpg_id.SelectedItem != null)
            {
                //Verificando Forma de Pagamento
                Int32 iFpg = (pedf_fpg_id.SelectedItem as ZenroRix.Models.FormaPgto).fpg_id;
                //Pesquisando Forma x Condição
                REGRA_FORMA_CVTO(iFpg);
            }

            //Destaque visual para edição de pedido(pedido Rosa)
            if (lPedidoEspecial)
            {
                // The background comes from the hex code stored in pedf_margem_cor, and the text
                // is set to white for contrast.
                pedf_vlr_tot.BackgroundColor = Color.FromHex(App.PEDF.pedf_margem_cor);
                pedf_peso_tot_i.BackgroundColor = Color.FromHex(App.PEDF.pedf_margem_cor);
                pedf_vlr_tot_i.BackgroundColor = Color.FromHex(App.PEDF.pedf_margem_cor);
                pedf_vlr_tot.TextColor = Color.Parse("White");
                pedf_peso_tot_i.TextColor = Color.Parse("White");
                pedf_vlr_tot_i.TextColor = Color.Parse("White");
            }
        }
        catch (Exception ex)
        {
            // Errors are shown to the user instead of being rethrown, so callers that await this
            // method do not see them.
            Funcoes.Aviso(ex.Message);
        }
    }
    /// <summary>
    /// Selects the first term as the fallback, then scans the list for the first tprz_id equal to
    /// the parsed id. With ids 1, 3 and 5 and "3", the index becomes 1. An id that is not in the
    /// list leaves index 0.
    /// </summary>
    private void PosicionaPrazo(string _prazo_id)
    {
        Int32 idx = 0;
        dpPrazo.SelectedIndex = 0;
        foreach (var item in dpPrazo.ItemsSource)
        {
            if ((item as ZenroRix.Models.TabPrazo).tprz_id == Funcoes.Get_Int(_prazo_id))
            {
                dpPrazo.SelectedIndex = idx;
                break;
            }
            idx++;
        }
    }
    /// <summary>
    /// Selects the client whose cli_id matches in the same way. When no client matches, index 0
    /// stays selected, which normally holds the blank "no reference client" entry that Get_COMBOS
    /// sorted to the top.
    /// </summary>
    private void PosicionaCliRef(string _cli_ref_id)
    {
        Int32 idx = 0;
        dpCliRef.SelectedIndex = 0;
        foreach (var item in dpCliRef.ItemsSource)
        {
            if ((item as ZenroRix.Models.Cliente).cli_id == Funcoes.Get_Int(_cli_ref_id))
            {
                dpCliRef.SelectedIndex = idx;
                break;
            }
            idx++;
        }   
    }
}
