 using SQLite;

namespace ZenroRix.Models
{
    /// <summary>
    /// Labour item with hourly price and cost, linked to a customer id.
    /// </summary>
    public class MaoObra
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int maob_id { get; set; }
        public string maob_descr { get; set; }
        public double maob_vlr_hora { get; set; }
        public double maob_vlr_custo { get; set; }
        public int maob_cli_id { get; set; }
    }
}
