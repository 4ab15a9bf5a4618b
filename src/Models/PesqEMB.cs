/*
 * A sqlite-net table row with a local auto-increment _id, an indexed pemb_id for lookups, and
 * pemb_pgre_id kept as a plain unindexed int.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class PesqEMB
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        [Indexed]
        public int pemb_id { get; set; }
        public string pemb_descr { get; set; }
        public int pemb_pgre_id { get; set; }
        public string pemb_flg_ativo { get; set; }
        public int pemb_usr_id { get; set; }
        public string pemb_dta_cad { get; set; }
    }
}
