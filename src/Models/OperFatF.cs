 /*
  * SQLite row type holding an opft emp and id pair and an fpg emp and id pair as integers, keyed
  * by an auto-incremented _id.
  */
 using SQLite;

namespace ZenroRix.Models
{
    public class OperFatF
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int opfp_opft_emp_id { get; set; }
        public int opfp_opft_id { get; set; }
        public int opfp_fpg_emp_id { get; set; }
        public int opfp_fpg_id { get; set; }
        public int opfp_usr_id { get; set; }
        public string opfp_dta_cad { get; set; }
    }
}
