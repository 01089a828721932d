/*
 * Stock and billing follow-up steps for an imported invoice, all working on order data the class
 * already holds (DefinicaoPedido, _filial, _movimentacoes, _nota, _parcelas) and writing every
 * change through Persistencia. They create transfer rows for items picked up at another branch and
 * run the PKG_ESTOQUE.VENDAS_SAIDA stock-out procedure. They also lower components for on-demand
 * production before updating the finished products' cost and turnover, stamp each paying
 * customer's last purchase date and copy the invoice's commission percentage onto the
 * installments. Start and end markers go to logFat around most steps, so the log shows where a run
 * stopped.
 */
using ZalteVex.Definicoes;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Entidades.Winthor.Procedures.PKG_ESTOQUE;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.Comunicacao;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalteVex.Utilidades;
using System.Threading;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using Newtonsoft.Json;

namespace ZalteVex.Integracao.Importadores
{
    public partial class ImportadorNota : ImportadorBase
    {
        /// <summary>
        /// Does nothing when the UTILIZACENTRALFATURAMENTO parameter is on. Otherwise it inserts
        /// one PCTRANSFDEP row per order item whose pickup branch differs from the current branch.
        /// Any exception is written to logFat and then thrown again, so the caller still sees the
        /// failure.
        /// </summary>
        private void GerarTransferenciaFilialRetira()
        {
            try
            {
                logFat.Adicionar("INICIO - GerarTransferenciaFilialRetira");

                if (!ObterParametroBoolean("UTILIZACENTRALFATURAMENTO"))
                {
                    foreach (PCPEDIECF itemPedido in DefinicaoPedido.Itens)
                    {
                        // An item with no pickup branch counts as picked up here, so it never
                        // produces a transfer.
                        string codfilialretira = string.IsNullOrEmpty(itemPedido.Codfilialretira) ? _filial.Codigo : itemPedido.Codfilialretira;

                        if (codfilialretira != _filial.Codigo)
                        {
                            // Goods move from the pickup branch to the order's branch. The counted
                            // quantity is zero when Condvenda is 14 and equals the item quantity
                            // otherwise, e.g. Qt 5 gives Qttransfcont 0 under Condvenda 14 and 5
                            // under any other.
                            var transferencia = new PCTRANSFDEP()
                            {
                                Numtransvenda    = DefinicaoPedido.Pedido.Numtransvenda,
                                Codfilialdestino = DefinicaoPedido.Pedido.Codfilial,
                                Codfilialorigem  = itemPedido.Codfilialretira,
                                Codprod          = itemPedido.Codprod,
                                Qttransf         = itemPedido.Qt,
                                Qttransfcont     = DefinicaoPedido.Pedido.Condvenda == 14 ? 0 : itemPedido.Qt,
                                Dttransf         = DefinicaoPedido.Pedido.Data
                            };

                            logFat.Adicionar("INICIO - Aplicar numtransent da Entrada de Transferencia");
                            // Finds the ET movement for the same order, product and sequence. Only
                            // its Numtransent column is loaded, and only the first match is used.
                            var movimentacao = this.Persistencia.CarregarLista(new PCMOV(), m => new
                            {
                                Numtransent = m.Numtransent
                            },
                            m => m.Numped  == itemPedido.Numped    
                            &&   m.Codoper == "ET"                 
                            &&   m.Codprod == itemPedido.Codprod  
                            &&   m.Numseq  == itemPedido.Numseq    
                            ).FirstOrDefault();
                            
                            if(movimentacao != null)
                            {
                                // The transfer gets the entry transaction only when a positive
                                // number was found. Otherwise the row is inserted without one.
                                if(movimentacao.Numtransent > 0 && movimentacao.Numtransent != null)
                                {
                                    transferencia.Numtransent = movimentacao.Numtransent;                                 
                                }
                            }
                            logFat.Adicionar("FIM    - Aplicar numtransent da Entrada de Transferencia");

                            this.Persistencia.Persistir(TipoPersistencia.Inserir, transferencia);
                        }
                    }
                }
                logFat.Adicionar("FIM    - GerarTransferenciaFilialRetira");
            }
            catch (Exception exception)
            {
                logFat.GravarExcecao(exception);
                throw exception;
            }
        }

