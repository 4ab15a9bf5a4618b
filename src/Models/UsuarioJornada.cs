/*
 * Stores one workday clock event for a user as a SQLite row, with date, time, event code,
 * position, altitude and a send flag, plus a label derived from the event code.
 */
using SQLite;

namespace ZenroRix.Models
{


    public class UsuarioJornada
    {

        /// <summary>
        /// _id is the local auto-increment key that SQLite assigns on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public string USRJ_USR_ID { get; set; }
        public string USRJ_DATA { get; set; }
        public string USRJ_HORA { get; set; }
        public string USRJ_TIPO { get; set; }
        public double USRJ_LAT { get; set; }
        public double USRJ_LNG { get; set; }
        public string USRJ_ALT { get; set; }
        public string USRJ_FLG_SEND { get; set; }
        /// <summary>
        /// Maps event codes "1" to "4" to start of day, start of break, end of break and end of
        /// day; any other code, including null, gives an empty string, and writes are discarded.
        /// </summary>
        public string USRJ_TIPO_DESCR
        {
            get
            {
                String str = "";
                if (USRJ_TIPO == "1") { str = "INÍCIO DE JORNADA"; }
                if (USRJ_TIPO == "2") { str = "INÍCIO DE INTERVALO"; }
                if (USRJ_TIPO == "3") { str = "FIM DE INTERVALO"; }
                if (USRJ_TIPO == "4") { str = "FIM DE JORNADA"; }
                return str;
            }
            set { }
        }

    }
}
