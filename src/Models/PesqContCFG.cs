/*
 * A sqlite-net table row that links ids by value: pcfg_pesq_id, pcfg_pesc_id, pcfg_pesa_id and
 * pcfg_ppoc_id match id names in Pesq, PesqC, PesqArea and PesqPOC, next to pcfg_nivel and
 * pcfg_sub_nivel. No index or foreign key is declared.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class PesqContCFG
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int pcfg_id { get; set; }
        public int pcfg_pesq_id { get; set; }
        public int pcfg_nivel { get; set; }
        public int pcfg_sub_nivel { get; set; }
        public int pcfg_pesc_id { get; set; }
        public int pcfg_pesa_id { get; set; }
        public int pcfg_ppoc_id { get; set; }
        public string pcfg_flg_foto { get; set; }
        public string pcfg_flg_foto_obgr { get; set; }
        public int pcfg_usr_id { get; set; }
        public string pcfg_dta_cad { get; set; }
    }
}
