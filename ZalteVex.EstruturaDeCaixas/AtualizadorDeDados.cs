/*
 * Copies one cash register's records for a given day, table by table, using the register's number
 * and date filters, with each table's counts kept in per-type table info. The constructor loads
 * the registry, opens the local Oracle persistence and builds two dictionaries keyed by entity
 * type: thread entry points for single-table sync and table info objects. AtualizarTabelas runs a
 * fixed chain of update methods through Executar, which either stops at the first exception or
 * keeps going. The remote connection is built lazily and rebuilt whenever any of the register's
 * connection fields change.
 */
using ZalteVex.Definicoes.Servidor;
using ZalteVex.Entidades;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.Utilidades;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Linq.Expressions;

namespace ZalteVex.EstruturaDeCaixas
{
    public partial class AtualizadorDeDados
    {
        private DefinicaoCaixa _definicao;
        private Registro _registro;
        private IPersistencia _persistenciaLocal;
        private IPersistencia _persistenciaRemota;

        private LogFaturamento logFat;

        /// <summary>
        /// Construction order matters: the registry must hold database credentials before the local
        /// connection string is read, and both dictionaries are filled last, so every lookup method
        /// depends on the constructor having finished.
        /// </summary>
        public AtualizadorDeDados(DefinicaoCaixa caixa)
        {
            _definicao = caixa;
            _registro = Registro.GetInstance();

            // An empty database user in the singleton registry is taken to mean it was not loaded,
            // so a registry read from file replaces it for this instance.
            if (string.IsNullOrEmpty(_registro.BancoDeDados.Usuario))
            {
                _registro = _registro.ObterRegistroDeArquivo();
            }
            _persistenciaLocal = PersistenciaOracle.NovaInstancia(_registro.BancoDeDados.ObterStringDeConexao());
            DefinirTabelasParaSincronizacao();
        }

        /// <summary>
        /// Cache key for PersistenciaRemota, compared against the freshly built string on every
        /// access.
        /// </summary>
        private string _dadosDaUltimaConsulta = string.Empty;

        IPersistencia PersistenciaRemota
        {
            get
            {
                // Every filial and register connection field is concatenated into one key, so
                // changing any of them, for example only SenhaBanco, yields a different string and
                // the next access opens a new connection.
                string dadosDaConsulta = _definicao.Filial.Tipo + _definicao.Filial.NomeDoServico
                    + _definicao.Filial.Usuario + _definicao.Filial.ObterSenhaInformada() + _definicao.Filial.Endereco
                    + _definicao.Ip + _definicao.NomeServicoDoBanco + _definicao.UsuarioBanco + _definicao.SenhaBanco;

                // The existing connection is reused only when one exists and the key is unchanged;
                // otherwise the key is stored before the new connection is requested.
                if (_persistenciaRemota == null || dadosDaConsulta != _dadosDaUltimaConsulta)
                {
                    _dadosDaUltimaConsulta = dadosDaConsulta;
                    _persistenciaRemota = _definicao.ObterConexaoDoCaixa();
                }
                return _persistenciaRemota;
            }
        }

        public DefinicaoCaixa Definicao { get { return _definicao; } }

        Dictionary<Type, ParameterizedThreadStart> _tabelasParaSincronizacao;
        Dictionary<Type, string> _tabelasDescricaoTabelas;
        Dictionary<Type, InformacoesDeTabela> _informacoesDeTabelas;

