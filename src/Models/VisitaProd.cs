/*
 * Stores one product line of a visit with product ids, description, sales unit, supplier code,
 * quantity and creating user. UploadVisita.produtos carries lists of these rows.
 */
using SQLite;

namespace ZenroRix.Models
{


    public class VisitaProd
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        /// <summary>
        /// The index is on visp_id, not on the visit reference visp_vis_id, unlike VisitaNota,
        /// which indexes visn_vis_id.
        /// </summary>
        [Indexed]
        public int visp_id { get; set; }
        public int visp_vis_id { get; set; }
        public int visp_prod_emp_id { get; set; }
        public int visp_prod_id { get; set; }
        public string visp_prod_descr { get; set; }
        public string visp_prod_und_vda { get; set; }
        public string visp_prod_id_forn { get; set; }
        public double visp_qtde { get; set; }
        public int visp_usr_id { get; set; }
        public string visp_usr_nome { get; set; }
        public DateTime visp_dta_cad { get; set; }
        public bool _flag { get; set; }


    }
}
