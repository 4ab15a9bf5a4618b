/*
 * Stores one row with a local auto-increment key, its own vism_id, a description, a flag that
 * defaults to N, and the creating user and time.
 */
using SQLite;

namespace ZenroRix.Models
{

    public class VisitaMotv
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int vism_id { get; set; }
        public string vism_descr { get; set; }
        public string vism_flg_ok { get; set; } = "N";
        public int vism_usr_id { get; set; }
        public string vism_usr_nome { get; set; }
        public DateTime vism_dta_cad { get; set; }


    }
}
