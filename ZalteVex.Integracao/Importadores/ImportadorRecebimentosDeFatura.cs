/*
 * Imports invoice payments taken at the point of sale into the back-office tables. Importar walks
 * the list passed to the constructor and calls ImportarRecebimento for each entry. Afterwards it
 * removes every imported entry from that same list, so the caller's list ends up holding only the
 * entries that were skipped or failed. Each entry runs in its own transaction: a duplicate check,
 * inserts of the record, its copy and its installments, and, when a recharge operator is named,
 * two ledger entries numbered by ProxNumLanc. Messages go both to Logs and to a per-entry import
 * log that is saved in a finally block.
 */
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Entidades.Winthor.Procedures.FERRAMENTAS;
using ZalteVex.Persistencia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalteVex.Integracao.Importadores
{
    public class ImportadorRecebimentosDeFatura
    {
        /// <summary>
        /// Holds the caller's list by reference; Importar removes successfully imported entries
        /// from it.
        /// </summary>
        List<DefinicaoRecebimentoDeFatura> _recebimentos;
        IPersistencia _persistencia;

        /// <summary>
        /// Collects text for every entry processed by this instance and is never cleared here, so
        /// repeated Importar calls keep appending.
        /// </summary>
        private StringBuilder _logs = new StringBuilder();
        public StringBuilder Logs { get { return _logs; } }

        public ImportadorRecebimentosDeFatura(List<DefinicaoRecebimentoDeFatura> recebimentos, IPersistencia persistencia)
        {
            _recebimentos = recebimentos;
            _persistencia = persistencia;
        }
        public void Importar()
        {
            // A null or empty list makes Importar do nothing.
            if (_recebimentos != null && _recebimentos.Count > 0)
            {
                var recebimentosImportados = new List<DefinicaoRecebimentoDeFatura>();
                foreach (var recebimento in _recebimentos)
                {
                    if (ImportarRecebimento(recebimento))
                    {
                        recebimentosImportados.Add(recebimento);
                    }
                }
                // Removal happens after the loop because removing from a List while a foreach
                // enumerates it would throw InvalidOperationException.
                recebimentosImportados.ForEach(item =>
                {
                    _recebimentos.Remove(item);
                });
            }
        }

        /// <summary>
        /// Returns false for a duplicate, an unusable recharge operator, or an exception raised
        /// before the inserts complete. The two branches differ only in whether ledger entries are
        /// written and whether the stack trace goes to Logs.
        /// </summary>
        bool ImportarRecebimento(DefinicaoRecebimentoDeFatura definicao)
        {
            // The import log is keyed on the cupom number, cashier, equipment serial and cashier
            // employee, with zero passed for the other two arguments.
            var log = new LogImportacao<PCRECFATURAECF>(_persistencia, definicao.Recebimento.Numpedecf, 0, definicao.Recebimento.Numcaixa, 0, definicao.Recebimento.Numserieequip, definicao.Recebimento.Codfunccx);
            bool importado = false;
            // Codoperrecargacel is nullable, and a null value compares false with 0, so records
            // without an operator take the plain branch below.
            if (definicao.Recebimento.Codoperrecargacel > 0)
            {
                log.RegistrarLinha("Iniciando importação");
                try
                {
                    _persistencia.IniciarTransacao();
                    // Loads every operator with a non-null code and filters in memory, keeping the
                    // first match. If nothing matches, the result is null and the else message is
                    // logged.
                    var operadoraRecarga = _persistencia.CarregarLista(new PCOPERADORACEL(), p => p.Codoperrecargacel != null).ToList()
                        .Where(op => op.Codoperrecargacel == definicao.Recebimento.Codoperrecargacel.GetValueOrDefault(0)).FirstOrDefault();

                    // Both the account and the supplier must be nonzero because the ledger entries
                    // below copy them; otherwise nothing is inserted and the transaction is still
                    // finalized.
                    if (operadoraRecarga != null && operadoraRecarga.Codconta.GetValueOrDefault(0) != 0 && operadoraRecarga.Codfornec.GetValueOrDefault(0) != 0)
                    {
                        // A record counts as a duplicate when the cupom number, cashier, cashier
                        // employee and equipment serial all match an existing row.
                        var recExistente = _persistencia.CarregarLista(new PCRECFATURAECF(), rec => rec.Numpedecf, rec => rec.Numpedecf == definicao.Recebimento.Numpedecf
                                                              && rec.Numcaixa == definicao.Recebimento.Numcaixa
                                                              && rec.Codfunccx == definicao.Recebimento.Codfunccx
                                                              && rec.Numserieequip == definicao.Recebimento.Numserieequip).FirstOrDefault();
                        if (recExistente == null)
                        {
                            var rec = definicao.Recebimento;
                            // The transaction number is assigned before the insert so that each
                            // installment below can carry the same value.
                            rec.Numtransvenda = ObterNumeradores.ProxNumtransvenda(_persistencia);
                            _persistencia.Persistir(TipoPersistencia.Inserir, rec);

                            var recWin = new PCRECFATURA();
                            // recWin is populated from rec by BuscarSimilaridade before it is
                            // inserted.
                            recWin.BuscarSimilaridade(rec);
                            _persistencia.Persistir(TipoPersistencia.Inserir, recWin);

                            // Installment numbers are sequential strings, so three installments
                            // get Prest "1", "2" and "3".
                            int numParcelas = 1;
                            log.RegistrarLinha("Importando Recebimento de Fatura");
                            foreach (var item in definicao.Parcelas)
                            {
                                _persistencia.Persistir(TipoPersistencia.Inserir, item);

                                var parcelaWinthor = new PCPREST();
                                parcelaWinthor.BuscarSimilaridade(item);
                                // Numtransvenda is set after BuscarSimilaridade, so it overrides
                                // whatever that call copied.
                                parcelaWinthor.Numtransvenda = rec.Numtransvenda.GetValueOrDefault(0);
                                parcelaWinthor.Prest = (numParcelas++).ToString();
                                _persistencia.Persistir(TipoPersistencia.Inserir, parcelaWinthor);
                            }

                            // The first ledger entry holds the payment net of the operator's
                            // discount, made positive. For example, Valor -100 with Percdesc 2.5
                            // gives Abs(-100 * 0.975) = 97.5. Dtvenc is the payment date plus
                            // Prazo days, so Prazo 30 gives a due date 30 days later.
                            var lanc = new PCLANC();
                            // If ProxNumLanc throws, the catch below rolls back every insert
                            // already made for this entry.
                            lanc.Recnum = ProxNumLanc();
                            lanc.Dtlanc = rec.Data;
                            lanc.Codfilial = rec.Codfilial;
                            lanc.Tipolanc = "C";
                            lanc.Indice = "A";
                            lanc.Moeda = "R";
                            lanc.Codconta = operadoraRecarga.Codconta.GetValueOrDefault(0);
                            lanc.Historico = "PGTO FATURA PDV";
                            lanc.Tipoparceiro = "F";
                            lanc.Codfornec = operadoraRecarga.Codfornec.GetValueOrDefault(0);
                            lanc.Numnota = rec.Numcupom;
                            lanc.Duplic = "1";
                            lanc.Dtvenc = rec.Data.AddDays(Convert.ToDouble(operadoraRecarga.Prazo.GetValueOrDefault(0)));
                            lanc.Valor = Math.Abs(rec.Valor.GetValueOrDefault(0) * (1 - (operadoraRecarga.Percdesc.GetValueOrDefault(0) / 100)));
                            lanc.Txperm = 0;
                            lanc.Dtemissao = rec.Data;
                            lanc.Nomefunc = "FATURAMENTO ZALTEVEX";
                            lanc.Nfservico = "N";
                            lanc.Dtcompetencia = rec.Data;
                            lanc.Vliss = 0;
                            lanc.Vlinss = 0;
                            lanc.Vlcsrf = 0;
                            lanc.Vlirrf = 0;
                            _persistencia.Persistir(TipoPersistencia.Inserir, lanc);

                            // The second entry carries the same account, supplier and note as the
                            // first, but with the gross value negated and marked as paid on the
                            // receipt date. Valor 100 gives Valor and Vpago of -100.
                            var lancTit = new PCLANC();
                            lancTit.Recnum = ProxNumLanc();
                            lancTit.Dtlanc = rec.Data;
                            lancTit.Codfilial = rec.Codfilial;
                            lancTit.Tipolanc = "C";
                            lancTit.Indice = "A";
                            lancTit.Moeda = "R";
                            lancTit.Codconta = operadoraRecarga.Codconta.GetValueOrDefault(0);
                            lancTit.Historico = "PGTO FATURA PDV";
                            lancTit.Tipoparceiro = "F";
                            lancTit.Codfornec = operadoraRecarga.Codfornec.GetValueOrDefault(0);
                            lancTit.Numnota = rec.Numcupom;
                            lancTit.Duplic = "1";
                            lancTit.Dtvenc = rec.Data.AddDays(Convert.ToDouble(operadoraRecarga.Prazo.GetValueOrDefault(0)));
                            lancTit.Valor = rec.Valor.GetValueOrDefault(0) * (-1);
                            lancTit.Vpago = rec.Valor.GetValueOrDefault(0) * (-1);
                            lancTit.Dtpagto = rec.Data;
                            lancTit.Txperm = 0;
                            lancTit.Dtemissao = rec.Data;
                            lancTit.Nomefunc = "FATURAMENTO ZALTEVEX";
                            lancTit.Nfservico = "N";
                            lancTit.Dtcompetencia = rec.Data;
                            lancTit.Vliss = 0;
                            lancTit.Vlinss = 0;
                            lancTit.Vlcsrf = 0;
                            lancTit.Vlirrf = 0;
                            _persistencia.Persistir(TipoPersistencia.Inserir, lancTit);

                            // Set before FinalizarTransacao; the value returned is whatever this
                            // flag holds when the method ends.
                            importado = true;
                        }
                        else
                        {
                            // A duplicate inserts nothing and still ends in a finalized
                            // transaction with the log marked successful, but the method returns
                            // false, so the entry stays in the caller's list.
                            var msg = $"Ja existe um  recebimento de fatura com o numero {definicao.Recebimento.Numpedecf} para o caixa {definicao.Recebimento.Numcaixa}";
                            Logs.AppendLine();
                            Logs.AppendLine(msg);
                            Logs.AppendLine();
                            log.RegistrarLinha(msg);
                        }
                    }
                    else
                    {
                        // The text on the following lines directs the user to the operator
                        // registry so that the account and supplier codes can be filled in.
                        var msg = $"Operadora de recarga não encontrada ou Cod. Conta / Cod. Fornecedor inválidos. Codigo = {definicao.Recebimento.Codoperrecargacel}";
                        Logs.AppendLine();
                        Logs.AppendLine(msg);
                        Logs.AppendLine("*** ATENÇÃO ***");
                        Logs.AppendLine("Verifique os campos Cod. Conta e Cod. Fornecedor no cadastro de operadora de recarga através da rotina 2033.");
                        Logs.AppendLine();
                        log.RegistrarLinha(msg);
                    }

                    // Commits the transaction, including on the duplicate and invalid-operator
                    // paths, where nothing was written.
                    _persistencia.FinalizarTransacao();
                    log.RegistrarLinha("Importacao finalizada");
                    log.FinalizadoComSucesso = true;
                }
                catch (Exception ex)
                {
                    // Rolls back every insert for this entry, so a failure partway through leaves
                    // none of its rows behind.
                    _persistencia.CancelarTransacao();
                    var msg = $"Erro desconhecido ao importar recebimento de fatura com o numero {definicao.Recebimento.Numpedecf} para o caixa {definicao.Recebimento.Numcaixa}:{Environment.NewLine}{Environment.NewLine}{ex.Message}";
                    Logs.AppendLine();
                    Logs.AppendLine(msg);
                    Logs.AppendLine();
                    Logs.AppendLine(ex.StackTrace);
                    Logs.AppendLine();
                    log.RegistrarLinha(msg);
                }
                finally
                {
                    // The import log is saved on every path, whether the import succeeded or
                    // failed.
                    log.Gravar();
                }
            }
            else
            {
                // Without a recharge operator, the same duplicate check and inserts run, but no
                // ledger entries are written.
                log.RegistrarLinha("Iniciando importação");
                try
                {
                    _persistencia.IniciarTransacao();
                    var recExistente = _persistencia.CarregarLista(new PCRECFATURAECF(), rec => rec.Numpedecf, rec => rec.Numpedecf == definicao.Recebimento.Numpedecf
                                                          && rec.Numcaixa == definicao.Recebimento.Numcaixa
                                                          && rec.Codfunccx == definicao.Recebimento.Codfunccx
                                                          && rec.Numserieequip == definicao.Recebimento.Numserieequip).FirstOrDefault();
                    if (recExistente == null)
                    {
                        var rec = definicao.Recebimento;
                        rec.Numtransvenda = ObterNumeradores.ProxNumtransvenda(_persistencia);
                        _persistencia.Persistir(TipoPersistencia.Inserir, rec);

                        var recWin = new PCRECFATURA();
                        recWin.BuscarSimilaridade(rec);
                        _persistencia.Persistir(TipoPersistencia.Inserir, recWin);

                        int numParcelas = 1;
                        log.RegistrarLinha("Importando Recebimento de Fatura");
                        foreach (var item in definicao.Parcelas)
                        {
                            _persistencia.Persistir(TipoPersistencia.Inserir, item);

                            var parcelaWinthor = new PCPREST();
                            parcelaWinthor.BuscarSimilaridade(item);
                            parcelaWinthor.Numtransvenda = rec.Numtransvenda.GetValueOrDefault(0);
                            parcelaWinthor.Prest = (numParcelas++).ToString();
                            _persistencia.Persistir(TipoPersistencia.Inserir, parcelaWinthor);
                        }
                        importado = true;
                    }
                    else
                    {
                        var msg = $"Ja existe um  recebimento de fatura com o numero {definicao.Recebimento.Numpedecf} para o caixa {definicao.Recebimento.Numcaixa}";
                        Logs.AppendLine();
                        Logs.AppendLine(msg);
                        Logs.AppendLine();
                        log.RegistrarLinha(msg);
                    }

                    _persistencia.FinalizarTransacao();
                    log.RegistrarLinha("Importacao finalizada");
                    log.FinalizadoComSucesso = true;
                }
                catch (Exception ex)
                {
                    // Unlike the operator branch, this catch does not write the stack trace to
                    // Logs.
                    _persistencia.CancelarTransacao();
                    var msg = $"Erro desconhecido ao importar recebimento de fatura com o numero {definicao.Recebimento.Numpedecf} para o caixa {definicao.Recebimento.Numcaixa}:{Environment.NewLine}{Environment.NewLine}{ex.Message}";
                    Logs.AppendLine();
                    Logs.AppendLine(msg);
                    Logs.AppendLine();
                    log.RegistrarLinha(msg);
                }
                finally
                {
                    log.Gravar();
                }
            }

            return importado;
        }

        /// <summary>
        /// Gets the next ledger record number from the database function. It checks that the
        /// procedure exists, runs it, and accepts only a positive Retorno. Each failure, including
        /// the ones raised here, is rewrapped in a single Exception.
        /// </summary>
        private decimal ProxNumLanc()
        {
            var procedure = new F_PROX_RECNUM();
            try
            {
                if (_persistencia.ProcedureValidaExiste(procedure))
                {
                    _persistencia.ExecutarProcedure(procedure);
                }
                else
                {
                    throw new Exception("Procedure FERRAMENTAS invalida ou inexistente");
                }
                // A Retorno of zero or less is treated as a failure rather than used as a record
                // number.
                if (procedure.Retorno > 0)
                {
                    return procedure.Retorno;
                }
                else
                {
                    throw new Exception("Retorno da Procedure FERRAMENTAS invalido ou inexistente");
                }
            }
            catch (Exception ex)
            {
                // The message includes the current Retorno and the inner message, but the original
                // exception type and stack trace are not kept.
                throw new Exception(string.Format("Erro ao gerar o ProxNumlanc através da PKG FERRAMENTAS.F_PROX_RECNUM : {0} {1}", procedure.Retorno, ex.Message));
            }
        }
    }
}
