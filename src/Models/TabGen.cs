/*
 * Maps an internal SQLite table row with an auto-assigned _id and no indexes. SQLite has no
 * boolean type, so _flag is stored as an integer.
 */
using SQLite;

namespace ZenroRix.Models
{
    class TabGen
	{
		 // table / columns mapping
		 [PrimaryKey, AutoIncrement]
		 public	int _id { get; set; }
		 public	string tb_tipo { get; set; }
         public bool _flag { get; set; }
		 public	int tb_id { get; set; }
		 public	string tb_descr { get; set; }
		 public	string tb_tipo_lst { get; set; }
		 public	int tb_usr_id { get; set; }
		 public	string tb_dta_cad { get; set; }
		 }

}
