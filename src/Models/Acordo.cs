/*
 * Holds one agreement record for local SQLite storage: keys, customer, seller, negotiated amount
 * and validity dates. It also derives display values from the one-letter status code in
 * aco_situacao. Fase, flag_cor and lPodeLib each read only that code, so changing aco_situacao
 * changes all three together. Their setters discard whatever is assigned, so the derived values
 * cannot drift from the stored code.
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
    public class Acordo
    {
       
        /// <summary>
        /// _id is the local auto-numbered key, separate from aco_id and aco_emp_id; aco_emp_id is
        /// indexed so filtering stored rows by that column can use an index.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }        
        [Indexed]
        public int aco_emp_id { get; set; } = 0;
        public int aco_id { get; set; } = 0;
        public int aco_tipo { get; set; } = 0;
        public string aco_tipo_descr { get; set; }
        public int aco_tipo_acerto { get; set; } = 0;
        public string aco_tipo_acerto_descr { get; set; }
        public string aco_situacao { get; set; }
        public string aco_obs { get; set; }
        public int aco_cli_emp_id { get; set; } = 0;
        public int aco_cli_id { get; set; } = 0;
        public int aco_vend_id { get; set; } = 0;
        public string aco_cli_nome { get; set; }
        public double aco_valor_neg { get; set; } = 0;
        public DateTime aco_dta_ini { get; set; }
        public DateTime aco_dta_fim { get; set; }
        public int aco_usr_id { get; set; } = 0;
        public DateTime aco_dta_cad { get; set; }

        /// <summary>
        /// Maps the status code to a label: P→PENDENTE, L→LIBERADO, F→FINALIZADO, C→CANCELADO. A
        /// null, empty or unknown code keeps the starting value and so also reads PENDENTE. The
        /// comparison is case-sensitive, so "l" gives PENDENTE too.
        /// </summary>
        public string Fase
        {
            get 
            {
                string s = "PENDENTE";
                try
                {
                    // These are separate ifs rather than else-if, but the codes are distinct
                    // strings, so at most one branch assigns.
                    if (aco_situacao == "P")
                    {
                        s = "PENDENTE";
                    }
                    if (aco_situacao == "L")
                    {
                        s = "LIBERADO";
                    }
                    if (aco_situacao == "F")
                    {
                        s = "FINALIZADO";
                    }
                    if (aco_situacao == "C")
                    {
                        s = "CANCELADO";
                    }
                }
                catch (Exception e)
                {                  
                }
                return s;
            }
            // Assignments are ignored; the label is always recomputed from aco_situacao on the
            // next read.
            set
            {
                
            }
        } 
        
        /// <summary>
        /// Background color as a hex string, following the same code table as Fase; null or unknown
        /// codes get the same color as P.
        /// </summary>
        public string flag_cor
        {
            get
            {
                string s = "#f2f3f4";
                try
                {
                    if (aco_situacao == "P")
                    {
                        s = "#f2f3f4";
                    }
                    if (aco_situacao == "L")
                    {
                        s = "#d6eaf8";
                    }
                    if (aco_situacao == "F")
                    {
                        s = "#d5f5e3";
                    }
                    if (aco_situacao == "C")
                    {
                        s = "#f5b7b1";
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
        /// True only when the code is exactly "P". An unknown code also shows PENDENTE in Fase but
        /// gives false here, so the label alone does not tell whether the record can be released.
        /// </summary>
        public bool lPodeLib
        {
            get
            {
                bool s = false;
                try
                {
                    if (aco_situacao == "P")
                    {
                        s = true;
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
