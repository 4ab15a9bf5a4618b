/*
 * Two plain classes with no sqlite-net attributes: PedidoCorte carries an emp id, string ids and a
 * pedi_ind_corte flag, and PedidoCorteRet wraps a list of them.
 */
using System.Collections.Generic;

namespace ZenroRix.Models
{
    public class PedidoCorte
    {
        public int pedi_pedf_emp_id { get; set; }
        public string pedi_pedf_id_org { get; set; }
        public string pedi_prod_id_org { get; set; }
        public string pedi_ind_corte { get; set; }
    }

    public class PedidoCorteRet
    {
        public List<PedidoCorte> pedidocorte { get; set; }
    }
}
