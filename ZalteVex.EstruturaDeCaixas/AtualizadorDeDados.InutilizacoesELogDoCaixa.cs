/*
 * Finds the rows for one register and date that PersistenciaRemota holds but _persistenciaLocal
 * lacks, for NFC-e number voids (keyed by Numnotainicial) and register logs (keyed by Numseq). It
 * then sets Exportado to "N" on each of those rows and saves it back with
 * TipoPersistencia.Alterar.
 */
using ZalteVex.Definicoes;
using ZalteVex.Entidades;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using ZalteVex.Utilidades;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalteVex.EstruturaDeCaixas
{
    public partial class AtualizadorDeDados
    {
        #region Métodos Privados

        private void SincronizarPCINUTILIZACAONFCE(object obj)
        {
            // obj must be a boxed DateTime; any other value, including null, throws here.
            var data = (DateTime)obj;
            var inutilizacoesServidor = _persistenciaLocal.CarregarLista(new PCINUTILIZACAONFCE(), comp => comp.Numnotainicial, comp => comp.Data == data && comp.Numcaixa == _definicao.NumeroDoCaixa).Select(ped => ped.Numnotainicial).ToArray();
            // An empty key list becomes { 0 }, so the filter below then skips only rows whose
            // Numnotainicial is 0.
            if (inutilizacoesServidor == null || inutilizacoesServidor.Count() == 0) inutilizacoesServidor = new decimal[] { 0 };
            // Rows with Posicao "P" are left alone; a null Posicao counts as "0" and is included.
            var listCadastrosComErro = PersistenciaRemota.CarregarLista(new PCINUTILIZACAONFCE(), comp => new { comp.Data, comp.Exportado }, comp => comp.Data == data && comp.Numcaixa == _definicao.NumeroDoCaixa && !inutilizacoesServidor.Contains(comp.Numnotainicial) && (comp.Posicao ?? "0") != "P");
            foreach (var cadastro in listCadastrosComErro)
            {
                cadastro.Exportado = "N";

                PersistenciaRemota.Persistir(TipoPersistencia.Alterar, cadastro);
            }
        }

        private void SincronizarPCLOGCAIXA(object obj)
        {
            var data = (DateTime)obj;
            var logsServidor = _persistenciaLocal.CarregarLista(new PCLOGCAIXA(), comp => comp.Numseq, comp => comp.Data == data && comp.Numcaixa == _definicao.NumeroDoCaixa).Select(ped => ped.Numseq.GetValueOrDefault()).ToArray();
            if (logsServidor == null || logsServidor.Count() == 0) logsServidor = new decimal[] { 0 };
            // A null Numseq reads as 0 on both sides, so a remote row without Numseq matches a
            // local one without it, or the { 0 } placeholder.
            var listCadastrosComErro = PersistenciaRemota.CarregarLista(new PCLOGCAIXA(), comp => new { comp.Data, comp.Exportado }, comp => comp.Data == data && comp.Numcaixa == _definicao.NumeroDoCaixa && !logsServidor.Contains(comp.Numseq.GetValueOrDefault(0)));
            foreach (var cadastro in listCadastrosComErro)
            {
                cadastro.Exportado = "N";

                PersistenciaRemota.Persistir(TipoPersistencia.Alterar, cadastro);
            }
        }

        #endregion
    }
}
