/*
 * Client projection with company and client ids, situation, names, email, phone, district, city,
 * state and three flags, and no primary key; only cli_fantasia is indexed. flag_cor_pesq colours
 * cli_flg_pesq for display.
 */
using System;

namespace ZenroRix.Models
{
    public class ViewClientePesq
    {        
        public int cli_emp_id { get; set; }
        public int cli_id { get; set; }
        public int cli_situacao { get; set; }
        public string cli_nome { get; set; }

        [SQLite.Indexed]
        public string cli_fantasia { get; set; }
        public string cli_email { get; set; }
        public string cli_fone_com { get; set; }
        public string cli_bairro { get; set; }
        public string cli_cidade { get; set; }
        public string cli_uf { get; set; }
        public string cli_flg_pos { get; set; }
        public string cli_flg_nc { get; set; }
        public string cli_flg_pesq { get; set; }

        /// <summary>
        /// Same rule as ClientePesq.flag_cor_pesq but without the "P" case: "S" gives DarkGreen,
        /// while "P", "N", null, blank or any other value gives DarkGray. The setter discards
        /// assigned values.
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
