/*
 * Part of the invoice importer that keeps production costs and kit assembly in step with a sale,
 * working on the current branch (_filial), order and note fields. AtualizaCustoDeProducao rebuilds
 * a finished good's five cost fields in its branch PCEST row as the sum of its formula components.
 * AtualizaCustoProdutoAcabadoPCPEDI copies that row's costs onto the current order's PCPEDI items
 * for the product. Because the copy reads PCEST, items only get rebuilt costs if the rebuild runs
 * first. ProduzirCestaBasica assembles basket kits through the MONTAR_CB procedure, and small
 * helpers read available stock and load the note's installments into _parcelas.
 */
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Entidades.Winthor.Procedures;
using ZalteVex.Entidades.Winthor.Procedures.PKG_ESTOQUE;
using ZalteVex.Persistencia;
using RabbitMQ.Client;
using System;
using System.Linq;

namespace ZalteVex.Integracao.Importadores
{
    public partial class ImportadorNota : ImportadorBase
    {
        /// <summary>
        /// Writes the finished good's PCEST costs onto every PCPEDI row of the current order with
        /// this product, persisting each item separately; when the order has no such item, nothing
        /// is written.
        /// </summary>
        public void AtualizaCustoProdutoAcabadoPCPEDI(decimal codprod)
        {
            // FirstOrDefault keeps the first matching row if several are loaded, and gives null
            // when the branch has none.
            var estoqueProdAcabado = Persistencia.CarregarLista(new PCEST(), e => e.Codfilial == _filial.Codigo && e.Codprod == codprod).FirstOrDefault();
            var listaPedidoItemECF = Persistencia.CarregarLista(new PCPEDI(), i => i.Codprod == codprod && i.Numped == this.DefinicaoPedido.Pedido.Numped).ToList();
            foreach (var pedi in listaPedidoItemECF)
            {
                // Null costs, or no PCEST row in this branch, are written as zero.
                pedi.Vlcustocont = estoqueProdAcabado?.Custocont ?? 0;
                pedi.Vlcustofin = estoqueProdAcabado?.Custofin ?? 0;
                pedi.Vlcustoreal = estoqueProdAcabado?.Custoreal ?? 0;
                pedi.Vlcustorep = estoqueProdAcabado?.Custorep ?? 0;
                // LogProducao has an empty body, so these calls record nothing.
                LogProducao("AtualizaCustoProdutoAcabadoPCMOVPREFATePCPEDI -  Persistencia.Persistir(TipoPersistencia.Alterar, pedi)-  Codprod: " + codprod);
                Persistencia.Persistir(TipoPersistencia.Alterar, pedi);
            }
            LogProducao("AtualizaCustoProdutoAcabadoPCMOVPREFATePCPEDI -  Ultima Linha do Metodo -  Codprod: " + codprod);

        }

