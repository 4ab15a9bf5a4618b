/*
 * Maps a SQLite table row with an auto-assigned _id and separate single-column indexes on
 * pcfg_pesq_id, pcfg_pesa_id and pcfg_ppoc_id for lookups by those ids.
 */
using SQLite;

namespace ZenroRix.Models
{

    public class PesqSkuCFG
    {
        [PrimaryKey, AutoIncrement]

        public int _id { get; set; }
        public int pcfg_id { get; set; }
        [Indexed]
        public int pcfg_pesq_id { get; set; }
        public int pcfg_nivel { get; set; }
        public int pcfg_sub_nivel { get; set; }
        [Indexed]
        public int pcfg_pesa_id { get; set; }
        [Indexed]
        public int pcfg_ppoc_id { get; set; }
        public int pcfg_psku_id { get; set; }
        /// <summary>
        /// The five flag columns are free text. Their pv, pc, fv, inv and est suffixes match the
        /// five pesr_psku_ value fields of PesqSkuR.
        /// </summary>
        public string pcfg_flg_pv { get; set; }
        public string pcfg_flg_pc { get; set; }
        public string pcfg_flg_fv { get; set; }
        public string pcfg_flg_inv { get; set; }
        public string pcfg_flg_est { get; set; }
        public int pcfg_usr_id { get; set; }
        public string pcfg_dta_cad { get; set; }
    }
}
