/*
 * Plain holder with no attributes or logic: identifying strings plus pedi_qtde, pedi_vlr_item and
 * pedi_vlr_desc as doubles.
 */
namespace ZenroRix.Models;

public class TotalPedidoProduto
{

    public int pedi_prod_id { get; set; }
    public string pedi_prod_descr { get; set; }
    public string pedi_prod_abrev { get; set; }
    public string pedi_prod_und_vda { get; set; }
    public double pedi_qtde { get; set; }
    public double pedi_vlr_item { get; set; }
    public double pedi_vlr_desc { get; set; }

}
