using System.Collections.Generic;

namespace ZenroRix.Models
{
    // Tipo para preparar upload Pedido Col
    public class UploadPedCol
    {
        /// <summary>
        /// The header and items of a Pedido Col are sent together.
        /// </summary>
        public PedCol cabecalho { get; set; }
        public List<PedColItem> itens { get; set; }
    }
}
