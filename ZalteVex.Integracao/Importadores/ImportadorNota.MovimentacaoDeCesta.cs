/*
 * Turns one basket or kit component sold at the checkout into a pre-billing movement, checking it
 * against the matching order line in DefinicaoPedido.Itens. GerarMovimentacao fills a PCMOVPREFAT
 * from the component's prices, costs and tax fields and builds a PCMOVCOMPLEPREFAT complement,
 * using ICMSPartilhaComplemento for the interstate ICMS sharing values. It passes both to
 * AtualizarInformacoesDeProdutoEEstoqueEIncluir, and it runs RealizarMovimentacaoNumeroDeSerie
 * when the product's branch record controls serial numbers. The finished movement goes into the
 * shared _movimentacoes list, and logFat gets a start and end entry around each database step.
 */
using ZalteVex.Comunicacao;
using ZalteVex.Definicoes;
using ZalteVex.Entidades;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Entidades.Winthor.Procedures.CONTROLANUMEROSERIE;
using ZalteVex.Persistencia;
using ZalteVex.Utilidades;
using System;
using System.Linq;
using System.Runtime.Caching;
using System.Runtime.Remoting.Contexts;
using System.Xml.Schema;
using e = ZalteVex.Entidades;

namespace ZalteVex.Integracao.Importadores
{
    public partial class ImportadorNota : ImportadorBase
    {
        /// <summary>
        /// Builds one pre-billing movement for a basket/kit component and appends it to
        /// _movimentacoes. Throws if no order line matches the component's Numseq and product.
        /// </summary>
        private void GerarMovimentacao(e.Caixa.PCPEDIECFCESTA item)
        {
            logFat.Adicionar("INICIO - GerarMovimentacao");

            // When the branch's Utilizarecalculostcheckout is "S" in any letter case, the method
            // returns at once: no movement is built and a missing order line raises no error. A
            // null value counts as not set.
            if (_filial.Utilizarecalculostcheckout != null && _filial.Utilizarecalculostcheckout.ToUpper().Equals("S"))
            {
                // sai fora se true
                return;
            }

            logFat.Adicionar("INICIO - CARREGARLISTA PCPEDIECF");
            // The order line must have the same Numseq, and its Codprodmp must equal the
            // component's Codprod. If several lines match, the first one in list order is used.
            e.Caixa.PCPEDIECF itemDoPedido = (from c in DefinicaoPedido.Itens
                                              where
                                              c.Numseq == item.Numseq &&
                                              c.Codprodmp == item.Codprod

                                              select c).FirstOrDefault();
            logFat.Adicionar("FIM    - CARREGARLISTA PCPEDIECF");

            var movimentacao = this.NovoItemDeMovimentacao();

            if (itemDoPedido != null)
            {
                // Any Tipomerc other than KT or KA, null included, takes this branch. For example,
                // with Qtmp 2 and Pvenda 5.00, this branch gives Qt 0, Punit 0, Qtcont 2 and
                // Punitcont 5.00, while the KT/KA branch gives 2 and 5.00 to both the accounting
                // and the management pair.
                if (itemDoPedido.Tipomerc != "KT" && itemDoPedido.Tipomerc != "KA")
                {
                    movimentacao.Tipoitem = "I";
                    movimentacao.Status = "A";
                    movimentacao.Movestoquecontabil = "S";
                    movimentacao.Movestoquegerencial = "N";
                    movimentacao.Punit = 0;
                    movimentacao.Qt = 0;
                    movimentacao.Qtcont = item.Qtmp;
                    movimentacao.Punitcont = item.Pvenda;
                }
                else
                {
                    movimentacao.Tipoitem = "N";
                    movimentacao.Status = "AB";
                    movimentacao.Movestoquecontabil = "S";
                    movimentacao.Movestoquegerencial = "S";
                    movimentacao.Punitcont = item.Pvenda;
                    movimentacao.Punit = item.Pvenda;
                    movimentacao.Qtcont = item.Qtmp;
                    movimentacao.Qt = item.Qtmp;
                }

                movimentacao.Codecf = item.Codecf;
                // Codprod comes from the component's Codprodmp, but the order-line match, the
                // PCEST lookup and the PCPRODFILIAL lookup all use item.Codprod.
                movimentacao.Codprod = item.Codprodmp;
                // A null Numseqorig fails the > 0 test, so in that case the movement takes the
                // component's own Numseq. Numseqorig is used only for a sale that already exists.
                if (this._vendaJaExistente && itemDoPedido.Numseqorig > 0 && itemDoPedido.Numseqorig != null)
                {
                    movimentacao.Numseq = itemDoPedido.Numseqorig;
                }
                else
                    movimentacao.Numseq = item.Numseq;
                movimentacao.Ptabela = item.Ptabela;
                movimentacao.Pbaserca = item.Pbaserca;
                // Tem que ser igual a condição no FacadeDePedido.CarregaCustosEstoque.
                if (ObterParametroPorFilial("USAPRODUCAOSOBDEMANDA") && ProdutoEhAcabado(item.Codprod))
                {
                    // Reads only the five cost columns from PCEST, for this branch's code and the
                    // component's Codprod. Custofinest is not set on this path.
                    logFat.Adicionar("INICIO - CarregarLista PCEST");
                    var estoque =
                        Persistencia.CarregarLista(new PCEST()
                        {
                        },
                        p => new
                        {
                            p.Custocont,
                            p.Custofin,
                            p.Custoreal,
                            p.Custoultent,
                            p.Custorep

                        },
                        e => e.Codfilial == this._filial.Codigo
                            && e.Codprod == item.Codprod
                        ).FirstOrDefault();
                    logFat.Adicionar("FIM   - CarregarLista PCEST");

                    // Null costs, or no stock row, become 0 so the movement never carries a null
                    // cost.
                    movimentacao.Custocont = estoque?.Custocont ?? 0;
                    movimentacao.Custofin = estoque?.Custofin ?? 0;
                    movimentacao.Custoreal = estoque?.Custoreal ?? 0;
                    movimentacao.Custoultent = estoque?.Custoultent ?? 0;
                    movimentacao.Custorep = estoque?.Custorep ?? 0;
                }
                else
                {
                    // Uses the costs carried on the component itself. This is the only path that
                    // sets Custofinest.
                    movimentacao.Custofin = item.Vlcustofin;
                    movimentacao.Custoreal = item.Vlcustoreal;
                    movimentacao.Custofinest = item.Custofinest;
                    movimentacao.Custocont = item.Vlcustocont;
                    movimentacao.Custorep = item.Vlcustorep;
                }

                // Referente ao recauculo do ICMS
                movimentacao.Codicmtab = item.Codicmtab;
                movimentacao.St = item.St;
                movimentacao.Iva = item.Iva;
                movimentacao.Pauta = item.Pauta;
                movimentacao.Aliqicms1 = item.Aliqicms1;
                movimentacao.Aliqicms2 = item.Aliqicms2;
                movimentacao.Baseicst = item.Baseicst;
                movimentacao.Sittribut = item.Sittribut;
                movimentacao.Codfiscal = item.Codfiscal;
                movimentacao.Percicm = item.Percicms;
                // Percdesc, Percdesccofins and Basedifaliquotas are always written as 0, whatever
                // values the component carries.
                movimentacao.Percdesc = 0;
                movimentacao.Vlbaseipi = item.Vlbaseipi;
                movimentacao.Percipi = item.Percipi;
                movimentacao.Vlipi = item.Vlipi;
                movimentacao.Codst = item.Codst;
                movimentacao.Percom = item.Percom; //nunca foi passado para o ECF
                movimentacao.Baseicms = item.Baseicms;
                movimentacao.Perciss = item.Perciss;
                movimentacao.Vliss = item.Vliss;
                movimentacao.Perpis = item.Perpis;
                movimentacao.Vlpis = item.Vlpis;
                movimentacao.Percofins = item.Percofins;
                movimentacao.Vlcofins = item.Vlcofins;
                movimentacao.Percdescpis = item.Percdescpis;
                movimentacao.Percdesccofins = 0;
                movimentacao.Vldescreducaopis = item.Vldescreducaopis;
                movimentacao.Vldescreducaocofins = item.Vldescreducaocofins;
                movimentacao.Basedifaliquotas = 0;
                movimentacao.Percdifaliquotas = item.Percdifaliquotas;
                movimentacao.Vldifaliquotas = item.Vldifaliquotas;
                movimentacao.Vlacrescrodape = item.Vlacrescrodape;
                movimentacao.Vldescrodape = item.Vldescrodape;
                movimentacao.Codauxiliar = item.Codauxiliar;
                movimentacao.Truncaritem = "N";
                // A reduction percent of 0 is stored as 100, so that a full base is used. A
                // nonzero value such as 61.11 is kept as it is.
                movimentacao.Percbasered = item.Percbasered == 0 ? 100 : item.Percbasered;
                movimentacao.Percbaseredst = item.Percbaseredst == 0 ? 100 : item.Percbaseredst;

                // ST Basedo no PISCOFINS
                movimentacao.Codsittribpiscofins = item.Codsittribpiscofins;

                // Valor Desconto previsto para ICMS com isenção
                movimentacao.Vldescicmisencao = item.Vldescicmisencao;
                movimentacao.Perdescisentoicms = item.Perdescisentoicms;

                // This runs after both cost branches, so in the on-demand production path it
                // replaces the Custoultent read from PCEST with the component's value.
                movimentacao.Custoultent = item.Custoultent;
                movimentacao.Valorultent = item.Valorultent;


                movimentacao.Basebcr = item.Basebcr;
                movimentacao.Stbcr = item.Stbcr;
                movimentacao.Baseicmsbcr = item.Baseicmsbcr;
                movimentacao.Vlicmsbcr = item.Vlicmsbcr;

                movimentacao.Vldescsuframa = item.Vldescsuframa;

                movimentacao.Vldesconto = item.Vldescitem;

                // ZeraNumCar forces 0. Otherwise, for an existing sale, _numcar is taken when the
                // consumer parameter Usanumcarvendabalcao is "S" (null counts as "N") or when the
                // existing order's Origemped is "T".
                if (ZeraNumCar())
                {
                    movimentacao.Numcar = 0;
                }
                else if (this._vendaJaExistente)
                {
                    if ((this._pcconsum.Usanumcarvendabalcao ?? "N").ToUpper().Equals("S"))
                    {
                        movimentacao.Numcar = this._numcar;
                    }
                    if (this._pedidoExistente != null && this._pedidoExistente.Origemped != null)
                    {
                        if (this._pedidoExistente.Origemped.Equals("T"))
                        {
                            movimentacao.Numcar = this._numcar;
                        }
                    }
                }

                // If none of the rules above set Numcar, it may still be null here; it is then
                // stored as 0.
                if (movimentacao?.Numcar == null)
                {
                    movimentacao.Numcar = 0;
                }


                var compl = new PCMOVCOMPLEPREFAT();

                logFat.Adicionar("INICIO - BuscarSimilaridade");
                // The complement starts empty and BuscarSimilaridade fills it from the component.
                // The assignments that follow overwrite any of those fields it may have set.
                compl.BuscarSimilaridade(item);
                logFat.Adicionar("FIM    - BuscarSimilaridade");

                compl.Vlbaseipiecf = item.Baseipiecf;
                compl.Vlicmsdesoneracao = item.Vlicmsdesoneracao;
                compl.Codmotivoicmsdesonerado = item.Codmotivoicmsdesonerado;
                // The retained ICMS rate in the complement is copied from the component's
                // Aliqicms1.
                compl.Aliqicms1ret = item.Aliqicms1;
                compl.Perfcpstret = item.Perfcpstret;

                // The argument is a PCPEDIECFCESTA, so the basket-component overload is called
                // here, not the order-line one.
                ICMSPartilhaComplemento(compl, item);

                // A subtotal of zero or less is stored as null, and a null subtotal stays null.
                // For example, 0 becomes null and 12.5 is kept.
                if (item.Vlsubtotitem != null && item.Vlsubtotitem <= 0)
                    compl.Vlsubtotitem = null;
                else
                    compl.Vlsubtotitem = item.Vlsubtotitem;


                // The movement is handed on together with the component's Codprod and Numseq and
                // its federal and state tax totals. The remaining two arguments are an empty
                // string and null.
                AtualizarInformacoesDeProdutoEEstoqueEIncluir(compl, movimentacao,item.Codprod, item.Numseq, string.Empty, item.Vlitemtributos,
                    item.Vlitemtributosestadual, null);

                logFat.Adicionar("INICIO - CarregarLista PCPRODFILIAL");
                // The branch lookup uses the component's own Codfilial, while the PCEST lookup
                // above uses _filial.Codigo.
                var prodFilial =
                    Persistencia.CarregarLista(
                        new PCPRODFILIAL(),
                        f => new { f.Geraicmslivrofiscal, f.Controlanumserie },
                        pfilial => pfilial.Codprod == item.Codprod && pfilial.Codfilial == item.Codfilial).FirstOrDefault();
                logFat.Adicionar("FIM    - CarregarLista PCPRODFILIAL");

                // Serial-number handling is skipped when there is no PCPRODFILIAL row or when
                // Controlanumserie is anything other than "S".
                if (prodFilial != null)
                {
                    if (prodFilial.Controlanumserie == "S")
                    {
                        RealizarMovimentacaoNumeroDeSerie(movimentacao, item.Numserie);
                    }
                }

                // The movement is added only after every earlier step succeeds. An exception from
                // the serial-number step leaves it out of _movimentacoes.
                _movimentacoes.Add(movimentacao);
            }
            else
            {
                // Unless the branch opted out at the top, a component with no matching order line
                // stops the import with this error.
                throw new Exception(string.Format("Não foi encontrado o item de pedido referente aos itens de cesta/kit produto {0} e sequencia {1}", item.Codprod, item.Numseq));
            }

            // This end entry is not written on the early return or when an exception is thrown.
            logFat.Adicionar("FIM   - GerarMovimentacao PCPEDIECFCESTA");
        }

