/*
 * Maps a SQLite table row with an auto-assigned _id and separate non-unique indexes on tprc_emp_id
 * and tprc_id. Its references to other rows are emp_id and id int pairs, tprc_cvto_ and
 * tprc_tfre_. The amount columns are doubles with no range checks, and tprc_dta_val and
 * tprc_dta_cad are strings whose format is not enforced.
 */
using SQLite;

namespace ZenroRix.Models;

public	class TabPreco
	{
		 // table / columns mapping
		 [PrimaryKey, AutoIncrement]
		 public	int _id { get; set; }
		 [Indexed]
		 public	int tprc_emp_id { get; set; }
		 [Indexed]
		 public	int tprc_id { get; set; }
		 public	string tprc_descr { get; set; }
		 public	string tprc_flg_ativo { get; set; }
		 public	string tprc_flg_promo { get; set; }
		 public	string tprc_dta_val { get; set; }
		 public	double tprc_vlr_min { get; set; }
		 public	double tprc_vlr_min_vis { get; set; }
		 public	double tprc_prc_min { get; set; }
		 public	string tprc_uf { get; set; }
		 public	double tprc_vlr_km { get; set; }
		 public	double tprc_vlr_min_frete { get; set; }
		 public	double tprc_vlr_isento_frete { get; set; }
		 public	double tprc_pc_comis { get; set; }
		 public	double tprc_pc_desc { get; set; }
		 public	int tprc_cvto_emp_id { get; set; }
		 public	int tprc_cvto_id { get; set; }
		 public	int tprc_tfre_emp_id { get; set; }
		 public	int tprc_tfre_id { get; set; }
		 public	int tprc_usr_id { get; set; }
		 public	string tprc_dta_cad { get; set; }
		 }
