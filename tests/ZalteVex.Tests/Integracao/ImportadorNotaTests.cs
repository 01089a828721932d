/*
 * Runs checkout sales through ProcessadorDePacotes.ProcessarEsquema against a prepared central
 * database, then reads the tables back to check what the import wrote, left pending or rolled
 * back. Each test opens a central with Central() and may adjust branch parameters, products or
 * stock first. It builds a sale with Venda and calls Processar, whose returned text is empty when
 * the import succeeds and otherwise holds the refusal messages. The asserts compare counters,
 * stock and sale rows with CarregarLista. Those numbers rely on the counters the shared setup
 * leaves: order 300, sale transaction 1000 and invoice 500, as the rolled-back test confirms by
 * finding them unchanged.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Integracao;
using ZalteVex.Persistencia;

namespace ZalteVex.Tests.Integracao
{
    /// <summary>
    /// A checkout sale invoiced into the central database by ImportadorNota, through
    /// ProcessadorDePacotes.ProcessarEsquema, with the ERP's procedures played by the stand-ins in
    /// stubs/oracle.
    /// </summary>
    public class ImportadorNotaTests
    {
        /// <summary>
        /// Wraps the sale in a package from checkout 1 marked as exported and returns the text
        /// ProcessarEsquema appended to the builder. The tests read an empty string as an import
        /// with no inconsistency and search the text for refusal messages.
        /// </summary>
        private static string Processar(DefinicaoPedidoECF venda)
        {
            // Gathers every refusal message for the sale. ValidacaoTests shows several messages
            // piling up for one sale.
            var inconsistencias = new StringBuilder();
            ProcessadorDePacotes.ProcessarEsquema(new EsquemaExportacao { Numcaixa = 1, PedidoExportado = true, Pedido = venda }, CentralDeTeste.Registro(), inconsistencias);
            return inconsistencias.ToString();
        }

        /// <summary>
        /// The master data of CentralDeTeste plus product 101 with stock 30 in branch 1; product
        /// 100 has stock 50.
        /// </summary>
        private static IPersistencia Central()
        {
            var central = CentralDeTeste.Preparar();
            CentralDeTeste.InserirCadastros(central);
            // Product 101 exists only from here on, so the second item of Venda is valid only on
            // this central. A test that swaps that item for another code must insert the product
            // itself, as the refusal and production tests do.
            central.Persistir(TipoPersistencia.Inserir, new PCPRODUT { Codprod = 101, Tipomerc = "L" });
            // Stock 30 in branch 1 is the start of the 30 to 29 drop the tests assert after one
            // unit of 101 is sold.
            central.Persistir(TipoPersistencia.Inserir, new PCEST { Codprod = 101, Codfilial = "1", Qtestger = 30 });
            return central;
        }

        /// <summary>
        /// Two items (2 x 100 at 10, 1 x 101 at 5, ICMS 18% on the price, commission 5%, PIS 1.65%) paid in two
        /// installments of 15 and 10, to be invoiced ("S").
        /// </summary>
        private static DefinicaoPedidoECF Venda(decimal numpedecf)
        {
            // The asserts show the base sale's first item as 2 x product 100 at 10 for client 10.
            var venda = CentralDeTeste.Venda(numpedecf);
            venda.Pedido.Faturanotaservfat = "S";
            venda.Pedido.Serieecf = "1";
            // Split into hour and minute on the order: the first test expects Horafat 14 and
            // Minutofat 35.
            venda.Pedido.Horacupom = "14:35";
            // 25 is 2 x 10 + 1 x 5, the sum of the items, and also 15 + 10, the sum of the
            // installments. The invoice total, the ICMS base and the single merged installment of
            // the recalculation test all come out at 25.
            venda.Pedido.Vlatend = venda.Pedido.Vltotal = 25;
            // The auxiliary codes key the PCABASTEMB rows the recalculation test expects: 7891000
            // with 2 units and 7891001 with 1.
            venda.Itens[0].Codauxiliar = 7891000;
            venda.Itens.Add(new PCPEDIECF { Numpedecf = numpedecf, Numseq = 2, Codprod = 101, Codauxiliar = 7891001, Codfilial = "1", Codst = 1, Ptabela = 5, Pvenda = 5, Qt = 1, St = 0 });
            foreach (var item in venda.Itens)
            {
                // The base equals the unit price, so at 18% the single ICMS row expects base 25 (2
                // x 10 + 5) and tax 4.5 (25 x 0.18).
                item.Baseicms = item.Pvenda;
                item.Percicm = 18;
                // A 5% commission on the 25 total gives the invoice's Comissao of 1.25 and the
                // installments' Percom of 5.
                item.Percom = 5;
                item.Perpis = 1.65m;
            }
            foreach (var valor in new decimal[] { 15, 10 })
            {
                // Client 10 matches the name CLIENTE 10 asserted on the invoice. Both installments
                // fall due 30 days after the test day.
                venda.Parcelas.Add(new PCPRESTECF { Codcli = 10, Codcob = "D", Valor = valor, Codfilial = "1", Dtemissao = DateTime.Today, Dtvenc = DateTime.Today.AddDays(30) });
            }
            return venda;
        }

        /// <summary>
        /// Filters on product only, not on branch, so Single throws when the product has no stock
        /// row or more than one. A row that exists with no quantity comes back as null.
        /// </summary>
        private static decimal? Estoque(IPersistencia central, decimal codprod)
        {
            return central.CarregarLista(new PCEST()).Single(e => e.Codprod == codprod).Qtestger;
        }

        /// <summary>
        /// The plain invoicing path. Each counter is read once and moved on by one, and every
        /// written row carries the same order, transaction and invoice numbers.
        /// </summary>
        [Fact]
        public void VendaDeDoisItensEmDuasParcelas_GravaPedidoPreNotaMovimentacoesEParcelasComOsNumeradoresEBaixaOEstoque()
        {
            using (var central = Central())
            {
                // Gives product 100 a last ST entry of 77 so the complement row can be checked for
                // carrying it. Product 101 has none, so its complement expects null.
                var estoque = central.CarregarLista(new PCEST()).Single(e => e.Codprod == 100);
                estoque.Numtransultentst = 77;
                central.Persistir(TipoPersistencia.Alterar, estoque);

                Assert.Equal(string.Empty, Processar(Venda(90)));

                // Order 300 of RCA 7, sale transaction 1000, invoice 500 of branch 1.
                var pedido = central.CarregarLista(new PCPEDC()).Single();
                // The order number 300 and transaction 1000 are the counter values read, which is
                // why PCUSUARI and PCCONSUM later hold 301 and 1001.
                Assert.Equal(new object[] { 300m, 1000m, "F", 14m, 35m }, new object[] { pedido.Numped, pedido.Numtransvenda, pedido.Posicao, pedido.Horafat, pedido.Minutofat });
                // Items keep their checkout sequence and product. Quantities are formatted with no
                // decimals so that a stored 2.000 compares as 2.
                Assert.Equal(new[] { "1:100:2", "2:101:1" }, central.CarregarLista(new PCPEDI()).Where(i => i.Numped == 300).OrderBy(i => i.Numseq).Select(i => i.Numseq + ":" + i.Codprod + ":" + i.Qt.ToString("0")));
                var nota = central.CarregarLista(new PCNFSAIDPREFAT()).Single();
                // Invoice 500 comes from the branch counter and series 1 from Serieecf. Comissao
                // 1.25 is 5% of the 25 total.
                Assert.Equal(new object[] { 300m, 1000m, 500m, "1", "NF", 512m, 25m, "CLIENTE 10", 1.25m },
                    new object[] { nota.Numped, nota.Numtransvenda, nota.Numnota, nota.Serie, nota.Especie, nota.Codfiscal, nota.Vltotal, nota.Cliente, nota.Comissao });
                // A normal sale, whatever the presence type ("0" when the checkout sends none).
                Assert.Equal(new[] { "0", "1" }, new[] { nota.Idtipopresenca, nota.Finalidadenfe });
                var movimentacoes = central.CarregarLista(new PCMOVPREFAT()).OrderBy(m => m.Numseq).ToList();
                Assert.Equal(new[] { "S:100:2:10", "S:101:1:5" }, movimentacoes.Select(m => m.Codoper + ":" + m.Codprod + ":" + m.Qt.Value.ToString("0") + ":" + m.Punit.Value.ToString("0")));
                // Every movement shares the order, transaction and invoice numbers and keeps its
                // item's PIS rate of 1.65.
                Assert.All(movimentacoes, m => Assert.Equal(new object[] { 300m, 1000m, 500m, 1.65m }, new object[] { m.Numped, m.Numtransvenda, m.Numnota, m.Perpis }));
                var complementos = central.CarregarLista(new PCMOVCOMPLEPREFAT()).OrderBy(c => c.Numtransitem).ToList();
                // There is one complement per movement, matched on Numtransitem and in the same
                // order.
                Assert.Equal(movimentacoes.Select(m => m.Numtransitem), complementos.Select(c => c.Numtransitem));
                // Product 100's last ST entry is carried on its complement.
                Assert.Equal(new decimal?[] { 77, null }, complementos.Select(c => c.Numtransultentstant));
                // Both items use the same 18% rate, so there is exactly one base row: base 25, tax
                // 4.5.
                Assert.Equal(new object[] { 1000m, 18m, 25m, 4.5m }, central.CarregarLista(new PCNFBASEPREFAT()).Select(b => new object[] { b.Numtransvenda, b.Aliquota, b.Vlbase, b.Vlicms }).Single());
                // The installments take the invoice number and, afterwards, the 5% commission.
                var parcelas = central.CarregarLista(new PCPRESTPREFAT()).OrderBy(p => p.Prest).ToList();
                Assert.Equal(new[] { "1:15", "2:10" }, parcelas.Select(p => p.Prest + ":" + p.Valor.Value.ToString("0")));
                Assert.All(parcelas, p => Assert.Equal(new object[] { 300m, 1000m, 500m, 5m }, new object[] { p.Numped, p.Numtransvenda, p.Duplic, p.Percom }));

                // Stock drops by the quantities sold: 50 - 2 = 48 and 30 - 1 = 29.
                Assert.Equal(new decimal?[] { 48, 29 }, new[] { Estoque(central, 100), Estoque(central, 101) });
                // The client's last purchase date becomes the day of the import.
                Assert.Equal(DateTime.Today, central.CarregarLista(new PCCLIENT()).Single().Dtultcomp);
                // Each counter moved on by exactly one: order 300 to 301, transaction 1000 to
                // 1001, invoice 500 to 501.
                Assert.Equal(301m, central.CarregarLista(new PCUSUARI()).Single().Proxnumped);
                Assert.Equal(1001m, central.CarregarLista(new PCCONSUM()).Single().Proxnumtransvenda);
                Assert.Equal(501m, central.CarregarLista(new PCFILIAL()).Single().Proxnumnota);
                // The checkout header is stored as well, pointing back at the order and
                // transaction it produced and flagged as imported.
                var pedidoDoCaixa = central.CarregarLista(new PCPEDCECF()).Single();
                Assert.Equal(new object[] { 300m, 1000m, "F", "S" }, new object[] { pedidoDoCaixa.Numped, pedidoDoCaixa.Numtransvenda, pedidoDoCaixa.Posicao, pedidoDoCaixa.Importado });
                // The checkout items and installments are kept, two of each.
                Assert.Equal(2, CentralDeTeste.Contar<PCPEDIECF>(central));
                Assert.Equal(2, CentralDeTeste.Contar<PCPRESTECF>(central));
            }
        }

        /// <summary>
        /// With recalculation at checkout on for the branch, the invoice rows are written by the
        /// procedure named in Rotinalanc. The test then reads back what that procedure left.
        /// </summary>
        [Fact]
        public void FilialComRecalculoNoCheckout_ChamaAProcedureDeFaturamentoELeAsLinhasQueElaGravou()
        {
            using (var central = Central())
            {
                var filial = central.CarregarLista(new PCFILIAL()).Single();
                filial.Utilizarecalculostcheckout = "S";
                central.Persistir(TipoPersistencia.Alterar, filial);
                // Packaged storefront sales are counted from the movements read back.
                central.Persistir(TipoPersistencia.Inserir, new PCPARAMFILIAL { Nome = "USAESTOQUELOJAPOREMBALAGEM", Codfilial = "1", Valor = "S" });
                var venda = Venda(91);
                // On this path the invoice number is taken from the receipt number, 123, instead
                // of the branch counter of 500.
                venda.Pedido.Numcupom = 123;

                Assert.Equal(string.Empty, Processar(venda));

                Assert.Equal(300m, central.CarregarLista(new PCPEDC()).Single().Numped);
                var nota = central.CarregarLista(new PCNFSAIDPREFAT()).Single();
                Assert.Equal(new object[] { 300m, 1000m, 123m, "P_PC_FATURAMENTOZALTEVEX" }, new object[] { nota.Numped, nota.Numtransvenda, nota.Numnota, nota.Rotinalanc });
                // Here quantities are read from Qtcont, and only the movements of transaction 1000
                // are taken.
                Assert.Equal(new[] { "100:2", "101:1" }, central.CarregarLista(new PCMOVPREFAT()).Where(m => m.Numtransvenda == 1000).OrderBy(m => m.Numseq).Select(m => m.Codprod + ":" + m.Qtcont.Value.ToString("0")));
                // On this path the two installments of 15 and 10 come back as a single row of 25.
                Assert.Equal(new object[] { 300m, 25m }, central.CarregarLista(new PCPRESTPREFAT()).Select(p => new object[] { p.Numped, p.Valor }).Single());
                // With USAESTOQUELOJAPOREMBALAGEM set, there is one storefront row per auxiliary
                // code, holding the units sold.
                Assert.Equal(new[] { "7891000:2", "7891001:1" }, central.CarregarLista(new PCABASTEMB()).OrderBy(a => a.Codauxiliar).Select(a => a.Codauxiliar + ":" + a.Qtvenda.Value.ToString("0")));
                // Stock still falls to 48 and 29, as on the plain path.
                Assert.Equal(new decimal?[] { 48, 29 }, new[] { Estoque(central, 100), Estoque(central, 101) });
                Assert.Equal(1, CentralDeTeste.Contar<PCPEDCECF>(central));
            }
        }

        /// <summary>
        /// With Faturanotaservfat N, the sale is stored only at checkout level and waits without an
        /// invoice.
        /// </summary>
        [Fact]
        public void VendaComFaturanotaservfatN_FicaPendenteSemNota()
        {
            using (var central = Central())
            {
                var venda = Venda(92);
                venda.Pedido.Faturanotaservfat = "N";

                Assert.Equal(string.Empty, Processar(venda));

                var pedidoDoCaixa = central.CarregarLista(new PCPEDCECF()).Single();
                // Position L, not imported and with no order number, so no counter is consumed.
                Assert.Equal(new object[] { "L", "N", null }, new object[] { pedidoDoCaixa.Posicao, pedidoDoCaixa.Importado, pedidoDoCaixa.Numped });
                Assert.Equal(2, CentralDeTeste.Contar<PCPEDIECF>(central));
                Assert.Equal(0, CentralDeTeste.Contar<PCPEDC>(central));
                Assert.Equal(0, CentralDeTeste.Contar<PCNFSAIDPREFAT>(central));
                Assert.Equal(0, CentralDeTeste.Contar<PCMOVPREFAT>(central));
                // Stock stays at 50 and 30, and the order counter stays at 300.
                Assert.Equal(new decimal?[] { 50, 30 }, new[] { Estoque(central, 100), Estoque(central, 101) });
                Assert.Equal(300m, central.CarregarLista(new PCUSUARI()).Single().Proxnumped);
            }
        }

        /// <summary>
        /// Importing the same checkout order twice: the second run is refused and leaves the first
        /// run's rows, stock and counters as they were.
        /// </summary>
        [Fact]
        public void VendaJaImportada_NaoEImportadaDuasVezes()
        {
            using (var central = Central())
            {
                Assert.Equal(string.Empty, Processar(Venda(93)));

                // A fresh sale object with the same number 93 is refused, so the duplicate is
                // detected by key and not by object.
                Assert.Contains("O pedido 93 do caixa 1 já foi importado", Processar(Venda(93)));

                Assert.Equal(1, CentralDeTeste.Contar<PCPEDC>(central));
                Assert.Equal(1, CentralDeTeste.Contar<PCNFSAIDPREFAT>(central));
                Assert.Equal(2, CentralDeTeste.Contar<PCMOVPREFAT>(central));
                Assert.Equal(new decimal?[] { 48, 29 }, new[] { Estoque(central, 100), Estoque(central, 101) });
                Assert.Equal(301m, central.CarregarLista(new PCUSUARI()).Single().Proxnumped);
            }
        }

        /// <summary>
        /// Product 102 exists with no stock row, and client 99 does not exist at all.
        /// </summary>
        [Fact]
        public void VendaDeProdutoSemEstoqueEClienteInexistente_RecusadaSemDeixarAVenda()
        {
            using (var central = Central())
            {
                central.Persistir(TipoPersistencia.Inserir, new PCPRODUT { Codprod = 102, Tipomerc = "L" });
                var venda = Venda(94);
                venda.Pedido.Codcli = 99;
                // The second item now points at 102 instead of 101.
                venda.Itens[1].Codprod = 102;

                // The test checks only the client message; it asks nothing about a message for the
                // stock.
                Assert.Contains("O cliente 99 não existe no sistema", Processar(venda));

                // The validator makes the missing stock row (empty); nothing of the sale is written.
                Assert.Null(Estoque(central, 102));
                // No checkout header, order or invoice is written, and the order counter stays at
                // 300, so the refusal comes before any number is taken.
                Assert.Equal(0, CentralDeTeste.Contar<PCPEDCECF>(central));
                Assert.Equal(0, CentralDeTeste.Contar<PCPEDC>(central));
                Assert.Equal(0, CentralDeTeste.Contar<PCNFSAIDPREFAT>(central));
                Assert.Equal(300m, central.CarregarLista(new PCUSUARI()).Single().Proxnumped);
            }
        }

        [Fact]
        public void ItemComControleDeVasilhameSemRegistro_ImportaAVendaSemGravarControle()
        {
            using (var central = Central())
            {
                // The parameter is on and the item carries container fields, but the central holds
                // no control rows. The sale still imports, and no PCCONTROLEVASILHAMEEMB row is
                // written.
                central.Persistir(TipoPersistencia.Inserir, new PCPARAMFILIAL { Nome = "CONTROLAVASILHAMEFRENTECX", Codfilial = "1", Valor = "S" });
                var venda = Venda(96);
                venda.Itens[0].Codvasilhameecf = 5;
                venda.Itens[0].Codcontrolevasilhame = 9;
                venda.Itens[0].Qtsaidavasilhame = 2;

                Assert.Equal(string.Empty, Processar(venda));

                Assert.Equal(1, CentralDeTeste.Contar<PCPEDC>(central));
                Assert.Equal(0, CentralDeTeste.Contar<PCCONTROLEVASILHAMEEMB>(central));
            }
        }

        /// <summary>
        /// With production on demand, selling finished product 200 first produces it from its
        /// formula.
        /// </summary>
        [Fact]
        public void ProducaoSobDemanda_MateriaPrimaEIntermediarioSemEstoqueNaFilialEntramSemCusto()
        {
            using (var central = Central())
            {
                central.Persistir(TipoPersistencia.Inserir, new PCPARAMFILIAL { Nome = "USAPRODUCAOSOBDEMANDA", Codfilial = "1", Valor = "S" });
                // 200 is made of 2 x 201 and 1 x 202, 202 of 1 x 203; only 200 and 203 have
                // stock rows in branch 1.
                foreach (var produto in new[] { new PCPRODUT { Codprod = 200, Tipomerc = "PA" }, new PCPRODUT { Codprod = 201, Tipomerc = "L" },
                                                new PCPRODUT { Codprod = 202, Tipomerc = "SA" }, new PCPRODUT { Codprod = 203, Tipomerc = "L" } })
                {
                    central.Persistir(TipoPersistencia.Inserir, produto);
                }
                // Product 200 starts at 0, so the sale balances only because the import produces
                // one unit first.
                central.Persistir(TipoPersistencia.Inserir, new PCEST { Codprod = 200, Codfilial = "1", Qtestger = 0 });
                // Only 203 has a cost, 3, which is why only its consumption carries a cost.
                central.Persistir(TipoPersistencia.Inserir, new PCEST { Codprod = 203, Codfilial = "1", Qtestger = 10, Custofin = 3 });
                central.Persistir(TipoPersistencia.Inserir, new PCFORMPROD { Codprodacab = 200, Codprodmp = 201, Qtprodmp = 2 });
                central.Persistir(TipoPersistencia.Inserir, new PCFORMPROD { Codprodacab = 200, Codprodmp = 202, Qtprodmp = 1 });
                central.Persistir(TipoPersistencia.Inserir, new PCFORMPROD { Codprodacab = 202, Codprodmp = 203, Qtprodmp = 1 });
                var venda = Venda(97);
                venda.Itens[1].Codprod = 200;
                venda.Itens[1].Tipomerc = "PA";

                Assert.Equal(string.Empty, Processar(venda));

                // Read in Numtransitem order: 203 is consumed to make 202. Then 201 (2 units, no
                // stock row, no cost) and 202 are consumed to make 200. A missing cost prints as
                // an empty field after the last colon.
                Assert.Equal(new[] { "SP:203:1:3", "EP:202:1:", "SP:201:2:", "SP:202:1:", "EP:200:1:" },
                    central.CarregarLista(new PCMOV()).OrderBy(m => m.Numtransitem).Select(m => m.Codoper + ":" + m.Codprod + ":" + m.Qt.Value.ToString("0") + ":" + m.Custofin?.ToString("0")));
                // 200 took in the 1 produced and gave the 1 sold.
                Assert.Equal(new decimal?[] { 0, 9 }, new[] { Estoque(central, 200), Estoque(central, 203) });
            }
        }

        /// <summary>
        /// A number clash found after the counters are read must roll back the whole transaction.
        /// </summary>
        [Fact]
        public void NumeroDePedidoJaUsado_DesfazATransacaoInteira()
        {
            using (var central = Central())
            {
                // RCA 7's counter points at an order that exists already.
                central.Persistir(TipoPersistencia.Inserir, new PCPEDC { Numped = 300, Codusur = 7, Posicao = "F" });

                // The message names the clashing order number and the user whose counter produced
                // it.
                Assert.Contains("Já existe um pedido com o numped: 300 obtido do cadastro do Usuario: 7", Processar(Venda(95)));

                // The counters are back at 300, 1000 and 500, and the only order is the one
                // inserted beforehand, so no increment or sale row survived the rollback.
                Assert.Equal(300m, central.CarregarLista(new PCUSUARI()).Single().Proxnumped);
                Assert.Equal(1000m, central.CarregarLista(new PCCONSUM()).Single().Proxnumtransvenda);
                Assert.Equal(500m, central.CarregarLista(new PCFILIAL()).Single().Proxnumnota);
                Assert.Equal(1, CentralDeTeste.Contar<PCPEDC>(central));
                Assert.Equal(0, CentralDeTeste.Contar<PCPEDCECF>(central));
            }
        }
    }
}
