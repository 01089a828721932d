/*
 * Marks recharge records of one date and this register as not exported in the remote store when
 * the local store has no record with the same order, cashier and equipment serial, so that they
 * are exported again. Both stores are read with the same date and register filter. Local matches
 * are dropped from the remote list, and each remaining remote record is saved back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalteVex.EstruturaDeCaixas
{
    using Entidades;
    using Entidades.Caixa;
    using Entidades.Winthor;
    using Persistencia;
    using Persistencia.Oracle;
    using Utilidades;


    public partial class AtualizadorDeDados
    {
        private void SincronizarPCRECARGACEL(object obj)
        {
            // Unboxing throws if obj is null or is not a DateTime.
            var data = (DateTime)obj;

            var recargasCaixa = PersistenciaRemota.CarregarLista(
                new PCRECARGACEL(),
                rec => new
                {
                    NUMPEDECF = rec.Numpedecf,
                    CODFUNCCX = rec.Codfunccx,
                    NUMCAIXA = rec.Numcaixa,
                    NUMSERIEEQUIP = rec.Numserieequip,
                    DTEXPORTACAO = rec.Dtexportacao,
                    EXPORTADO = rec.Exportado
                },
                rec => rec.Data == data &&
                             rec.Numcaixa == _definicao.NumeroDoCaixa);

            var recargasServidor = _persistenciaLocal.CarregarLista(new PCRECARGACEL(),
                rec => new
                {
                    NUMPEDECF = rec.Numpedecf,
                    CODFUNCCX = rec.Codfunccx,
                    NUMCAIXA = rec.Numcaixa,
                    NUMSERIEEQUIP = rec.Numserieequip
                },
                rec => rec.Data == data &&
                             rec.Numcaixa == _definicao.NumeroDoCaixa);

            if (recargasServidor.Count > 0)
            {
                // A remote record counts as existing when a local one has equal Numpedecf,
                // Codfunccx and Numserieequip; Numcaixa is already equal through both filters.
                var recargasExistentes = from recargaCaixa in recargasCaixa
                                         from recargaServidor in recargasServidor
                                         where recargaCaixa.Numpedecf == recargaServidor.Numpedecf &&
                                               recargaCaixa.Codfunccx == recargaServidor.Codfunccx &&
                                               recargaCaixa.Numserieequip == recargaServidor.Numserieequip
                                         select recargaCaixa;

                // ToList copies the matches first because the query reads recargasCaixa lazily,
                // and removing items during that read would fail.
                if (recargasExistentes != null && recargasExistentes.Count() > 0)
                    recargasExistentes.ToList().ForEach(recarga => recargasCaixa.Remove(recarga));
            }

            // When the local list is empty, every remote record of that day is reset.
            foreach (var recarga in recargasCaixa)
            {
                recarga.Exportado = "N";
                recarga.Dtexportacao = null;

                PersistenciaRemota.Persistir(TipoPersistencia.Alterar, recarga);
            }
        }
    }
}
