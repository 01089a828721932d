/*
 * Builds one stock-movement record from a checkout item (PCPEDIECF) and its matching order item
 * (PCPEDI), and appends it to _movimentacoes. The method stops early and records nothing when the
 * branch setting Utilizarecalculostcheckout is "S" or the merchandise type is KT or KA. Otherwise
 * it decides the item's basket status, picks the ICMS-book flag from a chain of table lookups,
 * copies prices, costs and tax fields, and settles Numcar. It then builds a PCMOVCOMPLEPREFAT
 * complement with deferred and net ICMS and passes both records to
 * AtualizarInformacoesDeProdutoEEstoqueEIncluir. After that it may add a withdrawal-branch
 * movement and a serial-number movement. It reads shared instance state: _filial,
 * _vendaJaExistente, _numcar, _pedidoExistente, _pcconsum and logFat.
 */
using ZalteVex.Entidades;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.Utilidades;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using ZalteVex.Comunicacao;

namespace ZalteVex.Integracao.Importadores
{
    public partial class ImportadorNota : ImportadorBase
    {
        private void GerarMovimentacao(PCPEDIECF item, Entidades.Winthor.PCPEDI itemPedido)
        {
            logFat.Adicionar("INICIO - GerarMovimentacaoFilialRetira PCMOV");

            // The comparison ignores case ("s" also matches). Returning here adds nothing to
            // _movimentacoes and writes only the start log entry, not the end one.
            if (_filial.Utilizarecalculostcheckout != null && _filial.Utilizarecalculostcheckout.ToUpper().Equals("S"))
            {
                return;
            }

            // The merchandise type is compared exactly and with case, so only uppercase "KT" and
            // "KA" skip the movement.
            if (item.Tipomerc == "KT" || item.Tipomerc == "KA")
            {
                return;
            }


            // The item counts as a basket item when any entry in DefinicaoPedido.ItensCesta
            // matches both its product code and its sequence number.
            bool usaCesta = DefinicaoPedido.ItensCesta.Where(tp => tp.Codprod == item.Codprod && tp.Numseq == item.Numseq).Count() > 0;
            var mov_new = NovoItemDeMovimentacao();
            mov_new.Codecf = item.Codecf;
            mov_new.Punit = item.Pvenda;
            mov_new.Qt = item.Qt;
            mov_new.Codusur = item.Codusur;
            if (!usaCesta)
            {
                // A normal item mirrors the sale quantity and price into the accounting fields,
                // opens with status AB, moves both accounting and managerial stock, and carries
                // the gift flag.
                mov_new.Tipoitem = "N";
                mov_new.Qtcont = item.Qt;
                mov_new.Punitcont = item.Pvenda;
                mov_new.Status = "AB";
                mov_new.Movestoquecontabil = "S";
                mov_new.Movestoquegerencial = "S";
                mov_new.Brinde = item.Brinde;
            }
            else
            {
                // A basket item zeroes the accounting quantity and price, gets status B and moves
                // only managerial stock. Brinde is not set on this path.
                mov_new.Tipoitem = "C";
                mov_new.Qtcont = 0;
                mov_new.Punitcont = 0;
                mov_new.Status = "B";
                mov_new.Movestoquecontabil = "N";
                mov_new.Movestoquegerencial = "S";
            }
            mov_new.Codprod = item.Codprod;
            // Only the two columns used later are loaded, for this product in the item's branch.
            // The result is null when no row exists, and it is reused for the serial-number check
            // near the end.
            var prodFilial = (from f in Persistencia.CarregarLista<PCPRODFILIAL>(new PCPRODFILIAL { }, f => new { f.Geraicmslivrofiscal, f.Controlanumserie }, f => f.Codprod == item.Codprod && f.Codfilial == item.Codfilial)
                              select f).FirstOrDefault();

            // Outside mode "P", the first source found wins, in this order: the
            // PCGERAICMSLIVROFISCALSAIDA row, then the PCPRODFILIAL row, then PCTRIBUT by Codst. A
            // source whose row exists but whose flag is null gives "S", and the later sources are
            // not consulted.
            if (ObterParametroString("CON_USATRIBENTPORUF", mov_new.Codfilial) != "P")
            {
                logFat.Adicionar("CON_USATRIBENTPORUF != P");
                var geraIcmsLivroFiscalSaida = Persistencia.CarregarLista(new PCGERAICMSLIVROFISCALSAIDA { }, g => new { g.Geraicmslivrofiscal }, pfilial => pfilial.Codprod == item.Codprod && pfilial.Codfilial == item.Codfilial).FirstOrDefault();
                if (geraIcmsLivroFiscalSaida != null)
                {
                    if (geraIcmsLivroFiscalSaida.Geraicmslivrofiscal == null)
                    {
                        logFat.Adicionar("PCGERAICMSLIVROFISCALSAIDA.GERAICMSLIVROFISCAL NULO > GERAICMSLIVROFISCAL = S");
                        mov_new.Geraicmslivrofiscal = "S";
                    }
                    else
                    {
                        logFat.Adicionar("PCGERAICMSLIVROFISCALSAIDA.GERAICMSLIVROFISCAL PREENCHIDO");
                        mov_new.Geraicmslivrofiscal = geraIcmsLivroFiscalSaida.Geraicmslivrofiscal;
                    }
                }
                else
                {
                    if (prodFilial != null)
                    {
                        if (prodFilial.Geraicmslivrofiscal == null)
                        {
                            logFat.Adicionar("PRODFILIAL.GERAICMSLIVROFISCAL NULO > GERAICMSLIVROFISCAL = S");
                            mov_new.Geraicmslivrofiscal = "S";
                        }
                        else
                        {
                            logFat.Adicionar("PRODFILIAL.GERAICMSLIVROFISCAL PREENCHIDO");
                            mov_new.Geraicmslivrofiscal = prodFilial.Geraicmslivrofiscal;
                        }
                    }
                    else
                    {
                        var trib = Persistencia.CarregarLista(new PCTRIBUT { }, f => new { f.Geraricmslivrofiscal }, pTrib => pTrib.Codst == item.Codst).FirstOrDefault();
                        if (trib == null || trib.Geraricmslivrofiscal == null)
                        {
                            logFat.Adicionar("TRIBUT.GERARICMSLIVROFISCAL NULO > GERAICMSLIVROFISCAL = S");
                            mov_new.Geraicmslivrofiscal = "S";
                        }
                        else
                        {
                            logFat.Adicionar("TRIBUT.GERARICMSLIVROFISCAL PREENCHIDO");
                            mov_new.Geraicmslivrofiscal = trib.Geraricmslivrofiscal;
                        }
                    }
                }
            }
            else if (ObterParametroString("CON_USATRIBENTPORUF", mov_new.Codfilial) == "P")
            {
                // In mode "P", only PCTRIBUT is consulted. A missing row, a null flag or "N" all
                // give "N", the opposite default from the other branch.
                logFat.Adicionar("INICIO - CarregarLista PCTRIBUT");
                var trib = Persistencia.CarregarLista(new PCTRIBUT { }, f => new { f.Geraricmslivrofiscal }, pTrib => pTrib.Codst == item.Codst).FirstOrDefault();
                logFat.Adicionar("FIM    - CarregarLista PCTRIBUT");
                if (trib == null || trib.Geraricmslivrofiscal == null || trib.Geraricmslivrofiscal == "N")
                {
                    mov_new.Geraicmslivrofiscal = "N";
                }
                else
                {
                    mov_new.Geraicmslivrofiscal = trib.Geraricmslivrofiscal;
                }
            }
            // For an already existing sale with a positive original sequence, the movement keeps
            // that original sequence. In every other case it takes the item's own Numseq. A null
            // Numseqorig fails the "> 0" test.
            if (_vendaJaExistente && item.Numseqorig > 0 && item.Numseqorig.HasValue)
            {
                mov_new.Numseq = item.Numseqorig;
            }
            else
            {
                mov_new.Numseq = item.Numseq;
            }
            // The withdrawal branch is copied only for an already existing sale. Otherwise it
            // keeps whatever NovoItemDeMovimentacao set.
            if (!String.IsNullOrEmpty(item.Codfilialretira) && _vendaJaExistente)
            {
                mov_new.Codfilialretira = item.Codfilialretira;
            }
            // From here on, table and base prices and the fiscal fields come from the checkout
            // item. The verba fields and the financial and real costs come from the order item
            // instead.
            mov_new.Ptabela = item.Ptabela;
            mov_new.Pbaserca = item.Pbaserca;
            mov_new.Numverbarebcmv = itemPedido.Numverbarebcmv;
            mov_new.Vlverbacmv = itemPedido.Vlverbacmv;
            mov_new.Custofin = itemPedido.Vlcustofin;
            mov_new.Custoreal = itemPedido.Vlcustoreal;
            mov_new.Custofinest = item.Custofinest;
            mov_new.Custocont = item.Vlcustocont;
            mov_new.Custorep = item.Vlcustorep;
            mov_new.Codicmtab = item.Codicmtab;
            mov_new.St = item.St;
            mov_new.Iva = item.Iva;
            mov_new.Pauta = item.Pauta;
            mov_new.Aliqicms1 = item.Aliqicms1;
            mov_new.Aliqicms2 = item.Aliqicms2;
            mov_new.Baseicst = item.Baseicst;
            mov_new.Sittribut = item.Sittribut;
            mov_new.Codfiscal = item.Codfiscal;
            mov_new.Percicm = item.Percicm;
            mov_new.Percdesc = item.Perdesc;
            mov_new.Vlbaseipi = item.Vlbaseipi;
            mov_new.Percipi = item.Percipi;
            mov_new.Vlipi = item.Vlipi;
            mov_new.Codst = item.Codst;
            mov_new.Percom = item.Percom;
            mov_new.Baseicms = item.Baseicms;
            mov_new.Perciss = item.Perciss;
            mov_new.Vliss = item.Vliss;
            mov_new.Perpis = item.Perpis;
            mov_new.Vlpis = item.Vlpis;
            mov_new.Percofins = item.Percofins;
            mov_new.Vlcofins = item.Vlcofins;
            mov_new.Percdescpis = item.Percdescpis;
            mov_new.Percdesccofins = item.Percdesccofins;
            mov_new.Vldescreducaopis = item.Vldescreducaopis;
            mov_new.Vldescreducaocofins = item.Vldescreducaocofins;
            mov_new.Basedifaliquotas = item.Basedifaliquotas;
            mov_new.Percdifaliquotas = item.Percdifaliquotas;
            mov_new.Vldifaliquotas = item.Vldifaliquotas;
            mov_new.Vlacrescrodape = item.Vlacrescrodape;
            mov_new.Vldescfin = item.Vldescfin;
            mov_new.Vloutrasdesp = item.Vloutrasdesp;
            mov_new.Vldescrodape = item.Vldescrodape;
            mov_new.Codauxiliar = item.Codauxiliar;
            mov_new.Truncaritem = item.Truncaritem;
            mov_new.Tipomerc = item.Tipomerc;
            // A reduction percentage of 0 is stored as 100, meaning the full base. For example, 0
            // becomes 100, while 60 stays 60. The same rule applies to the ST base.
            mov_new.Percbasered = item.Percbasered == 0 ? 100 : item.Percbasered;
            mov_new.Percbaseredst = item.Percbaseredst == 0 ? 100 : item.Percbaseredst;
            mov_new.Codsittribpiscofins = item.Codsittribpiscofins;
            mov_new.Vldescicmisencao = item.Vldescicmisencao;
            mov_new.Perdescisentoicms = item.Perdescisentoicms;
            mov_new.Custoultent = item.Custoultent;
            mov_new.Valorultent = item.Valorultent;
            mov_new.Basebcr = item.Basebcr;
            mov_new.Stbcr = item.Stbcr;
            mov_new.Baseicmsbcr = item.Baseicmsbcr;
            mov_new.Vlicmsbcr = item.Vlicmsbcr;
            mov_new.Vldescsuframa = item.Vldescsuframa;
            mov_new.Vldesconto = item.Vldescitem;

            // When ZeraNumCar returns true, Numcar is forced to 0 whatever the sale state.
            if (ZeraNumCar())
            {
                mov_new.Numcar = 0;
            }
            else if (_vendaJaExistente)
            {
                // A null consumer setting counts as "N". Numcar takes _numcar when this setting is
                // "S" or when the existing order's origin is exactly "T".
                string parametroUsanumcarvendabalcao = _pcconsum.Usanumcarvendabalcao == null ? "N" : _pcconsum.Usanumcarvendabalcao;
                if (parametroUsanumcarvendabalcao.ToUpper().Equals("S"))
                {
                    mov_new.Numcar = _numcar;
                }
                if (_pedidoExistente != null)
                {
                    if (_pedidoExistente.Origemped != null)
                    {
                        if (_pedidoExistente.Origemped.Equals("T"))
                        {
                            mov_new.Numcar = _numcar;
                        }
                    }
                }
            }
            // Numcar is never left null. A new sale, or an existing one that matched neither rule
            // above, ends with 0.
            if (!mov_new.Numcar.HasValue)
            {
                mov_new.Numcar = 0;
            }


            var complemento = new PCMOVCOMPLEPREFAT();
            logFat.Adicionar("INICIO - BuscarSimilaridade");
            complemento.BuscarSimilaridade(item);
            logFat.Adicionar("FIM    - BuscarSimilaridade");
            complemento.Vlbaseipiecf = item.Baseipiecf;
            // Deferred ICMS is the full ICMS times the deferral share. Example: base 1000 at 18%
            // gives 180 ICMS, and 40% deferral gives 72.
            complemento.Vlicmsdiferido = ((mov_new.Baseicms * (mov_new.Percicm / 100)) * (item.Perdifereimentoicms / 100));
            complemento.Vlicmsdesoneracao = item.Vlicmsdesoneracao;
            complemento.Codmotivoicmsdesonerado = item.Codmotivoicmsdesonerado;
            complemento.Aliqicms1ret = item.Aliqicms1;
            ICMSPartilhaComplemento(complemento, item);

            // With 100% deferral the net ICMS is set straight to 0. Otherwise it is the full ICMS
            // minus the deferred part, which is 180 - 72 = 108 in the example above. A missing
            // deferral percentage counts as 0 for this test.
            if (item.Perdifereimentoicms.GetValueOrDefault(0) == 100)
            {
                complemento.Vlicms = 0;
            }
            else
                complemento.Vlicms = (mov_new.Baseicms * (mov_new.Percicm / 100)) - complemento.Vlicmsdiferido;

            complemento.Numlista = itemPedido.Numlista;
            complemento.Vlsubtotitem = itemPedido.Vlsubtotitem;

            // Only a positive order subtotal is kept. Zero or negative values are stored as null.
            if (itemPedido.Vlsubtotitem.HasValue && itemPedido.Vlsubtotitem <= 0)
            {
                complemento.Vlsubtotitem = null;
            }
            complemento.Origmerctrib = item.Origmerctrib;
            // The complement stores the original sequence only when it is positive, and null
            // otherwise, matching the test used for Numseq above.
            if (item.Numseqorig.HasValue && item.Numseqorig > 0)
            {
                complemento.Numseqorig = item.Numseqorig;
            }
            else
            {
                complemento.Numseqorig = null;
            }
            // Both records go to AtualizarInformacoesDeProdutoEEstoqueEIncluir together with the
            // item's product, sequence, lot, tax values and unit-per-package quantity. The steps
            // after this call work on the same mov_new object.
            AtualizarInformacoesDeProdutoEEstoqueEIncluir(complemento, mov_new, item.Codprod, item.Numseq, item.Numlote, item.Vlitemtributos, item.Vlitemtributosestadual, item.Qtunitemb);
            // A separate withdrawal-branch movement is generated only when all of these hold: a
            // withdrawal branch is set, it differs from the movement's branch, the sale already
            // existed, and UTILIZACENTRALFATURAMENTO is off.
            if (!String.IsNullOrEmpty(mov_new.Codfilialretira) && !mov_new.Codfilialretira.Equals(mov_new.Codfilial) && _vendaJaExistente && !ObterParametroBoolean("UTILIZACENTRALFATURAMENTO"))
            {
                GerarMovimentacaoFilialRetira(mov_new);
            }
            // The serial-number movement runs only when the product-branch row was found and its
            // Controlanumserie is exactly "S".
            if (prodFilial != null)
            {
                if (prodFilial.Controlanumserie == "S")
                {
                    RealizarMovimentacaoNumeroDeSerie(mov_new, item.Numserie);
                }
            }

            // The movement is appended only here at the end, so the early returns leave
            // _movimentacoes unchanged.
            _movimentacoes.Add(mov_new);

            logFat.Adicionar("FIM    - GerarMovimentacaoFilialRetira PCMOV");
        }
    }
}
