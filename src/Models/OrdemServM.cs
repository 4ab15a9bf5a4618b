/*
 * Maps a SQLite row attached through the indexed osm_os_id with quantity, unit value, discount and
 * item value as separate doubles. Nothing here computes osm_vlr_item from the others, so it holds
 * whatever was stored.
 */
namespace ZenroRix.Models
{
    public class OrdemServM
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }

        public bool _flag { get; set; }

        [SQLite.Indexed]
        public int osm_os_id { get; set; }

        public int osm_maob_id { get; set; }

        public string maob_descr { get; set; }

        public double osm_qtde { get; set; }

        public double osm_vlr_unit { get; set; }

        public double osm_vlr_desc { get; set; }

        public double osm_vlr_item { get; set; }

        public int osm_usr_id { get; set; }

        public string osm_dta_cad { get; set; }
    }
}
