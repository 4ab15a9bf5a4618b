/*
 * Plain fil record with no SQLite attributes; unlike the other models, its fil_dta_cad is a
 * DateTime rather than a string.
 */
using System;

namespace ZenroRix.Models
{
    public class Filial
    {
        public int fil_emp_id { get; set; }
        public int fil_id { get; set; }
        public string fil_id_org { get; set; }
        public string fil_nome { get; set; }
        public int fil_loce_emp_id { get; set; }
        public int fil_loce_id { get; set; }
        public int fil_usr_id { get; set; }
        public DateTime fil_dta_cad { get; set; }
    }

}
