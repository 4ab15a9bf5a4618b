/*
 * Maps an internal SQLite table row with an auto-assigned _id and no indexes beyond that key.
 */
using SQLite;

namespace ZenroRix.Models
{
    class Segmento
	{
		 // table / columns mapping
		 [PrimaryKey, AutoIncrement]
		 public	int _id { get; set; }
		 public	int seg_emp_id { get; set; }
		 public	int seg_id { get; set; }
		 public	string seg_descr { get; set; }
		 public	int seg_usr_id { get; set; }
		 public	string seg_dta_cad { get; set; }
		 }

}
