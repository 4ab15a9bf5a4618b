/*
 * Holds one asset record for local SQLite storage: identification numbers, purchase invoice,
 * vehicle data, quantity, value and flags, with dates kept as strings. flag_cor derives a named
 * color from the two-digit status code bem_situacao, and its setter discards assignments.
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
    public class Bem
    {
        
        /// <summary>
        /// _id is the local auto-numbered key. bem_grpb_id, bem_id and bem_seq each get their own
        /// index, which speeds lookups on a single column but is not a composite key.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        [Indexed]
        public int bem_grpb_id { get; set; } = 0;
        [Indexed]
        public int bem_id { get; set; } = 0;
        [Indexed]
        public int bem_seq { get; set; } = 0; //Identificador do registro
        public string bem_situacao { get; set; }
        public string bem_descr { get; set; }
        public string bem_abrev { get; set; }
        public string bem_chapa { get; set; }
        public string bem_placa { get; set; }
        public string bem_renavam { get; set; }
        public string bem_chassi { get; set; }
        /// <summary>
        /// Acquisition, write-off and block dates are strings, so comparisons on them follow text
        /// order.
        /// </summary>
        public string bem_dta_aquis { get; set; }
        public string bem_dta_baixa { get; set; }
        public string bem_dta_bloq { get; set; }
        public double bem_qtde { get; set; } = 0;        
        public double bem_valor { get; set; } = 0;
        public int bem_forn_id { get; set; } = 0;
        public string bem_nr_nf { get; set; }
        public string bem_serie_nf { get; set; }
        public string bem_marca { get; set; }
        public string bem_modelo { get; set; }
        public string bem_local { get; set; }
        public string bem_ano { get; set; }
        public string bem_cor { get; set; }
        public string bem_especificacao { get; set; }
        public string bem_obs { get; set; }
        public int bem_apo_id { get; set; } = 0;
        /// <summary>
        /// These string flags are independent of bem_situacao; flag_cor reads none of them.
        /// </summary>
        public string bem_flg_ativo { get; set; }
        public string bem_flg_comodato { get; set; }
        public int bem_usr_id { get; set; } = 0;
        public string bem_dta_cad { get; set; }

        //flag status
        public string flag_cor
        {
            // Status 01→Green, 02→Red, 03→Orange. A null code, any other code, or a form without
            // the leading zero such as "1" gives DarkGray, because the match is on exact strings.
            get
            {
                string s = "DarkGray";
                try
                {
                    if (bem_situacao == "01")
                    {
                        s = "Green";
                    }
                    if (bem_situacao == "02")
                    {
                        s = "Red";
                    }
                    if (bem_situacao == "03")
                    {
                        s = "Orange";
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

    }

}
