/*
 * A sqlite-net table row for one line, tied to a PedSug only by matching pedc_peds_emp_id and
 * pedc_peds_id values, which are indexed. Nothing here checks that the parent row exists.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class PedSugItem
    {

        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }

        [Indexed]
        public int pedc_peds_emp_id { get; set; }

        [Indexed]
        public int pedc_peds_id { get; set; }
        public int pedc_prod_emp_id { get; set; }
        public int pedc_prod_id { get; set; }
        public string pedc_prod_descr { get; set; }
        public double pedc_qtde { get; set; }
        public double pedc_vlr_unit { get; set; }
        public double pedc_pc_desc { get; set; }
        public int pedc_usr_id { get; set; }
        public string pedc_dta_cad { get; set; }
    }
}
