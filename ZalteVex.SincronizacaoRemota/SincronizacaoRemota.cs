/*
 * Serves one request per connection: it reads a single text line and either answers a status probe
 * directly or deserializes a Comando and replies with one serialized line holding a StatusCaixa
 * per checkout. For a command, a Buscar method first loads unblocked checkouts into _caixas, with
 * an AtualizadorDeDados for each in _atualizadores. A worker thread then refreshes each checkout's
 * tables for the date, records the sale-table counts in _listaStatusCaixa and synchronizes tables
 * that are still incomplete. The caller joins that thread at once, so the list is complete when
 * returned. These fields are filled per instance and never reset.
 */
using ZalteVex.Definicoes.Servidor;
using ZalteVex.EstruturaDeCaixas;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Data;
using System.IO;
using ZalteVex.SincronizacaoRemota.Dominio;
using ZalteVex.Integracao;
using ZalteVex.Utilidades;

namespace ZalteVex.SincronizacaoRemota
{
    public class SincronizacaoRemota
    {
        /// <summary>
        /// Singleton registry; only its database connection string is used here, each time a Buscar
        /// method opens a connection.
        /// </summary>
        private Registro _registro = Registro.GetInstance();
        private DefinicaoCaixa[] _caixas;
        /// <summary>
        /// Keyed by the same DefinicaoCaixa objects stored in _caixas; Dictionary.Add throws if one
        /// checkout is added twice, and the request then ends without an answer.
        /// </summary>
        private Dictionary<DefinicaoCaixa, AtualizadorDeDados> _atualizadores = new Dictionary<DefinicaoCaixa, AtualizadorDeDados>();
        private Socket _socketCliente;
        /// <summary>
        /// Appended to by every synchronization or status call and never cleared, so calling two of
        /// them on one instance returns the results of both.
        /// </summary>
        private List<StatusCaixa> _listaStatusCaixa = new List<StatusCaixa>();

        public SincronizacaoRemota(Socket socketCliente)
        {
            _socketCliente = socketCliente;
        }

        public SincronizacaoRemota()
        {

        }

        /// <summary>
        /// Thread entry point used by the listener: ThreadStart takes no arguments, so the socket
        /// given to the constructor is forwarded from the field.
        /// </summary>
        public void TratarSolicitacao()
        {
            TratarSolicitacao(_socketCliente);
        }

        public void TratarSolicitacao(Socket socketCliente)
        {
            try
            {
                // Any exception outside the inner try, such as creating the stream or the final
                // Close, is swallowed by the empty outer catch.
                NetworkStream streamCliente = new NetworkStream(socketCliente);
                StreamReader readerStream = new StreamReader(streamCliente);
                string linha = string.Empty;

                try
                {
                    // EndOfStream blocks until data arrives or the client closes; a client that
                    // closes without sending gets nothing, and the socket is closed below.
                    if (!readerStream.EndOfStream)
                    {
                        linha = readerStream.ReadLine();

                        // Checked before deserializing: any line containing STATUS in any letter
                        // case gets a single 1 or 0 from the packet processor's Ativo flag, and no
                        // checkout is read.
                        if (linha.ToUpper().Contains("STATUS"))
                        {
                            var status = ProcessadorDePacotes.Instancia.Ativo;
                            var writerStatus = new StreamWriter(streamCliente);
                            writerStatus.WriteLine(status ? "1" : "0");
                            writerStatus.Flush();

                            socketCliente.Close();
                            return;
                        }

                        // Any other line must be a serialized Comando; a parse failure lands in
                        // the inner catch, and the socket is closed with no reply.
                        var comandoSolicitado = Serializador.Deserializar<Comando>(linha);

                        List<StatusCaixa> statusCaixa;

                        // ConsultaVenda with no list uses the branch and checkout filters and
                        // synchronizes only the sale table; with a non-empty list it takes the
                        // same full path as a synchronization.
                        if (comandoSolicitado.Acao == TipoComando.ConsultaVenda)
                        {
                            if (comandoSolicitado.iListaCaixasSincronizar == null || comandoSolicitado.iListaCaixasSincronizar.Count().Equals(0))
                            {                             
                                //Obtém o status atual dos caixas através da consulta de vendas.
                                statusCaixa = ObterStatusCaixas(comandoSolicitado.Data, comandoSolicitado.Codfilial, comandoSolicitado.Numcaixa);
                            }
                            else
                            {
                                //Sincroniza e obtém o status dos caixas através da lista de caixas informada.
                                statusCaixa = SincronizarEObterStatusListaDeCaixas(comandoSolicitado.Data, comandoSolicitado.iListaCaixasSincronizar);
                            }
                        }
                        else
                        {
                            // Only null is tested here, so an empty list selects no checkouts and
                            // the reply is an empty list; without a list, DateTime.MinValue as
                            // Data means today.
                            if (comandoSolicitado.iListaCaixasSincronizar != null)
                            {
                                statusCaixa = SincronizarEObterStatusListaDeCaixas(comandoSolicitado.Data, comandoSolicitado.iListaCaixasSincronizar);
                            }
                            else if (comandoSolicitado.Data != DateTime.MinValue)
                            {
                                statusCaixa = SincronizarEObterStatusCaixas(comandoSolicitado.Data);
                            }
                            else
                            {
                                statusCaixa = SincronizarEObterStatusCaixas();
                            }
                        }

                        // The whole List<StatusCaixa> is written as one line and flushed before
                        // the socket is closed below.
                        var writerStream = new StreamWriter(streamCliente);
                        writerStream.WriteLine(Serializador.Serializar(statusCaixa));
                        writerStream.Flush();
                    }
                }
                catch
                {
                    // Closed without an answer, so the client is not left waiting on an open socket.
                    socketCliente.Close();
                    return;
                }
                socketCliente.Close();
            }
            catch { }
        }

