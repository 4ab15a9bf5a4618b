/*
 * A sqlite-net table row identified by the pair peds_emp_id and peds_id, both indexed, with
 * peds_descr also indexed for lookups by text. _id is a separate local auto-increment key.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class PedSug
    {

        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }

        [Indexed]
        public int peds_emp_id { get; set; }

        [Indexed]
        public int peds_id { get; set; }

        [Indexed]
        public string peds_descr { get; set; }
        public int peds_tprc_emp_id { get; set; }
        public int peds_tprc_id { get; set; }
        public double peds_pc_acresc { get; set; }
        public string peds_flg_ativo { get; set; }
        public int peds_usr_id { get; set; }
        public string peds_dta_cad { get; set; }
    }
}
