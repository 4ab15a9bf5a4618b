using System.Collections.Generic;

namespace ZenroRix.Models
{
    // Tipo para preparar upload Comodato
    public class UploadCOM
    {
        /// <summary>
        /// Header and equipment list are sent together in one upload payload.
        /// </summary>
        public Comodato cabecalho { get; set; }
        public List<ComodatoE> equipamentos { get; set; }
    }
}
