/*
 * SQLite row for an eqp entry with id, type, description, abbreviation, user id and a date string;
 * _id is the local auto-increment key.
 */
namespace ZenroRix.Models
{
    public class Equipe
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }
        public int eqp_id { get; set; }
        public int eqp_tipo { get; set; }                 
        public string eqp_descr { get; set; }
        public string eqp_abrev { get; set; }
        public int eqp_usr_id { get; set; }
        public string eqp_dta_cad { get; set; }

    }
}
