/*
 * SQLite row for a client occurrence with type, date, time, description, document number, motv id,
 * coordinates and send flag, indexed by client company and id. The class has no access modifier,
 * so it is internal to its assembly.
 */
namespace ZenroRix.Models
{
    class ClienteOco
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }

        [SQLite.Indexed]
        public int clio_cli_emp_id { get; set; }

        [SQLite.Indexed]
        public int clio_cli_id { get; set; }

        public int clio_tipo { get; set; }

        public string clio_dta_oco { get; set; }

        public string clio_hora_oco { get; set; }

        public string clio_descr { get; set; }

        public string clio_nr_doc { get; set; }    

        public int clio_motv_id { get; set; }

        public int clio_usr_id { get; set; }

        public string clio_dta_cad { get; set; }

        public double clio_lat { get; set; }

        public double clio_lng { get; set; }

        public string clio_flg_send { get; set; }



    }
}
