/*
 * Checks formula raw materials against available stock, and folds the quantities, sale values and
 * costs of pre-billing movement items into a stock record's day, week and month accumulators.
 * ProdutoEhMP stops the flow with an exception at the first formula line whose "PA" product has
 * too little stock. ExecutarMovimentacaoDoEstoque changes the given PCEST object in place and
 * writes its before and after totals to both logs. The shorter overloads forward to the fuller
 * ones with fixed extra arguments.
 */
namespace ZalteVex.Integracao.Importadores
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ZalteVex.Entidades.Caixa;
    using ZalteVex.Entidades.Winthor;
    using ZalteVex.Persistencia;
    using ZalteVex.Utilidades;

    public partial class ImportadorNota : ImportadorBase
    {
        public void ProdutoEhMP(List<PCFORMPROD> listaprodutos)
        {
            foreach (PCFORMPROD item in listaprodutos)              
            {
                //Formulas de MP
                var produtoMP = Persistencia.CarregarLista<PCPRODUT>(new PCPRODUT(), prod => prod.Codprod == item.Codprodmp && prod.Tipomerc == "PA");

                // The stock check runs only when the formula's raw-material code matches a product
                // of type "PA"; other lines pass unchecked.
                if (produtoMP.ToList().Count > 0)
                {
                    decimal estoqueDisponivel = ObterEstoqueDisponivel(item.Codprodmp);

                    // For example, 3 units available against a Qtprodmp of 5 throws, which ends
                    // the loop.
                    if (estoqueDisponivel < item.Qtprodmp)
                    {
                        string mensagem = $"Produto acabado sem estoque suficiente na formulação do produto {item.Codprodacab}{Environment.NewLine}";
                        mensagem += $"A matéria prima {item.Codprodmp} precisa ter estoque suficiente para a produção do produto Acabado {item.Codprodacab}{Environment.NewLine}";
                        mensagem += $"Quantidade solicitada: {item.Qtprodmp} x Quantidade de estoque disponivel: {estoqueDisponivel}";

                        throw new Exception(string.Format(mensagem, item.Codprodacab, item.Codprodmp, item.Qtprodmp, estoqueDisponivel));
                    }
                }
            }
        }

        private void ExecutarMovimentacaoDoEstoque(PCEST estoque, IEnumerable<PCMOVPREFAT> itensMovimentados)
        {
            // Forwards with the flag set to true.
            ExecutarMovimentacaoDoEstoque(estoque, itensMovimentados, true);
        }

        private void ExecutarMovimentacaoDoEstoque(PCEST estoque, IEnumerable<PCMOVPREFAT> itensMovimentados, bool baixarEstoqueGerencial)
        {
            logFatEstoque.Adicionar($" THREAD ID: {System.Threading.Thread.CurrentThread.ManagedThreadId.ToString()} ESTOQUE ANTERIOR - PRODUTO: {estoque.Codprod}, QTVENDDIA: {estoque.Qtvenddia}, QTVENDSEMANA: {estoque.Qtvendsemana} QTVENDMES: {estoque.Qtvendmes}");

            logFat.Adicionar($" THREAD ID: {System.Threading.Thread.CurrentThread.ManagedThreadId.ToString()} ESTOQUE ANTERIOR - PRODUTO: {estoque.Codprod}, QTVENDDIA: {estoque.Qtvenddia}, QTVENDSEMANA: {estoque.Qtvendsemana} QTVENDMES: {estoque.Qtvendmes}");

            itensMovimentados.Select(prod => prod.Qtcont ?? 0).Sum();

            // A null Qt counts as zero, and an empty item list sums to 0, so the accumulators
            // below still turn nulls into 0.
            var quantidadeVendida = itensMovimentados.Select(prod => (prod.Qt ?? 0)).Sum();

            logFat.Adicionar($" THREAD ID: {System.Threading.Thread.CurrentThread.ManagedThreadId.ToString()} CODPROD: {estoque.Codprod} , QUANTIDADE VENDIDA: {quantidadeVendida}");

            logFatEstoque.Adicionar($" THREAD ID: {System.Threading.Thread.CurrentThread.ManagedThreadId.ToString()} CODPROD: {estoque.Codprod} , QUANTIDADE VENDIDA: {quantidadeVendida}");

            // For example, Qtvenddia 10 with items of Qt 2 and 3 becomes 15, and the same 5 is
            // added to the week and month totals.
            estoque.Qtvenddia = (estoque.Qtvenddia ?? 0) + quantidadeVendida;
            estoque.Qtvendsemana = (estoque.Qtvendsemana ?? 0) + quantidadeVendida;
            estoque.Qtvendmes = (estoque.Qtvendmes ?? 0) + quantidadeVendida;

            // The sale value is summed unrounded and added before rounding. With Qt 3 and Punit
            // 1.335 the value is 4.005, and a total of 10 becomes 14.005, which decimal.Round's
            // default to-even rule turns into 14.00.
            var valorVenda = itensMovimentados.Select(prod => (prod.Qt ?? 0) * (prod.Punit ?? 0)).Sum();

            estoque.Vlvenddia = (estoque.Vlvenddia ?? 0) + valorVenda;
            estoque.Vlvendmes = (estoque.Vlvendmes ?? 0) + valorVenda;
            estoque.Vlvenddiareal = (estoque.Vlvenddiareal ?? 0) + valorVenda;
            estoque.Vlvendmesreal = (estoque.Vlvendmesreal ?? 0) + valorVenda;

            // Rounding happens after the addition, so a stored total never keeps more than two
            // decimals.
            estoque.Vlvenddia = decimal.Round((estoque.Vlvenddia ?? 0), 2);
            estoque.Vlvendmes = decimal.Round((estoque.Vlvendmes ?? 0), 2);
            estoque.Vlvenddiareal = decimal.Round((estoque.Vlvenddiareal ?? 0), 2);
            estoque.Vlvendmesreal = decimal.Round((estoque.Vlvendmesreal ?? 0), 2);

            var valorCustoReal = itensMovimentados.Select(prod => (prod.Qt ?? 0) * (prod.Custoreal ?? 0)).Sum();
            // Unlike the sale value, the real cost is rounded before it is added, and again after.
            valorCustoReal = decimal.Round(valorCustoReal, 2);

            estoque.Vlcustodiareal = (estoque.Vlcustodiareal ?? 0) + valorCustoReal;
            estoque.Vlcustomesreal = (estoque.Vlcustomesreal ?? 0) + valorCustoReal;

            estoque.Vlcustodiareal = decimal.Round((estoque.Vlcustodiareal ?? 0), 2);
            estoque.Vlcustomesreal = decimal.Round((estoque.Vlcustomesreal ?? 0), 2);

            var valorCustoFin = itensMovimentados.Select(prod => (prod.Qt ?? 0) * (prod.Custofin ?? 0)).Sum();
            // The financial cost follows the same round, add, round order as the real cost.
            valorCustoFin = decimal.Round(valorCustoFin, 2);

            estoque.Vlcustodiafin = (estoque.Vlcustodiafin ?? 0) + valorCustoFin;
            estoque.Vlcustomesfin = (estoque.Vlcustomesfin ?? 0) + valorCustoFin;

            estoque.Vlcustodiafin = decimal.Round((estoque.Vlcustodiafin ?? 0), 2);
            estoque.Vlcustomesfin = decimal.Round((estoque.Vlcustomesfin ?? 0), 2);
            // Only the date part of the processing time is stored as the last exit date.
            estoque.Dtultsaida = _dataProcessamento.Date;
            // The signature is built from the text of Qtestger alone, which this method does not
            // change.
            estoque.Assinatura = HashMD5.ObterHashDoTexto(estoque.Qtestger.ToString());

            logFatEstoque.Adicionar($" THREAD ID: {System.Threading.Thread.CurrentThread.ManagedThreadId.ToString()} ESTOQUE ATUALIZADO - PRODUTO: {estoque.Codprod}, QTVENDDIA: {estoque.Qtvenddia}, QTVENDSEMANA: {estoque.Qtvendsemana} QTVENDMES: {estoque.Qtvendmes}");
            logFat.Adicionar($" THREAD ID: {System.Threading.Thread.CurrentThread.ManagedThreadId.ToString()} ESTOQUE ATUALIZADO - PRODUTO: {estoque.Codprod}, QTVENDDIA: {estoque.Qtvenddia}, QTVENDSEMANA: {estoque.Qtvendsemana} QTVENDMES: {estoque.Qtvendmes}");
        }

        private void GerarPCMOVPREFATProducaoMovimentandoEstoque(List<PCFORMPROD> formulaPai, decimal? qtProduzir)
        {
            // The out call assigns this variable, so the empty list made here is replaced and the
            // result is not used.
            var baixaEncadeadaCC = new List<PCMOV>();
            GerarPCMOVPREFATProducaoMovimentandoEstoque(formulaPai, qtProduzir, out baixaEncadeadaCC);
        }
    }
}
