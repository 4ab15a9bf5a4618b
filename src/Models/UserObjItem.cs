/*
 * Maps one USER_OBJ_ITEM row for the SQLite library: a field definition carrying caption, type,
 * size, mask, default, help text and relation settings (object, field, filter). Flags such as
 * required, visible, enabled, pk and auto are kept as strings, not bools, so callers compare text
 * values. Only obji_size is numeric.
 */
using System.ComponentModel.DataAnnotations;
using SQLite; // Não usar EFGet

namespace ZenroRix.Models
{
    // Classe para acesso a Tabela USER_OBJ_ITEM
    public class UserObjItem
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }

        public int obji_obj_id { get; set; }
        public string obji_descr { get; set; }
        public string obji_caption { get; set; }
        public string obji_comment { get; set; }
        public string obji_auto { get; set; }
        public string obji_type { get; set; }
        public int obji_size { get; set; }
        public string obji_required { get; set; }
        public string obji_default { get; set; }
        public string obji_pk { get; set; }
        public string obji_list { get; set; }
        public string obji_visible { get; set; }
        public string obji_enabled { get; set; }
        public string obji_rel_obj { get; set; }
        public string obji_rel_field { get; set; }
        public string obji_rel_filter { get; set; }
        public string obji_help { get; set; }
        public string obji_mask { get; set; }

        public int obji_usr_id { get; set; }
        public string obji_dta_cad { get; set; }
    }
}