        private void DefinirTabelasParaSincronizacao()
        {
            // Maps each entity type to the method a worker thread runs, receiving the date boxed
            // as object through ParameterizedThreadStart.
            _tabelasParaSincronizacao = new Dictionary<Type, ParameterizedThreadStart>()
            {
                {typeof(PCPEDCECF), SincronizarPCPEDCECF},
                {typeof(PCPEDCCANCECF), SincronizarPCPEDCCANCECF},
                {typeof(PCCUPOMFISCALZ), SincronizarPCCUPOMFISCALZ},
                {typeof(PCORCAVENDAC), SincronizarPCORCAVENDAC},
                {typeof(PCVALECXECF), SincronizarPCVALECXECF},
                {typeof(PCRECFATURAECF), SincronizarPCRECFATURAECF},
                {typeof(PCRECARGACEL), SincronizarPCRECARGACEL},
                {typeof(PCVENDAGIFTCARDECF), SincronizarPCVENDAGIFTCARDECF},
                {typeof(PCCOMPLEMENTONFCE), SincronizarPCCOMPLEMENTONFCE},
                {typeof(PCINUTILIZACAONFCE), SincronizarPCINUTILIZACAONFCE},
                {typeof(PCLOGCAIXA), SincronizarPCLOGCAIXA},
                {typeof(CONTINGENCIANFCE), SincronizarContingenciaNFCe},
            };

            // Holds the same twelve types as the thread map, each value built with its matching
            // generic type, which is what makes the cast in ObterInformacoesDeTabela valid.
            _informacoesDeTabelas = new Dictionary<Type, InformacoesDeTabela>()
            {
                {typeof(PCPEDCECF), new InformacoesDeTabela<PCPEDCECF>(ObterDescricaoDaTabela<PCPEDCECF>())},
                {typeof(PCPEDCCANCECF), new InformacoesDeTabela<PCPEDCCANCECF>(ObterDescricaoDaTabela<PCPEDCCANCECF>())},
                {typeof(PCCUPOMFISCALZ), new InformacoesDeTabela<PCCUPOMFISCALZ>(ObterDescricaoDaTabela<PCCUPOMFISCALZ>())},
                {typeof(PCORCAVENDAC), new InformacoesDeTabela<PCORCAVENDAC>(ObterDescricaoDaTabela<PCORCAVENDAC>())},
                {typeof(PCVALECXECF), new InformacoesDeTabela<PCVALECXECF>(ObterDescricaoDaTabela<PCVALECXECF>())},
                {typeof(PCRECFATURAECF), new InformacoesDeTabela<PCRECFATURAECF>(ObterDescricaoDaTabela<PCRECFATURAECF>())},
                {typeof(PCRECARGACEL), new InformacoesDeTabela<PCRECARGACEL>(ObterDescricaoDaTabela<PCRECARGACEL>())},
                {typeof(PCVENDAGIFTCARDECF), new InformacoesDeTabela<PCVENDAGIFTCARDECF>(ObterDescricaoDaTabela<PCVENDAGIFTCARDECF>())},
                {typeof(PCCOMPLEMENTONFCE), new InformacoesDeTabela<PCCOMPLEMENTONFCE>(ObterDescricaoDaTabela<PCCOMPLEMENTONFCE>())},
                {typeof(PCINUTILIZACAONFCE), new InformacoesDeTabela<PCINUTILIZACAONFCE>(ObterDescricaoDaTabela<PCINUTILIZACAONFCE>())},
                {typeof(PCLOGCAIXA), new InformacoesDeTabela<PCLOGCAIXA>(ObterDescricaoDaTabela<PCLOGCAIXA>())},
                {typeof(CONTINGENCIANFCE), new InformacoesDeTabela<CONTINGENCIANFCE>(ObterDescricaoDaTabela<CONTINGENCIANFCE>())},
            };
        }

        /// <summary>
        /// Returns null for any type not registered here; PCCUPOMFISCALX, for instance, is not in
        /// the dictionary.
        /// </summary>
        public InformacoesDeTabela<T> ObterInformacoesDeTabela<T>() where T : IEntidade
        {
            if (_informacoesDeTabelas.Keys.Contains(typeof(T)))
                return (InformacoesDeTabela<T>)_informacoesDeTabelas[typeof(T)];

            return null;
        }

