/*
 * Assigns the numbers an imported sale needs and applies its stock and status changes.
 * GerarNumeracoes takes invoice, order and transaction numbers from sequence columns on the branch
 * and user records, and writes them into the shared DefinicaoPedido. AjustarPCPEDCECF persists the
 * order header as invoiced and imported. EfetuarBaixaDeEstoque uses a shared lock so only one
 * thread moves stock at a time, and locks the PCEST rows before handing off to the two write-off
 * routines. BaixaEstoqueFrenteLoja runs a stored procedure for each movement when a branch
 * parameter enables it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using ZalteVex.Entidades.Winthor.Procedures.PKG_ESTOQUE;
using ZalteVex.Utilidades;
using ZalteVex.Entidades;
using System.Threading;
using ZalteVex.Persistencia.Oracle;

namespace ZalteVex.Integracao.Importadores
{
    public partial class ImportadorNota : ImportadorBase
    {
        /// <summary>
        /// Fills in the numbering on DefinicaoPedido.Pedido and the _numnota, _vendaJaExistente and
        /// _vendaOrcamento fields, and throws when no user matches the order.
        /// </summary>
        private void GerarNumeracoes()
        {
            // A null Controlenfeporserie counts as "N", so the branch counter supplies the invoice
            // number. When control by series is on, _numnota is left untouched here.
            if ((_filial.Controlenfeporserie ?? "N").ToUpper().Equals("N"))
            {
                _numnota = Persistencia.ObterNumeroSequencialDeTabela<PCFILIAL, decimal?>(_filial, pf => pf.Proxnumnota);
            }

            // Only the first user with the order's Codusur is used. If none is found, the else
            // branch throws before any order number is drawn.
            PCUSUARI usuario = Persistencia.CarregarLista<PCUSUARI>(new PCUSUARI(), usu => usu.Codusur == DefinicaoPedido.Pedido.Codusur).FirstOrDefault();

            if (usuario != null)
            {
                // An order that already carries a Numped keeps it, and no new number is drawn for
                // it.
                _vendaJaExistente = DefinicaoPedido.Pedido.Numped.HasValue;

                if (!_vendaJaExistente)
                {
                    var numeroPedido = Persistencia.ObterNumeroSequencialDeTabela<PCUSUARI, decimal?>(usuario, usu => usu.Proxnumped);

                    // If the freshly drawn number already exists in PCPEDC, the import stops with
                    // an error instead of reusing the number.
                    PCPEDC pedidoSelecionado = Persistencia.CarregarLista<PCPEDC>(new PCPEDC(), x => x.Numped == numeroPedido).FirstOrDefault();

                    if (pedidoSelecionado != null)
                    {
                        throw new Exception(string.Format("Já existe um pedido com o numped: {0} obtido do cadastro do Usuario: {1} **Verifique o cadastro da 517 na aba Numeradores, e ajuste o numerador Proximo número do Pedido!", numeroPedido, DefinicaoPedido.Pedido.Codusur));
                    }
                    
                    DefinicaoPedido.Pedido.Numped = numeroPedido;
                }

                // A null or zero Numorca means the sale did not come from a quote. Any other value
                // sets the quote flag.
                _vendaOrcamento = (DefinicaoPedido.Pedido.Numorca ?? 0) != 0;

                // A new transaction number is drawn on every call, for both new and existing
                // orders.
                DefinicaoPedido.Pedido.Numtransvenda = ObterNumeradores.ProxNumtransvenda(Persistencia);
            }
            else
            {
                throw new Exception("Não foi encontrado o RCA para geração do numero de pedido");
            }
        }

        /// <summary>
        /// Flags the order header as invoiced and imported, then writes it back as an update.
        /// </summary>
        private void AjustarPCPEDCECF()
        {
            logFat.Adicionar("INICIO - AjustarPCPEDCECF");

            // Both flags are set before Persistir so that the single update stores them together.
            DefinicaoPedido.Pedido.Posicao = "F";
            DefinicaoPedido.Pedido.Importado = "S";

            Persistencia.Persistir(TipoPersistencia.Alterar, DefinicaoPedido.Pedido);

            logFat.Adicionar("FIM    - AjustarPCPEDCECF");
        }


        /// <summary>
        /// Moves stock for the order's products at the current branch. The whole load, lock and
        /// write-off sequence runs inside one critical section.
        /// </summary>
        private void EfetuarBaixaDeEstoque()
        {
            //Sync
            logFatEstoque.Adicionar(" ------------------------------------------------------------- ");
            logFatEstoque.Adicionar(string.Format("THREAD ID: {0} INICIANDO/AGUARDANDO MOVIMENTAÇÃO DE ESTOQUE #### ", Thread.CurrentThread.ManagedThreadId.ToString()));
            // Threads that are waiting are logged before the lock is taken. Each later step runs
            // with _objectLock held.
            lock (_objectLock)
            {
                
                logFatEstoque.Adicionar(string.Format("THREAD {0} - TRANSAÇÃO COM O NUMERO DE SID: {1}", Thread.CurrentThread.ManagedThreadId, SID));
                logFatEstoque.Adicionar(" ");
                logFatEstoque.Adicionar(string.Format("THREAD ID: {0} INICIO - CARREGAR PRODUTOS A SEREM MOVIMENTADOS - NUMPEDECF: {1} ", Thread.CurrentThread.ManagedThreadId.ToString(), DefinicaoPedido.Pedido.Numpedecf));
                logFat.Adicionar(string.Format("THREAD ID: {0} INICIO - CARREGAR PRODUTOS A SEREM MOVIMENTADOS - NUMPEDECF: {1} ", Thread.CurrentThread.ManagedThreadId.ToString(), DefinicaoPedido.Pedido.Numpedecf));

                var codigoProdutos = ObterCodigoDosProdutos();
                var codigoProdutosAcabados = ObterCodigoDosProdutosAcabados();

                // Two PCEST sets are loaded for this branch. estExistente covers the finished
                // products, lowered by on-demand production; estNovo covers the codes the normal
                // write-off lowers (all of them when on-demand production is off).
                List<PCEST> estExistente = Persistencia.CarregarLista<PCEST>(new PCEST(), est => codigoProdutosAcabados.Contains(est.Codprod) && est.Codfilial == _filial.Codigo);
                List<PCEST> estNovo = Persistencia.CarregarLista<PCEST>(new PCEST(), est => codigoProdutos.Contains(est.Codprod) && est.Codfilial == _filial.Codigo);

                logFatEstoque.Adicionar(string.Format("THREAD ID: {0} INICIO - BLOQUEAR REGISTROS ", Thread.CurrentThread.ManagedThreadId.ToString()));
                logFat.Adicionar(string.Format("THREAD ID: {0} INICIO - BLOQUEAR REGISTROS ", Thread.CurrentThread.ManagedThreadId.ToString()));

                // Both row sets are locked before either write-off starts, so the rows stay
                // reserved while the two routines update them.
                Persistencia.BloquearRegistros<PCEST>(estExistente, true);
                Persistencia.BloquearRegistros<PCEST>(estNovo, true);

                logFatEstoque.Adicionar(string.Format("THREAD ID: {0} FIM   - BLOQUEAR REGISTROS ", Thread.CurrentThread.ManagedThreadId.ToString()));
                logFat.Adicionar(string.Format("THREAD ID: {0} FIM   - BLOQUEAR REGISTROS ", Thread.CurrentThread.ManagedThreadId.ToString()));

                // The on-demand write-off runs first, using the finished-product rows. The normal
                // write-off follows it.
                BaixarEstoqueProducaoSobDemanda(estExistente);
                BaixarEstoqueNormal();

                logFatEstoque.Adicionar(string.Format("THREAD ID: {0} FIM   - CARREGAR PRODUTOS A SEREM MOVIMENTADOS - NUMPEDECF: {1} ", Thread.CurrentThread.ManagedThreadId.ToString(), DefinicaoPedido.Pedido.Numpedecf));
                logFat.Adicionar(string.Format("THREAD ID: {0} FIM   - CARREGAR PRODUTOS A SEREM MOVIMENTADOS - NUMPEDECF: {1} ", Thread.CurrentThread.ManagedThreadId.ToString(), DefinicaoPedido.Pedido.Numpedecf));
            }

            logFatEstoque.Adicionar(string.Format("THREAD ID: {0} FINALIZANDO MOVIMENTAÇÃO DE ESTOQUE #### ", Thread.CurrentThread.ManagedThreadId.ToString()));

            logFat.Adicionar(string.Format("THREAD ID: {0} FINALIZANDO MOVIMENTAÇÃO DE ESTOQUE #### ", Thread.CurrentThread.ManagedThreadId.ToString()));
        }

        /// <summary>
        /// Sends each order movement to the FRENTELOJA_ATUALIZAR_PCEST procedure.
        /// </summary>
        private void BaixaEstoqueFrenteLoja()
        {
            // When the branch parameter is off, no procedure runs.
            if (ObterParametroPorFilial("BAIXAESTQTFRENTELOJA"))
            {
                // The procedure is called once per movement, so a product that appears in several
                // movements is updated several times.
                foreach (PCMOVPREFAT mov in _movimentacoes)
                {
                    FRENTELOJA_ATUALIZAR_PCEST frenteLoja = new FRENTELOJA_ATUALIZAR_PCEST();

                    frenteLoja.pnCODPROD = mov.Codprod;
                    frenteLoja.psCODFILIAL = mov.Codfilial;
                    // A null Qtcont is sent as quantity zero.
                    frenteLoja.pnQTDE = (mov.Qtcont ?? 0); //quantidade do item no pedido
                    frenteLoja.psOPERACAO = "BF";

                    Persistencia.ExecutarProcedure(frenteLoja);
                }
            }
        }
    }
}
