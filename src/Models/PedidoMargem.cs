/*
 * Plain classes with no sqlite-net attributes. PedidoMargem holds header ids, a pedf_prc_margem
 * number, a color string and a list of PedidoMargemItem lines, each with its own quantity, unit
 * value, margin number and color. PedidoMargemRet wraps a single PedidoMargem.
 */
using System.Collections.Generic;

namespace ZenroRix.Models
{
    public class PedidoMargem
    {
        public int pedf_emp_id { get; set; }
        public string pedf_fil_id { get; set; }
        public int pedf_id { get; set; }
        public string pedf_cli_id { get; set; }
        public string pedf_tprc_id { get; set; }
        public List<PedidoMargemItem> itens { get; set; }
        public string pedf_margem_color { get; set; }
        public double pedf_prc_margem { get; set; }
    }

    public class PedidoMargemItem
    {
        public int pedi_prod_id { get; set; }
        public string pedi_prod_id_org { get; set; }

        public double pedi_qtde { get; set; }
        public double pedi_vlr_unit { get; set; }
        public string pedi_margem_color { get; set; }
        public double pedi_prc_margem { get; set; }

    }

    public class PedidoMargemRet
    {
        public PedidoMargem pedidomargem { get; set; }
    }
}
