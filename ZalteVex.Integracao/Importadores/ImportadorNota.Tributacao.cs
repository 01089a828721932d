/*
 * Writes the ICMS tax-base rows and the front-of-store package sales totals for an imported order,
 * working from the order's movements in _movimentacoes. GerarInformacoesDeTributacao groups the
 * movements by ICMS rate and inserts one PCNFBASEPREFAT per rate. It then folds the order's other
 * expenses (Vloutrasdesp) into the row for a rate looked up for the sale, or inserts a new row
 * when none exists. AtualizaVendaFrenteLojaPorEmbalagem runs only when a branch parameter is on,
 * adding each movement's quantity in packages to the PCABASTEMB row for its auxiliary code and
 * branch. Both methods share _pedido, _pcconsum and DefinicaoPedido.Pedido with the rest of the
 * class.
 */
using ZalteVex.Definicoes;
using ZalteVex.Entidades;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Integracao.Winthor;
using ZalteVex.Persistencia;
using ZalteVex.Utilidades;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ZalteVex.Integracao.Importadores
{
    public partial class ImportadorNota : ImportadorBase
    {
        private void GerarInformacoesDeTributacao()
        {
            logFat.Adicionar("INICIO - GerarInformacoesDeTributacao");

            RegistrarLog("Gerando informacoes de tributacao (PCNFBASE)");

            // A movement with no rate lands in the rate-0 group, so each distinct rate, including
            // 0, yields exactly one inserted row.
            var grupos = _movimentacoes.GroupBy(mov => mov.Percicm.GetValueOrDefault(0)).Select(movs => movs.ToList()).ToList();

            foreach (var grupo in grupos)
            {
                var nfBase = new PCNFBASEPREFAT();
                nfBase.Aliquota = grupo.First().Percicm.GetValueOrDefault(0);
                nfBase.Numtransvenda = grupo.First().Numtransvenda;
                // The contract code comes from the consumer's client account and is 0 when that is
                // null.
                nfBase.Codcont = _pcconsum.Codcontcli.GetValueOrDefault(0);
                // Rounding is done on the group total, not per line. For example, at 18%, bases
                // 10×3 and 5×4 give Vlbase 50 and Vlicms 9.00.
                nfBase.Vlbase = decimal.Round(grupo
                    .Select(mov => mov.Baseicms.GetValueOrDefault(0) * mov.Qtcont.GetValueOrDefault(0)).Sum(), 2);
                nfBase.Vlicms = decimal.Round(grupo
                        .Select(mov => mov.Baseicms.GetValueOrDefault(0) * mov.Qtcont.GetValueOrDefault(0) *
                                       (mov.Percicm.GetValueOrDefault(0) / 100)).Sum(),
                    2);

                Persistencia.Persistir(TipoPersistencia.Inserir, nfBase);
            }

            // Other expenses are taxed only when positive; zero or null skips the whole block.
            if (_pedido.Vloutrasdesp.GetValueOrDefault(0) > 0)
            {
                // Takes the first rate row for the sale transaction whose branch is null or equals
                // the order's branch.
                var aliquotas = Persistencia.CarregarListaVisao(new ConsultaAliquotaOutrasDespesasVisao(),
                        aliq => aliq.Numtransvenda == _pedido.Numtransvenda.GetValueOrDefault(0) &&
                                (aliq.Codfilialnf == null || aliq.Codfilialnf == _pedido.Codfilial))
                    .FirstOrDefault();

                // With no row or a zero rate, the expenses get no tax-base row at all.
                if (aliquotas != null && aliquotas.Aliquota > 0)
                {
                    // Finds the row inserted by the loop above for the same rate, if any movement
                    // carried that rate.
                    var nfBase =
                        Persistencia
                            .CarregarLista(new PCNFBASEPREFAT(),
                                nfbase => nfbase.Numtransvenda == _pedido.Numtransvenda &&
                                          nfbase.Aliquota == aliquotas.Aliquota)
                            .FirstOrDefault();

                    if (nfBase != null)
                    {
                        // Vlicms is recomputed from the new total base rather than added to, so it
                        // replaces the per-line sum. For example, base 50 plus expenses 10 at 18%
                        // gives 60 and 10.80.
                        nfBase.Vlbase = decimal.Round((nfBase.Vlbase + _pedido.Vloutrasdesp).GetValueOrDefault(0), 2);
                        nfBase.Vlicms = decimal.Round(nfBase.Vlbase * (aliquotas.Aliquota / 100), 2);
                        Persistencia.Persistir(TipoPersistencia.Alterar, nfBase);
                    }
                    else
                    {
                        // No movement had this rate, so the row holds only the expenses.
                        nfBase = new PCNFBASEPREFAT();
                        nfBase.Numtransvenda = _pedido.Numtransvenda.GetValueOrDefault(0);
                        nfBase.Aliquota = aliquotas.Aliquota;
                        nfBase.Codcont = _pcconsum.Codcontcli.GetValueOrDefault(0);
                        nfBase.Vlbase = decimal.Round((_pedido.Vloutrasdesp).GetValueOrDefault(0), 2);
                        nfBase.Vlicms = decimal.Round(nfBase.Vlbase * (aliquotas.Aliquota / 100), 2);
                        Persistencia.Persistir(TipoPersistencia.Inserir, nfBase);
                    }
                }
            }

            logFat.Adicionar("FIM    - GerarInformacoesDeTributacao");
        }

        private bool usaEstFrenteLojaPorEmbalagem()
        {
            // Expects a PCCAIXA row for the order's cash register and takes its branch from it.
            string codFilial =
                Persistencia.CarregarLista(new PCCAIXA(),
                    cx => cx.Numcaixa.Equals(DefinicaoPedido.Pedido.Numcaixa)).FirstOrDefault().Codfilial;
            // Name and value are matched case-insensitively through ToUpper.
            var usaEstoqueFrenteLojaPorEmbalagem =
                    Persistencia.CarregarLista(new PCPARAMFILIAL(), pcp =>
                    pcp.Nome.ToUpper().Equals("USAESTOQUELOJAPOREMBALAGEM") &&
                    pcp.Valor.ToUpper().Equals("S") &&
                    pcp.Codfilial.Equals(codFilial));

            // True when at least one enabled row exists for the branch.
            return usaEstoqueFrenteLojaPorEmbalagem.Where(pcp => pcp.Codfilial == codFilial).Count() > 0;
        }

        /// <summary>
        /// Atualiza PCABASTEMB
        /// </summary>
        private void AtualizaVendaFrenteLojaPorEmbalagem()
        {
            logFat.Adicionar("INICIO - AtualizaVendaFrenteLojaPorEmbalagem");

            RegistrarLog("Movimentar estoque de frente de loja");

            // The gate is read through ObterParametroPorFilial, not through the method above.
            if(ObterParametroPorFilial("USAESTOQUELOJAPOREMBALAGEM"))
            {
                foreach (PCMOVPREFAT item in _movimentacoes)
                {
                    // At most one totals row is used per auxiliary code and branch.
                    var pcabastemb =
                        Persistencia.CarregarLista(new PCABASTEMB(), abast => 
                                                   abast.Codauxiliar == item.Codauxiliar.GetValueOrDefault(0) &&
                                                   abast.Codfilial == DefinicaoPedido.Pedido.Codfilial)
                                                   .FirstOrDefault();


                    if (pcabastemb == null)
                    {
                        PCABASTEMB abast = new PCABASTEMB();
                        abast.Codauxiliar = item.Codauxiliar.GetValueOrDefault(0);
                        abast.Codfilial = DefinicaoPedido.Pedido.Codfilial;

                        // A null units-per-package counts as 1, so the quantity is taken as is.
                        // Zero or a negative value throws instead.
                        if (item.Qtunitemb.GetValueOrDefault(1) > 0)
                        {
                            // The count is in packages. For example, 24 units with 12 per package
                            // give 2.
                            abast.Qtvenda = item.Qtcont / item.Qtunitemb.GetValueOrDefault(1);

                            Persistencia.Persistir(TipoPersistencia.Inserir, abast);
                        }
                        else
                        {
                            throw new Exception(string.Format("Qt. Unit. Emb. deve ser maior que zero. Produto: {0} / Codauxiliar: {1} / Qtunitemb: {2}", item.Codprod, item.Codauxiliar, item.Qtunitemb.ToString()));
                        }
                    }
                    else
                    {
                        if (item.Qtunitemb.GetValueOrDefault(1) > 0)
                        {
                            // Adds to the running total, with a null total counted as 0. For
                            // example, an existing 2 plus 36 units at 12 per package gives 5.
                            pcabastemb.Qtvenda = pcabastemb.Qtvenda.GetValueOrDefault(0)
                                + (item.Qtcont / item.Qtunitemb.GetValueOrDefault(1));
                            Persistencia.Persistir(TipoPersistencia.Alterar, pcabastemb);
                        }
                        else
                        {
                            // Throwing here stops processing at this movement, so later movements
                            // are not counted.
                            throw new Exception(string.Format("Qt. Unit. Emb. deve ser maior que zero. Produto: {0} / Codauxiliar: {1} / Qtunitemb: {2}", item.Codprod, item.Codauxiliar, item.Qtunitemb.ToString()));
                        }
                    }
                }
            }

            logFat.Adicionar("FIM   - AtualizaVendaFrenteLojaPorEmbalagem");

        }
    }
}
