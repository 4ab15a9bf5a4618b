/*
 * Maps a SQLite row tied by the indexed osb_os_id to an osb_bem_id, with bem_* text stored beside
 * it. _flag is an extra bool column with no logic attached here.
 */
namespace ZenroRix.Models
{
    public class OrdemServB
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }

        public bool _flag { get; set; }

        [SQLite.Indexed]
        public int osb_os_id { get; set; }

        public int osb_bem_id { get; set; }

        public string bem_descr { get; set; }

        public string bem_chapa { get; set; }

        public string bem_placa { get; set; }

        public string bem_chassi { get; set; }

        public int osb_usr_id { get; set; }

        public string osb_dta_cad { get; set; }
    }
}
