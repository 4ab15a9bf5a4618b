/*
 * A sqlite-net table row that stores one value as text in pesr_value, with an int pesr_tipo beside
 * it, plus the ids and descriptions of the records it belongs to and coordinates. pesr_hash is
 * indexed without Unique, so several rows can share a hash and be fetched together through the
 * index.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class PesqContR
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        [Indexed]
        public string pesr_hash { get; set; }
        public int pesr_cli_emp_id { get; set; }
        public int pesr_cli_id { get; set; }
        public int pesr_pesq_id { get; set; }
        public string pesr_pesq_descr { get; set; }
        public int pesr_pesc_id { get; set; }
        public string pesr_pesc_descr { get; set; }
        public int pesr_pesa_id { get; set; }
        public int pesr_ppoc_id { get; set; }
        public int pesr_psku_id { get; set; }
        public string pesr_psku_descr { get; set; }
        public string pesr_data { get; set; }
        public string pesr_value { get; set; }
        public int pesr_tipo { get; set; }
        public double pesr_lat { get; set; }
        public double pesr_lng { get; set; }
        public int pesr_usr_id { get; set; }
        public string pesr_dta_cad { get; set; }
    }
}
