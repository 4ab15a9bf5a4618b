/*
 * Maps an internal SQLite table row with an auto-assigned _id and no indexes. The three tprz_pc_
 * columns are plain doubles with no range checks, and tprz_flg_def is free text.
 */
using SQLite;

namespace ZenroRix.Models
{
    class TabPrazo
	{
		 // table / columns mapping
		 [PrimaryKey, AutoIncrement]
		 public	int _id { get; set; }
		 public	int tprz_emp_id { get; set; }
		 public int tprz_id { get; set; }
		 public	string tprz_descr { get; set; }
		 public	int tprz_fpg_emp_id { get; set; }
		 public	int tprz_fpg_id { get; set; }
		 public	double tprz_pc_desc { get; set; }
		 public	double tprz_pc_acresc { get; set; }
		 public	double tprz_pc_desc_max { get; set; }
		 public	string tprz_flg_def { get; set; }
		 public	int tprz_usr_id { get; set; }
		 public	string tprz_dta_cad { get; set; }
		 }
	
}
