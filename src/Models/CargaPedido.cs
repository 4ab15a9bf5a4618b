/*
 * Holds one order within a delivery load for local SQLite storage: customer and location, payment
 * terms, totals, coordinates and the delivery outcome. flag_cor turns the delivery flag and the
 * reason id into a status color, and its setter ignores assignments. None of the columns in this
 * class is indexed.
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
    public class CargaPedido
    {
        //Chave primária tabela
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }

        //Atributos ------------------------------------------------------
        public int pedf_emp_id { get; set; } = 0;
        public int pedf_id { get; set; } = 0;
        public int pedf_liqu_id { get; set; } = 0;        
        public string pedf_dta_emis { get; set; }
        public int pedf_opft_id { get; set; } = 0;
        public string pedf_opft_descr { get; set; }
        public int pedf_fpg_id { get; set; } = 0;
        public string pedf_fpg_descr { get; set; }
        public int pedf_cvto_id { get; set; } = 0;
        public string pedf_cvto_descr { get; set; }
        public int pedf_ec_id { get; set; } = 0;
        public string pedf_ec_descr { get; set; }
        public int pedf_pes_id { get; set; } = 0;
        public string pedf_pes_nome { get; set; }
        public int pedf_cli_id { get; set; } = 0;
        public string pedf_cli_nome { get; set; }
        public string pedf_cli_fantasia { get; set; }
        public string pedf_cli_cidade { get; set; }
        public string pedf_cli_bairro { get; set; }
        public double pedf_vlr_tot { get; set; } = 0;
        public double pedf_vol_tot { get; set; } = 0;
        public string pedf_dta_entr { get; set; }
        public int pedf_motv_id { get; set; } = 0;
        public double pedf_lat { get; set; } = 0;
        public double pedf_lng { get; set; } = 0;
        public string pedf_flg_entr { get; set; }
        /// <summary>
        /// Check-in and check-out are strings that flag_cor does not read.
        /// </summary>
        public string pedf_check_in { get; set; }
        public string pedf_check_out { get; set; }

        public string flag_cor
        {
            // S gives Green whatever pedf_motv_id holds. N gives Red only when a reason id above
            // zero is set. N with reason 0, null, or any other flag stays DarkGray, e.g. flag N
            // with pedf_motv_id 0 reads DarkGray.
            get
            {
                string s = "DarkGray";
                try
                {
                    if (pedf_flg_entr == "S")
                    {
                        s = "Green";
                    }
                    // The two tests exclude each other, because pedf_flg_entr cannot equal both S
                    // and N.
                    if (pedf_flg_entr == "N" && pedf_motv_id>0)
                    {
                        s = "Red";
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
