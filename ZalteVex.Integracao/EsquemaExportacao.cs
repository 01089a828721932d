using System.Collections.Generic;

namespace ZalteVex.Integracao
{
    /// <summary>
    /// One package a checkout exports: a sale, a store invoice, gift cards, top-ups and bill
    /// payments. It travels as JSON (queue) or XML (file), so every member is a public get/set.
    /// </summary>
    public class EsquemaExportacao
    {
        public decimal Numcaixa { get; set; }

        public bool PedidoExportado { get; set; }

        public DefinicaoPedidoECF Pedido { get; set; }

        public bool PedidoNotaExportado { get; set; }

        public DefinicaoNotaFiscal PedidoNota { get; set; }

        public List<DefinicaoGiftCard> GiftCards { get; set; } = new List<DefinicaoGiftCard>();

        public List<DefinicaoRecarga> Recargas { get; set; } = new List<DefinicaoRecarga>();

        public List<DefinicaoRecebimentoDeFatura> RecebimentosDeFatura { get; set; } = new List<DefinicaoRecebimentoDeFatura>();
    }
}
