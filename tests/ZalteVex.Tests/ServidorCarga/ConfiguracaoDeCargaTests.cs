using System.IO;
using System.Linq;
using Xunit;
using ZalteVex.Definicoes.Servidor;

namespace ZalteVex.Tests.ServidorCarga
{
    public class ConfiguracaoDeCargaTests
    {
        private static readonly string Arquivo =
            Path.Combine(Path.GetDirectoryName(typeof(Registro).Assembly.Location), "ZalteVex.Configuracao.xml");

        /// <summary>
        /// What the window's Salvar writes (groups, schedules, automatic load) is what the next
        /// start reads from the settings file.
        /// </summary>
        [Fact]
        public void GruposEHorariosSalvosEstaoLaAoReabrir()
        {
            var original = File.Exists(Arquivo) ? File.ReadAllText(Arquivo) : null;
            try
            {
                var registro = Registro.CarregarConfiguracoes();
                // The window reads both lists at start, before Editar.
                _ = registro.ServidorDeCarga.AgendamentosDeCarga;
                var precos = new GruposDeCarga("Precos", new[] { "PCTABPR", "PCPRECOPROM" });
                registro.ServidorDeCarga.CargaAutomaticaAtiva = true;
                registro.ServidorDeCarga.DefinirGruposDeCarga(new[] { precos, new GruposDeCarga("Novo Grupo", new string[0]) });
                registro.ServidorDeCarga.DefinirHorariosCargaAutomaticaDeGrupo(new[]
                {
                    new AgendamentoDeCarga(precos, "07:30"),
                    new AgendamentoDeCarga(new GruposDeCarga(null, new[] { "PCCOB" }), "22:00")
                });
                registro.SalvarConfiguracoes();
                // Cancelar after Salvar reads the groups again in the same session: the new ones.
                Assert.Equal(new[] { "Precos" }, registro.ServidorDeCarga.GruposDeCarga.Select(g => g.Nome));

                var reaberto = Registro.CarregarConfiguracoes().ServidorDeCarga;

                Assert.True(reaberto.CargaAutomaticaAtiva);
                // A group with no table ticked is not kept.
                Assert.Equal(new[] { "Precos:PCTABPR,PCPRECOPROM" }, reaberto.GruposDeCarga.Select(g => g.Nome + ":" + string.Join(",", g.Tabelas)));
                Assert.Equal(new[] { "07:30 - Precos", "22:00 - Total" }, reaberto.AgendamentosDeCarga.Select(a => a.ToString()));
                Assert.Same(reaberto.GruposDeCarga[0], reaberto.AgendamentosDeCarga[0].Grupo);
            }
            finally
            {
                if (original == null)
                    File.Delete(Arquivo);
                else
                    File.WriteAllText(Arquivo, original);
            }
        }

        /// <summary>
        /// Schedules set again in the same session are the ones read afterwards.
        /// </summary>
        [Fact]
        public void HorariosRedefinidosSaoOsLidosEmSeguida()
        {
            var carga = new ServidorDeCarga { TabelasCargaParcial = "Precos:PCTABPR", HorariosCargaAutomaticaDeGrupo = "Precos,07:30" };
            Assert.Equal(new[] { "07:30 - Precos" }, carga.AgendamentosDeCarga.Select(a => a.ToString()));

            carga.DefinirHorariosCargaAutomaticaDeGrupo(new[] { new AgendamentoDeCarga(carga.GruposDeCarga[0], "22:00") });

            Assert.Equal(new[] { "22:00 - Precos" }, carga.AgendamentosDeCarga.Select(a => a.ToString()));
        }
    }
}
