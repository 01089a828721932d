/*
 * Finds records for one day that exist in the remote store but not in the local store, and sets
 * them back to Exportado "N" with no export date. Each method receives the day as an object, casts
 * it to DateTime, and saves each changed row to the remote store one at a time.
 */
namespace ZalteVex.EstruturaDeCaixas
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ZalteVex.Entidades.Caixa;
    using ZalteVex.Entidades.Winthor;
    using ZalteVex.Persistencia;

    public partial class AtualizadorDeDados
    {
        private void SincronizarPCCUPOMFISCALZ(object obj)
        {
            // The object must be a boxed DateTime; any other type throws InvalidCastException.
            var data = (DateTime)obj;
            
            // Gets the local reduction numbers for this day, cash register and branch; a null
            // number counts as 0.
            var reducoesServidor = _persistenciaLocal.CarregarLista(new PCCUPOMFISCALZ(), reducao => reducao.Numreducaoz, reducao => reducao.Dtemissao == data && reducao.Numecf == _definicao.NumeroDoCaixa && reducao.Codfilial == _definicao.CodigoFilial).Select(ped => ped.Numreducaoz ?? 0).Where(valor => true).ToArray();
            if (reducoesServidor == null || reducoesServidor.Length == 0)
            {
                // An empty result becomes one zero entry, so remote rows whose number is null or 0
                // are still skipped.
                reducoesServidor = new decimal[1];
            }

            var reducoes = PersistenciaRemota.CarregarLista(new PCCUPOMFISCALZ(), reducao => new {reducao.Dtexportacao, reducao.Exportado}, reducao => reducao.Dtemissao == data && reducao.Numecf == _definicao.NumeroDoCaixa && reducao.Codfilial == _definicao.CodigoFilial && !reducoesServidor.Contains(reducao.Numreducaoz.GetValueOrDefault(0)));
            foreach (var reducao in reducoes)
            {
                reducao.Exportado = "N";
                reducao.Dtexportacao = null;
                PersistenciaRemota.Persistir(TipoPersistencia.Alterar, reducao);
            }

            // Every remote PCCUPOMFISCALX row for the day, register and branch is reset, whatever
            // the local store holds.
            PersistenciaRemota.CarregarLista(new PCCUPOMFISCALX(), reducao => new {reducao.Dtexportacao, reducao.Exportado}, reducao => reducao.Data == data && reducao.Numecf == _definicao.NumeroDoCaixa && reducao.Codfilial == _definicao.CodigoFilial).ToList()
                .ForEach(cx =>
                {
                    cx.Exportado = "N";
                    cx.Dtexportacao = null;
                    PersistenciaRemota.Persistir(TipoPersistencia.Alterar, cx);
                });
        }

        private void SincronizarPCORCAVENDAC(object obj)
        {
            var data = (DateTime)obj;
            // Orders are matched on date only, with no register or branch filter.
            var pedidos = _persistenciaLocal.CarregarLista(new PCORCAVENDAC(), ped => ped.Numorca, ped => ped.Data == data);
            var pedidosServidor = pedidos.Select(ped => ped.Numorca).ToArray();
            if (pedidosServidor == null || pedidosServidor.Length == 0)
            {
                // As above, a single zero keeps Numorca 0 out of the reset.
                pedidosServidor = new decimal[1];
            }

            foreach (var pedido in PersistenciaRemota.CarregarLista(new PCORCAVENDAC(), ped => new {ped.Dtexportacao, ped.Exportado}, ped => ped.Data == data && !pedidosServidor.Contains(ped.Numorca)).ToList())
            {
                pedido.Exportado = "N";
                pedido.Dtexportacao = null;
                PersistenciaRemota.Persistir(TipoPersistencia.Alterar, pedido);
            }
        }
    }
}
