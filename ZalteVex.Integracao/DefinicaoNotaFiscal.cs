using System.Collections.Generic;
using ZalteVex.Entidades.Winthor;

namespace ZalteVex.Integracao
{
    /// <summary>
    /// A store invoice already built on the store side: the ERP rows of the order and invoice
    /// together with the checkout sale they come from.
    /// </summary>
    public class DefinicaoNotaFiscal
    {
        public PCPEDC Pedido { get; set; }

        public List<PCPEDI> Itens { get; set; } = new List<PCPEDI>();

        public List<PCPEDICESTA> ItensCesta { get; set; } = new List<PCPEDICESTA>();

        public List<PCMOV> Movimentacao { get; set; } = new List<PCMOV>();

        public List<PCNFBASE> Aliquotas { get; set; } = new List<PCNFBASE>();

        public List<PCPREST> Parcelas { get; set; } = new List<PCPREST>();

        public PCVENDACONSUM ConsumidorFinal { get; set; }

        public PCNFSAID Nota { get; set; }

        public DefinicaoPedidoECF DefinicaoPedidoECF { get; set; }
    }
}
