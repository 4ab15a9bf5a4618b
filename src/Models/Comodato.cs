/*
 * SQLite row for a record that links a client with vend, opft and cvto ids and their description
 * strings. It also holds a forma code, five date strings, document and control numbers, a
 * situation code, a total, coordinates, send and end flags, and two _token strings. Company,
 * record id and client id each have their own index. Read-only computed properties turn the
 * situation code into a colour name and the send flag into two booleans; their setters discard
 * assigned values.
 */
using System;

namespace ZenroRix.Models
{
    public class Comodato
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }

        [SQLite.Indexed]
        public int com_emp_id { get; set; }

        [SQLite.Indexed]
        public int com_id { get; set; }
        public int com_tipo { get; set; }
        public string com_tipo_descr { get; set; }
        public int com_status { get; set; }
        public string com_status_descr { get; set; }
        public int com_cli_emp_id { get; set; }

        [SQLite.Indexed]
        public int com_cli_id { get; set; }
        public string com_cli_nome { get; set; }
        public int com_vend_id { get; set; }
        public string com_vend_descr { get; set; }
        public int com_opft_emp_id { get; set; }
        public int com_opft_id { get; set; }
        public string com_opft_descr { get; set; }
        public int com_cvto_emp_id { get; set; }
        public int com_cvto_id { get; set; }
        public string com_cvto_descr { get; set; }
        public int com_forma { get; set; }
        public string com_fpg_descr { get; set; }
        public string com_dta_emis { get; set; }
        public string com_dta_prev { get; set; }
        public string com_dta_enc { get; set; }
        public string com_dta_aprov { get; set; }
        public string com_dta_ent { get; set; }
        public string com_nr_doc { get; set; }
        public string com_nr_ctrl { get; set; }
        public string com_obs { get; set; }
        public string com_situacao { get; set; }
        public int com_cto_id { get; set; }
        public int com_usr_id { get; set; }
        public string com_dta_cad { get; set; }

        /// <summary>
        /// Stored as a double, so totals are binary floating-point values rather than exact
        /// decimals.
        /// </summary>
        public double com_vlr_tot { get; set; }
        public double com_lat { get; set; }
        public double com_lng { get; set; }

        public string com_flg_send { get; set; }

        public string com_flg_end { get; set; }

        public int com_com_id { get; set; }

        public string _token_org { get; set; }

        public string _token_ret { get; set; }

        /// <summary>
        /// Compares com_situacao as two-character strings: "01" gives Green, "02" Red and "03"
        /// Orange. "1", null or any other value stays DarkGray.
        /// </summary>
        public string flag_cor
        {
            get
            {
                var cor = "DarkGray";
                try
                {
                    if (com_situacao == "01") { cor = "Green"; }
                    if (com_situacao == "02") { cor = "Red"; }
                    if (com_situacao == "03") { cor = "Orange"; }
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

        /// <summary>
        /// True only when com_flg_send is exactly "S".
        /// </summary>
        public bool isSend
        {
            get
            {
                return com_flg_send == "S";
            }
            set
            {

            }
        }

        /// <summary>
        /// True only for exactly "N". A null or unknown flag makes both isSend and isNotSend false.
        /// </summary>
        public bool isNotSend
        {
            get
            {
                return com_flg_send == "N";
            }
            set
            {

            }
        }

    }
}
