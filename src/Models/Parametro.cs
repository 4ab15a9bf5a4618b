/*
 * Maps a SQLite row of text columns under a numeric sys_emp_id. sys_valor is always text whatever
 * it represents, and nothing declared here makes any column unique.
 */
namespace ZenroRix.Models
{
    public class Parametro
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrementAttribute]
        public int _id { get; set; }

        public int sys_emp_id { get; set; }

        public string sys_tabela { get; set; }

        public string sys_campo { get; set; }

        public string sys_descr { get; set; }

        public string sys_valor { get; set; }
    }
}
