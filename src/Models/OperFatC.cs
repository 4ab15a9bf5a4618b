 /*
  * SQLite row type holding an opft emp and id pair and a cvto emp and id pair as integers, keyed
  * by an auto-incremented _id.
  */
 using SQLite;

namespace ZenroRix.Models
{
    public class OperFatC
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int opcv_opft_emp_id { get; set; }
        public int opcv_opft_id { get; set; }
        public int opcv_cvto_emp_id { get; set; }
        public int opcv_cvto_id { get; set; }
        public int opcv_usr_id { get; set; }
        public string opcv_dta_cad { get; set; }
    }
}
