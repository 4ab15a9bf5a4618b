/*
 * Maps a SQLite table row with an auto-assigned _id and separate non-unique indexes on tfre_emp_id
 * and tfre_id. tfre_regra_calc is an int code whose values are not defined here.
 */
using SQLite;

namespace ZenroRix.Models;

public	class TabFrete
	{
		 // table / columns mapping
		 [PrimaryKey, AutoIncrement]
		 public	int _id { get; set; }
		 [Indexed]
		 public	int tfre_emp_id { get; set; }
		 [Indexed]
		 public	int tfre_id { get; set; }
		 public	string tfre_descr { get; set; }
		 public	string tfre_flg_ativo { get; set; }
		 public	int tfre_regra_calc { get; set; }
		 public	double tfre_pc_rateio { get; set; }
		 public	int tfre_tprc_emp_id { get; set; }
		 public	int tfre_tprc_id { get; set; }
		 public	int tfre_usr_id { get; set; }
		 public	string tfre_dta_cad { get; set; }
		 
	}