        /// <summary>
        /// Types without a registered sync method are ignored without error.
        /// </summary>
        public void SincronizarTabela(InformacoesDeTabela tabela, DateTime data)
        {
            if (_tabelasParaSincronizacao.Keys.Contains(tabela.Tipo))
            {
                try
                {
                    ParameterizedThreadStart sincronizarTabela = _tabelasParaSincronizacao[tabela.Tipo];
                    Thread thread = new Thread(sincronizarTabela);
                    thread.Start(data);
                    // Waits at most seven seconds; if the sync runs longer this method returns
                    // while the thread keeps working. Exceptions raised inside the worker thread
                    // happen on that thread and do not reach this catch.
                    thread.Join(TimeSpan.FromSeconds(7));
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Starts the sync thread and returns immediately, without waiting or observing the
        /// outcome.
        /// </summary>
        public void SincronizarTabelaAsync(InformacoesDeTabela tabela, DateTime data)
        {
            if (_tabelasParaSincronizacao.Keys.Contains(tabela.Tipo))
            {
                ParameterizedThreadStart sincronizarTabela = _tabelasParaSincronizacao[tabela.Tipo];
                new Thread(sincronizarTabela).Start(data);
            }
        }

        public void AtualizarTabelas(DateTime data)
        {
            // Defaults to stopping at the first failing table.
            AtualizarTabelas(data, true);
        }

        public void AtualizarTabelas(DateTime data, bool pararQuandoHouverErro)
        {
            // When the register does not respond on the network, no table is touched and the call
            // returns normally.
            if (CaixaRespondeNaRede())
            {
                // The reduction runs first and the contingency table last; with
                // pararQuandoHouverErro true, an exception in one step skips all the steps after
                // it.
                Executar(AtualizarReducao, data, pararQuandoHouverErro);
                Executar(AtualizarOrcamento, data, pararQuandoHouverErro);
                Executar(AtualizarCancelamento, data, pararQuandoHouverErro);
                Executar(AtualizarVendas, data, pararQuandoHouverErro);
                Executar(AtualizarSangria, data, pararQuandoHouverErro);
                Executar(AtualizarRecarga, data, pararQuandoHouverErro);
                Executar(AtualizarRecebimento, data, pararQuandoHouverErro);
                Executar(AtualizarGiftCard, data, pararQuandoHouverErro);
                Executar(AtualizarComplementoNFCE, data, pararQuandoHouverErro);
                Executar(AtualizarInutilizacaoNFCE, data, pararQuandoHouverErro);
                Executar(AtualizarPCLOGCAIXA, data, pararQuandoHouverErro);
                Executar(AtualizarContingenciaNFCe, data, pararQuandoHouverErro);
            }
        }

        delegate void MetodoAtualizacao(DateTime data);

        /// <summary>
        /// With the flag false the exception is swallowed and the caller's sequence continues with
        /// the next method.
        /// </summary>
        void Executar(MetodoAtualizacao metodo, DateTime data, bool pararQuandoHouverErro)
        {
            try
            {
                metodo(data);
            }
            catch (Exception ex)
            {
                if (pararQuandoHouverErro)
                    throw ex;
            }
        }

        public void AtualizarVendas(DateTime data)
        {
            AtualizarVendas(ObterInformacoesDeTabela<PCPEDCECF>(), data);
        }

        public void AtualizarVendas(InformacoesDeTabela<PCPEDCECF> informacoes, DateTime data)
        {
            // The register number is converted to decimal to match Numcaixa; positions "P" and "A"
            // are excluded, and comparing Date parts lets a sale at any time of that day match.
            System.Linq.Expressions.Expression<Func<PCPEDCECF, bool>> where = (ped => ped.Numcaixa == Convert.ToDecimal(_definicao.NumeroDoCaixa)
                && ped.Posicao != "P" && ped.Posicao != "A"
                && ped.Data.Date == data.Date);

            AtualizaInformacoes(informacoes, where);
        }

        public void AtualizarReducao(DateTime data)
        {
            AtualizarReducao(ObterInformacoesDeTabela<PCCUPOMFISCALZ>(), data);
        }

        public void AtualizarReducao(InformacoesDeTabela<PCCUPOMFISCALZ> informacoes, DateTime data)
        {
            // The item table info is created here rather than taken from the dictionary, because
            // PCCUPOMFISCALX is not registered there.
            InformacoesDeTabela<PCCUPOMFISCALX> informacoesItens = new InformacoesDeTabela<PCCUPOMFISCALX>();

            // Unlike the Z filter below, this compares the stored Data value itself with midnight
            // of the requested day, not its date part.
            Expression<Func<PCCUPOMFISCALX, bool>> whereItem = (item =>
                item.Numecf == Convert.ToDecimal(_definicao.NumeroDoCaixa) &&
                item.Data == data.Date);
            // Items are processed before the Z records.
            AtualizaInformacoes(informacoesItens, whereItem);

            System.Linq.Expressions.Expression<Func<PCCUPOMFISCALZ, bool>> where = (ped => ped.Numecf == Convert.ToDecimal(_definicao.NumeroDoCaixa)
                && ped.Dtemissao.Date == data.Date);

            AtualizaInformacoes(informacoes, where);

            // The item counts are folded into the Z info so callers see one combined total, e.g. 5
            // items plus 1 Z record locally gives QuantidadeLocal 6.
            informacoes.QuantidadeLocal += informacoesItens.QuantidadeLocal;
            informacoes.QuantidadeRemota += informacoesItens.QuantidadeRemota;
        }

        public void AtualizarContingenciaNFCe(DateTime data)
        {
            // Uses the registered table info for CONTINGENCIANFCE and passes it with the date to
            // the overload that accepts table info.
            AtualizarContingenciaNFCe(ObterInformacoesDeTabela<CONTINGENCIANFCE>(), data);
        }
    }
}
