/*
 * Plain holder of string values per pusr_usr_id, with no SQLite attributes or key.
 */
namespace ZenroRix.Models
{
    public class ParametroUsuario
    {
        public int pusr_usr_id { get; set; }
        public string pusr_campo { get; set; }
        public string pusr_descr { get; set; }
        public string pusr_valor { get; set; }
    }
}
