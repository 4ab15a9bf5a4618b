/*
 * Plain holder with no attributes or logic: identifying ints and strings, mvda_dta_emis kept as a
 * string rather than a DateTime, and mvda_qtde, mvda_vlr_item and mvda_vlr_desc as doubles.
 */
namespace ZenroRix.Models;

public class TotalMvda
{

    public int mvda_cli_id { get; set; }
    public string mvda_cli_nome { get; set; }
    public string mvda_cli_fantasia { get; set; }

    public int mvda_nf { get; set; }
    public int mvda_forma { get; set; }
    public string mvda_forma_descr { get; set; }
    public int mvda_cvto_id { get; set; }
    public string mvda_cvto_descr { get; set; }
    public string mvda_dta_emis { get; set; }
    public double mvda_qtde { get; set; }
    public double mvda_vlr_item { get; set; }
    public double mvda_vlr_desc { get; set; }

}
