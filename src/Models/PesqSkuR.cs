/*
 * Maps a SQLite table row keyed by an auto-assigned _id and indexed on the text pesr_hash. Each
 * row carries ids beside their description text, plus the pv, pc, fv, inv and est values.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class PesqSkuR
    {
        [PrimaryKey, AutoIncrement]

        public int _id { get; set; }
        [Indexed]
        public string pesr_hash { get; set; }
        public int pesr_cli_emp_id { get; set; }
        public int pesr_cli_id { get; set; }
        public int pesr_pesq_id { get; set; }
        public string pesr_pesq_descr { get; set; }
        public int pesr_pesa_id { get; set; }
        public int pesr_ppoc_id { get; set; }
        public string pesr_ppoc_hash { get; set; }
        public int pesr_psku_id { get; set; }
        public string pesr_psku_descr { get; set; }
        public double pesr_psku_pv { get; set; }
        /// <summary>
        /// Held as a string, unlike the double-typed pv, fv, inv and est fields beside it.
        /// </summary>
        public string pesr_psku_pc { get; set; }
        public double pesr_psku_fv { get; set; }
        public double pesr_psku_inv { get; set; }
        public double pesr_psku_est { get; set; }
        public int pesr_tipo { get; set; }
        public string pesr_data { get; set; }
        public string pesr_value { get; set; }
        public int pesr_usr_id { get; set; }
        public string pesr_dta_cad { get; set; }
    }
}
