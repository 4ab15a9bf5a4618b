/*
 * Fills the item-entry fields for the product held in App.ProdutoApp. It looks up the unit price
 * from the selected price table and payment term, and takes the quantity from a matching line
 * already in _pedi_ref. It then resets the discount fields and applies the sREGRA flags that
 * decide which fields are editable. If the term allows a positive maximum discount, it hands off
 * to DESCONTO_AUTOMATICO.
 */
using ZenroRix.Aplicacao;
using ZenroRix.Models;

namespace ZenroRix;

public partial class EditarPedido : TabbedPage
{
	async Task ATUALIZAR_ITEM()
    {
        try
        {                         

            if (sREGRA_ABREV == "S")
            {
                lbPROD_DESCR.Text = App.ProdutoApp.prod_abrev ?? "";
                lbPROD_DESCR_IMP.Text = App.ProdutoApp.prod_abrev ?? "";
            }
            else
            {
                lbPROD_DESCR.Text = App.ProdutoApp.prod_descr ?? "";
                lbPROD_DESCR_IMP.Text = App.ProdutoApp.prod_descr ?? "";
            }
            // With no price table selected, this member access throws and the catch below skips
            // every later field.
            int prod_tprc_id = (pedf_tprc_id.SelectedItem as TabPreco).tprc_id;
            int prod_id = App.ProdutoApp.prod_id;
            // Defaults to 1, or takes the first _pedi_ref line for the same product.
            double qtde = 1;
            if (_pedi_ref.Count > 0)
            {
                foreach (var item in _pedi_ref)
                {
                    if (item.pedi_prod_id == prod_id)
                    {
                        qtde = item.pedi_qtde;
                        break;
                    }
                }
            }

            var desc_pc = (dpPrazo.SelectedItem as TabPrazo).tprz_pc_desc;
            var acres_pc = (dpPrazo.SelectedItem as TabPrazo).tprz_pc_acresc;
            var precoUnit = ObterPreco(prod_tprc_id, prod_id, desc_pc, acres_pc);
            // The box factor is a floor: with factor 12, qtde 1 shows 12.00, and qtde 20 shows
            // 20.00.
            if (App.ProdutoApp.prod_fator_cx > qtde)
            {
                pedi_qtde.Text = App.ProdutoApp.prod_fator_cx.ToString("#0.00");
            }
            else
            {
                pedi_qtde.Text = qtde.ToString("#0.00");
            }
            pedi_qtde_st.Value = 1;

            pedi_pc_desc.Text = "0,00";
            pedi_pc_desc.IsEnabled = sREGRA_DESC == "S";           
            pedi_vlr_tprc.Text = precoUnit.ToString("#0.00");
            pedi_vlr_unit.Text = precoUnit.ToString("#0.00");
            pedi_vlr_item.Text = precoUnit.ToString("c2");
            // The unit price stays locked while the exchange-reason panel is visible.
            pedi_vlr_unit.IsEnabled = !slMOTV_TROCA.IsVisible;

            if (App.ProdutoApp.prod_flg_promocao == "S")
            {
                Funcoes.Aviso("PRODUTO EM PROMOÇÃO");
            }
            pedi_vlr_unit_h.Text = "0.00";
            pedi_vlr_tprc_h.Text = "0.00";
            pedi_pc_desc_h.Text = "0.00";
            // DESCONTO_AUTOMATICO runs only after prices and the hidden fields are set.
            double vlr_max = (dpPrazo.SelectedItem as TabPrazo).tprz_pc_desc_max;
            if (vlr_max > 0)
            {
                DESCONTO_AUTOMATICO(prod_tprc_id, prod_id, precoUnit);
            }

            // Rule "1" overrides the enabling above. With term rule "2", both fields stay editable
            // only when vlr_max > 0.
            if (sREGRA_PRECO == "1")
            {
                pedi_vlr_unit.IsEnabled = true;
                pedi_pc_desc.IsEnabled = true; 

                if (sREGRA_PRAZO == "2")
                {
                    if (pedi_vlr_unit.IsEnabled == true)
                        pedi_vlr_unit.IsEnabled = vlr_max > 0;

                    if (pedi_pc_desc.IsEnabled == true)
                        pedi_pc_desc.IsEnabled = vlr_max > 0;
                }
            }

            scCesta.ScrollToAsync(0, 0, true);
        }
        catch (Exception ex)
        {
            // Failures are only logged, so the fields may be partly filled.
            Console.WriteLine(ex);
        }
    }
}
