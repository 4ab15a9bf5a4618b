/*
 * SQLite row for a full client record: identity and tax ids, contacts, three address sets (main,
 * _e suffix and _c suffix), vend, rot, seg and ratv assignments with their descriptions, and visit
 * frequency, day, week and sequence numbers. It also holds coordinates, send, visit and pesq
 * flags, a block of rfb_* text fields and a custom-fields string. The rest of the class consists
 * of read-only computed properties for display: a one-line address, two-letter initials, colours
 * from the situation code and the send and visit flags, a situation label, and two send-state
 * booleans. Each computed setter discards assigned values, so binding or loading cannot change
 * them.
 */
using System;

namespace ZenroRix.Models
{
    public class ClienteVis
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }
        public int cli_emp_id { get; set; }
        public int cli_id { get; set; }
        public string cli_guid { get; set; }
        public int cli_tipo { get; set; }
        public int cli_situacao { get; set; }
        public string cli_origem { get; set; }
        public string cli_cnpj { get; set; }
        public string cli_ie { get; set; }
        public string cli_cpf { get; set; }
        public string cli_nome { get; set; }
        public string cli_fantasia { get; set; }
        public string cli_email { get; set; }
        public string cli_contato { get; set; }
        public string cli_fone_com { get; set; }
        public string cli_fone_cel { get; set; }
        public string cli_dta_nasc { get; set; }
        public string cli_cep { get; set; }
        public string cli_logradouro { get; set; }
        public string cli_nr { get; set; }
        public string cli_compl { get; set; }
        public string cli_bairro { get; set; }
        public string cli_cidade { get; set; }
        public string cli_uf { get; set; }

        /// <summary>
        /// Second address set, marked by the _e suffix; cli_endereco below does not read it.
        /// </summary>
        public string cli_cep_e { get; set; }
        public string cli_logradouro_e { get; set; }
        public string cli_nr_e { get; set; }
        public string cli_compl_e { get; set; }
        public string cli_bairro_e { get; set; }
        public string cli_cidade_e { get; set; }
        public string cli_uf_e { get; set; }

        /// <summary>
        /// Third address set, marked by the _c suffix, also left out of cli_endereco.
        /// </summary>
        public string cli_cep_c { get; set; }
        public string cli_logradouro_c { get; set; }
        public string cli_nr_c { get; set; }
        public string cli_compl_c { get; set; }
        public string cli_bairro_c { get; set; }
        public string cli_cidade_c { get; set; }
        public string cli_uf_c { get; set; }

        public int cli_vend_id { get; set; }
        public string cli_vend_descr { get; set; }
        public int cli_rot_id { get; set; }
        public string cli_rot_descr { get; set; }
        public int cli_seg_id { get; set; }
        public string cli_seg_descr { get; set; }
        public int cli_ratv_id { get; set; }
        public string cli_ratv_descr { get; set; }
        public int cli_freq_vis { get; set; }
        public int cli_dia_vis { get; set; }
        public int cli_sem_vis { get; set; }
        public int cli_seq_vis { get; set; }
        public string cli_especialidade { get; set; }
        public string cli_reg_cons { get; set; }
        public int cli_qtde_func { get; set; }
        public int cli_qtde_usr { get; set; }
        public int cli_dias_ret { get; set; }

        public double cli_lat { get; set; }
        public double cli_lng { get; set; }
        public string cli_obs { get; set; }
        public string cli_flg_send { get; set; }
        public string cli_flg_vis { get; set; }

        public string cli_flg_pesq { get; set; }
        public string cli_hash_pesq { get; set; }

        public string cli_rfb_sit { get; set; }
        public string cli_rfb_dta_sit { get; set; }
        public string cli_rfb_data { get; set; }
        public string cli_rfb_nat { get; set; }
        public string cli_rfb_cap { get; set; }
        public string cli_rfb_porte { get; set; }
        public string cli_rfb_qsa { get; set; }
        public string cli_rfb_cnae { get; set; }
        public string cli_rfb_cnae_sec { get; set; }

        /// <summary>
        /// Custom fields are kept as one string; nothing in this class parses it.
        /// </summary>
        public string cli_custom_fields { get; set; }

        public int cli_usr_id { get; set; }
        public string cli_dta_cad { get; set; }

        /// <summary>
        /// Builds the one-line address only from the main set, joining six parts with spaces; a
        /// null part leaves an empty slot and a doubled space.
        /// </summary>
        public string cli_endereco
        {
            get
            {
                return $"{cli_logradouro} {cli_nr} {cli_compl} {cli_bairro} {cli_cidade} {cli_uf}";
            }
            set
            {

            }
        }
        /// <summary>
        /// Takes the first letter of each of the first two space-separated words of cli_nome: "Ana
        /// Maria Souza" gives "AM" and "Ana" gives "A". A null or empty name, or one that starts
        /// with a space, throws inside the try and yields "". With "Ana  Maria" the second word is
        /// empty, so the throw comes after "A" was added and "A" is returned.
        /// </summary>
        public string cli_badge
        {
            get
            {
                var iniciais = "";
                try
                {
                    char[] delimiterChars = { ' ' };
                    var nome = cli_nome.Split(delimiterChars);
                    iniciais += nome[0].Substring(0, 1);
                    if (nome.Length > 1)
                    {
                        iniciais += nome[1].Substring(0, 1);
                    }
                }
                catch (Exception)
                {

                }
                return iniciais;

            }
            set
            {

            }
        }

        /// <summary>
        /// Maps cli_situacao 1 to DarkBlue, 2 to DarkGray, 3 to DarkOrange and 4 to DarkGreen; any
        /// other number, such as 0, stays DarkGray.
        /// </summary>
        public string flag_cor
        {
            get
            {
                var cor = "DarkGray";
                try
                {
                    if (cli_situacao == 1) { cor = "DarkBlue"; }
                    if (cli_situacao == 2) { cor = "DarkGray"; }
                    if (cli_situacao == 3) { cor = "DarkOrange"; }
                    if (cli_situacao == 4) { cor = "DarkGreen"; }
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
        /// Send colour: DarkGreen only for exactly "S", otherwise DarkGray.
        /// </summary>
        public string flag_send
        {
            get
            {
                var cor = "DarkGray";
                try
                {
                    if (cli_flg_send == "S")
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

        /// <summary>
        /// True only when cli_flg_send is exactly "S".
        /// </summary>
        public bool isSend
        {
            get
            {
                return cli_flg_send == "S";
            }
            set
            {

            }
        }

        /// <summary>
        /// True only for exactly "N". With a null or any other flag, both isSend and isNotSend are
        /// false, so they are not each other's negation.
        /// </summary>
        public bool isNotSend
        {
            get
            {
                return cli_flg_send == "N";
            }
            set
            {

            }
        }

        /// <summary>
        /// Label for cli_situacao using the same 1–4 codes as flag_cor: Ativo, Inativo, Pendente,
        /// Exportado. Values outside 1–4 read as "Pendente", while flag_cor shows them DarkGray
        /// rather than the DarkOrange of code 3.
        /// </summary>
        public string Situacao
        {
            get
            {
                var descr = "Pendente";
                if (cli_situacao == 1) { descr = "Ativo"; }
                if (cli_situacao == 2) { descr = "Inativo"; }
                if (cli_situacao == 3) { descr = "Pendente"; }
                if (cli_situacao == 4) { descr = "Exportado"; }
                return descr;
            }
            set
            {

            }
        }

        /// <summary>
        /// Visit flag colour: "S" gives DarkGreen, "C" gives DarkRed, and anything else, including
        /// null, gives DarkGray.
        /// </summary>
        public string flag_vis
        {
            get
            {
                var cor = "DarkGray";
                try
                {                    
                    if (cli_flg_vis == "S")
                    {
                        cor = "DarkGreen";
                    }
                    if (cli_flg_vis == "C")
                    {
                        cor = "DarkRed";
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
