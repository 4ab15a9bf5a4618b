/*
 * Bundles one service order header with its lists of goods, actions, equipment, labour and
 * products, so the whole order travels as a single object.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ZenroRix.Models
{
    // Tipo para preparar upload OS
    public class UploadOS
    {
        public OrdemServ cabecalho { get; set; }
        public List<OrdemServB> bens { get; set; }
        public List<OrdemServD> acoes { get; set; }
        public List<OrdemServE> equipamentos { get; set; }
        public List<OrdemServM> maos_obra { get; set; }
        public List<OrdemServP> produtos { get; set; }
    }
}
