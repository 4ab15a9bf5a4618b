/*
 * Maps a SQLite table row with four columns indexed one by one. tfem_id is a plain, unindexed
 * column separate from the auto-assigned _id, and tfem_lnk_id and tfem_emb are text.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class TabFreteEmb
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int tfem_id { get; set; }
        [Indexed]
        public int tfem_tfre_emp_id { get; set; }
        [Indexed]
        public int tfem_tfre_id { get; set; }
        [Indexed]
        public string tfem_lnk_id { get; set; }
        [Indexed]
        public string tfem_emb { get; set; }
        public double tfem_vlr_frete { get; set; }
        public int tfem_usr_id { get; set; }
        public string tfem_dta_cad { get; set; }
    }
}