        /// <summary>
        /// Loads every unblocked checkout, then synchronizes them for the date part of Data. Join
        /// blocks this thread until the worker finishes, so the returned list is complete. A
        /// loading error propagates to the caller.
        /// </summary>
        public List<StatusCaixa> SincronizarEObterStatusCaixas(DateTime Data)
        {
            BuscarInformacoesDosCaixas();
            Thread thrSincronizar = new Thread(new ParameterizedThreadStart(SincronizarDataAsync));
            thrSincronizar.Start(Data.Date);
            thrSincronizar.Join();
            return _listaStatusCaixa;
        }

        /// <summary>
        /// Same as the date overload, but only for the listed checkout numbers; numbers that are
        /// missing from the database or blocked get no entry in the result.
        /// </summary>
        public List<StatusCaixa> SincronizarEObterStatusListaDeCaixas(DateTime Data, List<int> iListaCaixasSincronizar)
        {
            BuscarInformacoesListaDeCaixas(iListaCaixasSincronizar);
            Thread thrSincronizar = new Thread(new ParameterizedThreadStart(SincronizarDataAsync));
            thrSincronizar.Start(Data.Date);
            thrSincronizar.Join();
            return _listaStatusCaixa;
        }

        /// <summary>
        /// Same flow for the current date, taken from the local clock.
        /// </summary>
        public List<StatusCaixa> SincronizarEObterStatusCaixas()
        {
            BuscarInformacoesDosCaixas();
            Thread thrSincronizar = new Thread(new ParameterizedThreadStart(SincronizarDataAsync));
            thrSincronizar.Start(DateTime.Now.Date);
            thrSincronizar.Join();
            return _listaStatusCaixa;
        }

