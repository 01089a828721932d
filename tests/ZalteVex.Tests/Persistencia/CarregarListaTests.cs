/*
 * Checks how CarregarLista turns LINQ filters into queries on a freshly created TESTEPRODUTO
 * table, and also covers column projection and ContarRegistros. Product 2 carries only a code and
 * a description, so each filter form is also checked for how it treats null columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Xunit;
using ZalteVex.Persistencia;

namespace ZalteVex.Tests.Persistencia
{
    public class CarregarListaTests
    {
        /// <summary>
        /// Product 2 has null price, date and group. Products 1 and 4 share group A, and 1 and 3
        /// both contain ARROZ.
        /// </summary>
        internal static void InserirProdutos(IPersistencia persistencia)
        {
            persistencia.Persistir(TipoPersistencia.Inserir, new TESTEPRODUTO { Codigo = 1, Descricao = "ARROZ", Preco = 10.5m, Cadastro = new DateTime(2024, 1, 10), Grupo = "A", Proxnum = 50 });
            persistencia.Persistir(TipoPersistencia.Inserir, new TESTEPRODUTO { Codigo = 2, Descricao = "FEIJAO" });
            persistencia.Persistir(TipoPersistencia.Inserir, new TESTEPRODUTO { Codigo = 3, Descricao = "ARROZ INTEGRAL", Preco = 20m, Cadastro = new DateTime(2024, 2, 1) });
            persistencia.Persistir(TipoPersistencia.Inserir, new TESTEPRODUTO { Codigo = 4, Descricao = "CAFE", Preco = 30m, Cadastro = new DateTime(2024, 3, 1), Grupo = "A" });
        }

        [Fact]
        public void CarregaAsLinhasComCadaFormaDeFiltroEComProjecaoEConta()
        {
            using (var persistencia = BancoDeTeste.NovaConexao(typeof(TESTEPRODUTO)))
            {
                InserirProdutos(persistencia);
                decimal dois = 2;
                var referencia = new { Minimo = 20m, Data = new DateTime(2024, 2, 1) };
                var lista = new List<decimal> { 1, 4 };
                // Sorts the codes so the asserts do not depend on the order in which the database
                // returns rows.
                decimal[] Codigos(Expression<Func<TESTEPRODUTO, bool>> filtro) =>
                    persistencia.CarregarLista(new TESTEPRODUTO(), filtro).Select(p => p.Codigo).OrderBy(c => c).ToArray();

                // A captured local is read as a value. The anonymous object's members in the next
                // lines are read the same way.
                Assert.Equal(new[] { 2m }, Codigos(p => p.Codigo == dois));
                Assert.Equal(new[] { 1m, 3m, 4m }, Codigos(p => p.Codigo != 2));
                // Product 2's null price does not satisfy the comparison, so only product 1 (10.5)
                // matches.
                Assert.Equal(new[] { 1m }, Codigos(p => p.Preco < 20));
                Assert.Equal(new[] { 3m, 4m }, Codigos(p => p.Preco >= referencia.Minimo));
                Assert.Equal(new[] { 3m }, Codigos(p => p.Cadastro == referencia.Data));
                // .Value.Date on both sides compares the day only.
                Assert.Equal(new[] { 3m }, Codigos(p => p.Cadastro.Value.Date == referencia.Data.Date));
                Assert.Equal(new[] { 4m }, Codigos(p => p.Grupo == "A" && p.Preco > 10.5m));
                Assert.Equal(new[] { 1m, 2m }, Codigos(p => p.Codigo == 1 || p.Descricao == "FEIJAO"));
                // Null tests on columns: only product 3 has no group and a price.
                Assert.Equal(new[] { 3m }, Codigos(p => p.Grupo == null && p.Preco != null));
                Assert.Equal(new[] { 1m, 2m }, Codigos(p => !(p.Codigo > 2)));
                Assert.Equal(new[] { 1m, 4m }, Codigos(p => lista.Contains(p.Codigo)));
                Assert.Equal(new[] { 1m, 3m }, Codigos(p => p.Descricao.Contains("ARROZ")));
                // Coalescing puts the null groups of products 2 and 3 under B.
                Assert.Equal(new[] { 2m, 3m }, Codigos(p => (p.Grupo ?? "B") == "B"));
                // Only product 2 has no price, so only its GetValueOrDefault(0) gives 0.
                Assert.Equal(new[] { 2m }, Codigos(p => p.Preco.GetValueOrDefault(0) == 0));
                Assert.Equal(new[] { 4m }, Codigos(p => p.Descricao.ToUpper().Equals("CAFE")));
                Assert.Equal(new[] { 1m, 2m, 3m, 4m }, persistencia.CarregarLista(new TESTEPRODUTO()).Select(p => p.Codigo).OrderBy(c => c));

                // The projection picks columns but still returns TESTEPRODUTO. The unselected
                // Preco is left null, and the row identification is still filled.
                var projetado = persistencia.CarregarLista(new TESTEPRODUTO(), p => new { p.Descricao, p.Grupo }, p => p.Codigo == 1).Single();
                Assert.Equal("ARROZ", projetado.Descricao);
                Assert.Equal("A", projetado.Grupo);
                Assert.Null(projetado.Preco);
                Assert.False(string.IsNullOrEmpty(projetado.IdentificacaoDoRegistro));

                // Products 1 and 4.
                Assert.Equal(2, persistencia.ContarRegistros<TESTEPRODUTO>(p => p.Grupo == "A"));
            }
        }
    }
}
