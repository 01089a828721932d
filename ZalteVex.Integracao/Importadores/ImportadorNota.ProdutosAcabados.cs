/*
 * Turns imported order items into invoice-side records. It writes each item's PCMOVCOMPLEPREFAT
 * complement row, using IPI tax codes returned by the FISCAL.GET_DADOS_TRIBUTACAO_IPI procedure.
 * It also splits the product codes in _movimentacoes by Tipomerc and consumes stock for finished
 * products. BaixarEstoqueProdutosAcabados compares the requested quantity with available stock and
 * produces only the shortfall. For that it recurses into each raw material of the product's
 * formula before writing the production movement and updating costs, so lower formula levels are
 * handled before the parent.
 */
using ZalteVex.Definicoes;
using ZalteVex.Entidades;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Entidades.Winthor.Procedures;
using ZalteVex.Entidades.Winthor.Procedures.FISCAL;
using ZalteVex.Persistencia;
using ZalteVex.Utilidades;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ZalteVex.Integracao.Importadores
{
    public partial class ImportadorNota : ImportadorBase
    {
        /// <summary>
        /// Fills the complement from the item's movement and product and inserts it; the caller
        /// supplies an empty complement and the two tax totals.
        /// </summary>
        private void GerarComplementoDoItem(PCMOVCOMPLEPREFAT complemento, PCMOVPREFAT movimentacao, PCPRODUT produto, decimal? vlitemtributos, decimal? vlitemtributosest)
        {
            logFat.Adicionar("INICIO - GerarComplementoDoItem");
            complemento.Numtransitem = movimentacao.Numtransitem;
            complemento.Extipi = produto.Extipi;
            complemento.Dtregistro = Persistencia.UltimaDataHora;
            // Percicm is a percentage, so a base of 100 with Percicm 18 gives Vlicms 18.
            complemento.Vlicms = movimentacao.Baseicms * (movimentacao.Percicm / 100);
            complemento.Vlitemtributos = vlitemtributos;
            complemento.Vlitemtributosest = vlitemtributosest;
            string enquadramento = "";
            // A movement without a client is looked up as client 1. enquadramento goes in empty
            // and comes back holding the procedure's output code.
            complemento.Codsittribipi = ObterTributacaoIPI(movimentacao.Codcli ?? 1, movimentacao.Codprod, movimentacao.Codfilial, movimentacao.Dtmov, ref enquadramento);
            complemento.Codenqipi = enquadramento;

            // A zero or negative origin sequence is stored as null rather than as a number.
            if (complemento.Numseqorig != null && complemento.Numseqorig <= 0)
                complemento.Numseqorig = null;

            Persistencia.Persistir(TipoPersistencia.Inserir, complemento);
            logFat.Adicionar(
                string.Format(
                    "OS DADOS DA PCMOVCOMPLEPREFAT FOI PERSISTIDO ? {0} , Numtransvenda {1}",
                    complemento != null,
                    complemento.Numtransitem.ToString()));
            logFat.Adicionar("FIM   - GerarComplementoDoItem");
        }

        /// <summary>
        /// Returns the outgoing IPI CST and, through enquadramento, the outgoing enquadramento
        /// code.
        /// </summary>
        private decimal ObterTributacaoIPI(decimal codcli, decimal codprod, string codfilial, DateTime data, ref string enquadramento)
        {
            logFat.Adicionar("INICIO - ObterTributacaoIPI");
            GET_DADOS_TRIBUTACAO_IPI proc = new GET_DADOS_TRIBUTACAO_IPI();
            proc.P_CODCLI = codcli;
            proc.P_CODPROD = codprod;
            proc.P_CODFILIAL = codfilial;
            proc.P_DATAOPERACAO = data;
            proc.P_CODENQENTRADA = enquadramento;

            try
            {
                // The procedure runs only if it exists in the database. Any exception is logged
                // and swallowed, so the output fields below are read whether or not it ran.
                if (Persistencia.ProcedureValidaExiste(proc))
                    Persistencia.ExecutarProcedure(proc);
            }
            catch (Exception e)
            {
                RegistrarLog("ERRO => [" + DateTime.Now.ToString("dd/MM/yyyy") + "] " + "Erro ao executar a sobrecarga da função FISCAL.GET_DADOS_TRIBUTACAO_IPI." + Environment.NewLine + e.Message);
            }

            enquadramento = proc.P_CODENQSAIDA;

            logFat.Adicionar("FIM   - ObterTributacaoIPI");
            return proc.P_CST_SAIDA;
        }

        private decimal[] ObterCodigoDosProdutos()
        {
            logFat.Adicionar("INICIO - ObterCodigoDosProdutos");
            var produtos = _movimentacoes.Where(prod => prod.Tipomerc != "PA").Select(prod => prod.Codprod).Distinct().ToArray();
            // With USAPRODUCAOSOBDEMANDA on, the result excludes PA and SA items, which
            // ObterCodigoDosProdutosAcabados returns instead. With it off, every product is
            // returned, finished ones included.
            if (ObterParametroPorFilial("USAPRODUCAOSOBDEMANDA"))
            {
                produtos = _movimentacoes.Where(prod => prod.Tipomerc != "PA" && prod.Tipomerc != "SA").Select(prod => prod.Codprod).Distinct().ToArray();
            }
            else
            {
                produtos = _movimentacoes.Select(prod => prod.Codprod).Distinct().ToArray();
            }
            logFat.Adicionar("FIM   - ObterCodigoDosProdutos");
            return produtos;
        }

        private decimal[] ObterCodigoDosProdutosAcabados()
        {
            logFat.Adicionar("INICIO - ObterCodigoDosProdutosAcabados");
            // PA and SA are both treated as finished products here, matching ProdutoEhAcabado.
            var produtos = _movimentacoes.Where(prod => prod.Tipomerc == "PA" || prod.Tipomerc == "SA").Select(prod => prod.Codprod).Distinct().ToArray();
            logFat.Adicionar("FIM    - ObterCodigoDosProdutosAcabados");
            return produtos;
        }

        private List<decimal> ObterCodigoDosProdutosCestaBasica()
        {
            // CB items are collected separately as basic-basket products.
            return _movimentacoes.Where(prod => prod.Tipomerc == "CB").Select(prod => prod.Codprod).Distinct().ToList();
        }

        /// <summary>
        /// True only when the order exists with an Origemped other than "A" and also has an item
        /// for this product.
        /// </summary>
        private bool CestaBasicaJaFoiProduzida(decimal numped, decimal? codprod)
        {
            var quantidadePedidos = Persistencia.ContarRegistros<PCPEDC>(pcpedc => pcpedc.Numped == numped && pcpedc.Origemped != "A");
            var quantidadeItens = Persistencia.ContarRegistros<PCPEDI>(pcpedi => pcpedi.Numped == numped && pcpedi.Codprod == codprod);
            return quantidadeItens > 0 && quantidadePedidos > 0;
        }

        public bool ProdutoEhAcabado(decimal codprod)
        {
            logFat.Adicionar("INICIO - ProdutoEhAcabado");

            // A product counts as finished only if some formula row names it as the finished
            // product and its registration has Tipomerc PA or SA; either check alone is not
            // enough.
            var formularios = Persistencia.CarregarLista(new PCFORMPROD(), f => f.Codprodacab == codprod).ToList();
            var produto = Persistencia.CarregarLista(new PCPRODUT(), prod => prod.Codprod == codprod && (prod.Tipomerc == "PA" || prod.Tipomerc == "SA")).ToList();

            logFat.Adicionar("FIM   - ProdutoEhAcabado");
            return formularios.Count > 0 && produto.Count > 0;
        }

        /// <summary>
        /// Recursive: a raw material that is itself a finished product with a formula is produced
        /// in turn before its parent's movement is written.
        /// </summary>
        public void BaixarEstoqueProdutosAcabados(decimal codprod, List<PCFORMPROD> formulaPai, decimal quantidadeSolicitada)
        {
            logFatEstoque.Adicionar(string.Format(" THREAD ID: {0} INICIO - BAIXAR ESTOQUE PRODUTOS ACABADOS", Thread.CurrentThread.ManagedThreadId.ToString()));
            logFat.Adicionar(string.Format(" THREAD ID: {0} INICIO - BAIXAR ESTOQUE PRODUTOS ACABADOS", Thread.CurrentThread.ManagedThreadId.ToString()));
            logFatEstoque.Adicionar(string.Format(" THREAD ID: {0} INICIO - OBTER ESTOQUE DISPONIVEL", Thread.CurrentThread.ManagedThreadId.ToString()));
            logFat.Adicionar(string.Format(" THREAD ID: {0} INICIO - OBTER ESTOQUE DISPONIVEL", Thread.CurrentThread.ManagedThreadId.ToString()));

            // Only the shortfall is produced. A request of 10 with 4 available gives 6. With
            // available stock of 10 or more the result is zero or negative and nothing is
            // produced.
            decimal quantidadeProduzir = quantidadeSolicitada - ObterEstoqueDisponivel(codprod);

            logFatEstoque.Adicionar(string.Format(" THREAD ID: {0} FIM   - QUANTIDADE PRODUZIR: {1} QUANTIDADE SOLICITADA: {2}", Thread.CurrentThread.ManagedThreadId.ToString(), quantidadeProduzir.ToString(), quantidadeSolicitada.ToString()));
            logFat.Adicionar(string.Format(" THREAD ID: {0} FIM   - QUANTIDADE PRODUZIR: {1} QUANTIDADE SOLICITADA: {2}", Thread.CurrentThread.ManagedThreadId.ToString(), quantidadeProduzir.ToString(), quantidadeSolicitada.ToString()));
            if (ProdutoEhAcabado(codprod))
            {
                if (quantidadeProduzir > 0)
                {
                    var formulaFilho = Persistencia.CarregarLista(new PCFORMPROD(), p => p.Codprodacab == codprod).ToList();
                    if (formulaFilho.Count() > 0)
                    {
                        // A material with zero quantity would ask its children for zero units, so
                        // the formula is rejected before any stock moves.
                        if (formulaFilho.Where(p => p.Qtprodmp == 0).Count() > 0)
                            throw new Exception(string.Format("O produto {0} possui formula, e em sua formula há produtos materia prima com quantidade invalida.{1} As materias primas devem ter quantidade(qtprodmp) maior do que zero. verifique o cadastro da formula.{2}", formulaFilho.Where(p => p.Qtprodmp == 0).FirstOrDefault().Codprodacab, Environment.NewLine, Environment.NewLine));

                        // This checks only rows where a product lists itself as its own material,
                        // which would otherwise recurse without end.
                        if (formulaFilho.Where(p => p.Codprodacab == p.Codprodmp).Count() > 0)
                        {
                            var prodacab = formulaFilho.Where(p => p.Codprodacab == p.Codprodmp).FirstOrDefault().Codprodacab;
                            throw new Exception(string.Format("Formula de produto acabado incorreta, não é possível realizar a produção de um produto que contenha ele mesmo como matéria prima. {0} PRODUTO: {1}", Environment.NewLine, prodacab));
                        }


                        foreach (var filho in formulaFilho)
                        {
                            // Each material is requested in proportion to the shortfall. Producing
                            // 6 units with Qtprodmp 2 requests 12 units of that material, which in
                            // turn consumes its own stock or triggers its own production.
                            BaixarEstoqueProdutosAcabados(filho.Codprodmp, formulaFilho, (quantidadeProduzir * filho.Qtprodmp));
                        }

                        // This runs after every child call has returned, so materials are settled
                        // before the production movement and the cost updates for this product.
                        GerarPCMOVPREFATProducaoMovimentandoEstoque(formulaFilho, quantidadeProduzir);
                        AtualizaCustoProdutoAcabadoPCPEDI(codprod);
                        AtualizaCustoDeProducao(codprod);
                    }
                }
            }
            logFatEstoque.Adicionar(string.Format(" THREAD ID: {0} FIM   - BAIXAR ESTOQUE PRODUTOS ACABADOS", Thread.CurrentThread.ManagedThreadId.ToString()));
            logFat.Adicionar(string.Format(" THREAD ID: {0} FIM   - BAIXAR ESTOQUE PRODUTOS ACABADOS", Thread.CurrentThread.ManagedThreadId.ToString()));
        }
    }
}
