/*
 * SQLite row for a stored document with description, file, link type and link id. doc_id is a
 * primary key without AutoIncrement, so callers supply it, and SQLite rejects a second row with
 * the same value.
 */
namespace ZenroRix.Models
{
    public class DocArq
    {
        [SQLite.PrimaryKey]        
        public int doc_id { get; set; }

        public int doc_emp_id { get; set; }

        public string doc_descr { get; set; }

        public string doc_arq { get; set; }

        public string doc_lnk_tipo { get; set; }

        public string doc_lnk_id { get; set; }

        public string doc_tipo { get; set; }

        public string doc_usr_id { get; set; }

        public string doc_dta_cad { get; set; }


    }
}
