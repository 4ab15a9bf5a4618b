/*
 * Maps a local SQLite row whose auto-increment _id is a separate column from tfre_id. The class
 * has no access modifier, so it is internal to the assembly.
 */
using ZenroRix.Aplicacao;
using SQLite;

namespace ZenroRix.Models;

class TipoFrete
{

    [PrimaryKey, AutoIncrement] public int _id { get; set; }
    public int tfre_id { get; set; }
    public string tfre_descr { get; set; }
    public int tfre_usr_id { get; set; }
    public string tfre_dta_cad { get; set; }

}
