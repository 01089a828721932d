using System.Collections.Generic;
using ZalteVex.Entidades.Caixa;

namespace ZalteVex.Integracao
{
    /// <summary>
    /// A checkout sale: the PCPEDCECF header with its items, basket items, installments, final
    /// consumer, authorisations, price origins and personal-data log.
    /// </summary>
    public class DefinicaoPedidoECF
    {
        public PCPEDCECF Pedido { get; set; }

        public List<PCPEDIECF> Itens { get; set; } = new List<PCPEDIECF>();

        public List<PCPEDIECFCESTA> ItensCesta { get; set; } = new List<PCPEDIECFCESTA>();

        public List<PCPRESTECF> Parcelas { get; set; } = new List<PCPRESTECF>();

        public List<PCVENDACONSUMECF> ConsumidorFinal { get; set; } = new List<PCVENDACONSUMECF>();

        public List<PCAUTORIECF> Autorizacao { get; set; } = new List<PCAUTORIECF>();

        public List<PCORIGEMPRECOECF> OrigemDePreco { get; set; } = new List<PCORIGEMPRECOECF>();

        public List<PCLOGDADOSPESSOAS> LogDadosPessoas { get; set; } = new List<PCLOGDADOSPESSOAS>();
    }
}