        /// <summary>
        /// Requires the VENDAS_SAIDA procedure to exist before calling it. It then loads the PCEST
        /// rows of the current branch for the order's products, locks them and saves each one back
        /// as an update.
        /// </summary>
        private void BaixarEstoqueNormal()
        {
            var vendas_saida = new VENDAS_SAIDA();

            if (!Persistencia.ProcedureValidaExiste(vendas_saida))
            {
                throw new Exception("PACKAGE DE MOVIMENTAÇÃO DE ESTOQUE INVÁLIDA PKG_ESTOQUE.VENDAS_SAIDA");
            }

            // A missing transaction number is sent to the procedure as 0.
            vendas_saida.pnNUMTRANSACAO = DefinicaoPedido.Pedido.Numtransvenda ?? 0;
            vendas_saida.psECANCELAMENTO = "N";

            this.Persistencia.ExecutarProcedure(vendas_saida);

            // A trimmed return of "0" means no product moved, and it aborts the import. Any other
            // return value lets the step continue.
            if ((vendas_saida.Retorno.ToString()).Trim() == "0")
            {
                throw new Exception("Erro desconhecido ao realizar a baixa de estoque, nenhum produto foi movimentado pela PKG_ESTOQUE.VENDAS_SAIDA\n, MOTIVO : " + vendas_saida.Retorno.ToString());
            }


            RegistrarLog("Iniciando baixa de estoque");

            var codigoProdutos = ObterCodigoDosProdutos();

            var estoques = Persistencia.CarregarLista(new PCEST(), est => new
            {
                est.Codprod,
                est.Codfilial
            },
            est => est.Codfilial == _filial.Codigo
                && codigoProdutos.Contains(est.Codprod));

            Persistencia.BloquearRegistros(estoques, true);

            foreach (var estoque in estoques)
            {
                Persistencia.Persistir(TipoPersistencia.Alterar, estoque);
            }
        }

        /// <summary>
        /// Runs only when the branch parameter USAPRODUCAOSOBDEMANDA is on and at least one
        /// finished product is passed. Otherwise it just writes the start and end log lines.
        /// </summary>
        public void BaixarEstoqueProducaoSobDemanda(List<PCEST> estoquesAcabado)
        {

            logFatEstoque.Adicionar(string.Format(" THREAD ID: {0} INICIO - BAIXAR ESTOQUE PRODUCAO SOB DEMANDA", Thread.CurrentThread.ManagedThreadId.ToString()));
            logFat.Adicionar(string.Format(" THREAD ID: {0} INICIO - BAIXAR ESTOQUE PRODUCAO SOB DEMANDA", Thread.CurrentThread.ManagedThreadId.ToString()));

            if (ObterParametroPorFilial("USAPRODUCAOSOBDEMANDA") && estoquesAcabado.Count() > 0)
            {
                foreach (PCEST estoque in estoquesAcabado)
                {
                    // Adds the counted quantity of every movement of this product, with null
                    // counted as zero. For example, Qtcont values 2, null and 3 give 5. Each
                    // product starts with an empty formula list.
                    var quantidade = _movimentacoes.Where(prod => prod.Codprod == estoque.Codprod).Select(prod => prod.Qtcont ?? 0).Sum();
                    var listaFormulaProduto = new List<PCFORMPROD>();
                    BaixarEstoqueProdutosAcabados(estoque.Codprod, listaFormulaProduto, quantidade);
                }

                // Runs as a second pass, so cost and turnover are updated only after every
                // finished product has had its components lowered. The rows are read again first:
                // production has moved their stock and cost since they were loaded.
                estoquesAcabado = estoquesAcabado.Select(acabado => Persistencia.CarregarLista(new PCEST(), est => est.Codprod == acabado.Codprod && est.Codfilial == acabado.Codfilial).First()).ToList();
                foreach (PCEST estoque in estoquesAcabado)
                {
                    var movimentacoesEstoque = _movimentacoes.Where(prod => prod.Codprod == estoque.Codprod);

                    logFatEstoque.Adicionar(string.Format(" THREAD ID: {0} INICIO - ATUALIZACAO DE CUSTO E GIRO - PRODUTO: {1}", Thread.CurrentThread.ManagedThreadId.ToString(), estoque.Codprod));
                    logFat.Adicionar(string.Format(" THREAD ID: {0} INICIO - ATUALIZACAO DE CUSTO E GIRO - PRODUTO: {1}", Thread.CurrentThread.ManagedThreadId.ToString(), estoque.Codprod));
                    // Applies this product's movements to the freshly read row, then saves that
                    // row.
                    ExecutarMovimentacaoDoEstoque(estoque, movimentacoesEstoque);
                    Persistencia.Persistir(TipoPersistencia.Alterar, estoque);
                    logFatEstoque.Adicionar(string.Format(" THREAD ID: {0} FIM    - ATUALIZACAO DE CUSTO E GIRO - PRODUTO: {1}", Thread.CurrentThread.ManagedThreadId.ToString(), estoque.Codprod));
                    logFat.Adicionar(string.Format(" THREAD ID: {0} FIM    - ATUALIZACAO DE CUSTO E GIRO - PRODUTO: {1}", Thread.CurrentThread.ManagedThreadId.ToString(), estoque.Codprod));
                }
            }

            logFatEstoque.Adicionar(string.Format(" THREAD ID: {0} FIM    - BAIXAR ESTOQUE PRODUCAO SOB DEMANDA", Thread.CurrentThread.ManagedThreadId.ToString()));
            logFat.Adicionar(string.Format(" THREAD ID: {0} FIM    - BAIXAR ESTOQUE PRODUCAO SOB DEMANDA", Thread.CurrentThread.ManagedThreadId.ToString()));

        }

