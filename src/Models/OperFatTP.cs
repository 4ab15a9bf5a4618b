/*
 * Unlike its sibling row types, declares no _id and no PrimaryKey attribute. It holds an opft
 * pair, a tprz pair and a text optp_dta_cad.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class OperFatTP
    {
        public int optp_opft_emp_id { get; set; }
        public int optp_opft_id { get; set; }
        public int optp_tprz_emp_id { get; set; }
        public int optp_tprz_id { get; set; }
        public int optp_usr_id { get; set; }
        public string optp_dta_cad { get; set; }

    }
}
