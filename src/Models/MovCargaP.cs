 /*
  * SQLite row type in which CHAVE is an int, whereas MovCarga stores its CHAVE as text. QUANTIDADE
  * is a double, FLAG a bool and the rest strings.
  */
 using SQLite;

namespace ZenroRix.Models
{
    public class MovCargaP
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int CHAVE { get; set; }
        public string FILIAL { get; set; }
        public string CARGA { get; set; }
        public string PRODUTO { get; set; }
        public string DESCRICAO { get; set; }
        public double QUANTIDADE { get; set; }
        public string STATUS { get; set; }
        public bool FLAG { get; set; }
    }
}
