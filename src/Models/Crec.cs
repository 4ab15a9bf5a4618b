/*
 * SQLite row for a crec entry: company id, id and origin id, a fil id, parc, pref, serie, tipo and
 * forma strings, a pedf link, four date strings, vend and client ids with names, and value and
 * balance doubles. Two computed properties serve display: client initials and a row background
 * colour chosen from crec_tipo and crec_dta_vcto.
 */
using System;

namespace ZenroRix.Models
{
    public class Crec
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement] 
        public int _id { get; set; }

        public int crec_emp_id { get; set; }

        public int crec_id { get; set; }
        public string crec_id_org { get; set; }
        public int crec_fil_id { get; set; }
        public string crec_parc { get; set; }
        public string crec_pref { get; set; }
        public string crec_serie { get; set; }
        public string crec_tipo { get; set; }
        public string crec_forma { get; set; }
        public int crec_pedf_emp_id { get; set; }
        public int crec_pedf_id { get; set; }
        public string crec_dta_emis { get; set; }
        public string crec_dta_vcto { get; set; }
        public string crec_dta_vctr { get; set; }
        public string crec_dta_baixa { get; set; }

        public int crec_vend_id { get; set; }

        public string crec_vend_nome { get; set; }

        public int crec_cli_emp_id { get; set; }

        public int crec_cli_id { get; set; }

        public string crec_cli_nome { get; set; }

        public double crec_valor { get; set; }

        public double crec_saldo { get; set; }

        /// <summary>
        /// Same initials rule as ClienteVis.cli_badge, applied to crec_cli_nome: "Ana Maria" gives
        /// "AM", a single word gives one letter, and a null, empty or space-led name returns "".
        /// </summary>
        public string cli_badge
        {
            get
            {
                var iniciais = "";
                try
                {
                    char[] delimiterChars = { ' ' };
                    var nome = crec_cli_nome.Split(delimiterChars);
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
        /// Compares dates only, so a crec_dta_vcto equal to today does not count as past. A past
        /// date gives "#ffe6e6" for any type. Otherwise, a listed type gives "#d6e0f5" and any
        /// other type stays "Transparent". For example, "RA" due tomorrow gives "#d6e0f5", while
        /// "XX" due tomorrow gives "Transparent".
        /// </summary>
        public string flag_cor
        {
            get
            {
                var cor = "Transparent";

                try
                {
                    // The trimmed type must match one of the items in "NCC*RA" exactly. A null type
                    // throws and the colour stays "Transparent".
                    if (!"NCC*RA".Split('*').Contains(crec_tipo.Trim()))
                    {
                        // DateTime.Parse follows the current culture, so the stored string must be
                        // in a format that culture accepts. A null or unparsable date throws
                        // before any assignment, leaving "Transparent".
                        if (DateTime.Parse(crec_dta_vcto).Date < DateTime.Now.Date)                        
                        {
                              cor = "#ffe6e6";

                        }
                        else
                        {
                            cor = "Transparent";

                        }
                    }
                    else
                    {
                        if (DateTime.Parse(crec_dta_vcto).Date < DateTime.Now.Date)                            
                        {
                            cor = "#ffe6e6";

                        }
                        else
                        {
                            cor = "#d6e0f5";

                        }
                    }
                }
                catch (Exception e)
                {
                    // Only the exception message goes to the console; the getter still returns
                    // normally.
                    Console.WriteLine(e.Message);
                }

                return cor;
            }
            set
            {

            }
        }

    }

}
