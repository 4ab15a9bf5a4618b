/*
 * SQLite row combining a client's registration, contact and address data with clip_* pesq fields:
 * pesq id, day, user, start and end date strings, a status flag and a hash. Separate single-column
 * indexes back lookups by company, client id, trade name and clip_dia_pesq. Two read-only computed
 * properties serve display: a one-line address and a colour for cli_flg_pesq. Their setters
 * discard assigned values, so the output always follows the stored fields.
 */
using System;

namespace ZenroRix.Models
{
    public class ClientePesq
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }

        [SQLite.Indexed]
        public int cli_emp_id { get; set; }

        [SQLite.Indexed]
        public int cli_id { get; set; }
        public int cli_situacao { get; set; }
        public int cli_tipo { get; set; }
        public string cli_cnpj { get; set; }
        public string cli_ie { get; set; }
        public string cli_cpf { get; set; }        
        public string cli_nome { get; set; }

        [SQLite.Indexed]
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
        public int cli_vend_id { get; set; }        
        public int cli_rot_id { get; set; }
        public int cli_grp_id { get; set; }        
        public int cli_seg_id { get; set; }
        public string cli_seg_descr { get; set; }
        public int cli_ratv_id { get; set; }
        public string cli_ratv_descr { get; set; }
        public int cli_tprc_id { get; set; }
        public int cli_forma { get; set; }
        public int cli_cvto_id { get; set; }
        public int cli_rota_id { get; set; }
        public int cli_rede_id { get; set; }

        public int clip_pesq_id { get; set; }

        /// <summary>
        /// Indexed on its own, so rows can be filtered by this day value without a full table scan.
        /// </summary>
        [SQLite.Indexed]
        public int clip_dia_pesq { get; set; }
        public int clip_usr_id_pesq { get; set; }
        public string clip_dta_ini { get; set; }
        public string clip_dta_fim { get; set; }
        public int cli_motv_id { get; set; }
        public double cli_lim_cred { get; set; }
        public double cli_lat { get; set; }
        public double cli_lng { get; set; }

        public string cli_flg_np { get; set; }
        public string cli_flg_pesq { get; set; }
        public string cli_hash_pesq { get; set; }
        public int cli_usr_id { get; set; }
        public string cli_dta_cad { get; set; }

        /// <summary>
        /// Joins the six address parts with single spaces; a null part becomes empty, so a missing
        /// complement leaves a double space, e.g. "Rua A 10  Centro Cidade UF".
        /// </summary>
        public string cli_endereco { 
            get 
            {
                return $"{cli_logradouro} {cli_nr} {cli_compl} {cli_bairro} {cli_cidade} {cli_uf}";
            } 
            set 
            {

            }
        }

        /// <summary>
        /// DarkGray by default and for a null, empty or whitespace flag; otherwise an exact match
        /// gives "N" DarkGray, "P" DarkOrange and "S" DarkGreen, and any other value keeps
        /// DarkGray.
        /// </summary>
        public string flag_cor_pesq
        {
            get
            {
                var cor = "DarkGray";
                try
                {
                    if (!String.IsNullOrEmpty(cli_flg_pesq) && !String.IsNullOrWhiteSpace(cli_flg_pesq))
                    {
                        if (cli_flg_pesq == "N") { cor = "DarkGray"; }
                        if (cli_flg_pesq == "P") { cor = "DarkOrange"; }
                        if (cli_flg_pesq == "S") { cor = "DarkGreen"; }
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
