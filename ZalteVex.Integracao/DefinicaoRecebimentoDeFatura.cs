using System.Collections.Generic;
using ZalteVex.Entidades.Caixa;

namespace ZalteVex.Integracao
{
    /// <summary>
    /// A bill payment taken at a checkout with its installments.
    /// </summary>
    public class DefinicaoRecebimentoDeFatura
    {
        public PCRECFATURAECF Recebimento { get; set; }

        public List<PCPRESTECF> Parcelas { get; set; } = new List<PCPRESTECF>();
    }
}
