/*
 * Plain classes with no sqlite-net attributes. PedidoImposto holds one line's ids, pedi_qtde,
 * unit, price-table and discount values, and a pedi_base_, pedi_aliq_ and pedi_vlr_ field for each
 * of icms, icmr, subs, ipi, pis, cofins and suframa, plus frete, seguro and out amounts.
 * PedidoImpostoRet wraps a list of them. Every value is stored as given; nothing is computed here.
 */
namespace ZenroRix.Models
{
    public class PedidoImposto
    {

        public int pedi_pedf_emp_id { get; set; }
        public string pedi_pedf_fil_id { get; set; }
        public int pedi_pedf_id { get; set; }
        public string pedi_cli_id { get; set; }
        public string pedi_cli_tipo { get; set; }
        public string pedi_opft_id { get; set; }
        /// <summary>
        /// Several ids here are strings, while PedidoItem stores pedi_tprc_id and pedi_opft_id as
        /// int, so copying values between the two classes needs a conversion.
        /// </summary>
        public string pedi_tprc_id { get; set; }
        public string pedi_tfre_id { get; set; }
        public int pedi_prod_id { get; set; }
        public string pedi_prod_id_org { get; set; }
        public string pedi_prod_descr { get; set; }
        public double pedi_vlr_tprc { get; set; }
        public double pedi_vlr_tprc_h { get; set; }
        public double pedi_qtde { get; set; }
        public double pedi_vlr_unit { get; set; }
        /// <summary>
        /// Here this is a plain stored number, whereas PedidoItem derives pedi_vlr_item from
        /// pedi_qtde, pedi_vlr_unit and pedi_vlr_frete.
        /// </summary>
        public double pedi_vlr_item { get; set; }
        public double pedi_pc_desc { get; set; }
        public double pedi_pc_desc_h { get; set; }
        public double pedi_vlr_desc { get; set; }

        /// <summary>
        /// Each base, aliq and vlr trio is independent; nothing in this class checks that one is
        /// consistent with the others.
        /// </summary>
        public double pedi_base_icms { get; set; }
        public double pedi_aliq_icms { get; set; }
        public double pedi_vlr_icms { get; set; }
        public double pedi_base_icmr { get; set; }
        public double pedi_aliq_icmr { get; set; }
        public double pedi_vlr_icmr { get; set; }
        public double pedi_base_subs { get; set; }
        public double pedi_aliq_subs { get; set; }
        public double pedi_vlr_subs { get; set; }
        public double pedi_base_ipi { get; set; }
        public double pedi_aliq_ipi { get; set; }
        public double pedi_vlr_ipi { get; set; }
        public double pedi_base_pis { get; set; }
        public double pedi_aliq_pis { get; set; }
        public double pedi_vlr_pis { get; set; }
        public double pedi_base_cofins { get; set; }
        public double pedi_aliq_cofins { get; set; }
        public double pedi_vlr_cofins { get; set; }
        public double pedi_base_suframa { get; set; }
        public double pedi_aliq_suframa { get; set; }
        public double pedi_vlr_suframa { get; set; }
        public double pedi_vlr_frete { get; set; }
        public double pedi_vlr_frete_kg { get; set; }
        public double pedi_vlr_seguro { get; set; }
        public double pedi_vlr_out { get; set; }
    }

    public class PedidoImpostoRet
    {
        public List<PedidoImposto> pedidoimposto { get; set; }
    }
}
