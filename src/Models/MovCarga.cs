 /*
  * SQLite row type whose columns are all strings, including PESO, DATA and HORA. Three read-only
  * properties derive display text from them. SITUACAO and IMAGEM switch on the same STATUS codes,
  * so the label and the icon stay in step for "" and "1" through "5".
  */
 using SQLite;

namespace ZenroRix.Models
{
    public class MovCarga
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public string CARGA { get; set; }
        public string CARREGADOR { get; set; }
        public string CHAVE { get; set; }
        public string CODCARREGADOR { get; set; }
        public string CODSEPARADOR { get; set; }
        public string DATA { get; set; }
        public string HORA { get; set; }
        public string MOTORISTA { get; set; }
        public string PESO { get; set; }        
        public string SEPARADOR { get; set; }
        public string STATUS { get; set; }
        public string VEICULO { get; set; }

        /// <summary>
        /// Reorders an eight-character DATA laid out as year, month and day, then appends a space
        /// and HORA unchanged. For example, "ABCDEFGH" becomes "GH/EF/ABCD". If DATA is null or
        /// shorter than eight characters, Substring throws and the catch returns DATA and HORA
        /// joined by a space, with null parts as empty text.
        /// </summary>
        public string DataHora {
            get
            {
                try
                {
                    return DATA.Substring(6, 2) + "/" + DATA.Substring(4, 2) + "/" + DATA.Substring(0, 4) + " " + HORA;
                }
                catch (Exception)
                {
                    return DATA + " " + HORA ;
                }
                
            }

        }


        /// <summary>
        /// An empty STATUS maps to "DISPONÍVEL", and "1" to "5" map to the labels below. Null or
        /// any other code returns an empty string, because a null switch value matches no case.
        /// </summary>
        public string SITUACAO
        {
            get {
                var _ret = string.Empty;
                switch (STATUS)
                {
                    case "":
                        _ret = "DISPONÍVEL";
                        break;
                    case "1":
                        _ret = "EM SEPARAÇÃO";
                        break;
                    case "2":
                        _ret = "SEPARADA";
                        break;
                    case "3":
                        _ret = "EM CARREGAMENTO";
                        break;
                    case "4":
                        _ret = "CARREGADA";
                        break;
                    case "5":
                        _ret = "FINALIZADA";
                        break;
                    default:
                        break;
                }
                return _ret;
            }
        }

        /// <summary>
        /// Unlike SITUACAO, an unknown or null STATUS falls back to "disponivel.png" rather than
        /// empty text.
        /// </summary>
        public string IMAGEM
        {
            get
            {
                var _ret = "disponivel.png";
                switch (STATUS)
                {
                    case "":
                        _ret = "disponivel.png";
                        break;
                    case "1":
                        _ret = "separando.png";
                        break;
                    case "2":
                        _ret = "separada.png";
                        break;
                    case "3":
                        _ret = "carregando.png";
                        break;
                    case "4":
                        _ret = "carregada.png";
                        break;
                    case "5":
                        _ret = "finalizada.png";
                        break;
                    default:
                        break;
                }
                return _ret;
            }
        }

    }
}
