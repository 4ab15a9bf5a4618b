/*
 * Maps a SQLite table row with an auto-assigned _id and no other indexes, so lookups by rot_emp_id
 * or rot_id scan the table. rot_flg_ativo and rot_dta_cad are free text with no format enforced.
 */
using SQLite;

namespace ZenroRix.Models
{
    public	class Rota
	{
		 [PrimaryKey, AutoIncrement]
		 public	int _id { get; set; }
		 public	int rot_emp_id { get; set; }
		 public	int rot_tipo { get; set; }
		 public	int rot_id { get; set; }
		 public	string rot_descr { get; set; }
		 public	string rot_email { get; set; }
		 public	int rot_vend_id { get; set; }
		 public	int rot_sup_id { get; set; }
		 public	int rot_ger_id { get; set; }
		 public	int rot_dia_fat { get; set; }
		 public	string rot_flg_ativo { get; set; }
		 public	int rot_usr_id { get; set; }
		 public	string rot_dta_cad { get; set; }
	
}
}
