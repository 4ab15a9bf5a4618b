/*
 * SQLite row type that stores lin_descr and lin_descr_pai as plain text and is keyed by an
 * auto-incremented _id.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class LinProd
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int lin_emp_id { get; set; }
        public int lin_id { get; set; }
        public string lin_descr { get; set; }
        public string lin_descr_pai { get; set; }
    }
}
