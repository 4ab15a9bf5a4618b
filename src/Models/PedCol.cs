/*
 * Maps a SQLite row indexed on pedc_emp_id, pedc_id, pedc_cli_nome and pedc_dta_emis, storing ids
 * beside copied description text, totals, flags and coordinates. Four display values are computed
 * on each read. cli_badge comes from pedc_cli_nome, while flag_cor, isSend and isNotSend come from
 * pedc_flg_send. Their setters ignore input, so they always reflect the current fields.
 */
using System;

namespace ZenroRix.Models
{
    public class PedCol
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }

        public string _token_org { get; set; }

        public string _token_ret { get; set; }

        public string pedc_imei { get; set; }

        [SQLite.Indexed]
        public int pedc_emp_id { get; set; }

        [SQLite.Indexed]
        public int pedc_id { get; set; }

        public int pedc_pedc_id { get; set; }

        public int pedc_cli_emp_id { get; set; }

        public int pedc_cli_id { get; set; }

        /// <summary>
        /// pedc_cli_nome and pedc_dta_emis are indexed text, so filtering or sorting on them
        /// compares strings. For the date, character order matches date order only with a
        /// fixed-width, year-first format.
        /// </summary>
        [SQLite.Indexed]
        public string pedc_cli_nome { get; set; }

        public string pedc_dta_col { get; set; }

        [SQLite.Indexed]
        public string pedc_dta_emis { get; set; }

        public string pedc_dta_entr { get; set; }

        public int pedc_opft_emp_id { get; set; }

        public int pedc_opft_id { get; set; }

        public int pedc_opft_tipo_fat { get; set; }

        public string pedc_opft_flg_vda { get; set; }

        public string pedc_opft_descr { get; set; }

        public int pedc_tprc_emp_id { get; set; }

        public int pedc_tprc_id { get; set; }

        public string pedc_tprc_descr { get; set; }

        public int pedc_fpg_emp_id { get; set; }

        public int pedc_fpg_id { get; set; }

        public string pedc_fpg_descr { get; set; }

        public int pedc_cvto_emp_id { get; set; }

        public int pedc_cvto_id { get; set; }

        public string pedc_cvto_descr { get; set; }

        public int pedc_vend_emp_id { get; set; }

        public int pedc_vend_id { get; set; }

        public string pedc_vend_descr { get; set; }

        public double pedc_vlr_tot { get; set; }

        public double pedc_vol_tot { get; set; }

        public string pedc_oc_id { get; set; }

        public string pedc_obs { get; set; }

        public string pedc_obs_nf { get; set; }

        public string pedc_obs_entr { get; set; }

        public int pedc_motv_id_rota { get; set; }

        public int pedc_usr_id { get; set; }

        public string pedc_dta_cad { get; set; }

        public string pedc_flg_send { get; set; }

        public string pedc_flg_end { get; set; }

        public string pedc_flg_pgto { get; set; }

        public string pedc_nr_ctrl_vda { get; set; }

        public double pedc_lat { get; set; }

        public double pedc_lng { get; set; }




        /// <summary>
        /// Takes the first character of the first two space-separated parts, keeping their case.
        /// "Casa Nova" gives "CN" and "Casa" gives "C". Splitting on single spaces turns doubled or
        /// leading spaces into empty parts, whose Substring throws, and the catch returns what was
        /// built so far. So " Casa" gives "" and "Casa  Nova" gives "C". A null name throws at
        /// Split and yields "".
        /// </summary>
        public string cli_badge
        {
            get
            {
                string _cartao = "";

                try
                {
                    Char delimiter = ' ';
                    String[] substrings = pedc_cli_nome.Split(delimiter);

                    _cartao = _cartao + substrings[0].Substring(0, 1);

                    if (substrings.Length > 1)
                    {
                        _cartao = _cartao + substrings[1].Substring(0, 1);
                    }
                }
                catch (Exception)
                {
                }

                return _cartao;
            }
            set { }
        }

        /// <summary>
        /// Only an exact "S" gives Green. N, null and any other value stay DarkGray.
        /// </summary>
        public string flag_cor
        {
            get
            {
                string _ret = "DarkGray";

                try
                {
                    if (pedc_flg_send == "S")
                    {
                        _ret = "Green";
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
        /// Exact S and N checks: null or any other value makes both isSend and isNotSend false.
        /// </summary>
        public bool isSend
        {
            get { return (pedc_flg_send == "S") ? true : false; }
            set { }
        }
        public bool isNotSend
        {
            get { return (pedc_flg_send == "N") ? true : false; }
            set { }
        }
    }
}