        /// <summary>
        /// Runs the database serial-number routine for a movement row. A null or empty serial
        /// number makes it do nothing, and the serial value is used only as that gate; it is never
        /// passed to the procedure. The PCMOV row is found by the movement's Numtransitem, and if
        /// no row exists the method returns without error. If the procedure is not present in the
        /// database, or it answers P_MENSAGEM with anything other than "OK", the method throws.
        /// </summary>
        private void RealizarMovimentacaoNumeroDeSerie(PCMOVPREFAT movimentacao, string numeroSerie)
        {
            logFat.Adicionar("INICIO - RealizarMovimentacaoNumeroDeSerie");

            if (!string.IsNullOrEmpty(numeroSerie))
            {
                PCMOV movimentacaoUnica = this.Persistencia.CarregarLista(new PCMOV(), m => m.Numtransitem == movimentacao.Numtransitem).FirstOrDefault();

                if (movimentacaoUnica != null)
                {
                    PRC_NUMERO_SERIE_FATURAMENTO procedure = new PRC_NUMERO_SERIE_FATURAMENTO();

                    if (this.Persistencia.PackageValidaExiste(procedure))
                    {
                        // The procedure finds the row through the PCMOV record's
                        // IdentificacaoDoRegistro, not through the transaction number.
                        procedure.P_ROWID = movimentacaoUnica.IdentificacaoDoRegistro;

                        this.Persistencia.ExecutarProcedure(procedure);

                        if (procedure.P_MENSAGEM != "OK")
                        {
                            throw new Exception(string.Format("Erro ao realizar movimentação de numero de série: {0}", procedure.P_MENSAGEM));
                        }
                    }
                    else
                    {
                        throw new Exception("Erro ao realizar movimentação de numero de série, procedure CONTROLANUMEROSERIE.PRC_NUMERO_SERIE_FATURAMENTO inválida ou inexistente.");
                    }

                }
            }

            logFat.Adicionar("FIM    - RealizarMovimentacaoNumeroDeSerie");
        }

