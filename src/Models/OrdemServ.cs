/*
 * Maps a SQLite row keyed by a local auto-increment _id and indexed on os_id and os_dta_emis,
 * carrying ids beside copied description text. Besides the stored columns, it exposes display
 * properties derived from two fields. os_situacao feeds flag_cor, a color name, and COR_CARD, an
 * rgba string. os_flg_send feeds isSend and isNotSend. The display setters discard whatever is
 * assigned, so the values always follow the current state.
 */
using ZenroRix.Services;
using System;

namespace ZenroRix.Models
{
    public class OrdemServ
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }

        public string _token_org { get; set; }

        public string _token_ret { get; set; }

        [SQLite.Indexed]
        public int os_id { get; set; }

        public int os_os_id { get; set; }

        public int os_emp_id { get; set; }

        public int os_tipo { get; set; }

        public string os_tipo_descr { get; set; }

        public int os_status { get; set; }

        public string os_status_descr { get; set; }

        public int os_cli_emp_id { get; set; }

        public int os_cli_id { get; set; }

        public string os_cli_nome { get; set; }

        public string os_cli_cnpj { get; set; }

        public int os_cto_id { get; set; }

        public int os_vend_id { get; set; }

        public string os_vend_descr { get; set; }

        public int os_opft_emp_id { get; set; }

        public int os_opft_id { get; set; }

        public string os_opft_descr { get; set; }

        public int os_cvto_emp_id { get; set; }

        public int os_cvto_id { get; set; }

        public string os_cvto_descr { get; set; }
        
        public int os_forma { get; set; }

        public string os_fpg_descr { get; set; }

        /// <summary>
        /// os_dta_emis is indexed text, so SQLite ordering and range filters compare characters.
        /// That matches date order only when every writer uses a fixed-width, year-first format.
        /// </summary>
        [SQLite.Indexed]
        public string os_dta_emis { get; set; }

        /// <summary>
        /// Each hour value is a double held apart from its date string, so a full moment needs both
        /// columns.
        /// </summary>
        public double os_hora_emis { get; set; }

        public string os_dta_prev { get; set; }

        public double os_hora_prev { get; set; }

        public string os_dta_aprov { get; set; }

        public double os_hora_aprov { get; set; }

        public string os_dta_ent { get; set; }

        public double os_hora_entr { get; set; }

        public string os_dta_enc { get; set; }

        public string os_obs { get; set; }

        public string os_obs_nf { get; set; }

        public string os_obs_defeito { get; set; }

        public string os_obs_diag { get; set; }

        public string os_obs_causa { get; set; }

        public string os_obs_solucao { get; set; }

        public double os_vlr_tot { get; set; }

        public string os_nr_ctrl { get; set; }

        public double os_lat { get; set; }

        public double os_lng { get; set; }

        public string os_flg_send { get; set; }

        public string os_flg_end { get; set; }

        public int os_usr_id { get; set; }

        public int os_usr_id_enc { get; set; }

        public string os_dta_cad { get; set; }

        /// <summary>
        /// os_situacao is the one stored member with an explicit backing field. It starts at "P",
        /// so a new instance counts as P until overwritten. Assigning null stores null, which the
        /// color properties treat like any unknown code.
        /// </summary>
        private string _os_situacao = "P";
        public string os_situacao
        {
            get { return _os_situacao; } 
            set { _os_situacao = value; }
        }

        /// <summary>
        /// Independent ifs, so the last match wins, and the codes are distinct. C gives Red, A
        /// Blue, E Green and F Indigo. P, null and anything else keep DarkGray.
        /// </summary>
        public string flag_cor
        {
            get
            {
                string _ret = "DarkGray";

                try
                {
                    if (os_situacao == "C")
                    {
                        _ret = "Red";
                    }

                    if (os_situacao == "A")
                    {
                        _ret = "Blue";
                    }

                    if (os_situacao == "E")
                    {
                        _ret = "Green";
                    }

                    if (os_situacao == "F")
                    {
                        _ret = "Indigo";
                    }
                }
                catch (Exception )
                {
                }

                return _ret;
            }
            set { }
        }

        /// <summary>
        /// Each known code has its own rgba string. Null or any code outside P, A, E, F and C falls
        /// back to the default, which has the same channels as P but alpha 0.50 instead of 0.25.
        /// For example, os_situacao = "C" returns the 240, 128, 128 string at 0.50.
        /// </summary>
        public string COR_CARD
        {
            get
            {
                string _ret = "rgba(211, 211, 211, 0.50)";

                try
                {
                    if (os_situacao == "P")
                    {
                        _ret = "rgba(211, 211, 211, 0.25)";
                    }
                    if (os_situacao == "A")
                    {
                        _ret = "rgba(230, 230, 250, 0.25)";
                    }

                    if (os_situacao == "E")
                    {
                        _ret = "rgba(144, 238, 144, 0.25)";
                    }

                    if (os_situacao == "F")
                    {
                        _ret = "rgba(224, 255, 255, 0.50)";
                    }

                    if (os_situacao == "C")
                    {
                        _ret = "rgba(240, 128, 128, 0.50)";
                    }
                }
                catch
                {
                }

                return _ret;
            }
            set { }
        }

        /// <summary>
        /// Exact S and N checks: null or any other value leaves both isSend and isNotSend false.
        /// </summary>
        public bool isSend 
        { 
            get { return (os_flg_send == "S") ? true : false; } 
            set { }
        }
        public bool isNotSend  
        { 
            get { return (os_flg_send == "N") ? true : false; } 
            set { }
        }


    }
}
