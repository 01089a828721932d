using System.Text;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Persistencia;

namespace ZalteVex.Integracao.Validadores
{
    /// <summary>
    /// Refuses a checkout sale whose key (order number and checkout) is already in PCPEDCECF, so
    /// a package sent twice is not imported twice.
    /// </summary>
    public class ValidadorDeChavePrimaria : IValidadorPedido
    {
        public IPersistencia Persistencia { get; set; }

        public bool Validar(EsquemaExportacao informacoes, StringBuilder mensagem)
        {
            if (informacoes.PedidoExportado)
                ValidarPedido(informacoes.Pedido.Pedido, mensagem);

            if (informacoes.PedidoNotaExportado)
                ValidarPedido(informacoes.PedidoNota.DefinicaoPedidoECF.Pedido, mensagem);

            return mensagem.Length == 0;
        }

        private void ValidarPedido(PCPEDCECF pedido, StringBuilder mensagem)
        {
            if (Persistencia.ContarRegistros<PCPEDCECF>(p => p.Numpedecf == pedido.Numpedecf && p.Numcaixa == pedido.Numcaixa) > 0)
            {
                mensagem.AppendLine($"O pedido {pedido.Numpedecf} do caixa {pedido.Numcaixa} já foi importado");
            }
        }
    }
}
