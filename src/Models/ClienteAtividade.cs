/*
 * SQLite row model for a client activity record. It holds client and activity ids with their
 * copied name strings, date and time as strings, notes, a document value, coordinates and a send
 * flag. The only logic is flag_send, which turns the send flag into a colour name for display.
 */
using System;

namespace ZenroRix.Models
{
    public class ClienteAtividade
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }
        public int clia_id { get; set; }        
        public string clia_situacao { get; set; }
        public int clia_cli_emp_id { get; set; }
        public int clia_cli_id { get; set; }
        public string clia_cli_nome { get; set; }
        public int clia_atv_id { get; set; }
        public string clia_atv_descr { get; set; }        
        public string clia_data { get; set; }
        public string clia_hora { get; set; }        
        public string clia_obs { get; set; }
        public double clia_vlr_doc { get; set; }
        public double clia_lat { get; set; }
        public double clia_lng { get; set; }
        public int clia_usr_id { get; set; }
        public string clia_dta_cad { get; set; }
        public string clia_flg_send { get; set; }
        /// <summary>
        /// Returns "DarkGreen" only when clia_flg_send is exactly "S"; null, "N", "s" or any other
        /// value gives "DarkGray". The setter discards assigned values, so the colour always
        /// follows the flag.
        /// </summary>
        public string flag_send
        {
            get
            {
                var cor = "DarkGray";
                try
                {
                    if (clia_flg_send == "S")
                    {
                        cor = "DarkGreen";
                    }
                }
                catch (Exception)
                {

                }
                return cor;
            }
            set
            {

            }
        }

    }
}
