/*
 * A sqlite-net table row for one item line, indexed on the parent pair pedi_pedf_emp_id and
 * pedi_pedf_id and on the pedi_prod_ pair. It holds prices, discounts, per-unit freight and the
 * vlr fields. Derived properties compute the line total with and without freight, the unit value
 * with freight, a two-letter badge, and a text color that depends on the app theme and on
 * pedi_ind_corte.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class PedidoItem
    {

        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public bool _flag { get; set; }

        [Indexed]
        public int pedi_pedf_emp_id { get; set; }

        [Indexed]
        public int pedi_pedf_id { get; set; }
        public string pedi_pedf_fil_id { get; set; }
        public int pedi_opft_emp_id { get; set; }
        public int pedi_opft_id { get; set; }
        public int pedi_cli_ref_id { get; set; }
        public int pedi_tprc_emp_id { get; set; }
        public int pedi_tprc_id { get; set; }

        [Indexed]
        public int pedi_prod_emp_id { get; set; }

        [Indexed]
        public int pedi_prod_id { get; set; }
        public string pedi_prod_descr { get; set; }
        public string pedi_prod_abrev { get; set; }
        public double pedi_prod_peso { get; set; }
        public string pedi_und_vda { get; set; }
        public int pedi_motv_id_troca { get; set; }
        public string pedi_obs { get; set; }
        public double pedi_qtde { get; set; }
        public double pedi_qtde_a { get; set; }
        public double pedi_vlr_tprc { get; set; }
        public double pedi_vlr_tprc_h { get; set; }
        public double pedi_vlr_unit { get; set; }
        public double pedi_vlr_unit_h { get; set; }
        public double pedi_pc_desc { get; set; }
        public double pedi_pc_desc_h { get; set; }
        public double pedi_pc_desc_o { get; set; }
        public double pedi_vlr_desc { get; set; }
        public double pedi_aliq_icms { get; set; }
        public double pedi_vlr_icms { get; set; }
        public double pedi_aliq_icmr { get; set; }
        public double pedi_vlr_icmr { get; set; }
        public double pedi_aliq_subs { get; set; }
        public double pedi_vlr_subs { get; set; }
        public double pedi_aliq_ipi { get; set; }
        public double pedi_vlr_ipi { get; set; }
        public double pedi_aliq_pis { get; set; }
        public double pedi_vlr_pis { get; set; }
        public double pedi_aliq_cofins { get; set; }
        public double pedi_vlr_cofins { get; set; }
        public double pedi_vlr_frete { get; set; }
        public double pedi_vlr_frete_kg { get; set; }
        public double pedi_vlr_seguro { get; set; }
        public double pedi_vlr_suframa { get; set; }
        public double pedi_vlr_imposto { get; set; }

        public double pedi_vlr_item
        {
            // Freight is added per unit before multiplying: quantity 2, unit 10 and freight 1.5
            // give 2 × 11.5 = 23. The empty setter lets sqlite-net map this as a column that holds
            // the computed value.
            get { return pedi_qtde * (pedi_vlr_unit + pedi_vlr_frete); }
            set { }
        }

        /// <summary>
        /// Excludes per-unit freight: qty 2, unit 10, freight 1.5 gives 20.
        /// </summary>
        public double pedi_vlr_merc
        {
            get { return pedi_qtde * pedi_vlr_unit; }
            set { }
        }
        /// <summary>
        /// Unit value plus freight, so 10 + 1.5 = 11.5 for the same item; pedi_vlr_item is
        /// pedi_qtde times this value.
        /// </summary>
        public double pedi_vlr_unit_frete
        {
            get { return pedi_vlr_unit + pedi_vlr_frete; }
            set { }
        }
        /// <summary>
        /// New instances start with "N". Only an exact "S" makes pedi_corte_cor return "#990000".
        /// </summary>
        public string pedi_ind_corte { get; set; } = "N";
        public string pedi_margem_cor { get; set; } = "WhiteSmoke";

        /// <summary>
        /// First letter of each of the first two space-separated words of pedi_prod_descr. A null
        /// description, or an empty word from a leading or double space, is caught, and the letters
        /// gathered so far are returned.
        /// </summary>
        public string prod_badge
        {
            get
            {
                string badge = "";
                try
                {
                    char[] delimiters = " ".ToCharArray();
                    string[] s = pedi_prod_descr.Split(delimiters);
                    badge += s[0].Substring(0, 1);
                    if (s.Length > 1)
                    {
                        badge += s[1].Substring(0, 1);
                    }

                }
                catch (Exception)
                {

                }
                return badge;
            }
            set { }
        }

        public string pedi_corte_cor
        {
            get
            {
                string color = "#333";
                try
                {
                    // Only an explicit Light UserAppTheme gives "#333"; Dark and Unspecified both
                    // take the else branch and give "#f1f1f1". A pedi_ind_corte of "S" gives
                    // "#990000" under either theme. If Application.Current is null, the exception
                    // is caught and "#333" is returned.
                    if (Microsoft.Maui.Controls.Application.Current.UserAppTheme == AppTheme.Light)
                    {
                        color = "#333";
                        if (pedi_ind_corte == "S")
                        {
                            color = "#990000";
                        }
                    }
                    else
                    {
                        color = "#f1f1f1";
                        if (pedi_ind_corte == "S")
                        {
                            color = "#990000";
                        }
                    }
                }
                catch (Exception)
                {

                }
                return color;
            }
            set { }
        }

    }
}
