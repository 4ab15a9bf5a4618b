/*
 * Maps a SQLite table row with nine separately indexed int columns. Each [Indexed] builds its own
 * single-column index rather than one composite index, so every insert or update maintains all
 * nine.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class TabComboP
    {
        [PrimaryKey, AutoIncrement]
	    public	int _id { get; set; }
        [Indexed]
        public int cbop_cbo_emp_id { get; set; }
        [Indexed]
        public int cbop_cbo_id { get; set; }
        [Indexed]
        public int cbop_prod_emp_id { get; set; }
        [Indexed]
        public int cbop_prod_id { get; set; }
        [Indexed]
        public int cbop_nivel { get; set; }
        [Indexed]
        public int cbop_grp_emp_id { get; set; }
        [Indexed]
        public int cbop_grp_id { get; set; }
        [Indexed]
        public int cbop_opft_emp_id { get; set; }
        [Indexed]
        public int cbop_opft_id { get; set; }
        public double cbop_qtde { get; set; }
	    public	int cbop_usr_id { get; set; }
	    public	string cbop_dta_cad { get; set; }
	    
    }
}