        /// <summary>
        /// Copies the same eleven ICMS sharing fields from an order line (PCPEDIECF) into the
        /// complement, without changing them.
        /// </summary>
        private void ICMSPartilhaComplemento(PCMOVCOMPLEPREFAT complemento, e.Caixa.PCPEDIECF item)
        {
            complemento.Vlbasepartdest = item.Vlbasepartdest;
            complemento.Vlicmspartrem = item.Vlicmspartrem;
            complemento.Vlfcppart = item.Vlfcppart;
            complemento.Vlicmspartdest = item.Vlicmspartdest;
            complemento.Percprovpart = item.Percprovpart;
            complemento.Vlicmspart = item.Vlicmspart;
            complemento.Vlicmsdifaliqpart = item.Vlicmsdifaliqpart;
            complemento.Aliqinternadest = item.Aliqinternadest;
            complemento.Aliqfcp = item.Aliqfcp;
            complemento.Aliqinterorigpart = item.Aliqinterorigpart;
            complemento.Versaoservicopartilha = item.Versaoservicopartilha;
        }

        /// <summary>
        /// Copies the same eleven fields for a basket component, the overload that
        /// GerarMovimentacao calls.
        /// </summary>
        private void ICMSPartilhaComplemento(PCMOVCOMPLEPREFAT complemento, e.Caixa.PCPEDIECFCESTA item)
        {
            complemento.Vlbasepartdest = item.Vlbasepartdest;
            complemento.Vlicmspartrem = item.Vlicmspartrem;
            complemento.Vlfcppart = item.Vlfcppart;
            complemento.Vlicmspartdest = item.Vlicmspartdest;
            complemento.Percprovpart = item.Percprovpart;
            complemento.Vlicmspart = item.Vlicmspart;
            complemento.Vlicmsdifaliqpart = item.Vlicmsdifaliqpart;
            complemento.Aliqinternadest = item.Aliqinternadest;
            complemento.Aliqfcp = item.Aliqfcp;
            complemento.Aliqinterorigpart = item.Aliqinterorigpart;
            complemento.Versaoservicopartilha = item.Versaoservicopartilha;
        }
    }
}
