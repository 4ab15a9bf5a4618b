/*
 * Stores one item line as a SQLite row, with the same record, price-table and product ids,
 * quantities and unit values as ViewOrcP, plus a discount percentage, a discount value, a release
 * flag, and the creating user and date, with the date kept as a string. It has no derived
 * properties, so checks such as the below-minimum colour in ViewOrcP are not made on these rows.
 */
using SQLite;

namespace ZenroRix.Models
{

    public class WorkFlowCom
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int orcp_orc_emp_id { get; set; }
        public int orcp_orc_id { get; set; }
        public int orcp_tprc_emp_id { get; set; }
        public int orcp_tprc_id { get; set; }
        public int orcp_prod_emp_id { get; set; }
        public int orcp_prod_id { get; set; }
        public double orcp_qtde { get; set; }
        public double orcp_qtde_a { get; set; }
        public double orcp_vlr_tprc { get; set; }
        public double orcp_vlr_min { get; set; }
        public double orcp_vlr_unit { get; set; }
        public double orcp_vlr_unit_a { get; set; }
        public double orcp_pc_desc { get; set; }
        public double orcp_vlr_desc { get; set; }
        public double orcp_vlr_item { get; set; }
        public string orcp_lib_com { get; set; }
        public int orcp_usr_id { get; set; }
        public string orcp_dta_cad { get; set; }

    }
}
