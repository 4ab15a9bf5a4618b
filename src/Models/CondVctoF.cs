/*
 * SQLite link row pairing a CondVcto entry (cvfp_cvto_emp_id, cvfp_cvto_id) with an fpg entry
 * given by its own company id plus id.
 */
namespace ZenroRix.Models
{
    public class CondVctoF
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }
        public int cvfp_cvto_emp_id { get; set; }
        public int cvfp_cvto_id { get; set; }
        public int cvfp_fpg_emp_id { get; set; }
        public int cvfp_fpg_id { get; set; }
        public int cvfp_usr_id { get; set; }
        public string cvfp_dta_cad { get; set; }
    }
}
