 /*
  * SQLite row type with many columns and no computed members. It holds ids, often as *_emp_id and
  * *_id pairs, with text descriptions beside many of them. The orc_flg_* flags are strings,
  * amounts are doubles and every date is a string.
  */
 using SQLite;

namespace ZenroRix.Models
{
    public class OrcVda
    {
        /// <summary>
        /// _id is the auto-incremented row key. orc_emp_id and orc_id are indexed separately rather
        /// than as one composite index, and nothing here makes the orc_emp_id and orc_id pair
        /// unique.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        [Indexed]
        public int orc_emp_id { get; set; }
        [Indexed]
        public int orc_id { get; set; }
        public int orc_fil_id { get; set; }
        public int orc_tipo_cli { get; set; }
        public int orc_cli_emp_id { get; set; }
        public int orc_cli_id { get; set; }
        public int orc_cli_ref_id { get; set; }
        public int orc_vend_id { get; set; }
        /// <summary>
        /// Each *_descr column here is plain text stored in the same row as its id, so a row can be
        /// read without joining another table. Nothing in this class keeps the two in step.
        /// </summary>
        public string orc_vend_descr { get; set; }
        public int orc_tra_emp_id { get; set; }
        public int orc_tra_id { get; set; }
        public string orc_tra_descr { get; set; }
        public int orc_opft_emp_id { get; set; }
        public int orc_opft_id { get; set; }
        public string orc_opft_descr { get; set; }
        public int orc_opft_tipo_fat { get; set; }
        public int orc_tprc_emp_id { get; set; }
        public int orc_tprc_id { get; set; }
        public string orc_tprc_descr { get; set; }
        public int orc_cvto_emp_id { get; set; }
        public int orc_cvto_id { get; set; }
        public string orc_cvto_descr { get; set; }
        public string orc_dta_col { get; set; }
        /// <summary>
        /// orc_dta_emis is indexed but held as text, so SQLite orders and compares it as a string,
        /// not as a date value.
        /// </summary>
        [Indexed]
        public string orc_dta_emis { get; set; }
        public string orc_dta_ent { get; set; }
        public string orc_dta_entr { get; set; }
        public int orc_forma { get; set; }
        public string orc_fpg_descr { get; set; }
        public string orc_obs { get; set; }
        public string orc_obs_nf { get; set; }
        public string orc_obs_entr { get; set; }
        public int orc_usr_id { get; set; }
        public string orc_dta_cad { get; set; }
        public string orc_oc_id { get; set; }
        public string orc_situacao { get; set; }
        public string orc_lib_est { get; set; }
        public string orc_lib_desc { get; set; }
        public int orc_id_corte { get; set; }
        /// <summary>
        /// The orc_flg_* columns are strings rather than bools, so comparisons against them must
        /// match the exact stored text and case.
        /// </summary>
        public string orc_flg_prazo { get; set; }
        public string orc_flg_frete { get; set; }
        public int orc_tipo_frete { get; set; }
        public int orc_tfre_id { get; set; }
        public string orc_tfre_descr { get; set; }
        public string orc_flg_retira { get; set; }
        public string orc_flg_fis { get; set; }
        public int orc_modal_frete { get; set; }
        /// <summary>
        /// orc_vlr_*, orc_peso_tot and orc_vol_tot are doubles, so arithmetic on them carries
        /// binary floating-point rounding; for example, 0.1 + 0.2 is not exactly 0.3.
        /// </summary>
        public double orc_vlr_frete { get; set; }
        public double orc_vlr_tot { get; set; }
        public double orc_peso_tot { get; set; }
        public double orc_vol_tot { get; set; }
        /// <summary>
        /// These integer orc_usr_id_* columns sit alongside orc_usr_id and orc_usr_id_canc, each a
        /// separate column.
        /// </summary>
        public int orc_usr_id_est { get; set; }
        public int orc_usr_id_desc { get; set; }
        public int orc_usr_id_fin { get; set; }
        public string orc_cli_cnpj { get; set; }
        public string orc_cli_nome { get; set; }
        public string orc_cli_fant { get; set; }
        public string orc_cidade { get; set; }
        public string orc_uf { get; set; }
        public string orc_dta_exp { get; set; }
        public double orc_pc_desc { get; set; }
        public double orc_pc_desc_fin { get; set; }
        public double orc_vlr_desc { get; set; }
        public string orc_dta_fin { get; set; }
        public string orc_lib_fin { get; set; }
        public string orc_dta_lib_est { get; set; }
        public string orc_dta_lib_fin { get; set; }
        public string orc_dta_lib_desc { get; set; }
        public int orc_motv_id_fin { get; set; }
        public string orc_obs_fin { get; set; }
        public string orc_obs_ent { get; set; }
        public double orc_cli_lim_cred { get; set; }
        public string orc_cli_obs { get; set; }
        public string orc_flg_email_desc { get; set; }
        public string orc_origem { get; set; }
        public string orc_imei { get; set; }
        public int orc_fator_cx { get; set; }
        public string orc_nr_ctrl { get; set; }
        public string orc_nr_ctrl_vda { get; set; }
        public int orc_nr_lote { get; set; }
        public string orc_flg_ind { get; set; }
        public string orc_flg_int { get; set; }
        public string orc_id_int { get; set; }
        public int orc_id_pai { get; set; }
        public string orc_anexo { get; set; }
        public int orc_id_vda { get; set; }
        public int orc_motv_id_canc { get; set; }
        public int orc_usr_id_canc { get; set; }
        public string orc_flg_esp { get; set; }
        public string orc_margem_cor { get; set; }
        public string orc_app_ver { get; set; }
        /// <summary>
        /// orc_custom_fields is a single string column, and any structure inside it is left to the
        /// code that reads it.
        /// </summary>
        public string orc_custom_fields { get; set; }

    }
}
