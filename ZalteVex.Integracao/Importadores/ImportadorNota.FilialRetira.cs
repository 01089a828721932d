/*
 * Lowers an order item's cost by a matching CMV rebate and builds stock movement rows for an order
 * whose goods come from a pickup branch (Codfilialretira). AplicarRebaixaDeCMV looks up one rebate
 * for the item's product, branch and processing date, subtracts its unit value from both cost
 * fields and adds quantity times value to the running _valorRebaixaCMV. NovoItemDeMovimentacao
 * copies header fields from DefinicaoPedido.Pedido into a new PCMOVPREFAT.
 * GerarMovimentacaoFilialRetira turns such a record into two PCMOV rows, an "ST" row for the
 * pickup branch and then an "ET" row for the order's branch, inserting each and running the
 * matching PKG_ESTOQUE procedure on its transaction number.
 */
using ZalteVex.Definicoes;
using ZalteVex.Entidades;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Entidades.Winthor.Procedures;
using ZalteVex.Persistencia;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalteVex.Comunicacao;
using Newtonsoft.Json;
using PKG_ESTOQUE = ZalteVex.Entidades.Winthor.Procedures.PKG_ESTOQUE;

namespace ZalteVex.Integracao.Importadores
{
    public partial class ImportadorNota : ImportadorBase
    {
        /// <summary>
        /// The lookup runs only when _ListaVerba has entries, but the rebate numbers it matches
        /// against come from numeroVerbas. When nothing matches, the item is left unchanged.
        /// </summary>
        private void AplicarRebaixaDeCMV(PCPEDI itemPedido)
        {
            PCAPLICVERBAI aplicVerba;
            logFat.Adicionar("INICIO - Rebaixa CMV");
            if (_ListaVerba.Count > 0)
            {
                logFat.Adicionar("INICIO - Pesquisar PCAPLICVERBAI");
                // Only Numverba and Vlaplicunitario are loaded. A null Numverba is compared as 0,
                // the validity window includes both end dates, and Condvenda may be null, 0 or 1.
                // If several rebates match, FirstOrDefault keeps the first row returned.
                aplicVerba = Persistencia.CarregarLista(new PCAPLICVERBAI(),
                    v => new { v.Numverba, v.Vlaplicunitario }, verba =>
                    numeroVerbas.Contains(verba.Numverba.GetValueOrDefault(0)) &&
                    verba.Codfilial == _filial.Codigo &&
                    verba.Codprod == itemPedido.Codprod &&
                    _dataProcessamento.Date >= verba.Dtiniciovigencia &&
                    _dataProcessamento.Date <= verba.Dtfimvigencia &&
                    (verba.Condvenda == null || verba.Condvenda == 1 || verba.Condvenda == 0))
                    .FirstOrDefault();
                logFat.Adicionar("FIM    - Pesquisar PCAPLICVERBAI");

                if (aplicVerba != null)
                {
                    logFat.Adicionar("INICIO - AplicarRebaixaDeCMV");
                    itemPedido.Numverbarebcmv = aplicVerba.Numverba;
                    itemPedido.Vlverbacmv = aplicVerba.Vlaplicunitario;
                    // For example, a unit value of 2.50 turns a financial cost of 10.00 into 7.50,
                    // and the real cost drops by the same 2.50.
                    itemPedido.Vlcustofin -= itemPedido.Vlverbacmv.GetValueOrDefault(0);
                    itemPedido.Vlcustoreal -= itemPedido.Vlverbacmv.GetValueOrDefault(0);

                    // This total runs across every item processed and is not reset here. For
                    // example, Qt 4 at 2.50 adds 10.00.
                    _valorRebaixaCMV += (itemPedido.Qt * itemPedido.Vlverbacmv.GetValueOrDefault(0));

                    logFat.Adicionar($"ValorRebaixaCMV {_valorRebaixaCMV} = itemPedido.QT = {itemPedido.Qt} * itemPedido.Vlverbacmv = {itemPedido.Vlverbacmv.GetValueOrDefault(0)}");

                    logFat.Adicionar("FIM    - AplicarRebaixaDeCMV");
                }
            }

            logFat.Adicionar("FIM    - Rebaixa CMV");
        }

