/*
 * Imports a list of mobile top-up sales into the database, using one transaction per sale, and
 * removes the sales it wrote from the caller's list. For each sale it finds the carrier and skips
 * the sale if one already exists with the same order, till, cashier and equipment serial.
 * Otherwise it inserts the sale, its instalments into two tables, and two ledger entries. Messages
 * about skipped or failed sales go both to the shared Logs builder and to a per-sale import log,
 * which is saved in every case. Record numbers come from a stored function and a
 * transaction-number generator, both called inside the open transaction.
 */
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using ZalteVex.Entidades.Winthor.Procedures.FERRAMENTAS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalteVex.Integracao.Importadores
{
	public class ImportadorRecargas
	{
		/// <summary>
		/// Messages build up across every Importar call on the same instance, because nothing here
		/// clears the builder.
		/// </summary>
		public StringBuilder Logs
		{
			get
			{
				return _logs;
			}
		}
		private StringBuilder _logs = new StringBuilder();

		/// <summary>
		/// The caller's list is held by reference, so Importar removes items from that same list.
		/// </summary>
		private List<DefinicaoRecarga> _recargas;
		private IPersistencia _persistencia;


		public ImportadorRecargas(List<DefinicaoRecarga> recargas, IPersistencia persistencia)
		{
			_recargas = recargas;
			_persistencia = persistencia;
		}

		/// <summary>
		/// Does nothing on a null or empty list. Written sales are collected first and removed
		/// after the loop, because removing from a list while a foreach runs over it throws
		/// InvalidOperationException. Afterwards the list holds only skipped or failed sales, so
		/// calling Importar again retries only those.
		/// </summary>
		public void Importar()
		{
			if (_recargas != null && _recargas.Count > 0)
			{
				List<DefinicaoRecarga> recargasPersistidas = new List<DefinicaoRecarga>();
				foreach (DefinicaoRecarga definicao in _recargas)
				{
					if (ImportarRecarga(definicao))
					{
						recargasPersistidas.Add(definicao);
					}
				}

				recargasPersistidas.ForEach(item => _recargas.Remove(item));
			}
		}

		/// <summary>
		/// Returns true only when the sale and all its related rows were inserted. Duplicates, an
		/// unusable carrier and exceptions all return false. The transaction is still committed in
		/// the duplicate and carrier cases, even though nothing was inserted.
		/// </summary>
		private bool ImportarRecarga(DefinicaoRecarga definicao)
		{
			// The per-sale log is keyed by order number, till, equipment serial and cashier, with
			// a null cashier recorded as 0.
			LogImportacao<PCRECARGACEL> log = new LogImportacao<PCRECARGACEL>(_persistencia, definicao.Recarga.Numpedecf, 0, definicao.Recarga.Numcaixa, 0, definicao.Recarga.Numserieequip, definicao.Recarga.Codfunccx.GetValueOrDefault(0));
			bool persistiu = false;
			log.RegistrarLinha("Iniciando importação");

			try
			{
				_persistencia.IniciarTransacao();

				// All carriers with a positive code are loaded and then filtered in memory. Both
				// codes are compared as numbers, so a sale with no carrier code is treated as 0
				// and never matches.
				PCOPERADORACEL operadora = _persistencia.CarregarLista(new PCOPERADORACEL(), oper => oper.Codoperrecargacel > 0).ToList().Where(op => { decimal num = Convert.ToDecimal(op.Codoperrecargacel); return num == definicao.Recarga.Codoperrecargacel.GetValueOrDefault(0); }).FirstOrDefault();

				// Both ledger entries post against the carrier's account and supplier codes, so a
				// sale whose carrier lacks either code is skipped.
				if (operadora != null && operadora.Codconta.GetValueOrDefault(0) != 0 && operadora.Codfornec.GetValueOrDefault(0) != 0)
				{
					PCRECARGACEL existente = _persistencia.CarregarLista(new PCRECARGACEL(), rec => rec.Numpedecf == definicao.Recarga.Numpedecf && rec.Numcaixa == definicao.Recarga.Numcaixa && rec.Codfunccx == definicao.Recarga.Codfunccx && rec.Numserieequip == definicao.Recarga.Numserieequip).FirstOrDefault();
					if (existente == null)
					{
						// This is the same object as definicao.Recarga, so the transaction and
						// record numbers assigned below stay visible on the caller's definition.
						PCRECARGACEL recarga = definicao.Recarga;
						recarga.Numtransvenda = ObterNumeradores.ProxNumtransvenda(_persistencia);
						recarga.Recnum = ProxNumLanc();
						_persistencia.Persistir(TipoPersistencia.Inserir, recarga);

						int numParcela = 1;
						log.RegistrarLinha("Importando parcelas");
						// Each instalment is inserted into PCPRESTECF and then copied into a
						// PCPREST row through BuscarSimilaridade. Both rows share the sale's
						// transaction number. Prest is numbered 1, 2, 3 in list order, and a null
						// Numcar becomes 0.
						foreach (PCPRESTECF parcela in definicao.Parcelas)
						{
							parcela.Numtransvenda = recarga.Numtransvenda;
							parcela.Numcar = parcela.Numcar == null ? 0 : parcela.Numcar;
							_persistencia.Persistir(TipoPersistencia.Inserir, parcela);

							PCPREST prest = new PCPREST();
							prest.BuscarSimilaridade(parcela);
							prest.Numcar = prest.Numcar == null ? 0 : prest.Numcar;
							prest.Numtransvenda = recarga.Numtransvenda ?? 0;
							prest.Prest = (numParcela++).ToString();
							_persistencia.Persistir(TipoPersistencia.Inserir, prest);
						}

						// The credit entry reuses the sale's Recnum and is valued net of the
						// carrier discount. For example, a Valor of 20 with a Percdesc of 5 gives
						// 20 * (1 - 0.05) = 19. The due date is the sale date plus Prazo days, and
						// today is used when the sale has no date.
						PCLANC recebimento = new PCLANC();
						recebimento.Recnum = recarga.Recnum;
						recebimento.Dtlanc = recarga.Data ?? DateTime.Now.Date;
						recebimento.Codfilial = recarga.Codfilial;
						recebimento.Tipolanc = "C";
						recebimento.Indice = "A";
						recebimento.Moeda = "R";
						recebimento.Codconta = operadora.Codconta ?? 0;
						recebimento.Historico = operadora.Histcompl ?? "RECARGA ZALTEVEX";
						recebimento.Tipoparceiro = "F";
						recebimento.Codfornec = operadora.Codfornec ?? 0;
						recebimento.Numnota = recarga.Nsu ?? 0;
						recebimento.Duplic = "1";
						recebimento.Dtvenc = (recarga.Data ?? DateTime.Now.Date).AddDays(Convert.ToDouble(operadora.Prazo ?? 0));
						recebimento.Valor = Math.Abs(recarga.Valor ?? 0) * (1 - ((operadora.Percdesc ?? 0) / 100));
						recebimento.Txperm = 0;
						recebimento.Dtemissao = recarga.Data ?? DateTime.Now.Date;
						recebimento.Nomefunc = "FATURAMENTO ZALTEVEX";
						recebimento.Nfservico = "N";
						recebimento.Dtcompetencia = recarga.Data ?? DateTime.Now.Date;
						recebimento.Vliss = 0;
						recebimento.Vlinss = 0;
						recebimento.Vlcsrf = 0;
						recebimento.Vlirrf = 0;
						_persistencia.Persistir(TipoPersistencia.Inserir, recebimento);

						// The second entry takes a fresh Recnum and is recorded as already paid,
						// for the negated full sale value. For example, a Valor of 20 gives Valor
						// -20 and Vpago -20.
						PCLANC debito = new PCLANC();
						debito.Recnum = ProxNumLanc();
						debito.Dtlanc = recarga.Data ?? DateTime.Now.Date;
						debito.Codfilial = recarga.Codfilial;
						debito.Tipolanc = "C";
						debito.Indice = "A";
						debito.Moeda = "R";
						debito.Codconta = operadora.Codconta ?? 0;
						debito.Historico = operadora.Histcompl ?? "RECARGA ZALTEVEX";
						debito.Tipoparceiro = "F";
						debito.Codfornec = operadora.Codfornec ?? 0;
						debito.Numnota = recarga.Nsu ?? 0;
						debito.Duplic = "1";
						debito.Dtvenc = (recarga.Data ?? DateTime.Now.Date).AddDays(Convert.ToDouble(operadora.Prazo ?? 0));
						debito.Txperm = 0;
						debito.Dtemissao = recarga.Data ?? DateTime.Now.Date;
						debito.Nomefunc = "FATURAMENTO ZALTEVEX";
						debito.Nfservico = "N";
						debito.Dtcompetencia = recarga.Data ?? DateTime.Now.Date;
						debito.Vliss = 0;
						debito.Vlinss = 0;
						debito.Vlcsrf = 0;
						debito.Vlirrf = 0;
						debito.Valor = (recarga.Valor ?? 0) * (-1);
						debito.Vpago = (recarga.Valor ?? 0) * (-1);
						debito.Dtpagto = recarga.Data ?? DateTime.Now.Date;
						_persistencia.Persistir(TipoPersistencia.Inserir, debito);

						persistiu = true;
					}
					else
					{
						string mensagem = $"Ja existe uma recarga com o numero {definicao.Recarga.Numpedecf} para o caixa {definicao.Recarga.Numcaixa}";
						Logs.AppendLine();
						Logs.AppendLine(mensagem);
						Logs.AppendLine();
						log.RegistrarLinha(mensagem);
					}
				}
				else
				{
					string mensagem = $"Operadora de recarga não encontrada ou Cod. Conta / Cod. Fornecedor inválidos. Codigo = {definicao.Recarga.Codoperrecargacel}, Operadora = {definicao.Recarga.Operadora}";
					Logs.AppendLine();
					Logs.AppendLine(mensagem);
					Logs.AppendLine("*** ATENÇÃO ***");
					Logs.AppendLine("Verifique os campos Cod. Conta e Cod. Fornecedor no cadastro de operadora de recarga através da rotina 2033.");
					Logs.AppendLine();
					log.RegistrarLinha(mensagem);
				}

				_persistencia.FinalizarTransacao();
				log.RegistrarLinha("Importacao finalizada");
				log.FinalizadoComSucesso = true;
			}
			catch (Exception ex)
			{
				// Any exception, including one from ProxNumLanc, rolls back every insert for this
				// sale. The error is logged, and Importar moves on to the next sale.
				_persistencia.CancelarTransacao();
				var mensagem = $"Erro desconhecido ao importar recarga com o numero {definicao.Recarga.Numpedecf} para o caixa {definicao.Recarga.Numcaixa}:{Environment.NewLine}{Environment.NewLine}{ex.Message}";
				Logs.AppendLine();
				Logs.AppendLine(mensagem);
				Logs.AppendLine();
				log.RegistrarLinha(mensagem);
			}
			finally
			{
				// The log is saved on success and on failure alike. FinalizadoComSucesso is set to
				// true only after the commit.
				log.Gravar();
			}

			return persistiu;
		}

		/// <summary>
		/// Runs the F_PROX_RECNUM function after checking that it exists, and treats a return of
		/// zero or less as an error. Every failure is rethrown as one Exception whose message holds
		/// the returned value and the inner message, which makes the caller roll back the sale.
		/// </summary>
		private decimal ProxNumLanc()
		{
			F_PROX_RECNUM f_PROX_RECNUM = new F_PROX_RECNUM();
			try
			{
				if (_persistencia.ProcedureValidaExiste(f_PROX_RECNUM))
				{
					_persistencia.ExecutarProcedure(f_PROX_RECNUM);
				}
				else
				{
					throw new Exception("Procedure FERRAMENTAS invalida ou inexistente");
				}

				if (f_PROX_RECNUM.Retorno > 0)
				{
					return f_PROX_RECNUM.Retorno;
				}
				else
				{
					throw new Exception("Retorno da Procedure FERRAMENTAS invalido ou inexistente");
				}
			}
			catch (Exception ex)
			{
				throw new Exception($"Erro ao gerar o ProxNumlanc através da PKG FERRAMENTAS.F_PROX_RECNUM : {f_PROX_RECNUM.Retorno} {ex.Message}");
			}
		}
	}
}
