 /*
  * SQLite row type keyed by an auto-incremented _id. The grp_flg_* columns are strings rather than
  * booleans, and grp_ordem and grp_dta_cad are also stored as text.
  */
 using SQLite;

namespace ZenroRix.Models
{
    public class GrpPesq
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int grp_id { get; set; }
        public string grp_descr { get; set; }
        public int grp_tipo { get; set; }
        public string grp_ordem { get; set; }
        public string grp_flg_perg { get; set; }
        public string grp_flg_foto { get; set; }
        public string grp_flg_prod { get; set; }
        public string grp_flg_mat { get; set; }
        public string grp_flg_area { get; set; }
        public int grp_usr_id { get; set; }
        public string grp_dta_cad { get; set; }
    }
}
