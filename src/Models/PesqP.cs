/*
 * A sqlite-net table row that pairs pesp_pesq_emp_id and pesp_pesq_id with pesp_prod_emp_id,
 * pesp_prod_id and a stored pesp_prod_descr. With no index declared, filtering by pesp_pesq_id
 * reads the whole table.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class PesqP
    {

        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int pesp_pesq_emp_id { get; set; }
        public int pesp_pesq_id { get; set; }
        public int pesp_prod_emp_id { get; set; }
        public int pesp_prod_id { get; set; }
        public string pesp_prod_descr { get; set; }
        public int pesp_usr_id { get; set; }
        public string pesp_dta_cad { get; set; }
    }
}
