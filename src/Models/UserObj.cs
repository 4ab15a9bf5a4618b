/*
 * Maps one USER_OBJ row for the SQLite library. It keeps descriptive text (caption, comment) and
 * the model, view and controller names as strings, with a group id, the id of the user who
 * registered it, and the registration date held as a string.
 */
using System.ComponentModel.DataAnnotations;
using SQLite; // Não usar EFGet

namespace ZenroRix.Models
{
    // Classe para acesso a Tabela USER_OBJ
    public class UserObj
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }

        public int obj_id { get; set; }
        public string obj_descr { get; set; }
        public string obj_caption { get; set; }
        public string obj_comment { get; set; }
        public string obj_model { get; set; }
        public string obj_view { get; set; }
        public string obj_ctrl { get; set; }

        public int obj_grpo_id { get; set; }

        public int obj_usr_id { get; set; }
        public string obj_dta_cad { get; set; }
    }
}
