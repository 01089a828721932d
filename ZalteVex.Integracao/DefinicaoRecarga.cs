using System.Collections.Generic;
using ZalteVex.Entidades.Caixa;

namespace ZalteVex.Integracao
{
    /// <summary>
    /// A mobile top-up sold at a checkout with its installments.
    /// </summary>
    public class DefinicaoRecarga
    {
        public PCRECARGACEL Recarga { get; set; }

        public List<PCPRESTECF> Parcelas { get; set; } = new List<PCPRESTECF>();
    }
}
