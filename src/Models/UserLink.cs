using System.ComponentModel.DataAnnotations;
using SQLite; // Não usar EFGet

namespace ZenroRix.Models
{
    // Classe para acesso a Tabela USER_LINK
    public class UserLink
    {
        /// <summary>
        /// This is a SQLite auto-increment key. lnk_id holds the separate identifier from the
        /// table.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }

        public int lnk_id { get; set; }
        public string lnk_descr { get; set; }
        public string lnk_url { get; set; }
    }
}
