/*
 * A sqlite-net table row with a local auto-increment _id and an unindexed pesa_id, the same id
 * that PesqContCFG, PesqContR and PesqR hold in their pesa_id columns.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class PesqArea
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int pesa_id { get; set; }
        public string pesa_descr { get; set; }
        public string pesa_flg_ativo { get; set; }
        public int pesa_usr_id { get; set; }
        public string pesa_dta_cad { get; set; }
    }
}
