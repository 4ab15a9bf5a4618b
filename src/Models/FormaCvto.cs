 /*
  * SQLite row type made of integer id columns, mostly in *_emp_id and *_id pairs, plus a string
  * fpcv_dta_cad.
  */
 using SQLite;

namespace ZenroRix.Models
{
    public class FormaCvto
    {
        /// <summary>
        /// _id is the auto-incremented row key. fpcv_id is an ordinary column, with no uniqueness
        /// or index declared.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int fpcv_emp_id { get; set; }
        public int fpcv_id { get; set; }
        public int fpcv_fpg_emp_id { get; set; }
        public int fpcv_fpg_id { get; set; }
        public int fpcv_cvto_emp_id { get; set; }
        public int fpcv_cvto_id { get; set; }
        public int fpcv_opft_emp_id { get; set; }
        public int fpcv_opft_id { get; set; }
        public int fpcv_fil_emp_id { get; set; }
        public int fpcv_fil_id { get; set; }
        public int fpcv_grpc_id { get; set; }
        public int fpcv_usr_id { get; set; }
        public string fpcv_dta_cad { get; set; }
    }
}
