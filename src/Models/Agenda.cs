/*
 * Holds one schedule entry for local SQLite storage, with dates and times kept as strings and a
 * link type and id pointing to another record. flag_cor, lPodeMarcar and LnkTipoDescr are computed
 * on each read from agd_situacao and agd_lnk_tipo. Their setters discard assigned values.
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
    public class Agenda
    {
        //Chave primária tabela
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }

        //Atributos ------------------------------------------------------        
        [Indexed]
        public int agd_id { get; set; }
        public int agd_tipo { get; set; } = 0;
        public int agd_restricao { get; set; } = 0;        
        [Indexed]
        public string agd_descr { get; set; }
        public string agd_obs { get; set; }
        public string agd_situacao { get; set; }
        /// <summary>
        /// Dates and times are plain strings, so sorting or comparing them follows text order,
        /// which matches calendar order only for a fixed year-first layout.
        /// </summary>
        public string agd_data { get; set; }
        public string agd_dta_agd { get; set; }
        public string agd_dta_fim { get; set; }
        public string agd_hora { get; set; }
        public string agd_data_f { get; set; }
        public string agd_hora_f { get; set; }

        public string eqp_descr { get; set; }

        public int agd_eqp_id { get; set; } = 0;
        public string agd_membros { get; set; }
        public int agd_lnk_tipo { get; set; } = 0;
        public string agd_tipo_descr { get; set; }
        public int agd_lnk_id { get; set; } = 0;
        public string agd_lnk_id_org { get; set; }
        public int agd_usr_id { get; set; } = 0;
        public string agd_dta_cad { get; set; }

        /// <summary>
        /// Row color from agd_situacao: P, F and C each get their own hex color. A null or any
        /// other code keeps the first value.
        /// </summary>
        public string flag_cor
        {
            get
            {
                string s = "#ffffe6"; //livre
                try
                {
                    if (agd_situacao == "P")
                    {
                        s = "#eafaea";
                    }
                    if (agd_situacao == "F")
                    {
                        s = "#ffd9cc"; //finalizada
                    }
                    if (agd_situacao == "C")
                    {
                        s = "#ffebe6"; //cancelada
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

        /// <summary>
        /// True only for status P combined with link type 1, which LnkTipoDescr labels CLIENTE. For
        /// example, P with type 4 gives false, as does type 1 with status F.
        /// </summary>
        public bool lPodeMarcar
        {
            get
            {                
                return (agd_situacao == "P" && agd_lnk_tipo==1);
            }
            set
            {

            }
        }

        /// <summary>
        /// Labels link types 1 to 6. A value of 0, a negative value or anything above 6 falls back
        /// to CLIENTE, the same label as type 1, so the label cannot tell a customer link from an
        /// unset type.
        /// </summary>
        public string LnkTipoDescr
        {
            get 
            {
                string s = "CLIENTE";

                if (agd_lnk_tipo==1)
                {
                    s = "CLIENTE";
                }
                if (agd_lnk_tipo == 2)
                {
                    s = "FORNECEDOR";
                }
                if (agd_lnk_tipo == 3)
                {
                    s = "PESSOA";
                }
                if (agd_lnk_tipo == 4)
                {
                    s = "EQUIPAMENTO";
                }
                if (agd_lnk_tipo == 5)
                {
                    s = "ORDEM DE SERVIÇO";
                }
                if (agd_lnk_tipo == 6)
                {
                    s = "PEDIDO";
                }

                return s;
            }
            set
            {

            }        
        }

    }

}
