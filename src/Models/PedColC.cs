/*
 * Maps a SQLite row whose pedc_id is itself the auto-increment primary key, so an insert assigns
 * pedc_id in place of any value set beforehand. Dates are DateTime rather than strings, and
 * pedc_id_org and pedc_descr start as empty strings, so they hold no null until assigned.
 */
using System;

namespace ZenroRix.Models
{
    public class PedColC
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrementAttribute]
        public int pedc_id { get; set; }

        [SQLite.Indexed]
        public int pedc_emp_id { get; set; }

        public string pedc_id_org { get; set; } = "";

        public DateTime pedc_dta_emis { get; set; }

        public string pedc_descr { get; set; } = "";

        [SQLite.Indexed]
        public int pedc_cli_emp_id { get; set; }

        [SQLite.Indexed]
        public int pedc_cli_id { get; set; }

        public int pedc_cli_ref_id { get; set; }

        public int pedc_opft_emp_id { get; set; }

        public int pedc_opft_id { get; set; }

        public int pedc_tprc_emp_id { get; set; }

        public int pedc_tprc_id { get; set; }

        public int pedc_prod_emp_id { get; set; }

        public int pedc_prod_id { get; set; }

        public string pedc_prod_id_org { get; set; }
        
        public string pedc_prod_descr { get; set; }

        /// <summary>
        /// Quantity, unit value, item value and discount percentage are stored independently.
        /// Nothing here computes the item value from the others.
        /// </summary>
        public double pedc_qtde { get; set; }

        public double pedc_vlr_unit { get; set; }

        public double pedc_vlr_item { get; set; }

        public double pedc_pc_desc { get; set; }

        public int pedc_usr_id { get; set; }

        /// <summary>
        /// _flag_sel starts false on every new instance and has no logic attached here.
        /// </summary>
        public bool _flag_sel { get; set; } = false;

        public DateTime pedc_dta_cad { get; set; }
    }
}
