using System.ComponentModel.DataAnnotations;
using SQLite; // Não usar EFGet

namespace ZenroRix.Models
{
    // Classe para acesso a Tabela USER_REPORT
    public class UserReport
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }

        /// <summary>
        /// The bic_ prefix is used here, even though the table is USER_REPORT.
        /// </summary>
        public int bic_id { get; set; }
        public string bic_descr { get; set; }
        public string bic_coment { get; set; }
    }
}
