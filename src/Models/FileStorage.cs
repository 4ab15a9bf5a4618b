/*
 * SQLite row describing a stored file: a hash, description and file string, plus a link type and
 * link id that tie it to another record.
 */
namespace ZenroRix.Models
{
    public class FileStorage
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }
        public string fsto_hash { get; set; }
        public string fsto_descr { get; set; }
        public string fsto_arq { get; set; }
        public string fsto_lnk_tipo { get; set; }
        public string fsto_lnk_id { get; set; }
        public int fsto_usr_id { get; set; }
        public string fsto_dta_cad { get; set; }


    }
}
