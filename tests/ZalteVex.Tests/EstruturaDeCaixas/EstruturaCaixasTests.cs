/*
 * Checks that building EstruturaCaixas fills in what the central lacks. A checkout with a branch
 * but no billing entry gets an inactive entry, and a branch without a rule gets one. Only active
 * checkouts whose branch has a rule are defined for billing. The tables are emptied and seeded
 * first, so the counts are exact.
 */
using System.Linq;
using Xunit;
using ZalteVex.Entidades.Winthor;
using ZalteVex.EstruturaDeCaixas;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.Tests.Persistencia;
using ZalteVex.Tests.ServidorCarga;

namespace ZalteVex.Tests.EstruturaDeCaixas
{
    public class EstruturaCaixasTests
    {
        /// <summary>
        /// Checkouts 1 and 2 have no billing entry and branch 2 no rule: they are inserted, new
        /// entries blocked, so only checkout 3 (active, branch with a rule) is defined for billing.
        /// A checkout without a branch gets neither.
        /// </summary>
        [Fact]
        public void IncluiEntradasDeFaturamentoERegrasDeFilialQueFaltam()
        {
            using (var central = PersistenciaOracle.NovaInstancia(LojaDeTeste.Central))
            {
                LojaDeTeste.PrepararCentral();
                // Both checkout tables are emptied so that only the rows seeded below exist.
                central.ExecutarScript("DELETE FROM PCCAIXASFATURAMENTOAUTOSERV");
                central.ExecutarScript("DELETE FROM PCCAIXA");
                central.Persistir(TipoPersistencia.Inserir, new PCCAIXA { Numcaixa = 1, Codfilial = "2" });
                central.Persistir(TipoPersistencia.Inserir, new PCCAIXA { Numcaixa = 2, Codfilial = "2" });
                central.Persistir(TipoPersistencia.Inserir, new PCCAIXA { Numcaixa = 3, Codfilial = "1" });
                // Checkout 5 has no branch and must get neither an entry nor a rule.
                central.Persistir(TipoPersistencia.Inserir, new PCCAIXA { Numcaixa = 5 });
                central.Persistir(TipoPersistencia.Inserir, new PCCAIXASFATURAMENTOAUTOSERV { Numcaixa = 3, Ativo = "S", Endereco = LojaDeTeste.CaixaUm });
                central.Persistir(TipoPersistencia.Inserir, new PCSERVIDORDELOJA { Codfilial = "1", Tipodeservidor = "LJ", Endereco = "127.0.0.1" });

                // The constructor itself writes the missing rows, which are read straight after
                // it.
                var estrutura = new EstruturaCaixas(central);

                var entradas = central.CarregarLista(new PCCAIXASFATURAMENTOAUTOSERV()).OrderBy(c => c.Numcaixa).ToList();
                // Checkouts 1 and 2 get a "CAIXA n" description, Ativo "N" and user "caixa".
                // Checkout 3 keeps its own entry, with empty description and user.
                Assert.Equal(new[] { "1:CAIXA 1:N:caixa", "2:CAIXA 2:N:caixa", "3::S:" },
                    entradas.Select(c => c.Numcaixa + ":" + c.Descricao + ":" + c.Ativo + ":" + c.Usuario));
                // Single requires exactly one rule for branch 2.
                var regra = central.CarregarLista(new PCSERVIDORDELOJA(), f => f.Codfilial == "2").Single();
                Assert.Equal("S:N:100", regra.Exibircaixasmonitoramento + ":" + regra.Tipodeservidor + ":" + regra.Percentualcritico);
                // Branch 1's rule was stored as "LJ" and is exposed as the type "Loja".
                Assert.Equal(new[] { "3:1:Loja" }, estrutura.DefinicaoCaixasFaturamento.Select(d => d.NumeroDoCaixa + ":" + d.CodigoFilial + ":" + d.Filial.Tipo));
                // The two branch servers are branch 1's seeded rule and branch 2's inserted one.
                Assert.Equal(2, estrutura.FiliaisServidores.Length);
            }
        }
    }
}