        /// <summary>
        /// Returns false without touching stock when Calculacustoentpa is set to anything other
        /// than "S" (case-insensitive) or when the product has no PCEST row; a null setting lets
        /// the calculation run. Returns true once the summed costs are saved.
        /// </summary>
        private bool AtualizaCustoDeProducao(decimal codprod)
        {
            logFat.Adicionar("INICIO - Atualiza Custo de Producao");
            try
            {
                if (_pcconsum.Calculacustoentpa != null && !_pcconsum.Calculacustoentpa.ToUpper().Equals("S"))
                    return false;

                var estoqueProdAcab = Persistencia.CarregarLista(new PCEST(), est => est.Codprod == codprod
                                                                                  && est.Codfilial == _filial.Codigo)
                                                                                  .FirstOrDefault();
                // A finished good with no PCEST row in this branch has no cost to keep.
                if (estoqueProdAcab == null)
                    return false;

                // Formula rows whose finished product is this one, each naming a component and its
                // quantity; with no rows, the costs below stay zero and are saved as zero.
                var listaFormula = Persistencia.CarregarLista(new PCFORMPROD(), form => form.Codprodacab == estoqueProdAcab.Codprod);

                // Costs are zeroed first so that the saved values are only the formula total;
                // without this the sum would be added to the old cost.
                estoqueProdAcab.Custofin = 0;
                estoqueProdAcab.Custoreal = 0;
                estoqueProdAcab.Custoultent = 0;
                estoqueProdAcab.Custocont = 0;
                estoqueProdAcab.Custorep = 0;

                foreach (var produto in listaFormula)
                {
                    // Component stock is looked up in the same branch as the finished good.
                    var estoqueProdMp = Persistencia.CarregarLista<PCEST>(new PCEST(), est => est.Codprod == produto.Codprodmp
                                                                                     && est.Codfilial == _filial.Codigo)
                                                                                     .FirstOrDefault();

                    // Each component adds its unit cost times its quantity in the formula, a null
                    // cost or a missing PCEST row counting as zero. Example: components costing
                    // 2.50 x 4 and 1.20 x 2 give 12.40.
                    estoqueProdAcab.Custofin += (estoqueProdMp?.Custofin ?? 0) * produto.Qtprodmp;
                    estoqueProdAcab.Custoreal += (estoqueProdMp?.Custoreal ?? 0) * produto.Qtprodmp;
                    estoqueProdAcab.Custoultent += (estoqueProdMp?.Custoultent ?? 0) * produto.Qtprodmp;
                    estoqueProdAcab.Custocont += (estoqueProdMp?.Custocont ?? 0) * produto.Qtprodmp;
                    estoqueProdAcab.Custorep += (estoqueProdMp?.Custorep ?? 0) * produto.Qtprodmp;
                }

                // The row is saved even when the formula was empty, overwriting earlier costs with
                // zero.
                Persistencia.Persistir(TipoPersistencia.Alterar, estoqueProdAcab);

                logFat.Adicionar(string.Format("INICIO - Custo do produto : {0} Alterado, Custofin: {1} CustoReal: {2}, Custoultent: {3}, Custocont: {4} , Custorep: {5}",
                                                 estoqueProdAcab.Codprod, estoqueProdAcab.Custofin, estoqueProdAcab.Custoreal,
                                                    estoqueProdAcab.Custoultent, estoqueProdAcab.Custocont, estoqueProdAcab.Custorep));
                logFat.Adicionar("FIM    - Atualiza Custo de Producao");


            }
            catch (Exception)
            {
                // Any failure surfaces as this generic message and the original exception is not
                // kept.
                throw new Exception("Falha ao Atualizar o Custo de Produção.");
            }

            return true;
        }
        /// <summary>
        /// Runs only when the branch parameter FIL_MONTARKITAUTOMATICAMENTE is on. For each basket
        /// product code not yet produced for this order, it sums the quantity sold in the note's
        /// movements and asks MONTAR_CB to assemble that many kits.
        /// </summary>
        private void ProduzirCestaBasica()
        {
            logFat.Adicionar("INICIO - ProduzirCestaBasica");
            if (ObterParametroPorFilial("FIL_MONTARKITAUTOMATICAMENTE"))
            {
                logFat.Adicionar("INICIO - ObterCodigoDosProdutosCestaBasica");
                var codigoDosProdutosCestaBasica = ObterCodigoDosProdutosCestaBasica();
                logFat.Adicionar("FIM    - ObterCodigoDosProdutosCestaBasica");
                if (codigoDosProdutosCestaBasica.Count > 0)
                {
                    foreach (var codCesta in codigoDosProdutosCestaBasica)
                    {
                        logFat.Adicionar("INICIO - Cesta basica já foi produzida ?");
                        var cestaJaFoiProduzida = CestaBasicaJaFoiProduzida(_pedido.Numped, codCesta);
                        logFat.Adicionar(string.Format("FIM    - Cesta basica já foi produzida {0}", cestaJaFoiProduzida.ToString()));
                        if (!cestaJaFoiProduzida)
                        {
                            // Example: two movements of the basket with Qt 3 and 2 send PQT 5 to
                            // the procedure.
                            var quantidadeDaCestaBasicaNaVenda = (from mov in _movimentacoes
                                                                  where mov.Codprod == codCesta
                                                                  select mov.Qt).Sum() ?? 0;

                            var montarCesta = new MONTAR_CB();
                            // The kit is assembled only if both the function and the procedure
                            // exist in the database; otherwise this basket is skipped without
                            // error.
                            if (Persistencia.FuncaoValidaExiste(montarCesta) && Persistencia.ProcedureValidaExiste(montarCesta))
                            {
                                montarCesta.PCODFILIAL = _nota.Codfilial;
                                montarCesta.PCODFILIALNF = _nota.Codfilial;
                                montarCesta.PCODFILIALRETIRA = _nota.Codfilial;
                                montarCesta.PCODPROD = codCesta;
                                montarCesta.PORIGEMPED = "A";
                                montarCesta.PQT = quantidadeDaCestaBasicaNaVenda;
                                Persistencia.ExecutarProcedure(montarCesta);
                                // Any message other than empty or "OK" aborts with that message,
                                // and later baskets in the loop are not assembled.
                                if (!String.IsNullOrEmpty(montarCesta.PMSG) && montarCesta.PMSG != "OK")
                                {
                                    throw new Exception(string.Format("ERRO AO MONTAR CESTA BASICA: {0}", montarCesta.PMSG));
                                }
                            }
                        }
                    }
                }
            }
            logFat.Adicionar("FIM    - ProduzirCestaBasica");
        }

        public void LogProducao(string texto)
        {
        }

        /// <summary>
        /// Asks ESTOQUE_DISPONIVEL for the product in the order's branch with process "V" and
        /// returns the procedure's Retorno as the available quantity.
        /// </summary>
        private decimal ObterEstoqueDisponivel(decimal Codprod)
        {
            var estoqueDisponivel = new ESTOQUE_DISPONIVEL();
            estoqueDisponivel.pnCODPROD = Codprod;
            estoqueDisponivel.psCODFILIAL = DefinicaoPedido.Pedido.Codfilial;
            estoqueDisponivel.psPROCESSO = "V";
            Persistencia.ExecutarProcedure(estoqueDisponivel);
            return estoqueDisponivel.Retorno;
        }

        /// <summary>
        /// Loads the installment rows sharing the note's Numtransvenda into _parcelas; any failure
        /// is replaced by a generic message and the original exception is dropped.
        /// </summary>
        private void GetParcelas()
        {
            try
            {
                logFat.Adicionar("INICIO - GetParcelas");
                _parcelas = Persistencia.CarregarLista(new PCPRESTPREFAT(), prest => prest.Numtransvenda == _nota.Numtransvenda);
                logFat.Adicionar("FIM    - GetParcelas");
            }
            catch
            {
                throw new Exception("Erro ao buscar parcelas");
            }
        }
    }
}
