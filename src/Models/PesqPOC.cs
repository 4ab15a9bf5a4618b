/*
 * PesqPOC is a sqlite-net table row with a local auto-increment _id. viewPesqPOC has no sqlite-net
 * attributes and no _id, and holds only the ppoc_hash, ppoc_id and ppoc_descr of such a row.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class PesqPOC
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int ppoc_id { get; set; }
        public string ppoc_hash { get; set; }
        public string ppoc_descr { get; set; }
        public int ppoc_pown_id { get; set; }
        public string ppoc_flg_ativo { get; set; }
        public int ppoc_usr_id { get; set; }
        public string ppoc_dta_cad { get; set; }
    }

    public class viewPesqPOC
    {
        public string ppoc_hash { get; set; }
        public int ppoc_id { get; set; }
        public string ppoc_descr { get; set; }
    }
}
