/*
 * A sqlite-net table row holding one header record's ids, names, dates, totals, flags and status
 * codes, plus read-only properties that turn those codes into display text, color names, image
 * file names and boolean states. Every derived property reads only fields of this same row, so
 * changing pedf_situacao, pedf_flg_send, pedf_flg_int or pedf_tfre_id changes several of them at
 * once. Flags are strings compared with exact uppercase values such as "S" and "N", so a
 * lowercase, empty or null flag falls to each property's default.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class Pedido
    {
        /// <summary>
        /// Local key that sqlite-net assigns on insert; it is separate from pedf_id, which is an
        /// ordinary indexed column set by the code that fills the row.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }

        public string _token_org { get; set; }
        public string _token_ret { get; set; }

        public string pedf_imei { get; set; }

        [Indexed]
        public int pedf_emp_id { get; set; }

        [Indexed]
        public int pedf_id { get; set; }
        public int pedf_fil_id { get; set; }
        public string pedf_fil_nome { get; set; }
        public string pedf_situacao { get; set; }
        public int pedf_pedf_id { get; set; }
        public int pedf_cli_emp_id { get; set; }
        public int pedf_cli_id { get; set; }
        public int pedf_cli_ref_id { get; set; }

        /// <summary>
        /// Indexed, so lookups and sorts on pedf_cli_nome can use the index instead of scanning
        /// every row.
        /// </summary>
        [Indexed]
        public string pedf_cli_nome { get; set; }
        public string pedf_cli_fant { get; set; }
        public string pedf_cli_cnpj { get; set; }
        public string pedf_cidade { get; set; }
        public string pedf_uf { get; set; }
        public string pedf_dta_col { get; set; }

        /// <summary>
        /// Dates are kept as strings, so this index orders pedf_dta_emis as text, not as a date
        /// value.
        /// </summary>
        [Indexed]
        public string pedf_dta_emis { get; set; }
        public string pedf_dta_entr { get; set; }
        public int pedf_opft_emp_id { get; set; }
        public int pedf_opft_id { get; set; }
        public int pedf_opft_tipo_fat { get; set; }

        public string pedf_opft_flg_vda { get; set; }
        public string pedf_opft_descr { get; set; }
        public int pedf_tprc_emp_id { get; set; }
        public int pedf_tprc_id { get; set; }
        public string pedf_tprc_descr { get; set; }
        public int pedf_fpg_emp_id { get; set; }
        public int pedf_fpg_id { get; set; }
        public string pedf_fpg_descr { get; set; }
        public int pedf_cvto_emp_id { get; set; }
        public int pedf_cvto_id { get; set; }
        public string pedf_cvto_descr { get; set; }
        public int pedf_vend_emp_id { get; set; }
        public int pedf_vend_id { get; set; }
        public string pedf_vend_descr { get; set; }
        public int pedf_tra_emp_id { get; set; }
        public int pedf_tra_id { get; set; }
        public string pedf_tra_descr { get; set; }
        public double pedf_vlr_frete { get; set; }
        public double pedf_vlr_tot { get; set; }
        public double pedf_vlr_desc { get; set; }
        public double pedf_vol_tot { get; set; }
        public double pedf_peso_tot { get; set; }
        public string pedf_oc_id { get; set; }
        public string pedf_obs { get; set; }
        public string pedf_obs_nf { get; set; }
        public string pedf_obs_entr { get; set; }
        public int pedf_motv_id_rota { get; set; }
        public int pedf_usr_id { get; set; }
        public string pedf_dta_cad { get; set; }
        public string pedf_flg_prazo { get; set; }
        public string pedf_flg_frete { get; set; }
        public int pedf_tipo_frete { get; set; }
        public int pedf_tfre_id { get; set; }
        public string pedf_tfre_descr { get; set; }
        public string pedf_flg_retira { get; set; }
        public string pedf_flg_send { get; set; }
        public string pedf_flg_int { get; set; }
        public string pedf_id_int { get; set; }
        public int pedf_id_pai { get; set; }
        public string pedf_msg_int { get; set; }
        public string pedf_flg_end { get; set; }

        public string pedf_flg_pgto { get; set; }
        public string pedf_flg_fis { get; set; }
        public string pedf_nr_ctrl_vda { get; set; }
        public double pedf_lat { get; set; }
        public double pedf_lng { get; set; }
        public string pedf_margem_cor { get; set; }
        public string pedf_flg_esp { get; set; }
        public string pedf_app_ver { get; set; }
        public string pedf_custom_fields { get; set; }

        /// <summary>
        /// First letter of each of the first two space-separated words of pedf_cli_nome, "Blue Box"
        /// giving "BB". A null name or an empty word, as with a leading or double space, throws
        /// inside the try, and the letters gathered so far are returned, possibly none.
        /// </summary>
        public string cli_badge
        {
            get
            {
                string badge = "";
                try
                {
                    char[] delimiters = " ".ToCharArray();
                    string[] s = pedf_cli_nome.Split(delimiters);
                    badge += s[0].Substring(0, 1);
                    if (s.Length > 1)
                    {
                        badge += s[1].Substring(0, 1);
                    }

                }
                catch (Exception)
                {

                }
                return badge;
            }
            // Because these derived properties have a public set accessor, sqlite-net maps them as
            // columns that store the computed value. Anything assigned, or read back from the
            // table, is discarded by the empty setter.
            set { }
        }

        public string flag_cor
        {
            get
            {
                // Only an exact "S" in pedf_flg_send gives "Green". "N", null or any other value
                // keeps "DarkGray".
                string flag_cor = "DarkGray";
                try
                {
                    if (pedf_flg_send == "S")
                    {
                        flag_cor = "Green";
                    }
                }
                catch (Exception)
                {

                }
                return flag_cor;
            }
            set { }
        }

        public string margem_cor
        {
            get
            {
                // When pedf_flg_esp is "S", the stored pedf_margem_cor is returned as it is, which
                // may be null or empty. Any other flag value gives "Transparent".
                string color = "Transparent";
                try
                {
                    if (pedf_flg_esp == "S")
                    {
                        color = pedf_margem_cor;
                    }
                }
                catch (Exception)
                {

                }
                return color;
            }
            set { }
        }

        public string situacao_descr
        {
            get
            {
                // The label starts as "ORÇAMENTO", so a null or unknown pedf_situacao shows the
                // same label as "P". The checks are independent ifs, and at most one of them can
                // match a given value.
                string pedf_situacao_descr = "ORÇAMENTO";
                try
                {
                    if (pedf_situacao == "P") { pedf_situacao_descr = "ORÇAMENTO"; }
                    if (pedf_situacao == "B") { pedf_situacao_descr = "BLOQUEADO"; }
                    if (pedf_situacao == "A") { pedf_situacao_descr = "EM APROVAÇÃO"; }
                    if (pedf_situacao == "F") { pedf_situacao_descr = "FINALIZADO"; }
                    if (pedf_situacao == "E") { pedf_situacao_descr = "EXPORTADO"; }
                    if (pedf_situacao == "C") { pedf_situacao_descr = "CANCELADO"; }

                }
                catch (Exception)
                {

                }
                return pedf_situacao_descr;
            }
            set { }
        }

        public string frete_descr
        {
            get
            {
                // Only pedf_tfre_id values 1 to 4 have a label; 0 or any other id returns an empty
                // string.
                string pedf_frete_descr = "";
                try
                {
                    if (pedf_tfre_id == 1) { pedf_frete_descr = "Frete CIF PRÓPRIO"; }
                    if (pedf_tfre_id == 2) { pedf_frete_descr = "Frete CIF TERCEIROS"; }
                    if (pedf_tfre_id == 3) { pedf_frete_descr = "Frete FOB"; }
                    if (pedf_tfre_id == 4) { pedf_frete_descr = "Frete FOB RETIRA"; }
                }
                catch (Exception)
                {

                }
                return pedf_frete_descr;
            }
            set { }
        }

        public string situacao_cor
        {
            get
            {
                // Uses the same codes as situacao_descr, defaulting to "Orange" like "P" for a
                // null or unknown code. A new status code has to be added to both properties to
                // get both a label and a color.
                string pedf_situacao_cor = "Orange";
                try
                {
                    if (pedf_situacao == "P") { pedf_situacao_cor = "Orange"; }
                    if (pedf_situacao == "B") { pedf_situacao_cor = "Red"; }
                    if (pedf_situacao == "A") { pedf_situacao_cor = "DarkOrange"; }
                    if (pedf_situacao == "F") { pedf_situacao_cor = "Blue"; }
                    if (pedf_situacao == "E") { pedf_situacao_cor = "Green"; }
                    if (pedf_situacao == "C") { pedf_situacao_cor = "DarkRed"; }

                }
                catch (Exception)
                {

                }
                return pedf_situacao_cor;
            }
            set { }
        }

        public string img_int
        {
            get
            {
                // The checks run in order, and later matches overwrite earlier ones, so a
                // pedf_flg_int of "4" to "10" wins over the status code: status "P" with flag "5"
                // gives "status_5.png". With no match, such as status "F" and flag "1", the result
                // stays "status_red.png".
                string img_int = "status_red.png";
                try
                {
                    if (pedf_situacao == "P") { img_int = "status_1.png"; }
                    if (pedf_situacao == "A") { img_int = "status_2.png"; }
                    if (pedf_situacao == "C") { img_int = "status_6.png"; }
                    if (pedf_flg_int == "4") { img_int = "status_4.png"; }
                    if (pedf_flg_int == "5") { img_int = "status_5.png"; }
                    if (pedf_flg_int == "6") { img_int = "status_6.png"; }
                    if (pedf_flg_int == "7") { img_int = "status_7.png"; }
                    if (pedf_flg_int == "8") { img_int = "status_8.png"; }
                    if (pedf_flg_int == "9") { img_int = "status_9.png"; }
                    if (pedf_flg_int == "10") { img_int = "status_10.png"; }
                }
                catch (Exception)
                {

                }
                return img_int;
            }
            set { }
        }

        public bool isSend
        {
            // True only when pedf_pedf_id is positive and pedf_flg_send is "S". isNotSend is not
            // its negation: a null flag, or "S" with pedf_pedf_id 0, makes both false.
            get { return pedf_pedf_id > 0 && pedf_flg_send == "S"; }
            set { }
        }

        public bool isScheduling
        {
            // Requires a non-empty pedf_id_int, pedf_flg_send "S" and pedf_tfre_id 4, which is the
            // id that frete_descr labels "Frete FOB RETIRA".
            get { return !string.IsNullOrEmpty(pedf_id_int) && pedf_flg_send == "S" && pedf_tfre_id == 4; }
            set { }
        }

        public bool isNotSend
        {
            get { return pedf_flg_send == "N"; }
            set { }
        }

        public bool isPending
        {
            // Needs status "P" together with pedf_flg_send "S". A "P" row whose flag is "N" is not
            // pending; it reports isNotSend instead.
            get { return pedf_situacao == "P" && pedf_flg_send == "S"; }
            set { }
        }

    }
}
