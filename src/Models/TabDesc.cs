/*
 * Maps a SQLite table row with an auto-assigned _id and separate non-unique indexes on tdes_emp_id
 * and tdes_id. tdes_dta_vig and tdes_dta_val are strings, so any date comparison depends on their
 * text format.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class TabDesc
    {
         // table / columns mapping
         [PrimaryKey, AutoIncrement]
         public	int _id { get; set; }
         [Indexed]
         public int tdes_emp_id { get; set; }
         [Indexed]
         public int tdes_id { get; set; }
         public	string tdes_descr { get; set; }
         public	string tdes_dta_vig { get; set; }
         public	string tdes_dta_val { get; set; }
         public	string tdes_flg_ativo { get; set; }
         public	int tdes_usr_id { get; set; }
         public	string tdes_dta_cad { get; set; }
    }
}
