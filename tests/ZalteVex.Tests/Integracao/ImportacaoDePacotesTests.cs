/*
 * Sends checkout packages into the central database through ProcessadorDePacotes.ProcessarEsquema
 * and checks the rows written and the inconsistency text returned. Each test prepares the
 * database, adds the master rows it needs, builds an EsquemaExportacao and runs it with Processar.
 * Transaction numbers come from the PCCONSUM counter that Preparar seeds, so the first import gets
 * 1000 and the next one 1001. Parts refused with an inconsistency stay in the package, and
 * imported parts are removed from it. Duplicates resent from the same checkout are refused without
 * writing a second set of rows.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Xunit;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Integracao;
using ZalteVex.Persistencia;

namespace ZalteVex.Tests.Integracao
{
    /// <summary>
    /// Packages of a checkout through ProcessadorDePacotes.ProcessarEsquema, as the queue and the
    /// file processors hand them over.
    /// </summary>
    public class ImportacaoDePacotesTests
    {
        /// <summary>
        /// A fresh StringBuilder collects the inconsistencies, and an empty result means every part
        /// was imported. The Registro passed in points the processor at the test database.
        /// </summary>
        private static StringBuilder Processar(EsquemaExportacao esquema)
        {
            var inconsistencias = new StringBuilder();
            ProcessadorDePacotes.ProcessarEsquema(esquema, CentralDeTeste.Registro(), inconsistencias);
            return inconsistencias;
        }

        private static PCPRESTECF Parcela(decimal valor)
        {
            // Instalments for client 1, collection "D", branch 1, issued and due today. Only the
            // value changes between calls.
            return new PCPRESTECF { Codcli = 1, Codcob = "D", Valor = valor, Codfilial = "1", Dtemissao = DateTime.Today, Dtvenc = DateTime.Today };
        }

        private static PCOPERADORACEL Operadora(decimal codigo, decimal conta)
        {
            // Supplier 77, term 30 days, 5% discount. For a value of 20 the payable is 19, and for
            // 100 it is 95.
            return new PCOPERADORACEL { Codoperrecargacel = codigo, Codconta = conta, Codfornec = 77, Prazo = 30, Percdesc = 5 };
        }

        [Fact]
        public void GiftCard_GravaVendaEParcelasEReportaCartaoDesconhecido()
        {
            using (var central = CentralDeTeste.Preparar())
            {
                // Only card 123 is registered, so the sale with card 999 is reported and not
                // written.
                central.Persistir(TipoPersistencia.Inserir, new PCCADGIFTCARD { Numgiftcard = "123" });
                var conhecido = new DefinicaoGiftCard();
                conhecido.GiftCard.Add(new PCVENDAGIFTCARDECF { Numpedecf = 1, Numcaixa = 1, Codfunccx = 5, Numserieequip = "ECF1", Data = DateTime.Today, Numgiftcard = "123" });
                conhecido.Parcelas.Add(Parcela(30));
                conhecido.Parcelas.Add(Parcela(20));
                var desconhecido = new DefinicaoGiftCard();
                desconhecido.GiftCard.Add(new PCVENDAGIFTCARDECF { Numpedecf = 2, Numcaixa = 1, Codfunccx = 5, Numserieequip = "ECF1", Data = DateTime.Today, Numgiftcard = "999" });
                var esquema = new EsquemaExportacao { Numcaixa = 1 };
                esquema.GiftCards.Add(conhecido);
                esquema.GiftCards.Add(desconhecido);

                var inconsistencias = Processar(esquema).ToString();

                Assert.Contains("Não foi encontrado o cadastro do cartão de gift card com o número 999", inconsistencias);
                var venda = central.CarregarLista(new PCVENDAGIFTCARDECF()).Single();
                // The known card's sale gets transaction 1000, the first number seeded in
                // PCCONSUM.
                Assert.Equal(new object[] { "123", 1000m }, new object[] { venda.Numgiftcard, venda.Numtransvenda });
                Assert.Equal("123", central.CarregarLista(new PCVENDAGIFTCARD()).Single().Numgiftcard);
                // Both checkout instalments are kept with the sale's transaction number.
                Assert.Equal(2, central.CarregarLista(new PCPRESTECF()).Count(p => p.Numtransvenda == 1000));
                var parcelas = central.CarregarLista(new PCPREST()).OrderBy(p => p.Prest).ToList();
                // The receivables are numbered 1 and 2 in the order the instalments were added:
                // 30, then 20.
                Assert.Equal(new[] { "1:30", "2:20" }, parcelas.Select(p => p.Prest + ":" + p.Valor.Value.ToString("0")));
                Assert.All(parcelas, p => Assert.Equal(1000m, p.Numtransvenda));

                // The same sale sent again writes no second set of instalments and stays in the package.
                var repetido = new DefinicaoGiftCard();
                repetido.GiftCard.Add(new PCVENDAGIFTCARDECF { Numpedecf = 1, Numcaixa = 1, Codfunccx = 5, Numserieequip = "ECF1", Data = DateTime.Today, Numgiftcard = "123" });
                repetido.Parcelas.Add(Parcela(30));
                var reenvio = new EsquemaExportacao { Numcaixa = 1 };
                reenvio.GiftCards.Add(repetido);

                // The resend uses the same checkout order 1 on checkout 1, so it is refused and
                // the receivable count stays at 2.
                Assert.Contains("Ja existe um gift card com o numero 123 para o caixa 1", Processar(reenvio).ToString());
                Assert.Equal(2, CentralDeTeste.Contar<PCPREST>(central));
                Assert.Single(reenvio.GiftCards);
            }
        }

        [Fact]
        public void Recarga_GravaRecargaParcelasEOsDoisLancamentosERecusaDuplicada()
        {
            using (var central = CentralDeTeste.Preparar())
            {
                central.Persistir(TipoPersistencia.Inserir, Operadora(10, 500));
                var definicao = new DefinicaoRecarga
                {
                    Recarga = new PCRECARGACEL { Numpedecf = 1, Numcaixa = 1, Codfunccx = 5, Numserieequip = "ECF1", Codfilial = "1", Data = DateTime.Today, Valor = 20, Nsu = 999, Codoperrecargacel = 10, Operadora = "OPERADORA 10" }
                };
                definicao.Parcelas.Add(Parcela(20));
                var esquema = new EsquemaExportacao { Numcaixa = 1 };
                esquema.Recargas.Add(definicao);
                // As it comes from the queue: JSON carries the carrier's code as 10.0.
                esquema = JsonConvert.DeserializeObject<EsquemaExportacao>(JsonConvert.SerializeObject(esquema));

                // An empty text means the recharge, its instalment and its entries were all
                // imported.
                Assert.Equal(string.Empty, Processar(esquema).ToString());

                var recarga = central.CarregarLista(new PCRECARGACEL()).Single();
                Assert.Equal(1000m, recarga.Numtransvenda);
                Assert.Equal(1000m, central.CarregarLista(new PCPREST()).Single().Numtransvenda);
                var lancamentos = central.CarregarLista(new PCLANC()).OrderBy(l => l.Recnum).ToList();
                // The payable is the value less the carrier's 5%, due 30 days later; the second
                // entry is the sale value already settled.
                Assert.Equal(new[] { 19m, -20m }, lancamentos.Select(l => l.Valor.Value));
                // The payable entry stays unpaid (null), while the entry for the sale value is
                // already settled at -20.
                Assert.Equal(new decimal?[] { null, -20m }, lancamentos.Select(l => l.Vpago));
                Assert.All(lancamentos, l => Assert.Equal(DateTime.Today.AddDays(30), l.Dtvenc));
                // Both entries take account 500 and supplier 77 from carrier 10, and the
                // recharge's NSU 999 becomes their invoice number.
                Assert.All(lancamentos, l => Assert.Equal(new object[] { 500m, 77m, 999m }, new object[] { l.Codconta, l.Codfornec, l.Numnota }));
                // The payable entry carries the same Recnum as the recharge row.
                Assert.Equal(recarga.Recnum, lancamentos[0].Recnum);

                var duplicada = new EsquemaExportacao { Numcaixa = 1 };
                // Same checkout order 1 on checkout 1 as the recharge already imported.
                duplicada.Recargas.Add(new DefinicaoRecarga { Recarga = new PCRECARGACEL { Numpedecf = 1, Numcaixa = 1, Codfunccx = 5, Numserieequip = "ECF1", Codfilial = "1", Data = DateTime.Today, Valor = 20, Codoperrecargacel = 10 } });

                Assert.Contains("Ja existe uma recarga com o numero 1 para o caixa 1", Processar(duplicada).ToString());
                // Neither the recharge nor its two entries are written again.
                Assert.Equal(1, CentralDeTeste.Contar<PCRECARGACEL>(central));
                Assert.Equal(2, CentralDeTeste.Contar<PCLANC>(central));
            }
        }

        [Fact]
        public void RecebimentoDeFatura_ComOperadoraGeraLancamentosDelaESemOperadoraSoORecebimento()
        {
            using (var central = CentralDeTeste.Preparar())
            {
                // Carriers 1 and 10: the payment of carrier 1 must take carrier 1's account.
                central.Persistir(TipoPersistencia.Inserir, Operadora(10, 510));
                central.Persistir(TipoPersistencia.Inserir, Operadora(1, 501));
                var esquema = new EsquemaExportacao { Numcaixa = 1 };
                // Carrier 1 gives order 6 and carrier 0 gives order 5. The carrier payment is
                // added first, so it is processed first.
                foreach (var operadora in new decimal[] { 1, 0 })
                {
                    var definicao = new DefinicaoRecebimentoDeFatura
                    {
                        Recebimento = new PCRECFATURAECF { Numpedecf = 5 + operadora, Numcaixa = 1, Codfunccx = 5, Numserieequip = "ECF1", Codfilial = "1", Data = DateTime.Today, Valor = 100, Numcupom = 77, Codoperrecargacel = operadora }
                    };
                    definicao.Parcelas.Add(Parcela(100));
                    esquema.RecebimentosDeFatura.Add(definicao);
                }

                Assert.Equal(string.Empty, Processar(esquema).ToString());

                // The carrier payment (order 6) takes transaction 1000 and the one without a
                // carrier takes 1001.
                Assert.Equal(new[] { "6:1000", "5:1001" }, central.CarregarLista(new PCRECFATURAECF()).OrderBy(r => r.Numtransvenda).Select(r => r.Numpedecf + ":" + r.Numtransvenda));
                // Both payments are recorded, each with one receivable.
                Assert.Equal(2, CentralDeTeste.Contar<PCRECFATURA>(central));
                Assert.Equal(2, CentralDeTeste.Contar<PCPREST>(central));
                var lancamentos = central.CarregarLista(new PCLANC()).OrderBy(l => l.Recnum).ToList();
                // Only carrier 1's payment makes entries: 100 less 5% = 95, and -100. The payment
                // with code 0 makes none.
                Assert.Equal(new[] { 95m, -100m }, lancamentos.Select(l => l.Valor.Value));
                // Account 501 belongs to carrier 1, not 510 of carrier 10.
                Assert.All(lancamentos, l => Assert.Equal(501m, l.Codconta));
            }
        }

        [Fact]
        public void RecebimentoDeFatura_OperadoraInexistenteNaoGravaNada()
        {
            using (var central = CentralDeTeste.Preparar())
            {
                var esquema = new EsquemaExportacao { Numcaixa = 1 };
                esquema.RecebimentosDeFatura.Add(new DefinicaoRecebimentoDeFatura
                {
                    Recebimento = new PCRECFATURAECF { Numpedecf = 9, Numcaixa = 1, Codfunccx = 5, Numserieequip = "ECF1", Codfilial = "1", Data = DateTime.Today, Valor = 100, Codoperrecargacel = 55 }
                });

                // No carrier 55 exists, so the payment is refused.
                Assert.Contains("Operadora de recarga não encontrada ou Cod. Conta / Cod. Fornecedor inválidos. Codigo = 55", Processar(esquema).ToString());
                Assert.Equal(0, CentralDeTeste.Contar<PCRECFATURAECF>(central));
                // After the refusal no checkout row exists and no transaction is left open.
                Assert.False(central.TransacaoAberta);
            }
        }

        [Fact]
        public void NotaFiscalDeLoja_NumeraPeloRCAEGravaPedidoNotaEMovimentacao()
        {
            using (var central = CentralDeTeste.Preparar())
            {
                // Client 10, RCA 7 and product 100 are the master rows the order refers to.
                CentralDeTeste.InserirCadastros(central);
                var nota = new DefinicaoNotaFiscal
                {
                    Pedido = new PCPEDC { Codusur = 7, Codcli = 10, Codfilial = "1", Numtransvenda = 5000, Data = DateTime.Today, Vltotal = 20, Posicao = "F" },
                    Nota = new PCNFSAID { IdentificacaoDoRegistro = "AAAB" },
                    DefinicaoPedidoECF = CentralDeTeste.Venda(40)
                };
                nota.Itens.Add(new PCPEDI { Codprod = 100, Numseq = 1, Qt = 2, Pvenda = 10 });
                nota.ItensCesta.Add(new PCPEDICESTA { Codprod = 100, Numseq = 1, Codprodmp = 100, Qtmp = 1 });
                nota.Movimentacao.Add(new PCMOV { Codprod = 100, Numseq = 1, Qt = 2, Codoper = "S", Codfilial = "1" });
                nota.Aliquotas.Add(new PCNFBASE());
                nota.Parcelas.Add(new PCPREST { Codcli = 10, Prest = "1", Valor = 20 });
                nota.DefinicaoPedidoECF.Parcelas.Add(Parcela(20));
                // PedidoNotaExportado marks the package as carrying a store order with invoice,
                // which is imported from PedidoNota.
                var esquema = new EsquemaExportacao { Numcaixa = 1, PedidoNotaExportado = true, PedidoNota = nota };

                Assert.Equal(string.Empty, Processar(esquema).ToString());

                // The order number comes from RCA 7's next-order counter, 300, which then rises to
                // 301.
                Assert.Equal(300m, central.CarregarLista(new PCPEDC()).Single().Numped);
                Assert.Equal(301m, central.CarregarLista(new PCUSUARI()).Single().Proxnumped);
                var saida = central.CarregarLista(new PCNFSAID()).Single();
                // Order 300 and transaction 5000 are carried into the invoice, movement, items,
                // basket items, tax base and receivable rows.
                Assert.Equal(new object[] { 300m, 5000m }, new object[] { saida.Numped, saida.Numtransvenda });
                Assert.Equal(new object[] { 300m, 5000m }, central.CarregarLista(new PCMOV()).Select(m => new object[] { m.Numped, m.Numtransvenda }).Single());
                Assert.Equal(300m, central.CarregarLista(new PCPEDI()).Single().Numped);
                Assert.Equal(300m, central.CarregarLista(new PCPEDICESTA()).Single().Numped);
                Assert.Equal(5000m, central.CarregarLista(new PCNFBASE()).Single().Numtransvenda);
                Assert.Equal(300m, central.CarregarLista(new PCPREST()).Single().Numped);
                var pedidoDoCaixa = central.CarregarLista(new PCPEDCECF()).Single();
                // The checkout order keeps its own number 40 and gets the central order and
                // transaction numbers.
                Assert.Equal(new object[] { 40m, 300m, 5000m }, new object[] { pedidoDoCaixa.Numpedecf, pedidoDoCaixa.Numped, pedidoDoCaixa.Numtransvenda });
                Assert.Equal(1, CentralDeTeste.Contar<PCPEDIECF>(central));
                Assert.Equal(1, CentralDeTeste.Contar<PCPRESTECF>(central));
                var trafego = central.CarregarLista(new PCTRAFEGOREGISTROS()).Single();
                // Importing the invoice writes one traffic record naming PCNFSAID, the invoice's
                // record identifier and the tag "IMP".
                Assert.Equal(new[] { "PCNFSAID", "AAAB", "IMP" }, new[] { trafego.Tabela, trafego.Valorrowid, trafego.Tag });
            }
        }

        [Fact]
        public void ProcessarEsquema_ImportaTodasAsPartesDoPacoteEDevolveAsInconsistencias()
        {
            using (var central = CentralDeTeste.Preparar())
            {
                central.Persistir(TipoPersistencia.Inserir, new PCCADGIFTCARD { Numgiftcard = "123" });
                central.Persistir(TipoPersistencia.Inserir, Operadora(10, 500));
                var esquema = new EsquemaExportacao { Numcaixa = 1 };
                var giftCard = new DefinicaoGiftCard();
                giftCard.GiftCard.Add(new PCVENDAGIFTCARDECF { Numpedecf = 1, Numcaixa = 1, Codfunccx = 5, Numserieequip = "ECF1", Data = DateTime.Today, Numgiftcard = "123" });
                esquema.GiftCards.Add(giftCard);
                esquema.Recargas.Add(new DefinicaoRecarga { Recarga = new PCRECARGACEL { Numpedecf = 2, Numcaixa = 1, Codfunccx = 5, Numserieequip = "ECF1", Codfilial = "1", Data = DateTime.Today, Valor = 20, Codoperrecargacel = 10 } });
                // Code 0 means no carrier, so this payment is imported without entries.
                esquema.RecebimentosDeFatura.Add(new DefinicaoRecebimentoDeFatura { Recebimento = new PCRECFATURAECF { Numpedecf = 3, Numcaixa = 1, Codfunccx = 5, Numserieequip = "ECF1", Codfilial = "1", Data = DateTime.Today, Valor = 50, Codoperrecargacel = 0 } });
                // Carrier 33 is not registered, so this payment is refused.
                esquema.RecebimentosDeFatura.Add(new DefinicaoRecebimentoDeFatura { Recebimento = new PCRECFATURAECF { Numpedecf = 4, Numcaixa = 1, Codfunccx = 5, Numserieequip = "ECF1", Codfilial = "1", Data = DateTime.Today, Valor = 50, Codoperrecargacel = 33 } });

                var inconsistencias = Processar(esquema).ToString();

                // One row each for the gift card sale and the recharge, and only order 3 among the
                // bill payments.
                Assert.Equal(1, CentralDeTeste.Contar<PCVENDAGIFTCARDECF>(central));
                Assert.Equal(1, CentralDeTeste.Contar<PCRECARGACEL>(central));
                Assert.Equal(3m, central.CarregarLista(new PCRECFATURAECF()).Single().Numpedecf);
                Assert.Contains("Codigo = 33", inconsistencias);
                // The refused bill payment stays in the package; the imported parts leave it.
                Assert.Single(esquema.RecebimentosDeFatura);
                Assert.Empty(esquema.GiftCards);
            }
        }
    }
}
