/*
 * Maps one row of a local SQLite table through the sqlite-net attributes. _id is an
 * auto-incremented primary key assigned on insert. The four int columns marked Indexed carry
 * indexes, so queries that filter on them avoid full table scans. The remaining fields are
 * unindexed doubles and strings. tprc_dta_cad is stored as text, not DateTime, so its format is
 * set by whatever code writes it.
 */
using SQLite;

namespace ZenroRix.Models;

public class TabPrecoP
{

    [PrimaryKey, AutoIncrement] public int _id { get; set; }
    [Indexed] public int tprc_tprc_emp_id { get; set; }
    [Indexed] public int tprc_tprc_id { get; set; }
    [Indexed] public int tprc_prod_emp_id { get; set; }
    [Indexed] public int tprc_prod_id { get; set; }
    public string tprc_prod_descr { get; set; }
    public string tprc_prod_und_vda { get; set; }
    public double tprc_prc_com { get; set; }
    public double tprc_prc_blq { get; set; }
    public double tprc_prc_vda { get; set; }
    public double tprc_pmc { get; set; }
    public double tprc_prc_min { get; set; }
    public double tprc_pc_desc { get; set; }
    public string tprc_flg_ativo { get; set; }
    public string tprc_flg_ecom { get; set; }
    public string tprc_flg_promocao { get; set; }
    public double tprc_pc_comis { get; set; }
    public double tprc_pc_ind { get; set; }
    public double tprc_pc_comis_1 { get; set; }
    public int tprc_usr_id { get; set; }
    public string tprc_dta_cad { get; set; }

}
