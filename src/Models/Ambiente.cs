namespace ZenroRix.Models
{
    //Representacao dos dados em memoria no app
    internal class Ambiente
    {
        public string TenantId { get; set; }
        public string UrlBase { get; set; }
        /// <summary>
        /// Zero until a value is assigned.
        /// </summary>
        public int Timeout { get; set; } = 0;

    }
}
