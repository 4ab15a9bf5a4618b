/*
 * A sqlite-net table row with a local auto-increment _id, an indexed pmrc_id for lookups, and
 * pmrc_pgrm_id kept as a plain unindexed int.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class PesqMRC
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        [Indexed]
        public int pmrc_id { get; set; }
        public string pmrc_descr { get; set; }
        public int pmrc_pgrm_id { get; set; }
        public string pmrc_flg_ativo { get; set; }
        public int pmrc_usr_id { get; set; }
        public string pmrc_dta_cad { get; set; }
    }
}
