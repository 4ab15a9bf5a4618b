/*
 * A sqlite-net table row for one item line, indexed on the pair pedi_pedc_emp_id and pedi_pedc_id
 * so that all lines of one parent can be looked up together. It also derives an item total and a
 * two-letter badge from its stored fields.
 */
using SQLite;

namespace ZenroRix.Models
{
    public class PedColItem
    {

        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public bool _flag { get; set; }

        [Indexed]
        public int pedi_pedc_emp_id { get; set; }

        [Indexed]
        public int pedi_pedc_id { get; set; }

        public int pedi_tprc_emp_id { get; set; }
        public int pedi_tprc_id { get; set; }
        public int pedi_prod_emp_id { get; set; }
        public int pedi_prod_id { get; set; }
        public string pedi_prod_descr { get; set; }
        public string pedi_und_vda { get; set; }
        public int pedi_motv_id_troca { get; set; }
        public string pedi_obs { get; set; }
        public double pedi_qtde { get; set; }
        public double pedi_vlr_tprc { get; set; }
        public double pedi_vlr_unit { get; set; }

        /// <summary>
        /// The setter lets sqlite-net map this as a column that stores the computed value: quantity
        /// 3 at unit 2.5 gives 7.5. Any value read back is dropped.
        /// </summary>
        public double pedi_vlr_item
        {
            get { return pedi_qtde * pedi_vlr_unit; }
            set { }
        }

        /// <summary>
        /// First letter of each of the first two space-separated words, "Blue Box" giving "BB". A
        /// null description, or an empty word from a leading or double space, throws inside the try
        /// and returns the letters gathered so far.
        /// </summary>
        public string prod_badge
        {
            get
            {
                string badge = "";
                try
                {
                    char[] delimiters = " ".ToCharArray();
                    string[] s = pedi_prod_descr.Split(delimiters);
                    badge += s[0].Substring(0, 1);
                    if (s.Length > 1)
                    {
                        badge += s[1].Substring(0, 1);
                    }

                }
                catch (Exception)
                {

                }
                return badge;
            }
            set { }
        }
    }
}
