/*
 * A sqlite-net table row with a local auto-increment _id and no indexes. pesc_pesq_emp_id and
 * pesc_pesq_id follow Pesq's id names, but nothing here checks that a matching Pesq row exists.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class PesqC
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int pesc_id { get; set; }
        public int pesc_pesq_emp_id { get; set; }
        public int pesc_pesq_id { get; set; }
        public int pesc_pesc_id { get; set; }
        public string pesc_descr { get; set; }
        public string pesc_tipo { get; set; }
        public int pesc_tipo_col { get; set; }
        public string pesc_flg_foto { get; set; }
        public string pesc_flg_ativo { get; set; }
        public string pesc_lista { get; set; }
        /// <summary>
        /// A string, so sorting on pesc_ordem compares text, and "10" sorts before "2".
        /// </summary>
        public string pesc_ordem { get; set; }
        public int pesc_usr_id { get; set; }
        public string pesc_dta_cad { get; set; }
    }
}
