/*
 * Plain holder pairing opft_id and a description with three double totals, with no logic.
 */
namespace ZenroRix.Models;

public class TotalPedidoOperacao
{

    public int opft_id { get; set; }
    public string opft_descr { get; set; }
    public double total_vol { get; set; }
    public double total_vlr { get; set; }
    public double total_desc { get; set; }

}
