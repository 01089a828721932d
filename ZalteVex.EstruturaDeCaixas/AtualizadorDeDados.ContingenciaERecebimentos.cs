/*
 * Marks sales orders and receipt records of one cash register and date for re-export in the remote
 * store. Both methods take the date as a boxed DateTime. The first method picks orders by emission
 * type, position and protocol, then flags each one and saves it remotely. The second loads
 * receipts from the remote and local stores. It calls Excluir on remote receipts that match a
 * local one, then sets Exportado to "N" on every remote receipt it loaded and saves it.
 */
using ZalteVex.Definicoes;
using ZalteVex.Entidades;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Persistencia;
using System;
using System.Linq;

namespace ZalteVex.EstruturaDeCaixas
{
    public partial class AtualizadorDeDados
    {
        #region Methods

        /// <summary>
        /// obj must hold a boxed DateTime: any other type makes the cast throw
        /// InvalidCastException, and null throws NullReferenceException on unboxing.
        /// </summary>
        private void SincronizarContingenciaNFCe(object obj)
        {
            var data = (DateTime)obj;

            // Only Data, Exportado and Contingenciaservidor are loaded, which are the fields later
            // written back. The filter keeps orders of this date and register with Tipoemissao
            // "9", a Posicao other than "P" or "A", and a Protocolonfce that is null or "0".
            var pedidosContingencia = PersistenciaRemota.CarregarLista<PCPEDCECF>(new PCPEDCECF(),
                                                                                              ped => new
                                                                                              {
                                                                                                  ped.Data,
                                                                                                  ped.Exportado,
                                                                                                  ped.Contingenciaservidor
                                                                                              }
            , ped => ped.Data == data && ped.Numcaixa == _definicao.NumeroDoCaixa
                      && ped.Tipoemissao == "9" && ped.Posicao != "P" && ped.Posicao != "A"
                      && (ped.Protocolonfce == null || ped.Protocolonfce == "0"));

            // Each order is saved separately with Alterar. If no order matches, nothing is
            // written.
            foreach (var pedido in pedidosContingencia)
            {
                pedido.Exportado = "A";
                pedido.Contingenciaservidor = "S";
                PersistenciaRemota.Persistir(TipoPersistencia.Alterar, pedido);
            }
        }

        /// <summary>
        /// Same precondition as above: obj must be a boxed DateTime.
        /// </summary>
        private void SincronizarPCRECFATURAECF(object obj)
        {
            var data = (DateTime)obj;

            // Remote receipts for this date and register, loaded with the key fields used in the
            // match below plus Exportado, which the final loop rewrites.
            var recebimentosCaixa = PersistenciaRemota.CarregarLista<PCRECFATURAECF>(new PCRECFATURAECF(),
                                                                                              rec => new
                                                                                              {
                                                                                                  rec.Numpedecf,
                                                                                                  rec.Codfunccx,
                                                                                                  rec.Numcaixa,
                                                                                                  rec.Numserieequip,
                                                                                                  rec.Exportado
                                                                                              }
            , rec => rec.Data == data && rec.Numcaixa == _definicao.NumeroDoCaixa);

            // Local receipts use the same filter but do not load Exportado, since they are only
            // used for key comparison.
            var recebimentosServidor = _persistenciaLocal.CarregarLista<PCRECFATURAECF>(new PCRECFATURAECF(),
                                                                                              rec => new
                                                                                              {
                                                                                                  rec.Numpedecf,
                                                                                                  rec.Codfunccx,
                                                                                                  rec.Numcaixa,
                                                                                                  rec.Numserieequip
                                                                                              }
            , rec => rec.Data == data && rec.Numcaixa == _definicao.NumeroDoCaixa);

            // With no local receipts there is nothing to match, so the cross join is skipped.
            if (recebimentosServidor.Count > 0)
            {
                // Cross join keyed on Numpedecf, Codfunccx and Numserieequip. Numcaixa needs no
                // check because both lists were already filtered on it. A remote receipt matching
                // two local ones is selected twice.
                var recsExcluir = (from recebimentoCaixa in recebimentosCaixa
                                   from recebimentoServidor in recebimentosServidor
                                   where recebimentoCaixa.Numpedecf == recebimentoServidor.Numpedecf
                                      && recebimentoCaixa.Codfunccx == recebimentoServidor.Codfunccx
                                      && recebimentoCaixa.Numserieequip == recebimentoServidor.Numserieequip
                                   select recebimentoCaixa);

                // The query itself is never null. Count() runs the join once and ToList() runs it
                // again.
                if (recsExcluir != null && recsExcluir.Count() > 0)
                    recsExcluir.ToList().ForEach(p => p.Excluir());
            }

            // This covers every remote receipt loaded, including those on which Excluir was just
            // called.
            foreach (var recFatura in recebimentosCaixa)
            {
                recFatura.Exportado = "N";
                PersistenciaRemota.Persistir(TipoPersistencia.Alterar, recFatura);
            }
        }

        #endregion Methods
    }
}
