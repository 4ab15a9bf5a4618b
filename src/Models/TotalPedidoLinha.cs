/*
 * Plain holder with no attributes or logic: identifying fields plus three double totals, all
 * filled by the code that builds it.
 */
namespace ZenroRix.Models;

public class TotalPedidoLinha
{

    public int lin_id { get; set; }
    public string lin_descr { get; set; }
    public string lin_descr_pai { get; set; }
    public string lin_und_vda { get; set; }
    public double total_vol { get; set; }
    public double total_vlr { get; set; }
    public double total_desc { get; set; }

}
