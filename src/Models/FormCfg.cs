 /*
  * Row type for a SQLite table that holds fcfg_* string settings and an integer fcfg_size.
  */
 using SQLite;

namespace ZenroRix.Models
{
    public class FormCfg
    {
        /// <summary>
        /// SQLite fills _id on insert. No column is marked unique, so several rows may share
        /// fcfg_table and fcfg_field.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        /// <summary>
        /// Indexed, so filters on fcfg_table need not scan the whole table.
        /// </summary>
        [Indexed]
        public string fcfg_table { get; set; }
        public string fcfg_field { get; set; }
        public string fcfg_rotulo { get; set; }
        public string fcfg_tipo { get; set; }
        public int fcfg_size { get; set; }
        public string fcfg_valor { get; set; }
        public string fcfg_default { get; set; }
        public string fcfg_flg_req { get; set; }
        public string fcfg_mascara { get; set; }
        public string fcfg_ordem { get; set; }
        public string fcfg_class { get; set; }
        public string fcfg_help { get; set; }
        public string fcfg_folder { get; set; }
    }
}
