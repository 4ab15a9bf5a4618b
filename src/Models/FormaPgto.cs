 /*
  * SQLite row type keyed by an auto-incremented _id. fpg_id and fpg_emp_id are plain unindexed
  * columns, and fpg_dta_cad is held as text.
  */
 using SQLite;

namespace ZenroRix.Models
{
    public class FormaPgto
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int fpg_emp_id { get; set; }
        public int fpg_id { get; set; }
        public string fpg_descr { get; set; }
        public int fpg_tipo { get; set; }
        public int fpg_usr_id { get; set; }
        public string fpg_dta_cad { get; set; }
    }
}
