/*
 * Maps a SQLite table row with an auto-assigned _id and separate non-unique indexes on cbo_emp_id
 * and cbo_id. The tprc, fpg and cvto references are each stored as an emp_id and id pair.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class TabCombo
    {
        [PrimaryKey, AutoIncrement]
	    public	int _id { get; set; }
        [Indexed]
        public int cbo_emp_id { get; set; }
        [Indexed]
        public int cbo_id { get; set; }
	    public	string cbo_descr { get; set; }
	    public	int cbo_tprc_emp_id { get; set; }
	    public	int cbo_tprc_id { get; set; }
	    public	int cbo_fpg_emp_id { get; set; }
	    public	int cbo_fpg_id { get; set; }
	    public	int cbo_cvto_emp_id { get; set; }
	    public	int cbo_cvto_id { get; set; }
	    public	string cbo_dta_val { get; set; }
	    public	string cbo_flg_ativo { get; set; }
	    public	int cbo_usr_id { get; set; }
	    public	string cbo_dta_cad { get; set; }

    }
}
