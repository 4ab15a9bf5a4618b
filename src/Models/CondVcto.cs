/*
 * SQLite row for a cvto entry: company id and id, an origin id string, description, a double
 * minimum value, and cvto_nr_parc held as a string rather than a number.
 */
namespace ZenroRix.Models
{
    public class CondVcto
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }
        public int cvto_emp_id { get; set; }
        public int cvto_id { get; set; }
        public string cvto_id_org { get; set; }
        public string cvto_descr { get; set; }
        public double cvto_vlr_min { get; set; }
        public string cvto_nr_parc { get; set; }
        public int cvto_usr_id { get; set; }
        public string cvto_dta_cad { get; set; }

    }
}
