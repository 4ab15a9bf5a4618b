/*
 * SQLite row keyed by client, tprc and grp, each as a company id plus id pair, carrying a
 * reference value, a double cdes_pc_desc and a cdes_tipo_desc code. Each key column is indexed
 * separately rather than as one composite index.
 */
namespace ZenroRix.Models
{
    public class ClienteDescGrp
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }

        [SQLite.Indexed]
        public int cdes_cli_emp_id { get; set; }

        [SQLite.Indexed]
        public int cdes_cli_id { get; set; }

        [SQLite.Indexed]
        public int cdes_tprc_emp_id { get; set; }

        [SQLite.Indexed]
        public int cdes_tprc_id { get; set; }

        [SQLite.Indexed]
        public int cdes_grp_emp_id { get; set; }

        [SQLite.Indexed]
        public int cdes_grp_id { get; set; }
        public double cdes_vlr_ref { get; set; }
        public double cdes_pc_desc { get; set; }
        public string cdes_tipo_desc { get; set; }
        public int cdes_usr_id { get; set; }        
        public string cdes_dta_cad { get; set; }
    }
}
