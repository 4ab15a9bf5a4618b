/*
 * Maps a SQLite table row with an auto-assigned _id and no indexes. The class has no access
 * modifier, so it is internal to its assembly.
 */
using SQLite;

namespace ZenroRix.Models
{
    class RamoAtv
	{
		 // table / columns mapping
		 [PrimaryKey, AutoIncrement]
		 public	int _id { get; set; }
		 public	int ratv_emp_id { get; set; }
		 public	int ratv_id { get; set; }
		 public	string ratv_descr { get; set; }
		 public	int ratv_usr_id { get; set; }
		 public	string ratv_dta_cad { get; set; }
		 }
	
}
