/*
 * Plain data holder with no SQLite attributes and no key, so it is not set up as a table. Its date
 * and hour are strings.
 */
namespace ZenroRix.Models
{
    public class OrdemProdAptoTotvs
    {
        public int op_emp_id { get; set; }

        public string op_ordem { get; set; }

        public int op_prod_id { get; set; }

        public string op_prod_id_org { get; set; }

        public double op_quant { get; set; }

        public string op_emissao { get; set; }

        public string op_hora { get; set; }

        public string op_usuario { get; set; }

        public string op_status { get; set; }
    }
}
