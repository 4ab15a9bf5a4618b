/*
 * SQLite row for an ec entry of a given ec_tipo, with company id, id, description, an active flag
 * held as a string, two doubles ec_pc_comis and ec_pc_meta, and an email.
 */
namespace ZenroRix.Models
{
    public class EstrCom
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }
        public int ec_emp_id { get; set; }
        public int ec_tipo { get; set; }                 
        public int ec_id { get; set; }
        public string ec_descr { get; set; }
        public string ec_ativo { get; set; }
        public double ec_pc_comis { get; set; }
        public double ec_pc_meta { get; set; }
        public string ec_email { get; set; }        
        public int ec_usr_id { get; set; }
        public string ec_dta_cad { get; set; }
    }
}
