/*
 * Defines a SQLite row with a local auto-increment _id, indexed on orcs_orc_emp_id and
 * orcs_orc_id, holding status text and dates as strings.
 */
namespace ZenroRix.Models
{
    public class OrcVdaS
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }

        [SQLite.Indexed]
        public int orcs_orc_emp_id { get; set; }

        [SQLite.Indexed]
        public int orcs_orc_id { get; set; }

        /// <summary>
        /// orcs_orc_situacao and orcs_situacao are separate columns, and nothing here keeps them in
        /// step.
        /// </summary>
        public string orcs_orc_situacao { get; set; }

        public string orcs_dta_sit { get; set; }

        public string orcs_situacao { get; set; }

        public int orcs_pedf_id { get; set; }

        public string orcs_nf { get; set; }

        public string orcs_obs { get; set; }

        public int orcs_usr_id { get; set; }

        public string orcs_dta_cad { get; set; }
    }
}