        /// <summary>
        /// Worker body. Each checkout runs in its own try, so a failing checkout is reported with
        /// zero counts and its error message while the loop continues with the rest.
        /// </summary>
        private void SincronizarDataAsync(object obj)
        {
            DateTime data = (DateTime)obj;

            try
            {
                AtualizadorDeDados atualizador;
                InformacoesDeTabela<PCPEDCECF> informacaoTabelaPCPEDCECF;
                foreach (var cx in _caixas)
                {
                    try
                    {
                        atualizador = _atualizadores[cx];
                        // AtualizarTabelas runs first, and the table info below is read only after
                        // it returns.
                        atualizador.AtualizarTabelas(data);

                        informacaoTabelaPCPEDCECF = atualizador.ObterInformacoesDeTabela<PCPEDCECF>();

                        // The counts are copied into the status before any table is synchronized
                        // below, so the reply shows the state from before this request's sync.
                        _listaStatusCaixa.Add(new StatusCaixa()
                        {
                            NumCaixa = cx.NumeroDoCaixa,
                            CodFilial = cx.CodigoFilial,
                            PercentualRecebido = informacaoTabelaPCPEDCECF.PercentualRecebido,
                            Local = informacaoTabelaPCPEDCECF.QuantidadeLocal,
                            Remoto = informacaoTabelaPCPEDCECF.QuantidadeRemota
                        });

                        // Ten table types are checked in turn, PCPEDCECF first; each is
                        // synchronized only if incomplete, and none of the outcomes changes the
                        // status already added.
                        VerificarInformacaoDaTabela(atualizador, informacaoTabelaPCPEDCECF, data);
                        VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<PCCUPOMFISCALZ>(), data);
                        VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<PCPEDCCANCECF>(), data);
                        VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<PCRECARGACEL>(), data);
                        VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<PCVALECXECF>(), data);
                        VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<PCRECFATURAECF>(), data);
                        VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<PCORCAVENDAC>(), data);
                        VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<PCCOMPLEMENTONFCE>(), data);
                        VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<PCINUTILIZACAONFCE>(), data);
                        VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<CONTINGENCIANFCE>(), data);
                    }
                    catch (Exception ex)
                    {
                        _listaStatusCaixa.Add(new StatusCaixa()
                        {
                            NumCaixa = cx.NumeroDoCaixa,
                            CodFilial = cx.CodigoFilial,
                            PercentualRecebido = 0,
                            Local = 0,
                            Remoto = 0,
                            Erro = ex.Message.ToString()
                        });
                    }
                }
            }
            catch
            {
                // Reached only when the loop as a whole fails. If _caixas was null, the checkouts
                // are loaded here, but the loop is not run again, so the reply stays empty.
                if (_caixas == null)
                {
                    BuscarInformacoesDosCaixas();
                }
            }
        }

        /// <summary>
        /// Loads every unblocked checkout and reports only the sale table, synchronizing it where
        /// incomplete; the other table types are not synchronized.
        /// </summary>
        public List<StatusCaixa> ObterStatusCaixas(DateTime Data)
        {
            BuscarInformacoesDosCaixas();
            Thread thrSincronizar = new Thread(new ParameterizedThreadStart(ObterStatusDeVendasDosCaixas));
            thrSincronizar.Start(Data.Date);
            thrSincronizar.Join();
            return _listaStatusCaixa;
        }

        /// <summary>
        /// Same as above, but narrowed by branch or checkout number through the matching Buscar
        /// overload.
        /// </summary>
        public List<StatusCaixa> ObterStatusCaixas(DateTime Data, string Codfilial, decimal? Numcaixa)
        {
            BuscarInformacoesDosCaixas(Codfilial, Numcaixa);
            Thread thrSincronizar = new Thread(new ParameterizedThreadStart(ObterStatusDeVendasDosCaixas));
            thrSincronizar.Start(Data.Date);
            thrSincronizar.Join();
            return _listaStatusCaixa;
        }

        /// <summary>
        /// Same per-checkout loop and error handling as SincronizarDataAsync, but only PCPEDCECF is
        /// checked for synchronization.
        /// </summary>
        private void ObterStatusDeVendasDosCaixas(object obj)
        {
            DateTime data = (DateTime)obj;

            try
            {
                AtualizadorDeDados atualizador;
                InformacoesDeTabela<PCPEDCECF> informacaoTabelaPCPEDCECF;
                foreach (var cx in _caixas)
                {
                    try
                    {
                        atualizador = _atualizadores[cx];

                        atualizador.AtualizarTabelas(data);

                        informacaoTabelaPCPEDCECF = atualizador.ObterInformacoesDeTabela<PCPEDCECF>();

                        _listaStatusCaixa.Add(new StatusCaixa()
                        {
                            NumCaixa = cx.NumeroDoCaixa,
                            CodFilial = cx.CodigoFilial,
                            PercentualRecebido = informacaoTabelaPCPEDCECF.PercentualRecebido,
                            Local = informacaoTabelaPCPEDCECF.QuantidadeLocal,
                            Remoto = informacaoTabelaPCPEDCECF.QuantidadeRemota
                        });
                        VerificarInformacaoDaTabela(atualizador, informacaoTabelaPCPEDCECF, data);
                    }
                    catch (Exception ex)
                    {
                        _listaStatusCaixa.Add(new StatusCaixa()
                        {
                            NumCaixa = cx.NumeroDoCaixa,
                            CodFilial = cx.CodigoFilial,
                            PercentualRecebido = 0,
                            Local = 0,
                            Remoto = 0,
                            Erro = ex.Message.ToString()
                        });
                    }
                }
            }
            catch
            {
                if (_caixas == null)
                {
                    BuscarInformacoesDosCaixas();
                }
            }

        }

        /// <summary>
        /// Opens a connection only for the duration of the load; the checkouts and their updaters
        /// stay in the fields after it is disposed.
        /// </summary>
        private void BuscarInformacoesDosCaixas()
        {
            try
            {
                using (IPersistencia persistencia = PersistenciaOracle.NovaInstancia(_registro.BancoDeDados.ObterStringDeConexao()))
                {
                    EstruturaCaixas estruturaCaixas = new EstruturaCaixas(persistencia);

                    // Blocked checkouts are excluded here, so they never appear in a reply.
                    _caixas = estruturaCaixas.DefinicaoCaixasFaturamento
                            .Where(cx => cx.Bloqueado == false)
                            .ToArray();

                    foreach (DefinicaoCaixa caixa in _caixas)
                    {
                        _atualizadores.Add(caixa, new AtualizadorDeDados(caixa));
                    }
                }
            }
            // Thrown on: an empty list would answer the client as if there were no checkouts.
            catch { throw; }
        }

        /// <summary>
        /// A checkout number wins over the branch: Numcaixa 5 with Codfilial 1 selects only
        /// checkout 5, whatever its branch. A null or zero Numcaixa falls through to the branch
        /// test (null compares false under &gt; 0), and an empty branch means all unblocked
        /// checkouts.
        /// </summary>
        private void BuscarInformacoesDosCaixas(string codfilial, decimal? numcaixa)
        {
            try
            {
                using (IPersistencia persistencia = PersistenciaOracle.NovaInstancia(_registro.BancoDeDados.ObterStringDeConexao()))
                {
                    EstruturaCaixas estruturaCaixas = new EstruturaCaixas(persistencia);

                    if (numcaixa > 0 && numcaixa.HasValue)
                    {
                        _caixas = estruturaCaixas.DefinicaoCaixasFaturamento
                           .Where(cx => cx.Bloqueado == false && cx.NumeroDoCaixa == numcaixa)
                           .ToArray();
                    }
                    else if (!string.IsNullOrEmpty(codfilial))
                    {
                        _caixas = estruturaCaixas.DefinicaoCaixasFaturamento
                           .Where(cx => cx.Bloqueado == false && cx.CodigoFilial == codfilial)
                           .ToArray();
                    }
                    else
                    {
                        _caixas = estruturaCaixas.DefinicaoCaixasFaturamento
                           .Where(cx => cx.Bloqueado == false)
                           .ToArray();
                    }

                    foreach (DefinicaoCaixa caixa in _caixas)
                    {
                        _atualizadores.Add(caixa, new AtualizadorDeDados(caixa));
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Keeps the database order of checkouts, not the order of the request list; unknown or
        /// blocked numbers yield no entry.
        /// </summary>
        private void BuscarInformacoesListaDeCaixas(List<int> iListaCaixasSincronizar)
        {
            try
            {
                using (IPersistencia persistencia = PersistenciaOracle.NovaInstancia(_registro.BancoDeDados.ObterStringDeConexao()))
                {
                    EstruturaCaixas estruturaCaixas = new EstruturaCaixas(persistencia);

                    List<DefinicaoCaixa> dfCaixasFaturamento = estruturaCaixas.DefinicaoCaixasFaturamento
                            .Where(cx => cx.Bloqueado == false)
                            .ToList();

                    List<DefinicaoCaixa> dfCaixasFaturamentoFiltrada = new List<DefinicaoCaixa>();

                    foreach(DefinicaoCaixa definicaoCaixa in dfCaixasFaturamento)
                    {
                        // A number repeated in the request adds the same checkout twice; the
                        // second Add to _atualizadores then throws, so the whole request gets no
                        // reply.
                        foreach(int caixa in iListaCaixasSincronizar)
                        {
                            if (caixa.Equals(definicaoCaixa.NumeroDoCaixa))
                            {
                                dfCaixasFaturamentoFiltrada.Add(definicaoCaixa);
                            }
                        }
                    }

                    _caixas = dfCaixasFaturamentoFiltrada.ToArray();

                    foreach (DefinicaoCaixa caixa in _caixas)
                    {
                        _atualizadores.Add(caixa, new AtualizadorDeDados(caixa));
                    }
                }
            }
            // Thrown on: an empty list would answer the client as if there were no checkouts.
            catch { throw; }
        }

        /// <summary>
        /// Synchronizes a table only when the remote side has rows and the received percentage is
        /// not exactly 100. For example, remote 40 at 75 percent is synchronized, while remote 0 or
        /// 100 percent is skipped.
        /// </summary>
        private void VerificarInformacaoDaTabela(AtualizadorDeDados atualizador, InformacoesDeTabela informacoesDeTabela, DateTime data)
        {
            if (informacoesDeTabela.QuantidadeRemota > 0 && informacoesDeTabela.PercentualRecebido != 100)
            {
                try
                {
                    // Sync errors are swallowed, so a failed table leaves no trace in the reply,
                    // whose status was recorded earlier.
                    atualizador.SincronizarTabela(informacoesDeTabela, data);
                }
                catch { }
            }
        }
    }
}
