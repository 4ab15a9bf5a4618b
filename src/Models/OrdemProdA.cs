/*
 * Maps a SQLite row with only an auto-increment _id as key. The op-prefixed id columns are plain
 * values with no index or foreign key declared, so lookups by them scan the table.
 */
namespace ZenroRix.Models
{
    public class OrdemProdA
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }

        public int opa_id { get; set; }

        public int opa_op_emp_id { get; set; }

        public int opa_op_id { get; set; }

        public string opa_op_id_org { get; set; }

        public int opa_prod_emp_id { get; set; }

        public int opa_prod_id { get; set; }

        public double opa_qtde { get; set; }

        public string opa_dta_mov { get; set; }

        public string opa_tipo { get; set; }

        public int opa_usr_id { get; set; }

        public string opa_dta_cad { get; set; }

        public string opa_flg_send { get; set; }
    }
}