        /// <summary>
        /// Numnota starts from the order's Numcupom (0 if null) and is replaced by _numnota
        /// whenever that has a value.
        /// </summary>
        private PCMOVPREFAT NovoItemDeMovimentacao()
        {
            logFat.Adicionar("INICIO - NovoItemDeMovimentacao");
            PCMOVPREFAT movimentacao = new PCMOVPREFAT();
            movimentacao.Numped = DefinicaoPedido.Pedido.Numped;
            movimentacao.Numtransvenda = DefinicaoPedido.Pedido.Numtransvenda;
            movimentacao.Numnota = DefinicaoPedido.Pedido.Numcupom.GetValueOrDefault();
            movimentacao.Dtmov = DefinicaoPedido.Pedido.Data;
            movimentacao.Codfilial = DefinicaoPedido.Pedido.Codfilial;
            movimentacao.Codfilialnf = DefinicaoPedido.Pedido.Codfilial;
            movimentacao.Codcli = DefinicaoPedido.Pedido.Codcli;
            movimentacao.Codplpag = DefinicaoPedido.Pedido.Codplpag;
            movimentacao.Codusur = DefinicaoPedido.Pedido.Codusur;
            movimentacao.Numregiao = DefinicaoPedido.Pedido.Numregiao;
            movimentacao.Numcar = DefinicaoPedido.Pedido.Numcar;
            movimentacao.Codoper = "S";
            movimentacao.Rotinalanc = "ZalteVex.Faturamento.exe";
            movimentacao.Numidf = _filial.Numidf;
            // "HH" gives a two-digit 24-hour hour such as "09", while the minute is not padded, so
            // 9:05 is stored as "09" and "5".
            movimentacao.Horalanc = _dataProcessamento.ToString("HH");
            movimentacao.Minutolanc = _dataProcessamento.Minute.ToString();

            if (_numnota.HasValue)
            {
                movimentacao.Numnota = _numnota.GetValueOrDefault(0);
            }

            logFat.Adicionar("FIM    - NovoItemDeMovimentacao");
            return movimentacao;
        }

