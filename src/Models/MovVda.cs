 /*
  * SQLite row type that stores mvda_* ids beside matching text columns such as mvda_prod_descr and
  * mvda_cli_nome. Amounts are doubles, and mvda_dta_emis is text. flag_cor and mvda_emissao derive
  * display values from mvda_tipo and mvda_dta_emis, and both have empty setters that discard
  * assignments.
  */
 using SQLite;

namespace ZenroRix.Models
{
    public class MovVda
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int mvda_pedf_emp_id { get; set; }
        public int mvda_pedf_id { get; set; }
        public int mvda_prod_emp_id { get; set; }
        /// <summary>
        /// mvda_prod_id, mvda_cli_emp_id, mvda_cli_id and mvda_tprc_id each get their own
        /// single-column index, not one composite index.
        /// </summary>
        [Indexed]
        public int mvda_prod_id { get; set; }
        public string mvda_prod_descr { get; set; }
        public string mvda_prod_und_vda { get; set; }
        public int mvda_lin_id { get; set; }        
        public int mvda_grp_id { get; set; }
        [Indexed]
        public int mvda_cli_emp_id { get; set; }
        [Indexed]
        public int mvda_cli_id { get; set; }
        public string mvda_cli_nome { get; set; }
        public string mvda_cli_fantasia { get; set; }
        public string mvda_cli_cidade { get; set; }
        public string mvda_cli_uf { get; set; }
        public int mvda_vend_id { get; set; }
        public int mvda_forma { get; set; }
        public string mvda_forma_descr { get; set; }
        public int mvda_cvto_id { get; set; }
        public string mvda_cvto_descr { get; set; }
        public int mvda_nf { get; set; }
        public string mvda_serie_nf { get; set; }
        public string mvda_chave_nfe { get; set; }
        public string mvda_dta_emis { get; set; }
        public string mvda_origem { get; set; }
        public double mvda_qtde { get; set; }
        public double mvda_vlr_unit { get; set; }
        public double mvda_vlr_item { get; set; }
        public double mvda_preco_medio { get; set; }
        public double mvda_vlr_dev { get; set; }
        public double mvda_vlr_imp { get; set; }
        public double mvda_vlr_liq { get; set; }
        public double mvda_vlr_desc { get; set; }
        public double mvda_pc_desc { get; set; }
        public double mvda_vlr_mc { get; set; }
        [Indexed]
        public int mvda_tprc_id { get; set; }
        public double mvda_vlr_tprc { get; set; }
        public string mvda_situacao { get; set; }
        public string mvda_tipo { get; set; }

        /// <summary>
        /// mvda_tipo "1", "2" and "3" map to "Blue", "DarkOrange" and "DarkRed". Any other value,
        /// including null, gives "DarkGray".
        /// </summary>
        public string flag_cor
        {
            get
            {
                string _ret = "DarkGray";
                try
                {
                    if (mvda_tipo == "1")
                    {
                        _ret = "Blue";
                    }

                    if (mvda_tipo == "2")
                    {
                        _ret = "DarkOrange";
                    }

                    if (mvda_tipo == "3")
                    {
                        _ret = "DarkRed";
                    }
                }
                catch (Exception)
                {
                }
                return _ret;
            }
            set { }
        }

        /// <summary>
        /// Parses mvda_dta_emis with DateTime.Parse in the current culture. If the text is null or
        /// unparseable, the getter returns DateTime.Now, so such rows read as the current moment
        /// and change on every read.
        /// </summary>
        public DateTime mvda_emissao
        {
            get
            {
                DateTime _ret = DateTime.Now;
                try
                {
                    _ret = DateTime.Parse(mvda_dta_emis);                   
                }
                catch (Exception)
                {
                }
                return _ret;
            }
            set { }
        }

    }
}
