/*
 * Maps a SQLite table row tying the tpfx_tprc pair to the tpfx_prod pair, with each of the four
 * indexed on its own.
 */
using SQLite;

namespace ZenroRix.Models
{
    public	class TabPrecoFX
	{
		 // table / columns mapping
		 [PrimaryKey, AutoIncrement]
		 public	int _id { get; set; }
		 [Indexed]
		 public	int tpfx_tprc_emp_id { get; set; }
		 [Indexed]
		 public	int tpfx_tprc_id { get; set; }
		 [Indexed]
		 public	int tpfx_prod_emp_id { get; set; }
		 [Indexed]
		 public	int tpfx_prod_id { get; set; }
		 public	string tpfx_prod_descr { get; set; }
		 public	string tpfx_prod_und_vda { get; set; }
		 /// <summary>
		 /// tpfx_fx_ini and tpfx_fx_fim are plain doubles; nothing here orders them or prevents
		 /// rows with overlapping ranges.
		 /// </summary>
		 public	double tpfx_fx_ini { get; set; }
		 public	double tpfx_fx_fim { get; set; }
		 public	double tpfx_prc_vda { get; set; }
		 public	int tpfx_usr_id { get; set; }
		 public	string tpfx_dta_cad { get; set; }
	}
}
