using System.ComponentModel.DataAnnotations;
using ZenroRix.Aplicacao;
using SQLite; // Não usar EFGet

namespace ZenroRix.Models
{
    // Classe para acesso a Tabela USER_OBJ_LAYOUT
    public class UserObjLayout
    {
        /// <summary>
        /// This type has no PrimaryKey attribute, unlike its sibling tables.
        /// </summary>
        public int objl_obj_id { get; set; }
        public string objl_guia { get; set; }
        public string objl_descr { get; set; }
        public int objl_size { get; set; }

        public int objl_usr_id { get; set; }
        public string objl_dta_cad { get; set; }
    }

    // Campo para crud de objeto
    public class UserObjCrud
    {
        /// <summary>
        /// This is one field of a record that is sent for a generic CRUD action. pk marks whether
        /// the field belongs to the key.
        /// </summary>
        public string pk { get; set; }
        public string type { get; set; }
        public string field { get; set; }
        public string value { get; set; }
    }
}
