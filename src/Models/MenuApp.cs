/*
 * SQLite row type keyed by mn_id without AutoIncrement, so the caller supplies the key. mn_tipo
 * starts as "USER" unless it is set.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class MenuApp
    {
        [PrimaryKey] 
        public int mn_id { get; set; }
        public string mn_url { get; set; }
        public string mn_descr { get; set; }
        public string mn_coment { get; set; }
        public string mn_ico { get; set; }
        public string mn_ordem { get; set; }
        public string mn_tipo { get; set; } = "USER";
    }
}
