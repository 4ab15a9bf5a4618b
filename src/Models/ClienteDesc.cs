/*
 * SQLite row holding a double cdes_pc_desc keyed by client, tprc and lin, each given as a company
 * id plus id pair. Every key column gets its own single-column index, and _id is the local
 * auto-increment key.
 */
namespace ZenroRix.Models
{
    public class ClienteDesc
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
        public int cdes_lin_emp_id { get; set; }

        [SQLite.Indexed]
        public int cdes_lin_id { get; set; }

        public double cdes_pc_desc { get; set; }

        public int cdes_usr_id { get; set; }

        public string cdes_dta_cad { get; set; }

    }
}
