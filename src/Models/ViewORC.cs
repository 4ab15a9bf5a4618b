/*
 * Holds one row of summary data (company and record ids, client, seller, operation, payment
 * descriptions and totals) and turns its single-letter codes into colour names and image file
 * names for display. Each derived getter tests the code against several literals in turn and falls
 * back to a grey default when nothing matches, including null. The setters of these derived
 * properties discard their input, so the result always depends only on the stored fields.
 */
using SQLite;

namespace ZenroRix.Models
{


    public class ViewORC
    {
        public int orc_emp_id { get; set; }
        public int orc_id { get; set; }
        public string orc_dta_emis { get; set; }
        public string orc_situacao { get; set; }
        public int orc_cli_id { get; set; }
        public string orc_cli_nome { get; set; }
        public int orc_vend_id { get; set; }
        public string orc_vend_descr { get; set; }
        public int orc_opft_id { get; set; }
        public string orc_opft_descr { get; set; }
        public string orc_fpg_descr { get; set; }
        public string orc_cvto_descr { get; set; }
        public double orc_vlr_tot { get; set; }
        public double orc_vol_tot { get; set; }
        public string orc_lib_fin { get; set; }
        public string orc_lib_est { get; set; }
        public string orc_lib_desc { get; set; }


        /// <summary>
        /// Codes P, F, E and C map to DarkGray, Blue, Green and Red. String == never throws on
        /// null, so an unknown or null code keeps the DarkGray default.
        /// </summary>
        public string flag_cor
        {
            get
            {
                String str = "DarkGray";
                try
                {
                    if (orc_situacao == "P") { str = "DarkGray"; }
                    if (orc_situacao == "F") { str = "Blue"; }
                    if (orc_situacao == "E") { str = "Green"; }
                    if (orc_situacao == "C") { str = "Red"; }
                }
                catch (Exception) { }
                return str;
            }
            set { }
        }

        /// <summary>
        /// Release flag S gives Green, N gives Red and B gives DarkOrange; cor_est applies the same
        /// rule to orc_lib_est and cor_com to orc_lib_desc.
        /// </summary>
        public string cor_fin
        {
            get
            {
                String str = "DarkGray";
                try
                {
                    if (orc_lib_fin == "S") { str = "Green"; }
                    if (orc_lib_fin == "N") { str = "Red"; }
                    if (orc_lib_fin == "B") { str = "DarkOrange"; }
                }
                catch (Exception) { }
                return str;
            }
            set { }
        }
        public string cor_est
        {
            get
            {
                String str = "DarkGray";
                try
                {
                    if (orc_lib_est == "S") { str = "Green"; }
                    if (orc_lib_est == "N") { str = "Red"; }
                    if (orc_lib_est == "B") { str = "DarkOrange"; }
                }
                catch (Exception) { }
                return str;
            }
            set { }
        }
        public string cor_com
        {
            get
            {
                String str = "DarkGray";
                try
                {
                    if (orc_lib_desc == "S") { str = "Green"; }
                    if (orc_lib_desc == "N") { str = "Red"; }
                    if (orc_lib_desc == "B") { str = "DarkOrange"; }
                }
                catch (Exception) { }
                return str;
            }
            set { }
        }
        /// <summary>
        /// Red when orc_opft_descr contains the substring BON anywhere, case-sensitively, e.g.
        /// "XBONY". If the description is null, Contains throws, the catch swallows it and the
        /// result stays DarkGray.
        /// </summary>
        public string cor_bonif
        {
            get
            {
                String str = "DarkGray";
                try
                {
                    if (orc_opft_descr.Contains("BON")) { str = "Red"; }
                }
                catch (Exception) { }
                return str;
            }
            set { }
        }

        /// <summary>
        /// Unlike cor_fin, there is no branch for N: S gives status_green.png, B gives
        /// status_red.png, and N or anything else keeps status_gray.png. So orc_lib_fin = "N" shows
        /// a Red colour next to a grey image; img_est and img_com follow the same rule for their
        /// flags.
        /// </summary>
        public string img_fin
        {
            get
            {
                String str = "status_gray.png";
                try
                {
                    if (orc_lib_fin == "S") { str = "status_green.png"; }
                    if (orc_lib_fin == "B") { str = "status_red.png"; }
                }
                catch (Exception) { }
                return str;
            }
            set { }
        }
        public string img_est
        {
            get
            {
                String str = "status_gray.png";
                try
                {
                    if (orc_lib_est == "S") { str = "status_green.png"; }
                    if (orc_lib_est == "B") { str = "status_red.png"; }
                }
                catch (Exception) { }
                return str;
            }
            set { }
        }
        public string img_com
        {
            get
            {
                String str = "status_gray.png";
                try
                {
                    if (orc_lib_desc == "S") { str = "status_green.png"; }
                    if (orc_lib_desc == "B") { str = "status_red.png"; }
                }
                catch (Exception) { }
                return str;
            }
            set { }
        }
    }
}
