/*
 * Maps a SQLite table row linking the cbos_cbo pair to the cbos_seg pair. Each of the four id
 * columns is indexed on its own, and no uniqueness rule applies.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class TabComboS
    {
        [PrimaryKey, AutoIncrement]
	    public	int _id { get; set; }
        [Indexed]
        public int cbos_cbo_emp_id { get; set; }
        [Indexed]
        public int cbos_cbo_id { get; set; }
        [Indexed]
        public int cbos_seg_emp_id { get; set; }
        [Indexed]
        public int cbos_seg_id { get; set; }
	    public	int cbos_usr_id { get; set; }
	    public	string cbos_dta_cad { get; set; }
	    
    }
}
