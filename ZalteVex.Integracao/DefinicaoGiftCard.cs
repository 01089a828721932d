using System.Collections.Generic;
using ZalteVex.Entidades.Caixa;

namespace ZalteVex.Integracao
{
    /// <summary>
    /// Gift cards sold in one checkout sale with the sale's installments.
    /// </summary>
    public class DefinicaoGiftCard
    {
        public List<PCVENDAGIFTCARDECF> GiftCard { get; set; } = new List<PCVENDAGIFTCARDECF>();

        public List<PCPRESTECF> Parcelas { get; set; } = new List<PCPRESTECF>();
    }
}
