/*
 * Maps a SQLite row attached through the indexed osp_os_id with product ids, copied prod_* text
 * and separate quantity and value doubles. No value is derived from another here.
 */
namespace ZenroRix.Models
{
    public class OrdemServP
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }

        public bool _flag { get; set; }

        [SQLite.Indexed]
        public int osp_os_id { get; set; }

        public int osp_tprc_id { get; set; }

        public int osp_prod_emp_id { get; set; }

        public int osp_prod_id { get; set; }

        public string prod_descr { get; set; }

        public string prod_und_vda { get; set; }

        /// <summary>
        /// A new instance starts with osp_ind_tot = "S" and keeps it until something assigns
        /// another value.
        /// </summary>
        public string osp_ind_tot { get; set; } = "S";

        public double osp_qtde { get; set; }

        public double osp_vlr_unit { get; set; }

        public double osp_vlr_desc { get; set; }

        public double osp_vlr_item { get; set; }

        public int osp_usr_id { get; set; }

        public string osp_dta_cad { get; set; }
    }
}
