/*
 * SQLite row for an equipment item with indexed eqpt_id and description, an active flag, type,
 * make, model, year, colour, plate, chassis and eqpt_nr_pat, plus the client id it is tied to.
 * flag_cor turns that client link into a display colour.
 */
using System;

namespace ZenroRix.Models
{
    public class Equipamento
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }

        [SQLite.Indexed]
        public int eqpt_id { get; set; }

        [SQLite.Indexed]
        public string eqpt_descr { get; set; }
        public string eqpt_flg_ativo { get; set; }
        public int eqpt_tipo { get; set; }
        public string eqpt_marca { get; set; }        
        public string eqpt_modelo { get; set; }
        public string eqpt_ano { get; set; }
        public string eqpt_cor { get; set; }
        public string eqpt_placa { get; set; }
        public string eqpt_chassi { get; set; }
        public string eqpt_nr_pat { get; set; }
        public int eqpt_cli_id { get; set; }       
        public int eqpt_usr_id { get; set; }
        public string eqpt_dta_cad { get; set; }

        /// <summary>
        /// An eqpt_cli_id of 0 gives Red, and any other value gives Green.
        /// </summary>
        public string flag_cor
        {
            get
            {
                var cor = "DarkGray";
                try
                {
                    if (eqpt_cli_id == 0) { cor = "Red"; }
                    if (eqpt_cli_id != 0) { cor = "Green"; }                    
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
