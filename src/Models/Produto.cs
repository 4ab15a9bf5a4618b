/*
 * Maps one SQLite table row of prod_ columns keyed by an auto-assigned _id, and adds read-only
 * display values computed from those columns. prod_badge, flag_cor, flag_cor_promo,
 * flag_cor_qualif and prod_dimensoes hold no state. Each of their getters starts from a default
 * string, fills it inside a try block, and on any exception returns what it had built so far, so a
 * null or malformed field yields a default instead of an error. Their setters accept and discard
 * values, so assigning to them never changes what they return.
 */
using SQLite;

namespace ZenroRix.Models;

public	class Produto
	{
		 // table / columns mapping
		 [PrimaryKey, AutoIncrement]
		 public	int _id { get; set; }
		 /// <summary>
		 /// Each [Indexed] here creates its own single-column, non-unique index, so every insert or
		 /// update also maintains all five of these indexes.
		 /// </summary>
		 [Indexed]
		 public	int prod_emp_id { get; set; }
		 [Indexed]
		 public	int prod_id { get; set; }
		 public	int prod_fil_id { get; set; }
		 public	string prod_tipo { get; set; }
		 public	string prod_id_org { get; set; }
		 public	string prod_cod_fabr { get; set; }
		 [Indexed]
		 public	string prod_descr { get; set; }
		 [Indexed]
		 public	string prod_abrev { get; set; }
		 [Indexed]
		 public	string prod_descr_com { get; set; }
		 public	string prod_und_vda { get; set; }
		 public	double prod_fator_cx { get; set; }
		 public	string prod_ncm { get; set; }
		 public	string prod_cest { get; set; }
		 public	string prod_flg_ativo { get; set; }
		 public	string prod_flg_est { get; set; }
		 public	string prod_flg_fl { get; set; }
		 public	string prod_flg_kit { get; set; }
         public	string prod_flg_ctrl { get; set; }
         public string prod_flg_qualif { get; set; }
         public string prod_flg_promo { get; set; }
         public string prod_cod_barra { get; set; }
		 public	string prod_cod_dun14 { get; set; }
		 public	string prod_cod_anvisa { get; set; }
		 public	double prod_preco { get; set; }
		 public	double prod_preco_min { get; set; }
		 public	double prod_preco_bloq { get; set; }
		 public	double prod_preco_tprc { get; set; }
		 public	string prod_flg_promocao { get; set; }
		 public	double prod_qtde_min { get; set; }
		 public	string prod_pos_estq { get; set; }
		 public	string prod_pos_visivel { get; set; }
		 public	double prod_saldo { get; set; }
		 public	double prod_saldo_revenda { get; set; }
		 public	string prod_emb_padrao { get; set; }
		 public	string prod_reg_ms { get; set; }
		 public	int prod_lin_id { get; set; }
		 public	string prod_lin { get; set; }
		 public	int prod_grp_id { get; set; }
		 public	string prod_grp { get; set; }
		 public	int prod_grp_id_pai { get; set; }
		 public	int prod_sgrp_id { get; set; }
		 public	string prod_sgrp { get; set; }
		 public	int prod_classe_id { get; set; }
		 public	int prod_depto_id { get; set; }
		 public	int prod_cat_id { get; set; }
		 public	int prod_fam_id { get; set; }
		 public	int prod_sfam_id { get; set; }
		 public	int prod_fab_id { get; set; }
		 public	string prod_cod_fab { get; set; }
		 public	int prod_grpr_id { get; set; }
		 public	string prod_arq_img { get; set; }
		 public	string prod_imagem { get; set; }
		 public	int prod_usr_id { get; set; }
		 public	string prod_dta_cad { get; set; }
		 public	string prod_end_wms { get; set; }
		 public	int prod_forn_emp_id { get; set; }
		 public	int prod_forn_id { get; set; }
		 public	string prod_und_est { get; set; }
		 public	double prod_und_conv { get; set; }
		 public	string prod_tipo_conv { get; set; }
		 public	double prod_peso_liq { get; set; }
		 public	double prod_peso_brt { get; set; }
		 public	double prod_peso_brt_frete { get; set; }
		 public	double prod_peso_m3 { get; set; }
		 public	double prod_est_min { get; set; }
		 public	int prod_loce_emp_id { get; set; }
		 public	int prod_loce_id { get; set; }
		 public	double prod_compr { get; set; }
		 public	double prod_altura { get; set; }
		 public	double prod_largura { get; set; }
		 public	double prod_volume { get; set; }
         public string prod_cor { get; set; }
         public string prod_cor_id { get; set; }
         public string prod_emb { get; set; }
		 public	string prod_fci { get; set; }
		 public	string prod_flg_kit_rev { get; set; }
		 public	double prod_ind_perda { get; set; }
		 public	double prod_rendimento { get; set; }
		 public	double prod_margem { get; set; }
		 public	double prod_markup { get; set; }
		 public	double prod_al_ipi { get; set; }
		 public	double prod_vlr_ipi { get; set; }
		 public	double prod_pc_comis { get; set; }
        /// <summary>
        /// Builds initials from prod_descr split on single spaces: the first letter of the first
        /// piece, plus the first letter of the second piece if there is one. So "Arroz Branco Tipo
        /// 1" gives "AB" and "Arroz" gives "A", while a null prod_descr gives "". A leading space
        /// makes the first piece empty, so the first Substring throws and the result is "". A
        /// double space after the first word makes the second Substring throw after the first
        /// letter was kept, so only that one letter is returned.
        /// </summary>
        public string prod_badge
            {
                get
                {
                    var ret = "";
                    try
                    {
                        char[] delimitador = " ".ToCharArray();

                        var nomes = prod_descr.Split(delimitador);
                        ret += nomes[0].Substring(0, 1);
                        if (nomes.Length > 1)
                            ret += nomes[1].Substring(0, 1);
                    }
                    catch (Exception)
                    {

                    }

                    return ret;
                }
                set
                { }
            }
        /// <summary>
        /// Only an empty prod_cor_id leads to the stock check. "" with prod_saldo 3 gives "Blue",
        /// and "" with a saldo of 0 or less keeps "DarkGray". Any other value is returned as is,
        /// whatever the saldo, so "Red" gives "Red". Null also takes this branch because null is
        /// not equal to "", so null gives null.
        /// </summary>
        public string flag_cor
            {
                get
                {
                    var cor = "DarkGray";
                    try
                    {
                        if (prod_cor_id == "")
                        {

                            if (prod_saldo > 0)
                            { cor = "Blue"; }
                        }
                        else
                        {
                            cor = prod_cor_id;

                        }

                    }
                    catch (Exception)
                    {

                    }

                    return cor;
                }
                set
                { }
            }
        /// <summary>
        /// Either flag equal to "S" gives #006600. Both are checked, so one "S" is enough and their
        /// order does not matter. Anything else, null included, stays Black.
        /// </summary>
        public string flag_cor_promo
            {
                get
                {
                    var cor = "Black";
                    try
                    {
                        if (prod_flg_promocao == "S")
                        { cor = "#006600"; }
                        if (prod_flg_promo == "S")
                        { cor = "#006600"; }

                    }
                    catch (Exception)
                    {

                    }

                    return cor;
                }
                set
                { }
            }
        /// <summary>
        /// Maps the prod_flg_qualif values "2" through "6" to five hex colors. The values are
        /// exclusive, so at most one branch applies. "1", null, "" or any other text keeps the
        /// #f2f2f2 default.
        /// </summary>
        public string flag_cor_qualif
            {
                get
                {
                    var cor = "#f2f2f2";
                    try
                    {
                        if (prod_flg_qualif == "2")
                        { cor = "#87eba4"; }
                        if (prod_flg_qualif == "3")
                        { cor = "#87ceeb"; }
                        if (prod_flg_qualif == "4")
                        { cor = "#f0e68c"; }
                        if (prod_flg_qualif == "5")
                        { cor = "#ff8c00"; }
                        if (prod_flg_qualif == "6")
                        { cor = "#a9a9a9"; }

                    }
                    catch (Exception)
                    {

                    }

                    return cor;
                }
                set
                { }
            }
        /// <summary>
        /// The "#0.000" format gives at least one integer digit and exactly three decimals, using
        /// the current culture's decimal separator. For example, compr 10, altura 5.5, largura 2
        /// and volume 0.0004 read "10.000 cm x 5.500 cm x 2.000 cm  Volume: 0.000 m3", since a
        /// volume under 0.0005 rounds to zero. The unit text is fixed and no conversion is applied.
        /// </summary>
        public string prod_dimensoes
            {
                get
                {
                    var ret = "";
                    try
                    {
                        ret = $"{prod_compr.ToString("#0.000")} cm x {prod_altura.ToString("#0.000")} cm x {prod_largura.ToString("#0.000")} cm  Volume: {prod_volume.ToString("#0.000")} m3";

                    }
                    catch (Exception)
                    {

                    }

                    return ret;
                }
                set
                { }
            }
    /// <summary>
    /// Defaults to "N" for new instances until assigned.
    /// </summary>
    public string prod_ind_corte { get; set; } = "N";
}
