/*
 * Holds one item line with price-table and product ids, quantities and several unit values, and
 * marks in red any line whose unit price is below its minimum.
 */
using SQLite;

namespace ZenroRix.Models
{


    public class ViewOrcP
    {
        public int orcp_orc_emp_id { get; set; }
        public int orcp_orc_id { get; set; }
        public int orcp_tprc_emp_id { get; set; }
        public int orcp_tprc_id { get; set; }
        public int orcp_prod_emp_id { get; set; }
        public int orcp_prod_id { get; set; }
        public string orcp_prod_descr { get; set; }
        public string orcp_und_vda { get; set; }
        public double prod_preco_min { get; set; }
        public double orcp_qtde { get; set; }
        public double orcp_qtde_a { get; set; }
        public double orcp_vlr_tprc { get; set; }
        public double orcp_vlr_min { get; set; }
        public double orcp_vlr_unit { get; set; }
        public double orcp_vlr_unit_a { get; set; }
        public double orcp_vlr_item { get; set; }

        /// <summary>
        /// Red only when orcp_vlr_unit is strictly below orcp_vlr_min, e.g. 9.50 against 10.00;
        /// equal or higher stays DarkGray. A NaN in either field makes the comparison false, giving
        /// DarkGray.
        /// </summary>
        public string flg_cor
        {
            get
            {
                String str = "DarkGray";
                try
                {
                    if (orcp_vlr_unit < orcp_vlr_min) { str = "Red"; }
                }
                catch (Exception) { }
                return str;
            }
            set { }
        }


    }
}
