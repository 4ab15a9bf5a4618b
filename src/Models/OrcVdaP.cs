/*
 * Defines a SQLite row type through the sqlite-net attributes: a local auto-incrementing _id plus
 * a flat set of int, double and string columns. The class holds no logic, and every member is a
 * plain auto-property, so values are stored and read back exactly as assigned. Only
 * orcp_orc_emp_id and orcp_orc_id are indexed, so queries filtering on them avoid a full scan.
 * Date-like fields such as orcp_dta_cad and orcp_dta_entr are plain strings, so their format is
 * whatever the writer stores.
 */
namespace ZenroRix.Models
{
    public class OrcVdaP
    {
        /// <summary>
        /// SQLite assigns _id on insert. It is separate from every orcp_* id column, and none of
        /// those are generated here.
        /// </summary>
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int _id { get; set; }

        [SQLite.Indexed]
        public int orcp_orc_emp_id { get; set; }

        [SQLite.Indexed]
        public int orcp_orc_id { get; set; }

        public int orcp_tprc_emp_id { get; set; }

        public int orcp_tprc_id { get; set; }

        public int orcp_prod_emp_id { get; set; }

        public int orcp_prod_id { get; set; }

        public string orcp_prod_descr { get; set; }

        public double orcp_prod_peso { get; set; }

        public double orcp_qtde { get; set; }

        public double orcp_qtde_d { get; set; }

        public string orcp_und_vda { get; set; }

        public double orcp_qtde_a { get; set; }

        public double orcp_vlr_min { get; set; }

        public double orcp_vlr_unit { get; set; }

        /// <summary>
        /// orcp_vlr_item, the discount values and the tax and freight values are stored
        /// independently. Nothing here derives them from quantity, unit price or rates.
        /// </summary>
        public double orcp_vlr_item { get; set; }

        public int orcp_usr_id { get; set; }

        public string orcp_dta_cad { get; set; }

        public double orcp_pc_desc { get; set; }

        public double orcp_pc_desc_i { get; set; }

        public double orcp_pc_desc_h { get; set; }

        public double orcp_vlr_unit_a { get; set; }

        public double orcp_vlr_unit_d { get; set; }

        public double orcp_vlr_unit_h { get; set; }

        public double orcp_vlr_desc { get; set; }

        public double orcp_vlr_tprc { get; set; }

        public double orcp_vlr_tprc_h { get; set; }

        public double orcp_aliq_icms { get; set; }

        public double orcp_vlr_icms { get; set; }

        public double orcp_aliq_icmr { get; set; }

        public double orcp_vlr_icmr { get; set; }

        public double orcp_aliq_subs { get; set; }

        public double orcp_vlr_subs { get; set; }

        public double orcp_base_ipi { get; set; }

        public double orcp_aliq_ipi { get; set; }

        public double orcp_vlr_ipi { get; set; }

        public double orcp_aliq_pis { get; set; }

        public double orcp_vlr_pis { get; set; }

        public double orcp_aliq_cofins { get; set; }

        public double orcp_vlr_cofins { get; set; }

        public double orcp_vlr_frete { get; set; }

        public double orcp_vlr_frete_kg { get; set; }

        public double orcp_vlr_seguro { get; set; }

        public double orcp_vlr_suframa { get; set; }

        public int orcp_seq { get; set; }

        public double orcp_peso { get; set; }

        public string orcp_uvda { get; set; }

        public string orcp_dta_entr { get; set; }

        public string orcp_obs { get; set; }
    }
}
