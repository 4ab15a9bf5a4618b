/*
 * SQLite row for a timed client event with a type code, date and time strings, notes, a motv id
 * and coordinates; flag_cor maps the type code to a colour name for display. Here the client id is
 * held as a string, unlike the integer client ids in the sibling models.
 */
using System;

namespace ZenroRix.Models
{
    public class ClienteJornada
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }
        public int clij_cli_emp_id { get; set; }
        public string clij_cli_id { get; set; }
        public string clij_cli_nome { get; set; }
        public string clij_tipo { get; set; }
        public string clij_data { get; set; }
        public string clij_hora { get; set; }
        public string clij_obs { get; set; }
        public int clij_motv_id { get; set; }
        public double clij_lat { get; set; }
        public double clij_lng { get; set; }
        public int clij_usr_id { get; set; }
        public string clij_dta_cad { get; set; }
        /// <summary>
        /// Exact, case-sensitive match on clij_tipo: "E" gives Blue, "S" DarkGreen, "C" DarkRed,
        /// and anything else, including null or "e", DarkGray.
        /// </summary>
        public string flag_cor
        {
            get
            {
                var cor = "DarkGray";
                try
                {
                    if (clij_tipo == "E") { cor = "Blue"; }
                    if (clij_tipo == "S") { cor = "DarkGreen"; }
                    if (clij_tipo == "C") { cor = "DarkRed"; }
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
