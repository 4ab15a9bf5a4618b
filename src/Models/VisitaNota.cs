/*
 * Stores one note with a date, text and creating user. visn_vis_id is indexed for lookups by visit
 * id, and UploadVisita.notas carries lists of these rows.
 */
using SQLite;

namespace ZenroRix.Models
{


    public class VisitaNota
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int visn_id { get; set; }

        [Indexed]
        public int visn_vis_id { get; set; }
        public DateTime visn_data { get; set; }
        public string visn_nota { get; set; }
        public int visn_usr_id { get; set; }
        public string visn_usr_nome { get; set; }
        public DateTime visn_dta_cad { get; set; }


    }
}
