/*
 * Stores one type row with a local auto-increment key, its own vist_id, a description and the
 * creating user and time.
 */
using SQLite;

namespace ZenroRix.Models
{

    public class VisitaTipo
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int vist_id { get; set; }
        public string vist_descr { get; set; }
        public int vist_usr_id { get; set; }
        public string vist_usr_nome { get; set; }
        public DateTime vist_dta_cad { get; set; }


    }
}
