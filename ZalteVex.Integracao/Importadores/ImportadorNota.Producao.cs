/*
 * Books a production run as stock movements. For each raw material in a product formula it inserts
 * an "SP" PCMOV row and calls PKG_ESTOQUE.VENDAS_SAIDA_PROD to take that material out of stock. It
 * then inserts one "EP" row for the finished product and calls VENDAS_ENTRADA_PROD to put the
 * product into stock. Every row shares one sale transaction number and one entry transaction
 * number, both drawn at the start. Costs come from PCEST, and the ICMS fiscal-book flag for each
 * raw material is resolved from different tables depending on the CON_USATRIBENTPORUF parameter.
 */
using ZalteVex.Entidades;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Entidades.Winthor.Procedures;
using ZalteVex.Entidades.Winthor.Procedures.PKG_ESTOQUE;
using ZalteVex.Persistencia;
using ZalteVex.Utilidades;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;


namespace ZalteVex.Integracao.Importadores
{
    public partial class ImportadorNota : ImportadorBase
    {
        /// <summary>
        /// formulaPai holds the formula rows of one finished product, and qtProduzir is the number
        /// of finished units, which scales every raw-material quantity. movimentacoes receives each
        /// inserted PCMOV in insertion order, with the raw materials first and the finished product
        /// last.
        /// </summary>
        private void GerarPCMOVPREFATProducaoMovimentandoEstoque(List<PCFORMPROD> formulaPai, decimal? qtProduzir, out List<PCMOV> movimentacoes)
        {
            // logFat entries come in INICIO/FIM pairs around each query and procedure call, so the
            // last INICIO without a matching FIM marks where a run stopped.
            logFat.Adicionar("INICIO - GerarPCMOVPREFATProducaoMovimentandoEstoque");
            // Both transaction numbers are drawn once, before the loop, so every raw-material row
            // and the finished-product row carry the same pair.
            decimal numTransVenda = ObterNumeradores.ProxNumtransvenda(Persistencia);
            decimal numTransEnt = ObterNumeradores.ProxNumtransent(Persistencia);

            string codfilial = DefinicaoPedido.Pedido.Codfilial;
            decimal? codfunccx = DefinicaoPedido.Pedido.Codfunccx;
            decimal? numpedecf = DefinicaoPedido.Pedido.Numpedecf;

            logFat.Adicionar("INICIO - Carregar Lista PCCAIXA");
            // Takes the first PCCAIXA row for the order's branch and register number.
            PCCAIXA pcCaixa = Persistencia.CarregarLista(new PCCAIXA(), c => c.Codfilial == codfilial && c.Numcaixa == DefinicaoPedido.Pedido.Numcaixa).FirstOrDefault();
            logFat.Adicionar("FIM   - Carregar Lista PCCAIXA");

            // numCaixa is used only in the error message below, and falls back to the order's own
            // Numcaixa when no PCCAIXA row matches.
            decimal numCaixa = pcCaixa != null ? pcCaixa.Numcaixa : DefinicaoPedido.Pedido.Numcaixa;

            movimentacoes = new List<PCMOV>();

            // A null or empty formula aborts before any PCMOV is built or written.
            if (formulaPai == null || formulaPai.Count == 0)
                throw new Exception(string.Format("Não foi possível encontrar a formula para produção: Filial {0} , Codfunccx {1}, Numpedecf {2}, Numcaixa {3}", codfilial, codfunccx, numpedecf, numCaixa));

            // Starts at 0 and is incremented before use, so the raw-material rows are numbered 1,
            // 2, 3...
            decimal? sequencia = 0;

            // Each formula row is one raw material, and it is inserted and moved out of stock
            // before the next row is read, so a failure midway leaves the earlier materials
            // already written and moved.
            foreach (PCFORMPROD formulaProduto in formulaPai)
            {
                sequencia++;
                PCMOV novaMovimentacao = new PCMOV();
                // SP marks a raw material leaving stock for production, and the finished-product
                // row below uses EP.
                novaMovimentacao.Codoper = "SP";

                logFat.Adicionar("INICIO - Carregar Lista PCEST");
                // A raw material with no PCEST row for this branch is booked without costs. The
                // filter uses _filial.Codigo, not the order's codfilial.
                PCEST pcEstFat = Persistencia.CarregarLista(new PCEST(),
                    e => new
                    {
                        e.Custofin,
                        e.Custoreal,
                        e.Custoultent,
                        e.Custocont
                    },
                    e => e.Codfilial == _filial.Codigo && e.Codprod == formulaProduto.Codprodmp)
                    .FirstOrDefault();
                logFat.Adicionar("FIM   - Carregar Lista PCEST");

                novaMovimentacao.Numseq = sequencia;
                novaMovimentacao.Custofin = pcEstFat?.Custofin;
                novaMovimentacao.Custoreal = pcEstFat?.Custoreal;
                novaMovimentacao.Custoultent = pcEstFat?.Custoultent;
                novaMovimentacao.Custocont = pcEstFat?.Custocont;
                // Punit and Punitcont are set to the final cost Custofin, and like the cost fields
                // they are null when no PCEST row was found.
                novaMovimentacao.Punit = pcEstFat?.Custofin;
                novaMovimentacao.Punitcont = pcEstFat?.Custofin;
                novaMovimentacao.Codfilial = codfilial;
                novaMovimentacao.Codfilialnf = codfilial;
                novaMovimentacao.Codprod = formulaProduto.Codprodmp;
                novaMovimentacao.Codauxiliar = formulaProduto.Codauxiliarmp;
                novaMovimentacao.Numtransvenda = numTransVenda;
                novaMovimentacao.Numtransent = numTransEnt;
                // Raw-material rows use the sale transaction number as the note number, while the
                // finished-product row uses the entry transaction number.
                novaMovimentacao.Numnota = numTransVenda;
                novaMovimentacao.Dtmov = DateTime.Now.Date;
                novaMovimentacao.Tipoitem = System.String.Empty;
                novaMovimentacao.Numped = DefinicaoPedido.Pedido.Numped;
                novaMovimentacao.Codfunclanc = Convert.ToDecimal(_nota.Codemitente);

                //ADICIONADO PARA ATENDER QUANDO HOUVER PRODUÇÃO
                PCPRODFILIAL pcProdFilial =
                Persistencia.CarregarLista(new PCPRODFILIAL(),
                    f => new
                    {
                        f.Geraicmslivrofiscal,
                        f.Controlanumserie
                    },
                    f => f.Codprod == formulaProduto.Codprodmp && f.Codfilial == codfilial)
                    .FirstOrDefault();

                // When the parameter is not P, the flag comes from the first source that has a
                // row: PCGERAICMSLIVROFISCALSAIDA, then PCPRODFILIAL, then PCTRIBUT. A found row
                // with a null flag gives S, and a missing PCTRIBUT row also gives S.
                if (ObterParametroString("CON_USATRIBENTPORUF", novaMovimentacao.Codfilial) != "P")
                {
                    logFat.Adicionar("CON_USATRIBENTPORUF != P");
                    // SVENDA_FIL_PROD ---------------------------------------------------> PCGERAICMSLIVROFISCALSAIDA -> Codprod -> Geraicmslivrofiscal
                    PCGERAICMSLIVROFISCALSAIDA pcGerIcms = Persistencia.CarregarLista(new PCGERAICMSLIVROFISCALSAIDA(),
                    g => new
                    {
                        g.Geraicmslivrofiscal
                    },
                    pfilial => pfilial.Codprod == formulaProduto.Codprodmp && pfilial.Codfilial == codfilial)
                    .FirstOrDefault();

                    // A row in PCGERAICMSLIVROFISCALSAIDA takes precedence even when its flag is
                    // null, so PCPRODFILIAL is then not looked at.
                    if (pcGerIcms != null)
                    {
                        if (pcGerIcms.Geraicmslivrofiscal == null)
                        {
                            logFat.Adicionar("PCGERAICMSLIVROFISCALSAIDA.GERAICMSLIVROFISCAL NULO > GERAICMSLIVROFISCAL = S");
                            novaMovimentacao.Geraicmslivrofiscal = "S";
                        }
                        else
                        {
                            logFat.Adicionar("PCGERAICMSLIVROFISCALSAIDA.GERAICMSLIVROFISCAL PREENCHIDO");
                            novaMovimentacao.Geraicmslivrofiscal = pcGerIcms.Geraicmslivrofiscal;
                        }
                    }
                    else if (pcProdFilial != null)
                    {
                        if (pcProdFilial.Geraicmslivrofiscal == null)
                        {
                            logFat.Adicionar("PRODFILIAL.GERAICMSLIVROFISCAL NULO > GERAICMSLIVROFISCAL = S");
                            novaMovimentacao.Geraicmslivrofiscal = "S";
                        }
                        else
                        {
                            logFat.Adicionar("PRODFILIAL.GERAICMSLIVROFISCAL PREENCHIDO");
                            novaMovimentacao.Geraicmslivrofiscal = pcProdFilial.Geraicmslivrofiscal;
                        }
                    }
                    else
                    {
                        // PCTRIBUT is reached only when neither of the two product-level tables
                        // has a row for this material and branch.
                        PCTRIBUT pcTribut =
                            Persistencia.CarregarLista(new PCTRIBUT(),
                                f => new
                                {
                                    f.Geraricmslivrofiscal
                                },
                                pTrib => pTrib.Codst == novaMovimentacao.Codst)
                                .FirstOrDefault();

                        if (pcTribut == null || pcTribut.Geraricmslivrofiscal == null)
                        {
                            logFat.Adicionar("TRIBUT.GERARICMSLIVROFISCAL NULO > GERAICMSLIVROFISCAL = S");
                            novaMovimentacao.Geraicmslivrofiscal = "S";
                        }
                        else
                        {
                            logFat.Adicionar("TRIBUT.GERARICMSLIVROFISCAL PREENCHIDO");
                            novaMovimentacao.Geraicmslivrofiscal = pcTribut.Geraricmslivrofiscal;
                        }
                    }
                }
                else if (ObterParametroString("CON_USATRIBENTPORUF", novaMovimentacao.Codfilial) == "P")
                {
                    // With the parameter set to P, only PCTRIBUT is read and the default becomes
                    // N, so a missing row, a null flag or N all yield N, and any other value is
                    // copied as is.
                    logFat.Adicionar("INICIO - CarregarLista PCTRIBUT");
                    PCTRIBUT pcTribut =
                        Persistencia.CarregarLista(new PCTRIBUT(),
                            f => new
                            {
                                f.Geraricmslivrofiscal
                            },
                            pTrib => pTrib.Codst == novaMovimentacao.Codst)
                            .FirstOrDefault();
                    logFat.Adicionar("FIM    - CarregarLista PCTRIBUT");

                    if (pcTribut == null || pcTribut.Geraricmslivrofiscal == null || pcTribut.Geraricmslivrofiscal == "N")
                    {
                        novaMovimentacao.Geraicmslivrofiscal = "N";
                    }
                    else
                    {
                        novaMovimentacao.Geraicmslivrofiscal = pcTribut.Geraricmslivrofiscal;
                    }
                }

                // The needed amount is the per-unit formula amount times the units produced, for
                // example 0.25 × 40 = 10. If either value is null, the lifted decimal
                // multiplication makes Qt null.
                novaMovimentacao.Qt = formulaProduto.Qtprodmp * qtProduzir;
                novaMovimentacao.Qtcont = novaMovimentacao.Qt;
                novaMovimentacao.Codfiscal = null;
                novaMovimentacao.Status = "AB";
                novaMovimentacao.Movestoquecontabil = "S";
                novaMovimentacao.Movestoquegerencial = "S";

                logFat.Adicionar("INICIO - Consultar DFSEQ_PCMOVCOMPLE");
                // Each row draws its own Numtransitem from DFSEQ_PCMOVCOMPLE, unlike the shared
                // transaction numbers.
                novaMovimentacao.Numtransitem = Persistencia.ObterNumeroSequencial("DFSEQ_PCMOVCOMPLE");
                logFat.Adicionar("FIM   - Consultar DFSEQ_PCMOVCOMPLE");

                movimentacoes.Add(novaMovimentacao);

                // The insert comes before the procedure call, which receives only the transaction
                // number, the cancellation flag and the product code, not the row itself.
                Persistencia.Persistir(TipoPersistencia.Inserir, novaMovimentacao);

                var procedureMovEstoque = new VENDAS_SAIDA_PROD();

                // The check runs after this row's insert on every iteration, so a missing package
                // throws with this row and all earlier rows already written through Persistencia.
                if (!Persistencia.ProcedureValidaExiste(procedureMovEstoque))
                {
                    throw new Exception("PACKAGE DE MOVIMENTAÇÃO DE ESTOQUE INVÁLIDA PKG_ESTOQUE.VENDAS_SAIDA_PROD");
                }

                // The ?? 0 fallback never applies here, because Numtransvenda was just set from
                // the non-null numTransVenda.
                procedureMovEstoque.pnNUMTRANSACAO = novaMovimentacao.Numtransvenda ?? 0;
                // N flags this as a regular movement rather than a cancellation.
                procedureMovEstoque.psECANCELAMENTO = "N";
                procedureMovEstoque.pnCODPROD = novaMovimentacao.Codprod;
                Persistencia.ExecutarProcedure(procedureMovEstoque);
            }

            // formulaPai is known to be non-empty at this point, so this block always runs, and
            // the finished-product row always comes last.
            if (formulaPai.Count > 0 || formulaPai != null)
            {
                PCMOV novaMovimentacao = new PCMOV();
                novaMovimentacao.Codoper = "EP"; //PRODUÇÃO DE ACORDO COM WINTHOR A SAÍDA E ENTRADA DE PRODUÇÃO TEM ESSE CODIGO
                // Numseq is fixed at 1, so this row repeats the first raw-material row's sequence
                // number under a different Codoper.
                novaMovimentacao.Numseq = 1;
                novaMovimentacao.Codfilial = codfilial;
                novaMovimentacao.Codfilialnf = codfilial;


                // The finished product comes from the first formula row, so every row in
                // formulaPai is assumed to share the same Codprodacab. Without a PCEST row for
                // this branch it is booked without costs.
                var queryPCEST = Persistencia.CarregarLista(new PCEST(), e => e.Codfilial == _filial.Codigo && e.Codprod == formulaPai[0].Codprodacab);
                // PCEST is loaded here with all columns, whereas the raw-material lookup selects
                // only the four cost fields.
                PCEST pcEstPai = queryPCEST.FirstOrDefault();

                novaMovimentacao.Punit = pcEstPai?.Custofin;
                novaMovimentacao.Punitcont = pcEstPai?.Custofin;
                novaMovimentacao.Custofin = pcEstPai?.Custofin;
                novaMovimentacao.Custoreal = pcEstPai?.Custoreal;
                novaMovimentacao.Custoultent = pcEstPai?.Custoultent;
                novaMovimentacao.Custocont = pcEstPai?.Custocont;
                novaMovimentacao.Codprod = formulaPai[0].Codprodacab;
                // Codauxiliar is taken from the _movimentacoes field, not from the rows built in
                // this method, using its first non-null Codauxiliar, or null when none has one.
                novaMovimentacao.Codauxiliar = _movimentacoes.Where(p => p.Codauxiliar != null)
                                                .Select(p => p.Codauxiliar).FirstOrDefault();
                novaMovimentacao.Numtransvenda = numTransVenda;
                novaMovimentacao.Numtransent = numTransEnt;
                novaMovimentacao.Numnota = numTransEnt;
                novaMovimentacao.Dtmov = DateTime.Now.Date;
                novaMovimentacao.Tipoitem = string.Empty;
                novaMovimentacao.Numped = DefinicaoPedido.Pedido.Numped;
                novaMovimentacao.Codfunclanc = Convert.ToDecimal(_nota.Codemitente);

                logFat.Adicionar("INICIO - CARREGAR LISTA PCPRODFILIAL");
                var query = Persistencia.CarregarLista(new PCPRODFILIAL(), f =>
                    f.Codprod == novaMovimentacao.Codprod &&
                    f.Codfilial == codfilial);

                PCPRODFILIAL pcProdFilial = query.FirstOrDefault();
                logFat.Adicionar("FIM    - CARREGAR LISTA PCPRODFILIAL");

                // The finished product's flag is always N, whatever CON_USATRIBENTPORUF holds.
                novaMovimentacao.Geraicmslivrofiscal = "N";

                // The finished quantity is qtProduzir itself, with no formula scaling, and Qt and
                // Qtcont get the same value.
                novaMovimentacao.Qt = novaMovimentacao.Qtcont = qtProduzir;
                novaMovimentacao.Codfiscal = null;
                novaMovimentacao.Status = "AB";
                novaMovimentacao.Movestoquecontabil = "S";
                novaMovimentacao.Movestoquegerencial = "S";
                logFat.Adicionar("INICIO - Consultar DFSEQ_PCMOVCOMPLE");
                // Drawing from the same sequence as the loop gives this row a Numtransitem
                // distinct from every raw-material row.
                novaMovimentacao.Numtransitem = Persistencia.ObterNumeroSequencial("DFSEQ_PCMOVCOMPLE");
                logFat.Adicionar("FIM    - Consultar DFSEQ_PCMOVCOMPLE");

                movimentacoes.Add(novaMovimentacao);
                Persistencia.Persistir(TipoPersistencia.Inserir, novaMovimentacao);

                var procedureMovEstoque = new VENDAS_ENTRADA_PROD();

                // Unlike the loop, this check can fail only once, after all raw materials were
                // already moved out and this row was inserted.
                if (!Persistencia.ProcedureValidaExiste(procedureMovEstoque))
                    throw new Exception("PACKAGE DE MOVIMENTAÇÃO DE ESTOQUE INVÁLIDA PKG_ESTOQUE.VENDAS_ENTRADA_PROD");

                logFat.Adicionar("INICIO - PKG_ESTOQUE.VENDAS_ENTRADA_PROD");
                // The entry procedure is given the entry transaction number, while the exit calls
                // in the loop used the sale transaction number.
                procedureMovEstoque.pnNUMTRANSACAO = novaMovimentacao.Numtransent ?? 0;
                procedureMovEstoque.psECANCELAMENTO = "N";
                procedureMovEstoque.pnCODPROD = novaMovimentacao.Codprod;
                // Only this entry call sets psAPENAS_QTEST_QTESTGER to S, and the exit calls in
                // the loop leave it unset.
                procedureMovEstoque.psAPENAS_QTEST_QTESTGER = "S";
                Persistencia.ExecutarProcedure(procedureMovEstoque);
                logFat.Adicionar("FIM   - PKG_ESTOQUE.VENDAS_ENTRADA_PROD");
            }
            logFat.Adicionar("FIM   - GerarPCMOVPREFATProducaoMovimentandoEstoque");
        }
    }
}
