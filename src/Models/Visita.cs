/*
 * Defines a visit record kept in SQLite and UploadVisita, which bundles one visit header with
 * lists of its notes and products. Visita carries client data, type, status, reason, position and
 * user/time stamps for creation, finishing and action, with defaults for a new record: status P
 * (PENDENTE), reason "1", send flag S and end flag N. Computed properties turn vis_status,
 * vis_flg_send and the client fields into colour strings, a phase label, initials, a relative time
 * and a shortened client label; their setters discard input.
 */
using SQLite;

namespace ZenroRix.Models
{


    /// <summary>
    /// The lists are not checked against the header here, so the visit id fields in each note and
    /// product are whatever the caller set.
    /// </summary>
    public class UploadVisita
    {
        public Visita cabecalho { get; set; }
        public List<VisitaNota> notas { get; set; }
        public List<VisitaProd> produtos { get; set; }
    }

    public class Visita
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }

        /// <summary>
        /// vis_id is indexed but not marked unique and is separate from the local key _id, so
        /// several rows may share one vis_id.
        /// </summary>
        [Indexed]
        public int vis_id { get; set; }
        public int vis_vis_id { get; set; }
        public int vis_cli_emp_id { get; set; }
        public string vis_cli_id { get; set; }
        public string vis_cli_nome { get; set; }
        public string vis_cli_cnpj { get; set; }
        public string vis_cli_email { get; set; }
        public string vis_cli_telefone { get; set; }
        public string vis_cli_endereco { get; set; }
        public string vis_cli_contato { get; set; }
        public string vis_cli_setor { get; set; }
        public string vis_cli_distr { get; set; }
        /// <summary>
        /// vis_tipo defaults to 1 and vis_motv_id to "1" while their description fields start
        /// empty, so a new visit has codes but no labels until they are filled.
        /// </summary>
        public int vis_tipo { get; set; } = 1;
        public string vis_tipo_descr { get; set; } = "";
        public string vis_status { get; set; } = "P";
        public string vis_status_descr { get; set; } = "PENDENTE";
        public string vis_motv_id { get; set; } = "1";
        public string vis_motv_descr { get; set; } = "";
        public DateTime vis_data { get; set; }
        public string vis_obs { get; set; }
        public string vis_obs_gestor { get; set; }
        public double vis_lat { get; set; }
        public double vis_lng { get; set; }
        public int vis_usr_id_fin { get; set; }
        public string vis_usr_nome_fin { get; set; } = "";
        public DateTime vis_dta_fin { get; set; }
        public int vis_usr_id_acao { get; set; }
        public string vis_usr_nome_acao { get; set; } = "";
        public DateTime vis_dta_acao { get; set; }
        public int vis_usr_id { get; set; }
        public string vis_usr_nome { get; set; }
        public DateTime vis_dta_cad { get; set; }
        public string vis_nr_ctrl { get; set; } = "";
        public string vis_flg_send { get; set; } = "S";
        public string vis_flg_end { get; set; } = "N";
        public bool flgSel { get; set; }

        /// <summary>
        /// Green only when vis_flg_send is S; N, null or anything else gives DarkGray.
        /// </summary>
        public string flag_cor
        {
            get
            {
                String str = "DarkGray";
                try
                {
                    if (vis_flg_send == "S") { str = "Green"; }
                }
                catch (Exception) { }
                return str;
            }
            set { }
        }
        /// <summary>
        /// The grey-text default applies only to codes outside P, F, A, C, R and E, including null;
        /// both C and R map to red.
        /// </summary>
        public String COR_LEGENDA
        {
            get
            {
                String str = "grey-text";
                try
                {
                    if (vis_status == "P") { str = "grey"; }
                    if (vis_status == "F") { str = "blue"; }
                    if (vis_status == "A") { str = "green"; }
                    if (vis_status == "C") { str = "red"; }
                    if (vis_status == "R") { str = "red"; }
                    if (vis_status == "E") { str = "purple"; }
                }
                catch (Exception) { }
                return str;
            }
            set { }
        }
        
        /// <summary>
        /// Returns an rgba string for each status; an unknown status uses the grey at 0.50 opacity,
        /// while P uses the same grey at 0.25.
        /// </summary>
        public String COR_CARD
        {
            get
            {
                String str = "rgba(211, 211, 211, 0.50)";
                try
                {
                    if (vis_status == "P") { str = "rgba(211, 211, 211, 0.25)"; }
                    if (vis_status == "F") { str = "rgba(224, 255, 255, 0.50)"; }
                    if (vis_status == "A") { str = "rgba(144, 238, 144, 0.25)"; }
                    if (vis_status == "C") { str = "rgba(240, 128, 128, 0.50)"; }
                    if (vis_status == "R") { str = "rgba(250, 128, 114, 0.25)"; }
                    if (vis_status == "E") { str = "rgba(230, 230, 250, 0.25)"; }
                }
                catch (Exception) { }
                return str;
            }
            set { }
        }
        
        /// <summary>
        /// Code E is labelled Comercial; unknown or null codes fall back to Pendente, the same
        /// label as P.
        /// </summary>
        public String Fase
        {
            get
            {
                String str = "Pendente";
                try
                {
                    if (vis_status == "P") { str = "Pendente"; }
                    if (vis_status == "C") { str = "Cancelada"; }
                    if (vis_status == "F") { str = "Finalizada"; }
                    if (vis_status == "A") { str = "Aprovada"; }
                    if (vis_status == "R") { str = "Reprovada"; }
                    if (vis_status == "E") { str = "Comercial"; }
                }
                catch (Exception) { }
                return str;
            }
            set { }
        }

        /// <summary>
        /// Reading this has a side effect: when vis_cli_id is "0", it overwrites vis_cli_nome with
        /// CLIENTE PROSPECÇÃO before building the initials, so later reads of vis_cli_nome see the
        /// replaced name. If TwoLetters throws, the result is the Get_Str value of the name as it
        /// was before the overwrite.
        /// </summary>
        public string Avatar
        {
            get
            {
                String str = Aplicacao.Funcoes.Get_Str(vis_cli_nome);
                if (vis_cli_id == "0") { vis_cli_nome = "CLIENTE PROSPECÇÃO"; }
                try
                {
                    str = Aplicacao.Utils.TwoLetters(vis_cli_nome);
                }
                catch (Exception) { }
                return str;
            }
            set { }
        }

        /// <summary>
        /// Starts from vis_data formatted as dd/MM/yyyy HH:mm and keeps that text only if PastTime
        /// throws.
        /// </summary>
        public string PastTime
        {
            get
            {
                String str = vis_data.ToString("dd/MM/yyyy HH:mm");
                try
                {
                    str = Aplicacao.Utils.PastTime(vis_data);
                }
                catch (Exception) { }
                return str;
            }
            set { }
        }

        /// <summary>
        /// Builds a six-digit zero-padded id, a dot and the name; if Get_Number yields 42 for the
        /// id and the name is LOJA, this gives 000042.LOJA. Above 30 characters it keeps the first
        /// 30 and appends " ...", giving 34 characters.
        /// </summary>
        public string ClienteAbrev
        {
            get
            {
                String str = Aplicacao.Funcoes.Get_Number(vis_cli_id).ToString("000000") + "." + vis_cli_nome;
                try
                {
                    if(str.Length > 30)
                    {
                        str = str.Substring(0, 30) + " ...";
                    }
                }
                catch (Exception) { }
                return str;
            }
            set { }
        }

        /// <summary>
        /// isSend and isNotSend are not complements: a flag other than S or N, or null, makes both
        /// false.
        /// </summary>
        public bool isSend
        {
            set { }
            get { return (vis_flg_send == "S" ? true : false); }
        }
        public bool isNotSend
        {
            set { }
            get { return (vis_flg_send == "N" ? true : false); }
        }


    }
}
