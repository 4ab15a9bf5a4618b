/*
 * Plain classes without SQLite attributes. ProdutoEstoqueRet wraps a list of ProdutoEstoque, and
 * ProdutoConsignado and EstoqueConsignado hold flat values whose string fields start as empty
 * strings rather than null.
 */
namespace ZenroRix.Models
{
    public class ProdutoEstoqueRet
    {
        /// <summary>
        /// Starts as an empty list, so callers can iterate or add without a null check unless null
        /// is assigned.
        /// </summary>
        public List<ProdutoEstoque> produtoestoque { get; set; } = new List<ProdutoEstoque>();
    }
    
    public class ProdutoEstoque
    {
        public int prod_emp_id { get; set; }
        public int prod_id { get; set; }
        public string prod_id_org { get; set; }
        public double prod_saldo { get; set; }
        public string prod_mensagem { get; set; }
        public string prod_fil_id_org { get; set; } = "";
    }

    public class ProdutoConsignado
    {
        public int Id { get; set; } = 0;
        public string CLIENTE { get; set; } = string.Empty;
        public string PRODUTO { get; set; } = string.Empty;
        public string DESCRICAO { get; set; } = string.Empty;
        public string LOTE { get; set; } = string.Empty;
        public double QTDE { get; set; } = 0;
    }

    public class EstoqueConsignado
    {
        public string FILIAL { get; set; } = string.Empty;
        public string CLIENTE { get; set; } = string.Empty;
        public string LOJA { get; set; } = string.Empty;
        public string PRODUTO { get; set; } = string.Empty;
        public string LOTE { get; set; } = string.Empty;
        public double SALDO { get; set; } = 0;
        /// <summary>
        /// Joins the trimmed PRODUTO and LOTE with no separator, so "A1 " and " 07" give "A107". A
        /// null in either field throws NullReferenceException.
        /// </summary>
        public string PRODUTO_LOTE { get { return PRODUTO.Trim() + LOTE.Trim();
            } }
    }
}
