/*
 * Plain internal class with no SQLite attributes, so none of its five columns is marked as a key
 * or index.
 */
namespace ZenroRix.Models
{
    class Municipio
    {
        public int mun_id { get; set; }
        public string mun_descr { get; set; }
        public string mun_uf { get; set; }
        public int mun_usr_id { get; set; }
        public string mun_dta_cad { get; set; }
    }
}
