/*
 * Computes the totals of the order held in App.PEDF from its item rows, shows them on the page and
 * writes them back to the order. It also validates the page's pickers and saves the order header,
 * and it fills the list of earlier sale orders that a new order can reference. Get_PEDI sets
 * nVLR_TOT_PED, which SALVAR_PEDF checks before closing, so the totals must be computed before a
 * closing save. GET_PEDF_VDA fills pedf_nr_ctrl_vda, and SALVAR_PEDF reads its selected text as
 * the reference number. All three methods read and change the shared App.PEDF, App.CLI and App.EMP
 * objects and report exceptions to the console.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using SQLite;

namespace ZenroRix;

public partial class EditarPedido : TabbedPage
{
    public void Get_PEDI()
    {
        try
        {
            using(SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation, true))
            {
                // The whole PedidoItem table is loaded and then filtered in memory to the rows
                // whose company and order id match App.PEDF.
                List<PedidoItem> itens = conn.Table<PedidoItem>().ToList();
                itens = itens.Where(p => p.pedi_pedf_emp_id == App.PEDF.pedf_emp_id && p.pedi_pedf_id == App.PEDF.pedf_id).ToList();


                // Only the first two characters of the "pedi_order" preference are compared, and
                // the default is "01". "01" sorts by description, "02" by product id and "03" by
                // newest row (_id descending). Any other code keeps the table order, and a value
                // shorter than two characters makes Substring throw into the catch, so no totals
                // are set.
                string ordem = Preferences.Get("pedi_order", "01");
                if (ordem.Substring(0, 2) == "01") {
                    itens = itens.OrderBy(o => o.pedi_prod_descr).ToList();
                }
                if (ordem.Substring(0,2) == "02") {
                    itens = itens.OrderBy(o => o.pedi_prod_id).ToList();
                }
                if (ordem.Substring(0, 2) == "03") {
                    itens = itens.OrderByDescending(o => o._id).ToList();
                }
            
                // _flag is cleared on every item before the list is bound to lstPEDI.
                foreach (PedidoItem _i in itens)
                {
                    _i._flag = false;
                }

                lstPEDI.ItemsSource = itens;

                // Merchandise and freight are per-unit values times quantity, while SUFRAMA is
                // summed as stored per item and then subtracted. Example: one item with qty 10,
                // unit 5.00, freight 0.50 and suframa 3.00 gives merc 50.00, freight 5.00 and an
                // order total of 52.00.
                nVLR_TOT_MERC = itens.Sum(t => t.pedi_qtde * t.pedi_vlr_unit);
                nVLR_TOT_FRETE = itens.Sum(t => t.pedi_qtde * t.pedi_vlr_frete);
                nVLR_TOT_SUFRAMA = itens.Sum(t => t.pedi_vlr_suframa);
                nVLR_TOT_PED = (nVLR_TOT_MERC + nVLR_TOT_FRETE) - nVLR_TOT_SUFRAMA;
                nVLR_TOT_DESC = itens.Sum(t => t.pedi_qtde * t.pedi_vlr_desc);
                // The volume is the sum of the quantities. nTOT_PESO is reset because the loop
                // below adds to it.
                nTOT_VOL = itens.Sum(t => t.pedi_qtde);
                nTOT_PESO = 0;
                double nVLR_TOT_MIX = 0;
                double nVLR_TOT_ENT = 0;
                double nTOT_PESO_BRT = 0;
                double nTOT_PESO_LIQ = 0;

                // For each item a new connection looks up its product by company and id. An item
                // with no product adds nothing to the weights or to the mix and entry values.
                // Qualification "2" adds the item value to mix and "3" adds it to entry. The gross
                // weight is added to both nTOT_PESO_BRT and nTOT_PESO.
                foreach (PedidoItem _i in itens)
                {
                    using (SQLiteConnection conn2 = new SQLiteConnection(App.DatabaseLocation, true))
                    {
                        Produto objProd = conn2.Table<Produto>().Where(p => p.prod_emp_id == _i.pedi_prod_emp_id && p.prod_id == _i.pedi_prod_id).FirstOrDefault();
                        if(objProd != null)
                        {
                            if (objProd.prod_flg_qualif == "2")
                            {
                                nVLR_TOT_MIX += _i.pedi_vlr_item;
                            }
                            if (objProd.prod_flg_qualif == "3")
                            {
                                nVLR_TOT_ENT += _i.pedi_vlr_item;
                            }

                            nTOT_PESO_BRT += objProd.prod_peso_brt * _i.pedi_qtde;
                            nTOT_PESO += objProd.prod_peso_brt * _i.pedi_qtde;
                            nTOT_PESO_LIQ += objProd.prod_peso_liq * _i.pedi_qtde;
                        }
                    }
                }

                // The percentages are only recomputed when the order total is positive; otherwise
                // nPC_MIX and nPC_ENT keep the values they held before. Example: a mix value of
                // 13.00 in a 52.00 order gives 25.00%.
                if (nVLR_TOT_PED > 0)
                {
                    nPC_MIX = (nVLR_TOT_MIX * 100) / nVLR_TOT_PED;
                }

                if (nVLR_TOT_PED > 0)
                {
                    nPC_ENT = (nVLR_TOT_ENT * 100) / nVLR_TOT_PED;
                }

                if (nTOT_PESO_LIQ > 0)
                {
                    // The average price is the order total minus freight, per unit of net weight.
                    // Example: (52.00 - 5.00) / 20 kg = 2.35. With no net weight the previous
                    // value stays.
                    nPRECO_MEDIO = ((nVLR_TOT_PED - nVLR_TOT_FRETE) / nTOT_PESO_LIQ);
                }
                // nVLR_FRETE is the quantity times the table price without freight, summed over
                // the items. The average discount is the absolute value of (merc / that - 1) *
                // 100, rounded to 2 places. Example: qty 10, tprc 6.00 and freight 0.50 give
                // 55.00, and 50.00 / 55.00 - 1 = -0.0909, so the result is 9.09%.
                double nVLR_FRETE = itens.Sum(t => t.pedi_qtde * (t.pedi_vlr_tprc - t.pedi_vlr_frete));
               
                if (nVLR_FRETE > 0)
                {
                    nVLR_TOT_DESC_MEDIO = Math.Abs(Math.Round(((nVLR_TOT_MERC / nVLR_FRETE - 1) * 100), 2));
                }

        
                // These formats always show at least one integer digit and a fixed number of
                // decimals, using the current culture's separators.
                pedf_vlr_merc.Text = "R$ " + nVLR_TOT_MERC.ToString("###,###,##0.00");
                pedf_vlr_frete.Text = "R$ " + nVLR_TOT_FRETE.ToString("###,###,##0.00");
                pedf_vlr_tot.Text = "R$ " + nVLR_TOT_PED.ToString("###,###,##0.00");
                pedf_peso_liq.Text = nTOT_PESO_LIQ.ToString("###,###,##0.000");
                pedf_peso_brt.Text = nTOT_PESO_BRT.ToString("###,###,##0.000");
                pedf_vlr_desc_medio.Text = nVLR_TOT_DESC_MEDIO.ToString("###,###,##0.00") + "%";
                pedf_peso_tot_i.Text = "PESO " + nTOT_PESO.ToString("###,###,##0.000") + " Kg";

                pedf_vlr_tot_i.Text = "TOTAL R$ " + nVLR_TOT_PED.ToString("###,###,##0.00");
                pedf_pc_mix.Text = nPC_MIX.ToString("#0.00") + "%";
                pedf_pc_ent.Text = nPC_ENT.ToString("#0.00") + "%";
                pedf_preco_medio.Text = "R$ " + nPRECO_MEDIO.ToString("#0.00");


                // Mix turns red when it is below the nPC_MIX_QUAL threshold, but entry turns red
                // when it is above nPC_ITEM_ENTR, so the two checks point in opposite directions.
                if (nPC_MIX < nPC_MIX_QUAL)
                {
                    pedf_pc_mix.TextColor = Color.Parse("Red");
                }
                else
                {
                    pedf_pc_mix.TextColor = Color.Parse("ForestGreen");
                }

                if (nPC_ENT > nPC_ITEM_ENTR)
                {
                    pedf_pc_ent.TextColor = Color.Parse("Red");
                } else
                {
                    pedf_pc_ent.TextColor = Color.Parse("ForestGreen");
                }

                // The totals are copied into App.PEDF and saved with DB.Update each time the items
                // load, so the header follows the item rows. Freight is only overwritten when the
                // simulated freight is positive.
                App.PEDF.pedf_vlr_tot = nVLR_TOT_PED;
                App.PEDF.pedf_peso_tot = nTOT_PESO;
                if (nVLR_TOT_FRETE_SIM > 0)
                {
                    App.PEDF.pedf_vlr_frete = nVLR_TOT_FRETE_SIM;
                }

                App.PEDF.pedf_vlr_desc = nVLR_TOT_DESC;
                App.PEDF.pedf_vol_tot = nTOT_VOL;
                DB.Update(ref App.PEDF);
            }
        } catch (Exception x) {
            // The error is printed and swallowed, so any labels and fields already set keep their
            // new values.
            Console.WriteLine(x);
        }

    }

    /// <summary>
    /// SALVAR_PEDF returns the result of DB.Insert for a new order. For an existing order it
    /// returns lClose, whatever DB.Update did. The checks run in order and stop at the first
    /// failure with a message and false. A zero order is blocked only when closing.
    /// </summary>
    private async Task<bool> SALVAR_PEDF(bool lClose)
    {
        bool lSave = false;

        try
        {
            //-- SE PEDIDO FOR <= 0, RETORNAR MENSAGEM 
            if(nVLR_TOT_PED <= 0 &&  lClose == true) {
                await Funcoes.Mensagem("OPERAÇÃO INVÁLIDA. PEDIDO ZERADO OU SEM ITENS", "ATENÇÃO");
                return false; 
            }

            if (pedf_fpg_id.SelectedItem == null) {
                await Funcoes.Mensagem("FORMAS DE PAGAMENTO INDISPONÍVEIS !!!", "ATENÇÃO");
                return false;
            }
            if (pedf_cvto_id.SelectedItem == null) {
                await Funcoes.Mensagem("CONDIÇÕES DE VENCIMENTO INDISPONÍVEIS !!!", "ATENÇÃO");
                return false;
            }

            // Only the date parts are compared, so a delivery on the issue day is accepted.
            if (pedf_dta_entr.Date < pedf_dta_emis.Date) {
                await Funcoes.Mensagem("INFORME DATA DE ENTREGA MAIOR QUE DATA DE EMISSÃO!!!", "ATENÇÃO");
                return false;
            }

            bool lInclusao = false;

            //-- FILIAL 
            int fil_id = (pedf_fil_id.SelectedItem as Filial).fil_id;
            string fil_nome = (pedf_fil_id.SelectedItem as Filial).fil_nome;
            //-- VENDEDOR 
            string vend_id = (pedf_vend_id.SelectedItem as EstrCom).ec_id.ToString();
            string vend_descr = (pedf_vend_id.SelectedItem as EstrCom).ec_descr;
            //-- OPERAÇÃO FISCAL 
            string opft_id = (pedf_opft_id.SelectedItem as OperFat).opft_id.ToString();
            string opft_tipo_fat = (pedf_opft_id.SelectedItem as OperFat).opft_tipo_fat.ToString();
            string opft_flg_vda = (pedf_opft_id.SelectedItem as OperFat).opft_flg_vda.ToString();
            string opft_descr = (pedf_opft_id.SelectedItem as OperFat).opft_descr;
            //-- PEDIDO DE VENDA DE REFERÊNCIA 
            string nr_ctrl_vda = "";
            if (pedf_nr_ctrl_vda.SelectedItem != null)
            {
                // The reference is the first eight characters of the picker text, which
                // GET_PEDF_VDA starts with the order's _token_org.
                nr_ctrl_vda = pedf_nr_ctrl_vda.SelectedItem.ToString().Substring(0, 8);
            }
            //-- TABELA DE PREÇO 
            string tprc_id = (pedf_tprc_id.SelectedItem as TabPreco).tprc_id.ToString();
            string tprc_descr = (pedf_tprc_id.SelectedItem as TabPreco).tprc_descr;
            //-- CONDIÇÃO DE PAGAMENTO 
            string fpg_id = (pedf_fpg_id.SelectedItem as FormaPgto).fpg_id.ToString();
            string fpg_descr = (pedf_fpg_id.SelectedItem as FormaPgto).fpg_descr;
            //-- CONDIÇÃO DE VENCIMENTO
            string cvto_id = (pedf_cvto_id.SelectedItem as CondVcto).cvto_id.ToString();
            string cvto_descr = (pedf_cvto_id.SelectedItem as CondVcto).cvto_descr;
            //-- TRANSPORTADORA 
            string tra_id = (pedf_tra_id.SelectedItem as Transp).tra_id.ToString();
            string tra_descr = (pedf_tra_id.SelectedItem as Transp).tra_descr;
            //-- TIPO DE FRETE 
            int tfre_id = (pedf_tfre_id.SelectedItem as TipoFrete).tfre_id;
            string tfre_descr = (pedf_tfre_id.SelectedItem as TipoFrete).tfre_descr;

            // A bonus order (type "2") needs a reference only when sREGRA_BON is "2". Exchange
            // ("18") and complementary ("20") orders need one whenever opft_flg_vda is "S".
            if (opft_tipo_fat == "2" && opft_flg_vda == "S" && nr_ctrl_vda == "" && sREGRA_BON == "2")
            {
                await Funcoes.Mensagem("*** PEDIDO DE BONIFICAÇÃO SEM REFERÊNCIA DO PEDIDO DE VENDA ***", "ATENÇÃO");
                return false;
            }
            if (opft_tipo_fat == "18" && opft_flg_vda == "S" && nr_ctrl_vda == "")
            {
                await Funcoes.Mensagem("*** PEDIDO DE TROCA SEM REFERÊNCIA DO PEDIDO DE VENDA ***", "ATENÇÃO");
                return false;
            }
            if (opft_tipo_fat == "20" && opft_flg_vda == "S" && nr_ctrl_vda == "")
            {
                await Funcoes.Mensagem("*** PEDIDO DE VENDA COMPLEMENTAR SEM REFERÊNCIA DO PEDIDO DE VENDA ***", "ATENÇÃO");
                return false;
            }

            //-- MOTIVO DE PEDIDO FORA DE ROTA 
            int motv_id_rota = 0;
            // The off-route reason is required only when its section is visible and the order is
            // being closed. A missing selection or a tb_id of zero or less counts as no reason.
            if (slMOTV_ROTA.IsVisible == true && lClose == true)
            {
                if (pedf_motv_id_rota.SelectedItem != null)
                {
                    motv_id_rota = (pedf_motv_id_rota.SelectedItem as TabGen).tb_id;
                }
                if (motv_id_rota <= 0)
                {
                    await Funcoes.Mensagem("INFORME MOTIVO PARA PEDIDO FORA DE ROTA !!!", "ATENÇÃO");
                    return false;
                }
            }

            //-- CLIENTE REMESSA 
            int cli_ref_id = 0;
            // Type "21" orders must name a remittance client; any other type keeps cli_ref_id at
            // 0.
            if (opft_tipo_fat == "21" && dpCliRef.SelectedItem != null)
            {
                cli_ref_id = (dpCliRef.SelectedItem as Cliente).cli_id;
            }
            if (opft_tipo_fat == "21" && cli_ref_id == 0)
            {
                await Funcoes.Mensagem("*** PEDIDO DE VENDA POR CONTA E ORDEM SEM REFERÊNCIA DO CLIENTE REMESSA ***", "ATENÇÃO");
                return false;
            }

            //-- INCLUINDO / ALTERANDO PEDIDO
            int nPedVda = Funcoes.Get_Int(App.PEDF.pedf_id);
            if (nPedVda > 0)
            {
                lInclusao = false;
                if (App.PEDF.pedf_situacao != "P")
                {
                    await Funcoes.Mensagem("ALTERAÇÃO INVÁLIDA. PEDIDO JÁ INTEGRADO", "ATENÇÃO");
                    return false;
                }
            }
            else
            {
                lInclusao = true;
                using (SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation, true))
                {
                    if (conn.Table<Pedido>().Count() > 0)
                    {
                        nPedVda = Funcoes.Get_Int(conn.Table<Pedido>().Max(x => x.pedf_id));
                    }
                    nPedVda += 1;
                }
            }

            // The token is created only once, so later saves of the same order keep it.
            if (Funcoes.Vazio(App.PEDF._token_org))
            {
                App.PEDF._token_org = Funcoes.GerarToken(8); //--TOKEN EXCLUSIVO DEVE SER GERADO PELO CLIENTE
            }

            string sCustomFields = OBTER_CUSTOM_FIELDS();

            App.PEDF.pedf_app_ver = App.Versao;
            App.PEDF.pedf_imei = App.Device_IMEI;
            App.PEDF.pedf_emp_id = App.EMP.emp_id;
            App.PEDF.pedf_id = nPedVda;                  //-- NUMERO DO PEDIDO 
            App.PEDF.pedf_cli_emp_id = App.EMP.emp_id;
            App.PEDF.pedf_cli_id = App.CLI.cli_id;      //-- CLIENTE QUE ESTÁ SENDO USADO ATUALMENTE 
            // The CNPJ is used, or the CPF when the CNPJ is empty.
            string sCli_Cnpj = App.CLI.cli_cnpj;
            if (Funcoes.Vazio(sCli_Cnpj)) {
                sCli_Cnpj = App.CLI.cli_cpf;
            }
            App.PEDF.pedf_cli_cnpj = sCli_Cnpj;//--CNPJ DO CLIENTE 
            App.PEDF.pedf_cli_fant = App.CLI.cli_fantasia; //-- FANTASIA DO CLIENTE 
            App.PEDF.pedf_cli_nome = App.CLI.cli_nome;     //-- NOME DO CLIENTE
          
            // City and UF default to the client's and are replaced by the freight location only
            // when that frame is visible and has a selection.
            string _cidade = App.CLI.cli_cidade;
            string _uf = App.CLI.cli_uf;
            if (fraCidade.IsVisible == true && pedf_cidade.SelectedItem != null)
            {
                _cidade = (pedf_cidade.SelectedItem as TabFreteLoc).tflo_cidade;
                _uf = (pedf_cidade.SelectedItem as TabFreteLoc).tflo_uf;
            }
            App.PEDF.pedf_cidade = _cidade;                   // Cidade  do Pedido de Venda
            App.PEDF.pedf_uf = _uf;                           // UF      do Pedido de Venda

            App.PEDF.pedf_fil_id = Funcoes.Get_Int(fil_id);         //-- FILIAL DO PEDIDO
            App.PEDF.pedf_fil_nome = fil_nome;        //-- DESCRIÇÃO DA FILIAL DO PEDIDO
            App.PEDF.pedf_vend_emp_id = App.EMP.emp_id;
            App.PEDF.pedf_vend_id = Funcoes.Get_Int(vend_id);     //-- VENDEDOR DO PEDIDO
            App.PEDF.pedf_vend_descr = vend_descr;   //-- DESCRIÇÃO DO VENDEDOR DO PEDIDO
            App.PEDF.pedf_opft_emp_id = App.EMP.emp_id;
            App.PEDF.pedf_opft_id = Funcoes.Get_Int(opft_id);    //-- OPERAÇAO FISCAL DO PEDIDO
            App.PEDF.pedf_opft_tipo_fat = Funcoes.Get_Int(opft_tipo_fat); //-- TIPO DE FATURAMENTO DA OPERAÇÃO FISCAL DO PEDIDO
            App.PEDF.pedf_opft_flg_vda = opft_flg_vda;   //-- FLG VENDA DO PEDIDO
            App.PEDF.pedf_opft_descr = opft_descr;    //-- DESCRIÇÃO DA OPERAÇÃO FISCAL DO PEDIDO
            App.PEDF.pedf_tprc_emp_id = App.EMP.emp_id;
            App.PEDF.pedf_tprc_id = Funcoes.Get_Int(tprc_id);    //-- TABELA DE PREÇO DO PEDIDO
            App.PEDF.pedf_tprc_descr = tprc_descr;      //-- DESCRIÇÃO DA TABELA DE PRECO DO PEDIDO
            App.PEDF.pedf_fpg_emp_id = App.EMP.emp_id;
            App.PEDF.pedf_fpg_id = Funcoes.Get_Int(fpg_id);      //-- FORMA DE PAGAMENTO DO PEDIDO
            App.PEDF.pedf_fpg_descr = fpg_descr;     //-- DESCRIÇÃO DA CONDIÇÃO DO PEDIDO
            App.PEDF.pedf_cvto_emp_id = App.EMP.emp_id;
            App.PEDF.pedf_cvto_id = Funcoes.Get_Int(cvto_id);      //-- CONDIÇÃO DE VENCIMENTO DO PEDIDO
            App.PEDF.pedf_cvto_descr = cvto_descr;    //-- DESCRIÇÃO DA CONDIÇÃO
            // Dates are stored as "dd/MM/yyyy" text. The collection and registration stamps are
            // both overwritten with the current time on every save.
            App.PEDF.pedf_dta_emis = Funcoes.Get_Date(pedf_dta_emis.Date, "dd/MM/yyyy");          //-- DATA EMISSAO DO PEDIDO
            App.PEDF.pedf_obs = Funcoes.RemoverAcentuacao(pedf_obs.Text);
            App.PEDF.pedf_obs_nf = Funcoes.RemoverAcentuacao(pedf_obs_nf.Text);
            App.PEDF.pedf_oc_id = pedf_oc_id.Text;
            App.PEDF.pedf_obs_entr = Funcoes.RemoverAcentuacao(pedf_obs_entr.Text);
            App.PEDF.pedf_dta_entr = Funcoes.Get_Date(pedf_dta_entr.Date, "dd/MM/yyyy");       //-- DATA DE ENTREGA
            App.PEDF.pedf_nr_ctrl_vda = nr_ctrl_vda;         //-- NUMERO DE REFERENCIA DE VENDA PARA TROCA OU BONIFICAÇÃO 
            App.PEDF.pedf_lat = _lat;
            App.PEDF.pedf_lng = _lng;
            App.PEDF.pedf_motv_id_rota = motv_id_rota;
            App.PEDF.pedf_usr_id = Funcoes.Get_Int(App.USR.usr_id);
            App.PEDF.pedf_dta_col = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            App.PEDF.pedf_dta_cad = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            App.PEDF.pedf_flg_prazo = (dpPrazo.SelectedItem as TabPrazo).tprz_id.ToString();
            App.PEDF.pedf_cli_ref_id = cli_ref_id;
            App.PEDF.pedf_tfre_id = tfre_id;
            App.PEDF.pedf_tfre_descr = tfre_descr; 

            // The carrier fields are written the same way in both branches; only pedf_flg_frete
            // differs.
            if (pedf_flg_frete.IsToggled == true)
            {
                App.PEDF.pedf_flg_frete = "S";
                App.PEDF.pedf_tra_emp_id = App.EMP.emp_id;
                App.PEDF.pedf_tra_id = Funcoes.Get_Int(tra_id); //-- ID DA TRANSPORTADORA
                App.PEDF.pedf_tra_descr = tra_descr;             //-- DESCRIÇÃO DA TRANSPORTADORA 
            }else{
                App.PEDF.pedf_flg_frete = "N";
                App.PEDF.pedf_tra_emp_id = App.EMP.emp_id;
                App.PEDF.pedf_tra_id = Funcoes.Get_Int(tra_id);
                App.PEDF.pedf_tra_descr = tra_descr;  
            }

            if (pedf_tipo_frete.IsToggled == true)
            {
                App.PEDF.pedf_tipo_frete = 2; //FOB
            }else{
                App.PEDF.pedf_tipo_frete = 1; //CIF
            }

            if (pedf_flg_retira.IsToggled == true)
            {
                App.PEDF.pedf_flg_retira = "S";
            }else{
                App.PEDF.pedf_flg_retira = "N";
            }

            // Only a new order gets its starting flags, default color and special-order flag, so
            // an edit keeps its existing values.
            if (lInclusao == true)
            { 
                App.PEDF.pedf_flg_end = "N";    //-- S OU N  Se vem S não pode alterar somente consultar 
                App.PEDF.pedf_flg_send = "N";   //-- S OU N  Se vem S não pode alterar somente consultar  
                App.PEDF.pedf_margem_cor = "#F5F5F5"; //--cor padrão grid pedido_edit

                App.PEDF.pedf_flg_esp = (lPedidoEspecial == false ? "N" : "S");
            }

            // Closing always marks the order finished. The send flag becomes "S" only when the
            // situation is not "P".
            if(lClose == true)
            {
                if (App.PEDF.pedf_situacao == "P")
                {
                    App.PEDF.pedf_flg_end = "S"; //-- N=NÃO   S=SIM FINALIZADO 
                    App.PEDF.pedf_flg_send = "N"; //-- N=NÃO   S=SIM ENVIAR 
                } else
                {
                    App.PEDF.pedf_flg_end = "S"; //-- N=NÃO   S=SIM FINALIZADO 
                    App.PEDF.pedf_flg_send = "S"; //-- ENVIAR  
                }
            }

            App.PEDF.pedf_flg_fis = App.CLI.cli_flg_fis;
            App.PEDF.pedf_custom_fields = sCustomFields;

            // The insert result decides the return value for a new order.
            if (lInclusao == true)
            {
                lSave = DB.Insert(ref App.PEDF);
            }
            else
            {
                DB.Update(ref App.PEDF);
                lSave = lClose;
            }

            //-- SALVA NO HISTORICO DE ALTERAÇÕES CASO HAJA
            objHASH_ALT.pedf_tprc_id = App.PEDF.pedf_tprc_id;
            objHASH_ALT.pedf_cidade = App.PEDF.pedf_cidade;
            objHASH_ALT.pedf_flg_prazo = App.PEDF.pedf_flg_prazo;
            objHASH_ALT.pedf_flg_frete = App.PEDF.pedf_flg_frete;
            objHASH_ALT.pedf_tipo_frete = App.PEDF.pedf_tipo_frete;
            objHASH_ALT.pedf_flg_retira = App.PEDF.pedf_flg_retira;
        }
        catch (Exception x)
        {
            // The message shows the exception text. lSave is returned as it stood, which is false
            // unless the insert or update step had already finished.
            Console.WriteLine(x);
            await Funcoes.Mensagem("NÃO FOI POSSÍVEL SALVAR O PEDIDO: " + x.Message, "ATENÇÃO");
        }
        return lSave;
    }


    /// <summary>
    /// GET_PEDF_VDA rebuilds the reference picker with the current client's type 1 orders,
    /// excluding the open order, and narrows them further by the operation type of _opft_id.
    /// </summary>
    private void GET_PEDF_VDA(int _opft_id)
    {
        try
        {
            pedf_nr_ctrl_vda.Items.Clear();
            using (SQLiteConnection conn = new SQLiteConnection(App.DatabaseLocation, true))
            {
                // The operation is looked up by company and id; its opft_tipo_fat picks the extra
                // filter below.
                OperFat opft_aux = conn.Table<OperFat>().Where(o => o.opft_emp_id == App.EMP.emp_id && o.opft_id == _opft_id).FirstOrDefault();
                List<Pedido> pedidos = conn.Table<Pedido>().ToList();
                pedidos = pedidos.Where(p => p.pedf_cli_emp_id == App.CLI.cli_emp_id && p.pedf_cli_id == App.CLI.cli_id).ToList();
                pedidos = pedidos.Where(p => p.pedf_opft_tipo_fat == 1).ToList();
                pedidos = pedidos.Where(p => p.pedf_id != App.PEDF.pedf_id).ToList();

                // Type 2 keeps only orders whose issue date text equals today's "dd/MM/yyyy".
                if (opft_aux.opft_tipo_fat == 2)
                {
                    pedidos = pedidos.Where(p => p.pedf_dta_emis == DateTime.Now.ToString("dd/MM/yyyy")).ToList();
                }
                // Type 20 keeps orders whose pedf_flg_int is "5", "7" or "8".
                if (opft_aux.opft_tipo_fat == 20)
                {
                    pedidos = pedidos.Where(p => p.pedf_flg_int == "5" || p.pedf_flg_int == "7" || p.pedf_flg_int == "8").ToList();
                }
                // Type 22 keeps those same orders first, then the single order with the highest
                // pedf_id_int among those with "9", then the single one among those with "10". Any
                // other type gets no extra filter.
                if (opft_aux.opft_tipo_fat == 22)
                {
                    List<Pedido> liberados = pedidos.Where(p => p.pedf_flg_int == "5" || p.pedf_flg_int == "7" || p.pedf_flg_int == "8").ToList();
                    IEnumerable<Pedido> faturados = pedidos.Where(p => p.pedf_flg_int == "9").ToList().OrderByDescending(o => o.pedf_id_int).Take(1);
                    IEnumerable<Pedido> integrados = pedidos.Where(p => p.pedf_flg_int == "10").ToList().OrderByDescending(o => o.pedf_id_int).Take(1);
                    pedidos.Clear();
                    foreach (Pedido pedido in liberados)
                    {
                        pedidos.Add(pedido);
                    }
                    foreach (Pedido pedido in faturados)
                    {
                        pedidos.Add(pedido);
                    }
                    foreach (Pedido pedido in integrados)
                    {
                        pedidos.Add(pedido);
                    }

                }
                foreach (Pedido pedido in pedidos)
                {
                    // Each entry is multi-line text that begins with the order's _token_org,
                    // followed by its number, issue date, volume and total.
                    pedf_nr_ctrl_vda.Items.Add($"{pedido._token_org}\nNr Pedido: {pedido.pedf_pedf_id}\nEmissão{pedido.pedf_dta_emis} \nQtde: {pedido.pedf_vol_tot} Itens\nR$ {pedido.pedf_vlr_tot.ToString("#0.00")}\n");
                }
            }

            // The first entry is preselected whenever the list is not empty.
            if(pedf_nr_ctrl_vda.Items.Count() > 0)
            {
                pedf_nr_ctrl_vda.SelectedIndex = 0;
            }
        }
        catch (Exception x)
        { 
            Console.WriteLine(x); 
        }
    }

}