        /// <summary>
        /// Expects movimentacao.Codfilialretira and Codfilial to name existing branches. The exit
        /// row is inserted and moved first. If its procedure fails or returns "0", an exception is
        /// thrown before the entry row is built.
        /// </summary>
        private void GerarMovimentacaoFilialRetira(PCMOVPREFAT movimentacao)
        {
            logFat.Adicionar("INICIO - GerarMovimentacaoFilialRetira PVMOVPREFAT");
            PCMOV movEntrada = new PCMOV();
            PCMOV movSaida = new PCMOV();


            logFat.Adicionar("INICIO - CARREGAR LISTA PCFILIAL SAIDA");
            // Both branch rows are needed: Codcli of the order's branch and Codfornec of the
            // pickup branch are read below without a null check on the branch itself.
            var filialSaida = this.Persistencia.CarregarLista(new PCFILIAL(), f => f.Codigo == movimentacao.Codfilialretira).FirstOrDefault();
            logFat.Adicionar("FIM    - CARREGAR LISTA PCFILIAL SAIDA");

            logFat.Adicionar("INICIO - CARREGAR LISTA PCFILIAL ENTRADA");
            var filialEntrada = this.Persistencia.CarregarLista(new PCFILIAL(), f => f.Codigo == movimentacao.Codfilial).FirstOrDefault();
            logFat.Adicionar("FIM    - CARREGAR LISTA PCFILIAL ENTRADA");

            logFat.Adicionar("INICIO - BuscarSimilaridade");
            // Called before any field is set, so the assignments that follow take precedence over
            // anything it fills in.
            movSaida.BuscarSimilaridade(movimentacao);
            logFat.Adicionar("FIM    - BuscarSimilaridade");

            logFat.Adicionar("INICIO - Obter proximo numtransvenda");
            movSaida.Numtransvenda = ObterNumeradores.ProxNumtransvenda(Persistencia);
            logFat.Adicionar("FIM    - Obter proximo numtransvenda");

            // The note number equals the new transaction number. For example, transaction 123456
            // gives Numnota 123456.
            movSaida.Numnota = Convert.ToDecimal(movSaida.Numtransvenda);

            movSaida.Codoper = "ST";
            movSaida.Status = "B";
            movSaida.Qtcont = null;
            movSaida.Punitcont = null;

            // The exit row belongs entirely to the pickup branch, as both the stock branch and the
            // invoice branch.
            movSaida.Codfilialnf = movimentacao.Codfilialretira;
            movSaida.Codfilial = movimentacao.Codfilialretira;

            logFat.Adicionar("INICIO - ObterNumeroSequencial DFSEQ_PCMOVCOMPLE");
            // Each of the two rows draws its own value from this sequence.
            movSaida.Numtransitem = Persistencia.ObterNumeroSequencial("DFSEQ_PCMOVCOMPLE");
            logFat.Adicionar("FIM    - ObterNumeroSequencial DFSEQ_PCMOVCOMPLE");

            movSaida.Codfiscal = null;
            // Both rows use the same pair: the order branch's customer code (0 when null) and the
            // pickup branch's supplier code.
            movSaida.Codcli = filialEntrada.Codcli.GetValueOrDefault(0);
            movSaida.Codfornec = filialSaida.Codfornec;


            #region Tratar Parametro Filial: Não Zerar Num. Carga Pedido Balcao

            // ZeraNumCar forces load 0. Otherwise, only for an existing sale, _numcar is copied
            // when Usanumcarvendabalcao is "S" (any case, null read as "N") or when the existing
            // order's Origemped is "T".
            if (ZeraNumCar())
            {
                movSaida.Numcar = 0;
            }
            else
            {
                if (_vendaJaExistente)
                {
                    if ((_pcconsum.Usanumcarvendabalcao ?? "N").ToUpper().Equals("S"))
                    {
                        movSaida.Numcar = _numcar;
                    }

                    if (_pedidoExistente != null && _pedidoExistente.Origemped != null)
                    {
                        if (_pedidoExistente.Origemped.Equals("T"))
                        {
                            movSaida.Numcar = _numcar;
                        }
                    }
                }
            }

            // Any Numcar still null becomes 0, so the inserted row never carries a null load
            // number.
            if (!movSaida.Numcar.HasValue)
            {
                movSaida.Numcar = 0;
            }
            #endregion

            logFat.Adicionar("INICIO - INSERIR MOV FILIAL RETIRA");
            this.Persistencia.Persistir(TipoPersistencia.Inserir, movSaida);
            logFat.Adicionar("FIM    - INSERIR MOV FILIAL RETIRA");

            var pkgMovEstoqueSaida = new PKG_ESTOQUE.VENDAS_SAIDA();
            // The procedure's existence is checked only after the row is inserted, so a missing
            // package throws with the exit row already persisted in this session.
            if (!this.Persistencia.ProcedureValidaExiste(pkgMovEstoqueSaida))
            {
                throw new System.Exception("PACKAGE DE MOVIMENTAÇÃO DE ESTOQUE INVÁLIDA PKG_ESTOQUE.VENDAS_SAIDA");
            }
            logFat.Adicionar("INICIO - Movimentação PKG_VENDAS_SAIDA Filial Retira");
            // The procedure is keyed by the exit row's transaction number, with null sent as 0.
            pkgMovEstoqueSaida.pnNUMTRANSACAO = movSaida.Numtransvenda ?? 0;
            pkgMovEstoqueSaida.psECANCELAMENTO = "N";
            this.Persistencia.ExecutarProcedure(pkgMovEstoqueSaida);
            logFat.Adicionar("FIM    - Movimentação PKG_VENDAS_SAIDA Filial Retira");
            // Retorno is compared as trimmed text, and "0" is treated as no product having been
            // moved.
            if (pkgMovEstoqueSaida.Retorno.ToString().Trim() == "0")
            {
                throw new Exception("Erro desconhecido ao realizar a baixa de estoque, nenhum produto foi movimentado pela PKG_ESTOQUE.VENDAS_SAIDA\n, MOTIVO : "+pkgMovEstoqueSaida.Retorno.ToString());
            }

            logFat.Adicionar("INICIO - BuscarSimilaridade");
            movEntrada.BuscarSimilaridade(movimentacao);
            logFat.Adicionar("FIM    - BuscarSimilaridade");

            logFat.Adicionar("INICIO - Obter proximo numtransvenda");
            // The entry row takes its number from the entry numerator instead of the sale
            // numerator, and that number also becomes its Numnota.
            movEntrada.Numtransent = ObterNumeradores.ProxNumtransent(Persistencia);
            logFat.Adicionar("FIM    - Obter proximo numtransvenda");

            // Cleared so the row carries only the entry transaction number.
            movEntrada.Numtransvenda = null;
            movEntrada.Numnota = Convert.ToDecimal(movEntrada.Numtransent);

            movEntrada.Codoper = "ET";
            movEntrada.Status = "B";
            movEntrada.Qtcont = null;
            movEntrada.Punitcont = null;

            // Unlike the exit row, Codfilial is not assigned here; only the pickup marker and the
            // invoice branch are set.
            movEntrada.Codfilialretira = DefinicaoPedido.Pedido.Codfilial;
            movEntrada.Codfilialnf = movimentacao.Codfilial;

            movEntrada.Numtransitem = Persistencia.ObterNumeroSequencial("DFSEQ_PCMOVCOMPLE");
            movEntrada.Codfiscal = null;
            movEntrada.Codcli = filialEntrada.Codcli.GetValueOrDefault(0);
            movEntrada.Codfornec = filialSaida.Codfornec;


            #region Tratar Parametro Filial: Não Zerar Num. Carga Pedido Balcao

            // Same load-number rules as the exit row, so both halves of the movement get the same
            // Numcar. Keep the two blocks in sync when changing either.
            if (ZeraNumCar())
            {
                movEntrada.Numcar = 0;
            }
            else
            {
                if (_vendaJaExistente)
                {
                    if ((_pcconsum.Usanumcarvendabalcao ?? "N").ToUpper().Equals("S"))
                    {
                        movEntrada.Numcar = _numcar;
                    }

                    if (_pedidoExistente != null && _pedidoExistente.Origemped != null)
                    {
                        if (_pedidoExistente.Origemped.Equals("T"))
                        {
                            movEntrada.Numcar = _numcar;
                        }
                    }
                }
            }

            if (!movEntrada.Numcar.HasValue)
            {
                movEntrada.Numcar = 0;
            }

            #endregion

            logFat.Adicionar("INICIO - INSERIR MOV FILIAL RETIRA");
            this.Persistencia.Persistir(TipoPersistencia.Inserir, movEntrada);
            logFat.Adicionar("FIM    - INSERIR MOV FILIAL RETIRA");

            var pkgMovEstoqueEntrada = new PKG_ESTOQUE.VENDAS_ENTRADA();
            if (!this.Persistencia.ProcedureValidaExiste(pkgMovEstoqueEntrada))
            {
                throw new System.Exception("PACKAGE DE MOVIMENTAÇÃO DE ESTOQUE INVÁLIDA PKG_ESTOQUE.VENDAS_ENTRADA");

            }
            logFat.Adicionar("INICIO - Movimentação PKG_VENDAS_ENTRADA Filial Retira");
            // The entry procedure receives the entry transaction number, with null sent as 0.
            pkgMovEstoqueEntrada.pnNUMTRANSACAO = movEntrada.Numtransent ?? 0;
            pkgMovEstoqueEntrada.psECANCELAMENTO = "N";
            this.Persistencia.ExecutarProcedure(pkgMovEstoqueEntrada);
            logFat.Adicionar("FIM    - Movimentação PKG_VENDAS_ENTRADA Filial Retira");
            // Same "0" check as the exit side, so a failed entry throws after the exit has already
            // been moved.
            if (pkgMovEstoqueEntrada.Retorno.ToString().Trim() == "0")
            {
                throw new Exception("Erro desconhecido ao realizar a baixa de estoque, nenhum produto foi movimentado pela PKG_ESTOQUE.VENDAS_ENTRADA");
            }

            logFat.Adicionar("FIM    - GerarMovimentacaoFilialRetira PCMOVPREFAT");
        }
    }
}