        /// <summary>
        /// Writes each character's UTF-16 code as lowercase hex with at least two digits and joins
        /// the results. For example, "A1" gives "4131" and an empty string gives "". Codes above
        /// 0xFF take more digits, e.g. 0x100 gives "100", so characters do not map to a fixed
        /// width.
        /// </summary>
        public static string ConverterStringParaHexadecimal(string str)
        {
            string hexadecimal = "";
            foreach (char car in str)
            {
                int cod = (int)car;
                hexadecimal += String.Format("{0:x2}", Convert.ToUInt32(cod.ToString()));
            }
            return hexadecimal;
        }

        /// <summary>
        /// Client codes 0 to 3 are skipped. A client that appears in several installments is loaded
        /// and saved once per installment. Clients that are not found are ignored.
        /// </summary>
        private void GravarDataDeUltimaCompraDoCliente()
        {
            logFat.Adicionar("INICIO - GravarDataDeUltimaCompraDoCliente");
                foreach (var prest in DefinicaoPedido.Parcelas)
                {
                    if (new decimal[] { 0, 1, 2, 3 }.Contains(prest.Codcli))
                    {
                        continue;
                    }

                    var cliente = Persistencia.CarregarLista(new PCCLIENT(), cli => cli.Dtultcomp, cli => cli.Codcli == prest.Codcli).FirstOrDefault();
                    if (cliente != null)
                    {
                        // Only the date part of the processing time is kept.
                        cliente.Dtultcomp = _dataProcessamento.Date;
                        Persistencia.Persistir(TipoPersistencia.Alterar, cliente);
                    }
                }
            logFat.Adicionar("FIM    - GravarDataDeUltimaCompraDoCliente");
        }

        /// <summary>
        /// Does nothing when there is no invoice.
        /// </summary>
        private void AtualizarComissaoParcelas()
        {
            logFat.Adicionar("INICIO - AtualizarComissaoParcelas");
            if (_nota != null)
            {
                // The percentage is commission over the invoice total. A missing total divides by
                // 1. For example, Comissao 15 over Vltotger 300 gives 5.
                var percomissao = _nota.Comissao / (_nota.Vltotger ?? 1) * 100;

                // A missing commission leaves the result null, and a result of zero or less skips
                // the update.
                if (percomissao != null && percomissao > 0)
                {
                    RegistrarLog("Atualizando comissao das parcelas");

                    foreach (var parcela in _parcelas)
                    {
                        // Every installment gets the same percentage and the order number, with 0
                        // used when the order has no number.
                        parcela.Percom = percomissao;
                        parcela.Numped = DefinicaoPedido.Pedido.Numped ?? 0;

                        Persistencia.Persistir(TipoPersistencia.Alterar, parcela);
                    }
                }
            }
            logFat.Adicionar("FIM   - AtualizarComissaoParcelas");
        }
    }
}
