/*
 * Re-flags this register's orders for export on one date. Orders matching the date and register
 * number, excluding Posicao "P" and "A", are loaded from both the remote and the local store.
 * Remote orders that also exist locally are dropped. The rest are reset to unexported in the
 * remote store. Progress goes to a summary log saved at the end, or the exception is logged
 * instead.
 */
namespace ZalteVex.EstruturaDeCaixas
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ZalteVex.Entidades.Caixa;
    using ZalteVex.Persistencia;
    using ZalteVex.Utilidades;
    public partial class AtualizadorDeDados
    {
        private void SincronizarPCPEDCECF(object obj)
        {
            try
            {
                logFat = new LogFaturamento("SINCRONIZA", TipoLogFaturamento.resumo);
                logFat.Adicionar($"Sincronismo Iniciado, caixa: {_definicao.NumeroDoCaixa}");
                // obj must be a DateTime; any other value throws here and ends in the catch.
                var data = (DateTime)obj;
                logFat.Adicionar($"Caixa : {_definicao.NumeroDoCaixa} Data: {data}");
                // Remote rows also load the export fields because they are updated below; local
                // rows need only the match key.
                var pedidosCaixa = PersistenciaRemota.CarregarLista(new PCPEDCECF(),
                    ped => new { ped.Numpedecf, ped.Codfunccx, ped.Numcaixa, ped.Numserieequip, ped.Dtexportacao, ped.Exportado },
                    ped => (ped.Data == data) && (ped.Numcaixa == _definicao.NumeroDoCaixa) && (ped.Posicao != "P") && (ped.Posicao != "A"));
                logFat.Adicionar($"Quantidade de Pedidos no caixa: {pedidosCaixa.Count}");
                var pedidosServidor = _persistenciaLocal.CarregarLista(new PCPEDCECF(),
                    ped => new { ped.Numpedecf, ped.Codfunccx, ped.Numcaixa, ped.Numserieequip },
                    ped => (ped.Data == data) && (ped.Numcaixa == _definicao.NumeroDoCaixa) && (ped.Posicao != "P") && (ped.Posicao != "A"));
                logFat.Adicionar($"Quantidade de Pedidos no Servidor: {pedidosServidor.Count}");
                if (pedidosServidor.Count > 0)
                {
                    // Pairs every remote order with every local one and keeps the remote orders
                    // whose Numpedecf, Codfunccx and Numserieequip all match; Numcaixa is already
                    // equal through both filters. Example: remote 1, 2, 3 and local 2 leave 1 and
                    // 3.
                    var pedidosRemover = pedidosCaixa.SelectMany(pedidoCaixa => pedidosServidor, (pedidoCaixa, pedidoServidor) => new { pedidoCaixa, pedidoServidor })
                                                    .Where(p => (p.pedidoCaixa.Numpedecf == p.pedidoServidor.Numpedecf) && (p.pedidoCaixa.Codfunccx == p.pedidoServidor.Codfunccx) && (p.pedidoCaixa.Numserieequip == p.pedidoServidor.Numserieequip))
                                                    .Select(p => p.pedidoCaixa);
                    if (pedidosRemover != null && pedidosRemover.Count() > 0)
                    {
                        // ToList builds the lazy query into a list first, so pedidosCaixa is not
                        // changed while the query is still reading it.
                        pedidosRemover.ToList().ForEach(pedidoCaixa => pedidosCaixa.Remove(pedidoCaixa));
                    }

                }

                foreach (var pedidoCaixa in pedidosCaixa)
                {
                    logFat.Adicionar($"Pedidos solicitados, Numpedecf : {pedidoCaixa.Numpedecf}");
                    // Each remaining order is written back alone, as not exported with no export
                    // date.
                    pedidoCaixa.Exportado = "N";
                    pedidoCaixa.Dtexportacao = null;
                    PersistenciaRemota.Persistir(TipoPersistencia.Alterar, pedidoCaixa);
                }
                logFat.Adicionar($"Sincronismo Finalizado, caixa: {_definicao.NumeroDoCaixa}");
                // The log is saved here only on success; on failure the catch records the
                // exception.
                logFat.Gravar();
            }
            catch (Exception ex)
            {
                logFat.GravarExcecao(ex);
            }
        }
    }
}
