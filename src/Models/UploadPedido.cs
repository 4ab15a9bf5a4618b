using System.Collections.Generic;

namespace ZenroRix.Models
{
    // Tipo para preparar upload Pedido
    public class UploadPedido
    {
        /// <summary>
        /// The order header and items are sent together.
        /// </summary>
        public Pedido cabecalho { get; set; }
        public List<PedidoItem> itens { get; set; }
    }
}
