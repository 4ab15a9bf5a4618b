/*
 * Maps one SQLite table row. _id is an auto-increment primary key filled in on insert, and psku_id
 * is a separately indexed id. flag_cor turns psku_flg_pesq into a color name for display.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class PesqSKU
    {
        [PrimaryKey, AutoIncrement]

        public int _id { get; set; }

        /// <summary>
        /// The index is not unique, so several rows may share one psku_id; it starts at 0 until
        /// set.
        /// </summary>
        [Indexed]
        public int psku_id { get; set; } = 0;
        public string psku_descr { get; set; }
        public string psku_und_vda { get; set; }
        public string psku_cob_barra { get; set; }
        public int psku_pemb_id { get; set; }
        public int psku_pmrc_id { get; set; }
        public int psku_pcat_id { get; set; }
        public string psku_flg_ativo { get; set; }
        public int psku_usr_id { get; set; }
        public string psku_dta_cad { get; set; }
        public string psku_flg_pesq { get; set; }
	
	    /// <summary>
	    /// Derived on each read, and the empty setter discards whatever is assigned. "S" gives
	    /// DarkGreen, while "N", null or any other value keeps the DarkGray default.
	    /// </summary>
	    public string flag_cor
        {
            get
            {
                var cor = "DarkGray";
                try
                {
                    if (psku_flg_pesq == "N")
                    { cor = "DarkGray"; }
                    if (psku_flg_pesq == "S")
                    { cor = "DarkGreen"; }
                  
                }
                catch (Exception)
                {

                }

                return cor;
            }
            set
            { }
        }            
    }
}
