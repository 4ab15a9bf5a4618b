/*
 * Plain holder of four values with no SQLite mapping; every field starts null or 0.
 */
namespace ZenroRix.Models
{
    public class StatusService
    {
        public string status { get; set; }
        public string message { get; set; }
        public string token { get; set; }
        public int id { get; set; }
    }
}
