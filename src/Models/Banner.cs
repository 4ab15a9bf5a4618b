/*
 * Holds one banner row: group, description, link, image, and who created it and when. PastTime
 * turns the creation date into relative text through Utils.PastTime and falls back to the
 * formatted date if that call throws. Clone gives a copy.
 */
using System;
using SQLite;

using ZenroRix.Aplicacao;
using ZenroRix.Services;




namespace ZenroRix.Models
{
    public class Banner
    {             
        public int ban_emp_id { get; set; } = 0;        
        public int ban_id { get; set; } = 0;
        public string ban_group { get; set; }
        public string ban_descr { get; set; }
        public string ban_link { get; set; }
        public string ban_img { get; set; }

        public int ban_usr_id { get; set; } = 0;
        public string? ban_usr_nome { get; set; }
        public DateTime ban_dta_cad { get; set; }

        public string PastTime
        {
            get 
            {
                // The fallback is day/month/year with 24-hour time; in a custom format string '/'
                // becomes the current culture's date separator.
                string s = ban_dta_cad.ToString("dd/MM/yyyy HH:mm:ss");
                try
                {
                    s = Utils.PastTime(ban_dta_cad);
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
        /// MemberwiseClone copies field by field; every field is a value type or an immutable
        /// string, so editing the copy leaves the original unchanged.
        /// </summary>
        public Banner Clone()
        {
            return (Banner)this.MemberwiseClone();
        }
    }
}
