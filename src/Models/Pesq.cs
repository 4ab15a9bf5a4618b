/*
 * A sqlite-net table row whose only key is the local auto-increment _id. No column carries
 * [Indexed], so queries filtering on pesq_emp_id or pesq_id read the whole table; dates are plain
 * strings.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class Pesq
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int pesq_emp_id { get; set; }
        public int pesq_id { get; set; }
        public int pesq_grp_id { get; set; }
        public string pesq_descr { get; set; }
        public int pesq_acao { get; set; }
        public int pesq_alvo { get; set; }
        public double pesq_peso { get; set; }
        public string pesq_obs { get; set; }
        public string pesq_dta_val { get; set; }
        public string pesq_flg_ativo { get; set; }
        public int pesq_usr_id { get; set; }
        public string pesq_dta_cad { get; set; }
    }
}
