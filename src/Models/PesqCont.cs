/*
 * Shares most pesc_ column names with PesqC, but lacks its pesq ids, pesc_pesc_id and pesc_ordem,
 * and adds pesc_grpc_id. The two are separate tables, each with its own auto-increment _id and no
 * indexes.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class PesqCont
    {

        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int pesc_id { get; set; }
        public string pesc_descr { get; set; }
        public int pesc_grpc_id { get; set; }
        public string pesc_tipo { get; set; }
        public int pesc_tipo_col { get; set; }
        public string pesc_flg_foto { get; set; }
        public string pesc_flg_ativo { get; set; }
        public string pesc_lista { get; set; }
        public int pesc_usr_id { get; set; }
        public string pesc_dta_cad { get; set; }
    }
}
