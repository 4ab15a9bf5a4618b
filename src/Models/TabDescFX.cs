/*
 * Maps a SQLite table row tying the tdfx_tdes pair to the tdfx_prod pair, with each of the four
 * indexed on its own. tdfx_prod_descr and tdfx_prod_und_vda are held as text in the row itself.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class TabDescFX
    {
     // table / columns mapping
     [PrimaryKey, AutoIncrement]
     public	int _id { get; set; }
     [Indexed]
     public int tdfx_tdes_emp_id { get; set; }
     [Indexed]
     public int tdfx_tdes_id { get; set; }
     [Indexed]
     public int tdfx_prod_emp_id { get; set; }
     [Indexed]
     public int tdfx_prod_id { get; set; }
     public	string tdfx_prod_descr { get; set; }
     public	string tdfx_prod_und_vda { get; set; }
     /// <summary>
     /// Both bounds are plain doubles; nothing here orders them or checks for overlap with other
     /// rows.
     /// </summary>
     public	double tdfx_fx_ini { get; set; }
     public	double tdfx_fx_fim { get; set; }
     public	double tdfx_pc_desc { get; set; }
     public	double tdfx_vlr_desc { get; set; }
     public	int tdfx_usr_id { get; set; }
     public	string tdfx_dta_cad { get; set; }
     
    }
}
