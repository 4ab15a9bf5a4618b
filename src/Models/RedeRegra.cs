/*
 * Maps a SQLite table row with an auto-assigned _id. All other columns are unindexed ints, apart
 * from the text redr_dta_cad, so queries on them scan the table.
 */
using SQLite;

namespace ZenroRix.Models
{
    public	class RedeRegra
	{
		 // table / columns mapping
		 [PrimaryKey, AutoIncrement]
		 public	int _id { get; set; }
		 public	int redr_rede_emp_id { get; set; }
		 public	int redr_rede_id { get; set; }
		 public	int redr_id { get; set; }
		 public	int redr_fpg_id { get; set; }
		 public	int redr_cvto_id { get; set; }
		 public	int redr_tprc_id { get; set; }
		 public	int redr_tipo { get; set; }
		 public	int redr_usr_id { get; set; }
		 public	string redr_dta_cad { get; set; }
	}
}
