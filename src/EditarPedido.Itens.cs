/*
 * Adds, edits, reprices and deletes the lines of the order held in App.PEDF on this page.
 * SALVAR_ITEM checks the chosen product and the operation's edit flag, replaces the unit price
 * with ObterDesconto's value and checks the discount cap. It then hands off to SALVAR_PEDI.
 * SALVAR_PEDI saves the header first if it is new, then applies the situation, bonus, duplicate,
 * quantity, box-fraction, freight, discount, price-floor and stock rules. It inserts or updates
 * the PedidoItem and refreshes the list with Get_PEDI. RECALCULAR_PEDF reprices every line from
 * the price table and the selected term, and EXCLUIR_PEDI removes checked lines. PEDF_TEM_ALT
 * compares header fields with the objHASH_ALT snapshot. All of these share App.PEDF, App.EMP,
 * App.ProdutoApp, the sREGRA_* rule fields and the page controls.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;
using SQLite;

namespace ZenroRix;
public partial class EditarPedido : TabbedPage
{
    /// <summary>
    /// Only a type "2" operation with sale flag "S" is checked. It fails when the client has no
    /// other type-1 order dated today. Every other case, and any exception, returns true.
    /// </summary>
    private bool VER_REGRA_BONIFICACAO(string _tipo_fat, string _flg_vda)
    {
        bool rc = true;
        try
        {
            if (_tipo_fat == "2" && _flg_vda == "S")
            {
                using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
                {
                    // Today's date is formatted as dd/MM/yyyy to match the stored pedf_dta_emis
                    // text. The current order is excluded so it cannot count itself.
                    int pedidos = conexao.Table<Pedido>().ToList()
                        .Where(p => p.pedf_cli_emp_id == App.CLI.cli_emp_id && p.pedf_cli_id == App.CLI.cli_id).ToList()
                        .Where(p => p.pedf_dta_emis  == DateTime.Now.ToString("dd/MM/yyyy")).ToList()
                        .Where(p => p.pedf_opft_tipo_fat == 1).ToList()
                        .Where(p => p.pedf_id != App.PEDF.pedf_id).ToList()
                        .Count();
            
                    if (pedidos == 0)
                    {
                        return false;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
        return rc;
    }

    private async Task SALVAR_ITEM()
    {
        // Get_PROD and New_PEDF clear the choice with an empty Produto (prod_id 0).
        if (App.ProdutoApp == null || App.ProdutoApp.prod_id == 0)
        {
            await Funcoes.Mensagem("SELECIONE PRODUTO", "ATENÇÃO");
            return;
        }
  
        try
        {
            // The order's operation record supplies the edit flag checked below.
            var rOperFat = DB.GetTable<OperFat>().FirstOrDefault(x => x.opft_emp_id == App.EMP.emp_id && x.opft_id == App.PEDF.pedf_opft_id);           

            // The edit flag is checked only for an order that already has an id. A new order can
            // get its first item even under a no-edit operation.
            if (App.PEDF.pedf_id > 0)
            {
                if (Funcoes.Get_Str(rOperFat.opft_flg_edt) == "N")
                {
                    await Funcoes.Mensagem("NÃO É PERMITIDA A EDIÇÃO COM ESSE TIPO DE OPERAÇÃO !", "ATENÇÃO");
                    return;
                }
            }

            int _tprc_id = (pedf_tprc_id.SelectedItem as Models.TabPreco).tprc_id;
            int _prod_id = App.ProdutoApp.prod_id;

            // The unit price field is overwritten with ObterDesconto's value for this product and
            // quantity before saving. SALVAR_PEDI reads that field, not the value the user typed.
            pedi_vlr_unit.Text = ObterDesconto(_prod_id, Funcoes.Get_Number(pedi_qtde.Text)).ToString("#0.00");

            // Under prazo rule "2", the typed discount may not exceed tprz_pc_desc_max of the
            // selected term. For example, 8% against a cap of 5% is rejected.
            if (sREGRA_PRAZO == "2")
            {
                double pc_desc =  (dpPrazo.SelectedItem as Models.TabPrazo).tprz_pc_desc_max;

                if (Funcoes.Get_Number(pedi_pc_desc.Text) > pc_desc)
                {
                    await Funcoes.Mensagem("DESCONTO SUPERIOR AO DESCONTO PERMITIDO " + pc_desc.ToString("#0.00") + " %", "ATENÇÃO");
                    return;
                }
            }
            
            await SALVAR_PEDI(_tprc_id, _prod_id, App.ProdutoApp.prod_ind_corte);
            await pedi_vlr_unit.HideSoftInputAsync(default);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }

    /// <summary>
    /// Hides the keyboard from the three item fields only on iOS. Any exception is ignored.
    /// </summary>
    private async Task HideKeyboard()
    {
        try
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                await pedi_qtde.HideSoftInputAsync(default);
                await pedi_vlr_unit.HideSoftInputAsync(default);
                await pedi_pc_desc.HideSoftInputAsync(default);
            }  
        }
        catch (Exception)
        {
        }
    }



    /// <summary>
    /// Validates the item form and writes one PedidoItem for _prod_id. Each failed rule shows a
    /// message and returns before anything is written.
    /// </summary>
    private async Task SALVAR_PEDI(int _tprc_id, int _prod_id, String _ind_corte = "N")
    {
        try
        {
            // A new order is saved first so the item gets a real pedf_id. If that save fails,
            // nothing more is done.
            if (App.PEDF.pedf_id == 0)
            {           
                if (!  await SALVAR_PEDF(false))
                {
                    return;
                }
            }
     
            // Only an order in situation "P" can take item changes.
            if (App.PEDF.pedf_situacao != "P")
            {
                await Funcoes.Mensagem("ALTERAÇÃO INVÁLIDA. PEDIDO JÁ INTEGRADO", "ATENÇÃO");
                return;
            }

            String opft_tipo_fat = (pedf_opft_id.SelectedItem as Models.OperFat).opft_tipo_fat.ToString();
            String opft_flg_vda  = (pedf_opft_id.SelectedItem as Models.OperFat).opft_flg_vda;
            String opft_orcp_prod_uk  = (pedf_opft_id.SelectedItem as Models.OperFat).opft_orcp_prod_uk;

            // A failed bonus rule blocks the save only when sREGRA_BON is "2".
            if (!VER_REGRA_BONIFICACAO(opft_tipo_fat, opft_flg_vda) && sREGRA_BON == "2")
            {
                await Funcoes.Mensagem("OPERAÇÃO INVÁLIDA. CLIENTE NÃO TEM PEDIDO DE VENDA NESTA DATA", "ATENÇÃO");
                return;
            }

            String prod_descr = "";
  
            String prod_und_vda = "UN";
            String prod_flg_fl = "N";
            Double prod_preco_bloq = 0;
            double prod_peso = 0;
            double prod_saldo = 0;
            // Billing types "1", "20", "21" and "22" count as sales for the quantity and fraction
            // checks. Type "18" is an exchange and requires a reason.
            bool lOpftVda   = opft_tipo_fat == "1" || opft_tipo_fat == "20" || opft_tipo_fat == "21" || opft_tipo_fat == "22";
            bool lOpftTroca = opft_tipo_fat == "18";

            bool lAlterar = false;

            PedidoItem _pedi = new PedidoItem();

            using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
            {            
                // An existing line for the same order and product is looked up.
                _pedi = conexao.Table<PedidoItem>().Where(i => i.pedi_pedf_emp_id == App.EMP.emp_id && i.pedi_pedf_id == App.PEDF.pedf_id && i.pedi_prod_emp_id == App.EMP.emp_id && i.pedi_prod_id == _prod_id).FirstOrDefault();

                // A duplicate triggers a prompt only when opft_orcp_prod_uk is "N". Otherwise
                // lAlterar stays false and a second line is inserted for the same product.
                if (_pedi != null && opft_orcp_prod_uk == "N")
                {
                    if (await Funcoes.Sn("ATENÇÃO", "ITEM JÁ EXISTE NO PEDIDO\nDeseja Alterar!!!"))
                    {
                        lAlterar = true;
                    } else
                    {
                        conexao.Close();
                        return;
                    }
                }
                     
                Models.Produto m5 =  conexao.Table<Models.Produto>().FirstOrDefault(p => p.prod_emp_id == App.EMP.emp_id && p.prod_id == _prod_id);
                prod_descr  = m5.prod_descr;
                prod_und_vda = m5.prod_und_vda;
                prod_flg_fl  = m5.prod_flg_fl;
                prod_peso  = m5.prod_peso_brt;
                prod_saldo  = m5.prod_saldo;
                
                // A product without a sale unit is stored as "UN".
                if (Funcoes.Vazio(prod_und_vda))
                {
                    prod_und_vda = "UN";
                }
    
                prod_preco_bloq = m5.prod_preco_bloq;            
                conexao.Close();
                
            }

            double qtde      = Funcoes.Get_Number(pedi_qtde.Text);
            // The "R$" prefix is stripped before parsing, since the unit fields may show currency
            // text.
            double vlr_unit  = Funcoes.Get_Number(pedi_vlr_unit.Text.Replace("R$", ""));
            double vlr_tprc  = Funcoes.Get_Number(pedi_vlr_tprc.Text);
            
            double vlr_unit_h  = Funcoes.Get_Number(pedi_vlr_unit_h.Text.Replace("R$", ""));
            double vlr_tprc_h  = Funcoes.Get_Number(pedi_vlr_tprc_h.Text);
            
    
            
            if (qtde <= 0)
            {
                await Funcoes.Mensagem("INFORME QUANTIDADE MAIOR QUE ZERO !!!", "ATENÇÃO");
                return;
            }

            if (vlr_unit <= 0)
            {
                await Funcoes.Mensagem("INFORME VALOR UNITÁRIO QUE ZERO !!!", "ATENÇÃO");
                return;
            }

            // When editing a line while lPodeAlterar is false, the new quantity must be at least
            // that of every matching line in _pedi_ref.
            if (lAlterar && ! lPodeAlterar)
            {
                foreach (var item in _pedi_ref.Where(x => x.pedi_prod_emp_id == App.EMP.emp_id && x.pedi_prod_id == _prod_id))
                {
                    if (qtde < item.pedi_qtde)
                    {
                        await Funcoes.Mensagem("INFORME QUANTIDADE MAIOR OU IGUAL AO ITEM DO CORTE !!!", "ATENÇÃO");
                        return;
                    }
                }
            }
    
            int motv_id_troca = 0;
            String pedi_motv_descr_troca = "";
            if (lOpftTroca)
            {

                if (pedi_motv_id_troca.SelectedItem != null)
                {
                    motv_id_troca = (pedi_motv_id_troca.SelectedItem as TabGen).tb_id;
                    pedi_motv_descr_troca = (pedi_motv_id_troca.SelectedItem as TabGen).tb_descr;
                }


                if (motv_id_troca <= 0)
                {
                    await Funcoes.Mensagem("INFORME MOTIVO DE TROCA !!!", "ATENÇÃO");
                    return;
                }
            }




            // A box factor of 0 becomes 1, which keeps the division below valid and lets any
            // quantity pass.
            Double prod_fator_cx = Funcoes.Get_Number(App.ProdutoApp.prod_fator_cx);          
            if (prod_fator_cx == 0)
            {
                prod_fator_cx = 1;
            }
            
            // The fraction rules apply unless sREGRA_FRAC is "S", and only for sale operations.
            if (Funcoes.Get_Str(sREGRA_FRAC) != "S")
            {
                if (qtde < prod_fator_cx && lOpftVda)
                {
                    await Funcoes.Mensagem($"QUANTIDADE MENOR QUE MÍNIMO OU FRAÇÃO [Fator Caixa: {prod_fator_cx}] !!!", "ATENÇÃO");
                    return;
                }
            
                // The quantity must be a whole number of boxes, using two decimals. For example,
                // 24 over 12 gives 2, fractional part 0, accepted. 18 over 12 gives 1.5,
                // fractional part 0.5, rejected. 10 over 3 gives 3.33, rejected.
                double check = Math.Round(qtde / prod_fator_cx, 2);

                if (check >= 0)
                {
                    check = Math.Round(check - Math.Floor(check), 2);
                }
                else
                {
                    // For a negative ratio, Ceiling keeps the fractional part's sign, so only an
                    // exact zero passes.
                    check = Math.Round(check - Math.Ceiling(check), 2);
                }

                if (check != 0 && lOpftVda)
                {
                    await Funcoes.Mensagem("VENDA FRACIONADA INVÁLIDA PARA O PRODUTO !!!", "ATENÇÃO");
                    return;
                }
            
            }
    
            // Freight is taken both per unit and per kilogram, and both values are stored on the
            // line.
            Double vlr_frete = ObterFrete(_prod_id, false);
            Double vlr_frete_kg = ObterFrete(_prod_id, true);

            Double pc_desc = 0;
            Double vlr_desc = 0;
            Double pc_desc_h = Funcoes.Get_Number(pedi_pc_desc_h.Text);

            // A cut item keeps the typed discount even when sREGRA_DESC is not "S".
            if (_ind_corte == "S")
            {
                pc_desc =  Funcoes.Get_Number(pedi_pc_desc.Text);
            }

            // The stored unit price is net of freight, and the price floor below is checked
            // against this net value.
            vlr_unit = vlr_unit - vlr_frete;
            if (sREGRA_DESC == "S")
            {

                pc_desc =  Funcoes.Get_Number(pedi_pc_desc.Text);
   
                // When the price given is below the table price, the discount is recomputed from
                // the gap. For example, vlr_tprc 100, freight 10 and unit 91 give a net of 81 and
                // a base price of 90. That yields pc_desc = 100 - 81*100/90 = 10, vlr_desc 9 and
                // vlr_unit 81. If the unit is not below the table price, the typed discount stays
                // and vlr_desc stays 0.
                if (pc_desc > 0)
                {
                    if (vlr_unit < vlr_tprc)
                    {
                        Double preco = vlr_tprc - vlr_frete;
                        pc_desc = Math.Round(100 - (vlr_unit * 100 / preco), 6);
                        vlr_desc = Math.Round((preco * pc_desc) / 100, 6);
                        vlr_unit = Math.Round(preco - vlr_desc, 6);
                    }
                }
            }

            if (vlr_unit < prod_preco_bloq)
            {
                await Funcoes.Mensagem("INFORME VALOR UNITÁRIO MAIOR QUE VALOR DE BLOQUEIO " + prod_preco_bloq.ToString("#0.00") + " !!!", "ATENÇÃO");
                return;
            }

            // An out-of-line product ("S") can be added only while it has stock.
            if (prod_flg_fl == "S" && prod_saldo <= 0)
            {
                await Funcoes.Mensagem("INCLUSÃO INVÁLIDA.\nPRODUTO FORA DE LINHA SEM ESTOQUE !", "ATENÇÃO");
                return;
            }
            

            // pedi_pc_desc_o keeps the discount as entered. RECALCULAR_PEDF starts from that value
            // when it reprices.
            if (lAlterar == false)
            {
                Models.PedidoItem m = new Models.PedidoItem();
                
                m.pedi_pedf_emp_id = App.PEDF.pedf_emp_id;
                m.pedi_pedf_id     = App.PEDF.pedf_id;
                m.pedi_tprc_emp_id = App.PEDF.pedf_emp_id;
                m.pedi_tprc_id     = _tprc_id;
                m.pedi_prod_emp_id = App.PEDF.pedf_emp_id;
                m.pedi_prod_id     = _prod_id;
                m.pedi_prod_descr  = prod_descr;
                m.pedi_prod_peso   = prod_peso;
                m.pedi_und_vda     = prod_und_vda;
                m.pedi_qtde        = qtde;
                m.pedi_vlr_tprc    = vlr_tprc;
                m.pedi_vlr_tprc_h  = vlr_tprc_h;
                m.pedi_vlr_unit    = vlr_unit;
                m.pedi_vlr_unit_h  = vlr_unit_h;
                m.pedi_pc_desc     = pc_desc;
                m.pedi_pc_desc_h   = pc_desc_h;
                m.pedi_pc_desc_o   = pc_desc;
                m.pedi_vlr_desc    = vlr_desc;
                m.pedi_vlr_frete   = vlr_frete;
                m.pedi_vlr_frete_kg = vlr_frete_kg;
                m.pedi_motv_id_troca = motv_id_troca;
                m.pedi_obs  = pedi_motv_descr_troca;
                m.pedi_ind_corte = _ind_corte;
                
                DB.Insert(ref m);
            }
            else
            {
                // The update reuses the row read earlier, so its key is kept and every priced
                // field is replaced.
                _pedi.pedi_pedf_emp_id = App.PEDF.pedf_emp_id;
                _pedi.pedi_pedf_id     = App.PEDF.pedf_id;
                _pedi.pedi_tprc_emp_id = App.PEDF.pedf_emp_id;
                _pedi.pedi_tprc_id     = _tprc_id;
                _pedi.pedi_prod_emp_id = App.PEDF.pedf_emp_id;
                _pedi.pedi_prod_id     = _prod_id;
                _pedi.pedi_prod_descr  = prod_descr;
                _pedi.pedi_prod_peso   = prod_peso;
                _pedi.pedi_und_vda     = prod_und_vda;
                _pedi.pedi_qtde        = qtde;
                _pedi.pedi_vlr_tprc    = vlr_tprc;                
                _pedi.pedi_vlr_tprc_h  = vlr_tprc_h;
                _pedi.pedi_vlr_unit    = vlr_unit;
                _pedi.pedi_vlr_unit_h  = vlr_unit_h;
                _pedi.pedi_pc_desc     = pc_desc;
                _pedi.pedi_pc_desc_o   = pc_desc;
                _pedi.pedi_pc_desc_h   = pc_desc_h;
                _pedi.pedi_vlr_desc    = vlr_desc;
                _pedi.pedi_vlr_frete   = vlr_frete;
                _pedi.pedi_vlr_frete_kg = vlr_frete_kg;
                _pedi.pedi_motv_id_troca = motv_id_troca;
                _pedi.pedi_obs  = pedi_motv_descr_troca;
                _pedi.pedi_ind_corte = _ind_corte;
                
                DB.Update(ref _pedi);
            }

            // Margin is recalculated only for special orders when sREGRA_MARGEM is "S".
            if (lPedidoEspecial && sREGRA_MARGEM == "S")
            {
                await Get_Margem();
            }

            Get_PEDI();
            
            // The inputs are reset using comma-decimal text, for example "1,00".
            pedi_qtde.Text = "1,00";
            pedi_qtde_st.Value = 1;
            pedi_vlr_unit.Text = "0,00";
            pedi_vlr_tprc.Text = "0,00";
            pedi_vlr_item.Text = "0,00";
            pedi_motv_id_troca.SelectedItem = null;

            // When the first two characters of the "pedf_inc_prod" preference are "02", the page
            // switches to its third tab after each save. The default "01" keeps the current tab.
            if (Preferences.Get("pedf_inc_prod", "01").Substring(0, 2) == "02")
            {
                CurrentPage = Children[2];
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }



    /// <summary>
    /// Reprices every line of an open order that has a positive total. This uses the given price
    /// table and the term selected in dpPrazo, then saves the header and reloads the list.
    /// </summary>
    private async Task RECALCULAR_PEDF(int _tprc_id)
    {
        try
        {
            if (App.PEDF.pedf_situacao != "P")
            {
                return;
            }

            if (App.PEDF.pedf_vlr_tot <= 0)
            {
                return;
            }

            using (SQLiteConnection conexao = new SQLiteConnection(App.DatabaseLocation, true))
            {
                List<PedidoItem> itens = conexao.Table<PedidoItem>().ToList()
                                                    .Where(i => i.pedi_pedf_emp_id == App.PEDF.pedf_emp_id && i.pedi_pedf_id == App.PEDF.pedf_id).ToList();

                foreach (var item in itens)
                {
                    int prod_id     = item.pedi_prod_id;

                    // The term is read from the picker on each pass, and every line gets the same
                    // values.
                    double tprz_pc_desc_max = (dpPrazo.SelectedItem as Models.TabPrazo).tprz_pc_desc_max;
                    double tprz_pc_desc     = (dpPrazo.SelectedItem as Models.TabPrazo).tprz_pc_desc;
                    double tprz_pc_acresc   = (dpPrazo.SelectedItem as Models.TabPrazo).tprz_pc_acresc;
    
                    double vlr_tprc   = ObterPreco(_tprc_id, prod_id, tprz_pc_desc, tprz_pc_acresc);
                    double vlr_unit   = vlr_tprc;
                    // Each line starts from its originally entered discount, capped at the term's
                    // maximum. For example, 12% with a 10% cap becomes 10%. Then vlr_tprc 100 with
                    // freight 5 gives a base of 95, a discount of 9.5 and a unit price of 85.5.
                    double pc_desc    = Funcoes.Get_Number(item.pedi_pc_desc_o);
                    if (pc_desc > tprz_pc_desc_max )
                    {
                        pc_desc = tprz_pc_desc_max;
                    }
    
                    double vlr_desc   = 0;
         
                    double vlr_frete    = ObterFrete(prod_id, false);
                    double vlr_frete_kg = ObterFrete(prod_id, true);
                    // The line keeps its unit net of freight, as SALVAR_PEDI stores it.
                    vlr_unit = vlr_tprc - vlr_frete;
            
                    if (pc_desc > 0)
                    {
                        double preco = vlr_tprc - vlr_frete;
                        vlr_desc = Math.Round((preco * pc_desc) / 100, 6);
                        vlr_unit = Math.Round(preco - vlr_desc, 6);
                    }
    
                    item.pedi_tprc_id = _tprc_id;
                    item.pedi_vlr_tprc = vlr_tprc;
                    item.pedi_vlr_unit = vlr_unit;
                    item.pedi_pc_desc = pc_desc;
                    item.pedi_vlr_desc = vlr_desc;
        
                    // All tax, insurance and suframa fields are reset to zero, so the order's
                    // taxes must be calculated again after repricing.
                    item.pedi_aliq_icms = 0;
                    item.pedi_vlr_icms = 0;
        
                    item.pedi_aliq_icmr = 0;
                    item.pedi_vlr_icmr = 0;
        
                    item.pedi_aliq_subs = 0;
                    item.pedi_vlr_subs = 0;
                 
                    item.pedi_aliq_ipi = 0;
                    item.pedi_vlr_ipi = 0;
        
                    item.pedi_aliq_pis = 0;
                    item.pedi_vlr_pis = 0;
        
                    item.pedi_aliq_cofins = 0;
                    item.pedi_vlr_cofins = 0;
                    item.pedi_vlr_suframa = 0;
                    item.pedi_vlr_frete = vlr_frete;
                    item.pedi_vlr_frete_kg = vlr_frete_kg;
                    item.pedi_vlr_seguro = 0;
                    item.pedi_vlr_imposto = 0;
                    
                    PedidoItem itemAtual = item;
                    DB.Update(ref itemAtual);
    
    
                }
            }

            // The header is saved after the lines so that it is stored with the repriced items.
            await SALVAR_PEDF(false);
            Get_PEDI();

            // Freight rules "2" and "3" get an explicit notice that the tax calculation must be
            // redone.
            if (sREGRA_FRETE == "2" || sREGRA_FRETE == "3")
            {
                Funcoes.Aviso("*** PEDIDO RECALCULADO ***\nREFAÇA O CÁLCULO DE IMPOSTO.");
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }
    
    
    

    
    
    
    
    /// <summary>
    /// Returns true when any of six header fields differs from the objHASH_ALT snapshot. If an
    /// exception occurs, it returns whatever had been found before it.
    /// </summary>
    private bool PEDF_TEM_ALT()
    {
        bool rc = false;
        try
        {
            if (App.PEDF.pedf_tprc_id != objHASH_ALT.pedf_tprc_id)
            {
                rc = true;
            }
            
            if (App.PEDF.pedf_cidade != objHASH_ALT.pedf_cidade)
            {
                rc = true;
            }
            
            if (App.PEDF.pedf_flg_prazo != objHASH_ALT.pedf_flg_prazo)
            {
                rc = true;
            }


            if (App.PEDF.pedf_flg_frete != objHASH_ALT.pedf_flg_frete)
            {
                rc = true;
            }
            
            if (App.PEDF.pedf_tipo_frete != objHASH_ALT.pedf_tipo_frete)
            {
                rc = true;
            }
  
            if (App.PEDF.pedf_flg_retira != objHASH_ALT.pedf_flg_retira)
            {
                rc = true;
            }

        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
        
        return rc;
    }
    

    /// <summary>
    /// For an order in situation "P", deletes the list lines whose _flag is set and whose
    /// pedi_ind_corte is "N". Cut lines are never deleted here. It then refreshes the margin when
    /// it applies and reloads the list. A non-"P" order only gets a warning.
    /// </summary>
    private async Task EXCLUIR_PEDI(int _pedf_id)
    {
        try
        {
            if (App.PEDF.pedf_situacao == "P")
            {

                foreach (object item in lstPEDI.ItemsSource)
                {

                    PedidoItem m = item as PedidoItem;

                    // APENAS ITEM DE PEDIDO
                    if (m._flag && m.pedi_ind_corte == "N")
                    {
                        PedidoItem mx = m;
                        DB.Delete(ref mx);
                    }

                }

                if (lPedidoEspecial && sREGRA_MARGEM == "S")
                {
                    await Get_Margem();
                }

                Get_PEDI();

                return;
            }

            await Funcoes.Mensagem("EXCLUSÃO INVÁLIDA. PEDIDO JÁ INTEGRADO !!!", "ATENÇÃO");
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }
}
