/*
 * A sqlite-net table row with a local auto-increment _id and an indexed pcat_id for lookups, plus
 * a description, a string flag and the usr and dta fields.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class PesqCAT
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }

        [Indexed]
        public int pcat_id { get; set; }
        public string pcat_descr { get; set; }
        public string pcat_flg_ativo { get; set; }
        public int pcat_usr_id { get; set; }
        public string pcat_dta_cad { get; set; }
    }
}
