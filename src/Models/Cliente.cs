/*
 * Defines two customer shapes. Cliente is the full record kept in local SQLite, with address, tax
 * ids, sales and visit settings, credit and flags. ViewCliente is a smaller set of the same
 * columns. Both compute colors, detail text, city-state and a two-letter avatar from their own
 * fields on every read, and both discard values assigned to those derived properties. The two
 * classes rank the same flags differently in flag_cor and use different default colors in
 * flag_cor_sit, so one customer can show different colors depending on which type is bound.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using ZenroRix.Aplicacao;
using ZenroRix.Services;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using SQLite;
using System.Text.Json;


namespace ZenroRix.Models
{
    public class Cliente
    {
        //Chave primária tabela
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }

        //Atributos ------------------------------------------------------
        [Indexed]
        public int cli_emp_id { get; set; } = 0;
        [Indexed]
        public int cli_id { get; set; } = 0;
        /// <summary>
        /// String columns start as "" rather than null, and cli_detalhe relies on that: an unset
        /// CNPJ equals "" and so falls back to the CPF.
        /// </summary>
        public string cli_id_org { get; set; } = "";
        public string cli_fil_id_org { get; set; } = "";
        public string cli_cnpj { get; set; } = "";
        public string cli_ie { get; set; } = "";
        public string cli_cpf { get; set; } = "";        
        public string cli_nome { get; set; } = "";
        [Indexed]
        public string cli_fantasia { get; set; } = "";
        public string cli_email { get; set; } = "";
        public string cli_contato { get; set; } = "";
        public string cli_fone_com { get; set; } = "";
        public string cli_fone_cel { get; set; } = "";
        public string cli_dta_nasc { get; set; } = "";
        public string cli_cep { get; set; } = "";
        public string cli_logradouro { get; set; } = "";
        public string cli_nr { get; set; } = "";
        public string cli_compl { get; set; } = "";
        public string cli_bairro { get; set; } = "";

        public string cli_cidade { get; set; } = "";
        public string cli_uf { get; set; } = "";        
        public int cli_ref_id { get; set; } = 0;
        public int cli_situacao { get; set; } = 0;
        public int cli_tipo { get; set; } = 0;
        public int cli_vend_id { get; set; } = 0;
        public int cli_rot_id { get; set; } = 0;
        public int cli_grp_id { get; set; } = 0;
        public int cli_seg_id { get; set; } = 0;
        public string cli_seg_descr { get; set; } = "";
        public int cli_ratv_id { get; set; } = 0;
        public string cli_ratv_descr { get; set; } = "";

        public int cli_tprc_id { get; set; } = 0;
        public int cli_forma { get; set; } = 0;
        public int cli_cvto_id { get; set; } = 0;
        public int cli_rota_id { get; set; } = 0;
        public int cli_rede_id { get; set; } = 0;
        /// <summary>
        /// Only cli_dia_vis among the visit fields is indexed, so only filtering by that column is
        /// served by an index.
        /// </summary>
        [Indexed]
        public int cli_dia_vis { get; set; } = 0;
        public int cli_freq_vis { get; set; } = 0;
        public int cli_sem_vis { get; set; } = 0;
        public int cli_seq_vis { get; set; } = 0;
        public int cli_motv_id { get; set; } = 0;
        /// <summary>
        /// These are string flags. flag_cor reads cli_flg_pos and cli_flg_nc, and flag_cor_pesq
        /// reads cli_flg_pesq, each matching an exact "S" or "N".
        /// </summary>
        public string cli_flg_nc { get; set; } = "";
        public string cli_flg_pos { get; set; } = "";
        public string cli_flg_pesq { get; set; } = "";
        public string cli_flg_com { get; set; } = "";
        public string cli_flg_icms { get; set; } = "";
        public string cli_flg_pref { get; set; } = "";
        public string cli_flg_revenda { get; set; } = "";
        public string cli_flg_fazenda { get; set; } = "";
        public string cli_flg_constr { get; set; } = "";
        public string cli_flg_habil { get; set; } = "";
        public string cli_flg_fis { get; set; } = "";
        public string cli_flg_frete { get; set; } = "";
        public string cli_flg_cad { get; set; } = "";
        public double cli_lim_cred { get; set; } = 0;
        public string cli_dta_ult_compra { get; set; } = "";
        public string cli_dta_ult_atu { get; set; } = "";
        public string cli_dta_inat { get; set; } = "";
        public double cli_lat { get; set; } = 0;
        public double cli_lng { get; set; } = 0;
        public string cli_dta_cad { get; set; } = "";
        public int cli_usr_id { get; set; } = 0;
        /// <summary>
        /// Joins the address parts with single spaces and no checks. An empty part leaves two
        /// spaces in a row, e.g. with cli_compl empty there are two spaces between the number and
        /// the district.
        /// </summary>
        public string cli_endereco
        {
            get
            {
                return $"{cli_logradouro} {cli_nr} {cli_compl} {cli_bairro} {cli_cidade} {cli_uf} Cep: {cli_cep}";
            }
            set
            {

            }
        }
        
        public string cli_detalhe
        {
            get 
            {
                // The label stays "CNPJ:" even when the CPF is shown in its place.
                string doc = cli_cnpj;
                if (doc == "") { doc= cli_cpf; }
                return $"{cli_nome}\nCNPJ: {doc} \nBairro: {cli_bairro} \nCidade: {cli_cidade}-{cli_uf}";
            }
            set
            {

            }
        }
        
        
        /// <summary>
        /// Same text as cli_detalhe plus one trailing newline, so strings built from it and joined
        /// end to end come out separated by a line break.
        /// </summary>
        public string cli_detalhe_sep
        {
            get 
            {
                string doc = cli_cnpj;
                if (doc == "") { doc= cli_cpf; }
                return $"{cli_nome}\nCNPJ: {doc} \nBairro: {cli_bairro} \nCidade: {cli_cidade}-{cli_uf}\n";
            }
            set
            {

            }
        }
        
               
        public string flag_cor
        {
            // Later checks override earlier ones. pos S gives DarkGreen even when nc is S; nc S
            // with pos not S gives DarkRed; everything else is DarkGray. For example, pos S with
            // nc S gives DarkGreen.
            get
            {
                string s = "DarkGray";
                try
                {
                    if (cli_flg_pos=="N")
                    {
                        s = "DarkGray";
                    }
                    if (cli_flg_nc == "S")
                    {
                        s = "DarkRed";
                    }
                    if (cli_flg_pos == "S")
                    {
                        s = "DarkGreen";
                    }
                }
                catch (Exception e)
                {                    
                }
                return s;
            }
            set
            {

            }
        }

        public string flag_cor_pesq
        {
            // Only an exact "S" gives DarkGreen; "N", "" or any other value leaves DarkGray, so
            // the N branch keeps the default.
            get
            {
                string s = "DarkGray";
                try
                {
                    if (cli_flg_pesq == "N")
                    {
                        s = "DarkGray";
                    }                    
                    if (cli_flg_pesq == "S")
                    {
                        s = "DarkGreen";
                    }
                }
                catch (Exception e)
                {                    
                }
                return s;
            }
            set
            {

            }
        }

        public string flag_cor_sit
        {
            // Status 2 gives DarkRed; 1, the default 0 and any other value give Blue.
            get
            {
                string s = "Blue";
                try
                {
                    if (cli_situacao == 1)
                    {
                        s = "Blue";
                    }
                    if (cli_situacao == 2)
                    {
                        s = "DarkRed";
                    }                    
                }
                catch (Exception e)
                {                    
                }
                return s;
            }
            set
            {

            }
        }

        public string cidade_uf
        {
            get
            {
                // With both fields at their "" default the result is just "-".
                return cli_cidade+ "-" + cli_uf;
            }
            set
            {
               
            }
        }

        public string Avatar
        {
            get 
            {
                // The avatar is built from cli_nome, not from cli_fantasia, through
                // Utils.TwoLetters.
                return Utils.TwoLetters(cli_nome);
            }
            set
            {
                
            }
        }






    }



    /// <summary>
    /// Smaller customer shape with no primary key and string fields left null by default. Its
    /// derived values follow Cliente's but differ in flag precedence, status color and the CPF
    /// fallback.
    /// </summary>
    public class ViewCliente 
    {        
        public int cli_emp_id { get; set; } = 0;        
        public int cli_id { get; set; } = 0;
        public int cli_situacao { get; set; } = 0;
        [Indexed]
        public string cli_nome { get; set; }
        [Indexed]
        public string cli_fantasia { get; set; }
        public string cli_email { get; set; }
        public string cli_cnpj { get; set; }
        public string cli_cpf { get; set; }
        public string cli_fone_com { get; set; }
        public string cli_bairro { get; set; }
        public string cli_cidade { get; set; }
        public string cli_uf { get; set; }
        public int cli_seq_vis { get; set; } = 0;
        public string cli_flg_pos { get; set; }
        public string cli_flg_nc { get; set; }
        public string cli_flg_pesq { get; set; }

        public string flag_cor
        {
            // Unlike Cliente.flag_cor, cli_flg_nc is checked last here, so nc wins: pos S with nc
            // S gives DarkRed instead of DarkGreen.
            get
            {
                string s = "DarkGray";
                try
                {
                    if (cli_flg_pos == "N")
                    {
                        s = "DarkGray";
                    }
                    if (cli_flg_pos == "S")
                    {
                        s = "DarkGreen";
                    }
                    if (cli_flg_nc == "S")
                    {
                        s = "DarkRed";
                    }
                }
                catch (Exception e)
                {                    
                }
                return s;
            }
            set
            {

            }
        }

        public string flag_cor_pesq
        {
            get
            {
                string s = "DarkGray";
                try
                {
                    if (cli_flg_pesq == "N")
                    {
                        s = "DarkGray";
                    }
                    if (cli_flg_pesq == "S")
                    {
                        s = "DarkGreen";
                    }
                }
                catch (Exception e)
                {                    
                }
                return s;
            }
            set
            {

            }
        }

        public string flag_cor_sit
        {
            // The default and status 1 give Green here, where Cliente gives Blue; status 2 gives
            // DarkRed.
            get
            {
                string s = "Green";
                try
                {
                    if (cli_situacao == 1)
                    {
                        s = "Green";
                    }
                    if (cli_situacao == 2)
                    {
                        s = "DarkRed";
                    }
                }
                catch (Exception e)
                {                    
                }
                return s;
            }
            set
            {

            }
        }

        public string flag_descr_sit
        {
            get
            {
                // 1→ATIVO and 2→INATIVO; any other value, including 0, keeps the shorter text
                // "Atv".
                string s = "Atv";
                try
                {
                    if (cli_situacao == 1)
                    {
                        s = "ATIVO";
                    }
                    if (cli_situacao == 2)
                    {
                        s = "INATIVO";
                    }
                }
                catch (Exception e)
                {                    
                }
                return s;
            }
            set
            {

            }
        }

        public string cidade_uf
        {
            get
            {
                // Concatenating null strings gives empty text, so an unset city and state still
                // yield "-" without throwing.
                return cli_cidade + "-" + cli_uf;
            }
            set
            {

            }
        }

        public string Avatar
        {
            get
            {
                return Utils.TwoLetters(cli_nome);
            }
            set
            {

            }
        }

        public string cli_detalhe
        {
            get
            {
                // Fields here default to null, and null does not equal "", so an unset CNPJ leaves
                // doc null and the CPF is not used. Only an explicitly empty CNPJ falls back to
                // it, and a null doc prints as nothing after "CNPJ:".
                string doc = cli_cnpj;
                if (doc == "") { doc = cli_cpf; }
                return $"{cli_nome}\nCNPJ: {doc} \nBairro: {cli_bairro} \nCidade: {cli_cidade}-{cli_uf}";
            }
            set
            {

            }
        }




    }
}
