/*
 * SQLite row linking a Comodato record (come_com_id) to an Equipamento item (come_eqpt_id), both
 * indexed. It carries copies of eqpt_descr, eqpt_nr_pat, eqpt_placa and eqpt_chassi, plus notes, a
 * confirmation flag and a boolean _flag.
 */
namespace ZenroRix.Models
{
    public class ComodatoE
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }

        [SQLite.Indexed]
        public int come_com_id { get; set; }

        [SQLite.Indexed]
        public int come_eqpt_id { get; set; }
        public string eqpt_descr { get; set; }
        public string eqpt_nr_pat { get; set; }
        public string eqpt_placa { get; set; }
        public string eqpt_chassi { get; set; }
        public string come_obs { get; set; }
        public string come_flg_conf { get; set; }
        public int come_usr_id { get; set; }
        public string come_dta_cad { get; set; }
        public bool _flag { get; set; }
    }
}
