 /*
  * SQLite row type keyed by an auto-incremented _id. opft_id and opft_emp_id are plain columns and
  * opft_tipo_fat is an integer. The opft_flg_* columns, opft_id_org and opft_orcp_prod_uk are all
  * strings.
  */
 using SQLite;

namespace ZenroRix.Models
{
    public class OperFat
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int opft_emp_id { get; set; }
        public int opft_id { get; set; }
        public string opft_id_org { get; set; }
        public int opft_tipo_fat { get; set; }
        public string opft_descr { get; set; }
        public string opft_flg_vda { get; set; }
        public string opft_flg_app { get; set; }
        public string opft_flg_edt { get; set; }
        public string opft_flg_wf { get; set; }
        public string opft_orcp_prod_uk { get; set; }
        public int opft_usr_id { get; set; }
        public string opft_dta_cad { get; set; }
    }
}
