/*
 * Maps a SQLite table row with separate indexes on the tflo_tfre pair, tflo_uf and tflo_cidade.
 * The text columns use SQLite's default binary collation, so equality matches are case-sensitive
 * unless a query says otherwise.
 */
using SQLite;

namespace ZenroRix.Models;

public	class TabFreteLoc
	{
		 // table / columns mapping
		 [PrimaryKey, AutoIncrement]
		 public	int _id { get; set; }
		 [Indexed]
		 public	int tflo_tfre_emp_id { get; set; }
		 [Indexed]
		 public	int tflo_tfre_id { get; set; }
		 [Indexed]
		 public	string tflo_uf { get; set; }
		 [Indexed]
		 public	string tflo_cidade { get; set; }
		 public	int tflo_tipo_frete { get; set; }
		 public	double tflo_vlr_kg { get; set; }
		 public	double tflo_vlr_kg_terc { get; set; }
		 public	double tflo_vlr_min { get; set; }
		 public	double tflo_peso_min { get; set; }
		 public	double tflo_pc_valor { get; set; }
		 public	int tflo_usr_id { get; set; }
		 public	string tflo_dta_cad { get; set; }
	}
