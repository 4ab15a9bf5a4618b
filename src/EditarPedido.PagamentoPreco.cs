/*
 * Keeps the order's payment, price-table and freight choices consistent and computes item prices.
 * Changing the payment method reloads the payment-term picker from tbCondVcto, then narrows it
 * with REGRA_FORMA_CVTO. Changing the price table reloads the city picker, reapplies the same term
 * rules, records the table in objHASH_ALT and calls ObterTipoFrete. ObterPreco reads a product's
 * table price, applies discount and surcharge percentages and adds freight from ObterFrete.
 * VERIFICAR_PEDIDO_VISTA warns when the total after the table's cash discount falls below the
 * table minimum. Every method catches its exceptions and writes them to the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using SQLite;
using System.Text;
using System.Data;
using ZenroRix.Aplicacao;
using ZenroRix.Models;

namespace ZenroRix;

public partial class EditarPedido : TabbedPage
{
    private void Pedf_fpg_id_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
          // Stays 0 when nothing is selected, so the rule lookup then matches only link rows whose
          // cvfp_fpg_id is 0.
          int FORMA_ID = 0;
          if ((sender as Picker).SelectedItem!=null)
              FORMA_ID = ((sender as Picker).SelectedItem as FormaPgto).fpg_id;

          // The full term list is loaded first because REGRA_FORMA_CVTO changes nothing when
          // tbCondVctoF is empty, so the unfiltered list remains.
          pedf_cvto_id.ItemsSource = tbCondVcto;
          pedf_cvto_id.ItemDisplayBinding = new Binding("cvto_descr");
          pedf_cvto_id.SelectedIndex = 0;

              REGRA_FORMA_CVTO(FORMA_ID);
          
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }
    /// <summary>
    /// Builds the allowed terms from the tbCondVctoF links for the payment method, then narrows
    /// them in order: the text in edCVTO_DESCR, then the price table's fixed term. If two link rows
    /// point to the same cvto_id, that term is added twice.
    /// </summary>
    private void REGRA_FORMA_CVTO(int forma_id)
    {
      try
      {

        if (tbCondVctoF.Count() > 0)
        {
          List<CondVcto> _tbCondVcto_Regra = new List<CondVcto>();

          foreach (var regra in tbCondVctoF)
          {
            if (regra.cvfp_fpg_id == forma_id)
            {
              var _ListCondicao = tbCondVcto.Where(x => x.cvto_id == regra.cvfp_cvto_id).ToList();
              foreach (var Condicao in _ListCondicao)
              {
                _tbCondVcto_Regra.Add(new CondVcto()
                {
                  cvto_id = Condicao.cvto_id,
                  cvto_descr = Condicao.cvto_descr,
                  cvto_nr_parc = Condicao.cvto_nr_parc
                });
              }
            }
          }

          // Sorted by installment count, so a 1x term comes before a 3x term, unless the text
          // filter below re-sorts by description.
          _tbCondVcto_Regra = _tbCondVcto_Regra.OrderBy(x => x.cvto_nr_parc).ToList();

          if (!string.IsNullOrEmpty(edCVTO_DESCR.Text))
          {
            string _where = edCVTO_DESCR.Text;
            // Contains is case-sensitive, so typing "vista" does not match "VISTA".
            _tbCondVcto_Regra = _tbCondVcto_Regra.Where(x => x.cvto_descr.Contains(_where)).OrderBy(y => y.cvto_descr).ToList();
          }

          if (pedf_tprc_id.SelectedItem!=null)
          {
            TabPreco _tprc_sel = pedf_tprc_id.SelectedItem as TabPreco;
            // A tprc_cvto_id above zero ties the price table to that one term, leaving at most
            // that term.
            if (_tprc_sel.tprc_cvto_id > 0 )
            {
              _tbCondVcto_Regra = _tbCondVcto_Regra.Where(x => x.cvto_id == _tprc_sel.tprc_cvto_id).OrderBy(x => x.cvto_descr).ToList();
            }

          }
          
          pedf_cvto_id.ItemsSource = _tbCondVcto_Regra;
          pedf_cvto_id.ItemDisplayBinding = new Binding("cvto_descr");
          // An empty result disables the picker rather than leaving a stale selection.
          if (_tbCondVcto_Regra.Count > 0)
          {
            pedf_cvto_id.SelectedIndex = 0;
            pedf_cvto_id.SelectedIndex = 0;
            pedf_cvto_id.IsEnabled = true;
            // Hands the picker and the order's saved term description to Funcoes.PosicionaPicker
            // after the first item has been selected.
            Funcoes.PosicionaPicker(pedf_cvto_id, App.PEDF.pedf_cvto_descr);
          }
          else
          {
            pedf_cvto_id.IsEnabled = false;
          }
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex);
      }
    }
    private void Pedf_tprc_id_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            string tprc = (pedf_tprc_id.SelectedItem as TabPreco).tprc_id.ToString();

            ObterCidades(Funcoes.Get_Int(tprc));

            // Needs a payment method already selected, otherwise the terms are not
            // refreshed.
            if (pedf_fpg_id.SelectedItem != null)
            {
                int FORMA_ID = (pedf_fpg_id.SelectedItem as FormaPgto).fpg_id;
                REGRA_FORMA_CVTO(FORMA_ID);
            }
            // Records the chosen table in objHASH_ALT, the object that takes the order's altered
            // fields.
            objHASH_ALT.pedf_tprc_id = Funcoes.Get_Int(tprc);
            ObterTipoFrete();

        }

        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }
    /// <summary>
    /// Lists the distinct city/state pairs reachable through the freight tables of the current
    /// company and the given price table, then selects the first one.
    /// </summary>
    private void ObterCidades(int _tprc_id)
    {
        try
        {
            using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
            {

                StringBuilder sql = new StringBuilder();
                sql.Clear();
                sql.AppendLine("SELECT DISTINCT");
                sql.AppendLine("     tflo_cidade, tflo_uf");
                sql.AppendLine("FROM");
                sql.AppendLine("      TabFrete");
                sql.AppendLine("Inner Join TabFreteLoc On tflo_tfre_emp_id = tfre_emp_id and tflo_tfre_id = tfre_id");
                sql.AppendLine("WHERE");
                sql.AppendLine("    tfre_tprc_emp_id = ?");
                sql.AppendLine("And tfre_tprc_id = ?");
                List<TabFreteLoc> LISTA = conn.Query<TabFreteLoc>(sql.ToString(), App.EMP.emp_id, _tprc_id);

                pedf_cidade.ItemsSource = LISTA;
                pedf_cidade.ItemDisplayBinding = new Binding("tflo_cidade");
                pedf_cidade.SelectedIndex = 0;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }
    /// <summary>
    /// Worked example: a table price of 100 with 10% discount gives 90, and a 5% surcharge then
    /// gives 94.5, because the surcharge applies to the discounted value. Freight from ObterFrete
    /// is added last. On an exception the value reached so far is returned: 0 if the failure came
    /// before the price was set.
    /// </summary>
    private double ObterPreco(int _tprc, int _prod, double _pc_desc, double _pc_acresc)
    {
        double PRECO = 0;
        try
        {
            using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
            {
                StringBuilder sql = new StringBuilder();
                sql.Clear();
                sql.AppendLine("SELECT");
                sql.AppendLine("     tprc_prc_vda");
                sql.AppendLine("    ,tprc_pc_desc");
                sql.AppendLine("FROM");
                sql.AppendLine("      TabPrecoP t");
                sql.AppendLine("WHERE");
                sql.AppendLine("    tprc_tprc_emp_id = ?");
                sql.AppendLine("And tprc_tprc_id     = ?");
                sql.AppendLine("And tprc_prod_emp_id = ?");
                sql.AppendLine("And tprc_prod_id     = ?");
                // The company id is passed twice, once for the table's company and once for the
                // product's company.
                List<TabPrecoP> TAB_PREC = conn.Query<TabPrecoP>(sql.ToString(), App.EMP.emp_id, _tprc, App.EMP.emp_id, _prod);
                if (TAB_PREC!=null)
                {
                    double _preco_vlr = Funcoes.Get_Number(TAB_PREC.FirstOrDefault().tprc_prc_vda);
                    
                    if (_pc_desc > 0)
                    {
                        // Rounded to six decimals after each step, so the cents stay accurate
                        // before the final display.
                        _preco_vlr = Math.Round(_preco_vlr - ((_preco_vlr * _pc_desc) / 100),6);
                    }
                    if (_pc_acresc > 0)
                    {
                        _preco_vlr = Math.Round(_preco_vlr + ((_preco_vlr * _pc_acresc) / 100),6);
                        
                    }

                    PRECO = _preco_vlr;
                }

                double _frete = ObterFrete(_prod, false);
                PRECO = PRECO + _frete;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
        return PRECO;
    }
    /// <summary>
    /// Worked example: a total of 1000 with a 5% cash discount gives a net of 950. Against a table
    /// minimum of 1000, the warning is shown.
    /// </summary>
    private void VERIFICAR_PEDIDO_VISTA()
    {
      try
      {
        using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
        {
          TabPreco _tprc_ = conn.Table<TabPreco>().FirstOrDefault(t => t.tprc_emp_id == App.PEDF.pedf_tprc_emp_id &&
                                                              t.tprc_id == App.PEDF.pedf_tprc_id);
          
          double tab_val_vis = Funcoes.Get_Number(_tprc_.tprc_vlr_min_vis);
          double tab_per_desc = Funcoes.Get_Number(_tprc_.tprc_pc_desc);


          // The check applies only when the table defines both a positive cash minimum and a
          // positive discount.
          if (tab_val_vis <= 0)
            return;

          if (tab_per_desc <= 0)
            return;

          double ped_vlr_tot = App.PEDF.pedf_vlr_tot;


          double ped_desc_vis = ped_vlr_tot * tab_per_desc / 100;

          double vlr_liq = ped_vlr_tot - ped_desc_vis;

          if (vlr_liq < tab_val_vis) 
            Funcoes.Aviso("DESCONTO A VISTA ESPECIAL\nPEDIDO MÍNIMO DA TABELA É R$ " + tab_val_vis.ToString("#0.00"), "");
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex);
      }
    }
}
