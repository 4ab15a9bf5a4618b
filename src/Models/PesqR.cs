/*
 * A sqlite-net table row with an indexed, non-unique pesr_hash, a column name it shares with
 * PesqContR. It holds pesa and ppoc ids with their descriptions, and stores the ppoc hash
 * alongside them.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class PesqR
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        [Indexed]
        public string pesr_hash { get; set; }
        public int pesr_pesq_id { get; set; }
        public int pesr_pesa_id { get; set; }
        public string pesr_pesa_descr { get; set; }
        public int pesr_ppoc_id { get; set; }
        public string pesr_ppoc_descr { get; set; }
        public string pesr_ppoc_hash { get; set; }
    }
}
