/*
 * Tests Registro's settings persistence: creating the default file, saving and reloading,
 * numbering groups kept under the current user's registry with a check that rejects edited values,
 * and migration from the old FATURAMENTO key. These tests change the real settings file beside the
 * assembly and real registry keys. The file is put back and the keys are deleted afterwards.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;
using ZalteVex.Definicoes.Servidor;

namespace ZalteVex.Tests.Definicoes
{
    public class RegistroTests
    {
        /// <summary>
        /// The file path is taken from the assembly's location. Deleting this file is what makes
        /// CarregarConfiguracoes write the defaults.
        /// </summary>
        private static readonly string Arquivo =
            Path.Combine(Path.GetDirectoryName(typeof(Registro).Assembly.Location), "ZalteVex.Configuracao.xml");

        [Fact]
        public void CarregarConfiguracoes_GravaOPadraoQuandoAusenteESalvarConfiguracoesPersiste()
        {
            // Other tests may rely on the settings file beside the DLL: it is put back afterwards.
            var original = File.Exists(Arquivo) ? File.ReadAllText(Arquivo) : null;
            try
            {
                File.Delete(Arquivo);

                var padrao = Registro.CarregarConfiguracoes();
                Assert.True(File.Exists(Arquivo));
                Assert.Equal("1521", padrao.BancoDeDados.Porta);
                Assert.Equal(8, padrao.FaturamentosSimultaneos.Venda);

                // A second load reads the file, so an equal Identificacao shows the value was
                // persisted rather than made anew on each load.
                var lido = Registro.CarregarConfiguracoes();
                Assert.Equal(padrao.Identificacao, lido.Identificacao);

                lido.Faturamento.EnderecoFila = "127.0.0.1";
                // With DefinicaoSimples false, the connection string is the full descriptor. The
                // expected string below takes HOST from Endereco, SID from NomeDoServico, and PORT
                // 1521 from the default, which is never set here.
                lido.BancoDeDados.DefinicaoSimples = false;
                lido.BancoDeDados.Endereco = "127.0.0.1";
                lido.BancoDeDados.NomeDoServico = "XE";
                lido.BancoDeDados.Usuario = "ERP";
                lido.BancoDeDados.Senha = "erp";
                lido.SalvarConfiguracoes();

                var relido = Registro.CarregarConfiguracoes();
                Assert.Equal("127.0.0.1", relido.Faturamento.EnderecoFila);
                Assert.Equal(lido.Identificacao, relido.Identificacao);
                Assert.Equal("Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST=127.0.0.1)(PORT=1521)))(CONNECT_DATA=(SID=XE)));User ID=ERP;Password=erp",
                    relido.BancoDeDados.ObterStringDeConexao());
                // Reading the file runs the constructor that saves the defaults; the file keeps
                // what was saved.
                Assert.Equal("127.0.0.1", Registro.CarregarConfiguracoes().Faturamento.EnderecoFila);
            }
            finally
            {
                if (original == null)
                    File.Delete(Arquivo);
                else
                    File.WriteAllText(Arquivo, original);
            }
        }

        [Fact]
        public void GrupoDeNumeracao_MantemOsValoresERecusaHashAdulterado()
        {
            var registro = Registro.GetInstance();
            var tabela = "TESTE_" + Guid.NewGuid().ToString("N");

            // A table never saved starts at zero.
            var numerador = registro.ObterGrupoDeNumeracao(tabela);
            Assert.Equal(0, numerador.ValorFinal);
            numerador.ValorInicial = 1;
            numerador.ValorAtual = 5;
            numerador.ValorFinal = 100;
            registro.SalvarGrupoDeNumeracao(numerador);

            var salvo = registro.ObterGrupoDeNumeracao(tabela);
            Assert.Equal(new decimal[] { 1, 5, 100 }, new[] { salvo.ValorInicial, salvo.ValorAtual, salvo.ValorFinal });

            var chave = @"Software\VALRELIN\WinThor\MOD-020\FATURAMENTO\Numeradores\" + tabela;
            // ValorFinal is written directly to 999, bypassing SalvarGrupoDeNumeracao, as an
            // outside edit would.
            using (var registroNumerador = Registry.CurrentUser.OpenSubKey(chave, true))
                registroNumerador.SetValue("ValorFinal", 999, RegistryValueKind.DWord);

            // The edited group comes back as all zeros rather than with 999, so the edit is
            // rejected instead of trusted.
            var adulterado = registro.ObterGrupoDeNumeracao(tabela);
            Assert.Equal(new decimal[] { 0, 0, 0 }, new[] { adulterado.ValorInicial, adulterado.ValorAtual, adulterado.ValorFinal });

            Registry.CurrentUser.DeleteSubKeyTree(chave);
        }

        /// <summary>
        /// The move of the old registry settings (key FATURAMENTO) into the settings file: the
        /// key is deleted only once the file is saved, and values it lacks take their defaults.
        /// </summary>
        [Fact]
        public void MigracaoDoRegistro_ApagaAChaveSoComOArquivoSalvo()
        {
            var original = File.Exists(Arquivo) ? File.ReadAllText(Arquivo) : null;
            var chave = @"Software\ZalteVexTeste_" + Guid.NewGuid().ToString("N");
            // CopiarRegistros is private and is reached through reflection. Reflection wraps what
            // it throws in TargetInvocationException, which is why the message is read from
            // InnerException.
            var copiarRegistros = typeof(Registro).GetMethod("CopiarRegistros", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                var registro = Registro.CarregarConfiguracoes();
                // The old key is built under a unique test key, holding only one value.
                using (var faturamento = Registry.CurrentUser.CreateSubKey(chave + @"\FATURAMENTO"))
                    faturamento.SetValue("DiretorioRecebimentoArquivos", "/tmp/migrado/", RegistryValueKind.String);

                // Another reader holds the settings file: the save fails and says so.
                using (new FileStream(Arquivo, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read))
                {
                    // The open stream allows only reading, so writing the settings file fails and
                    // the method reports it.
                    var erro = Assert.Throws<TargetInvocationException>(() => copiarRegistros.Invoke(registro, new object[] { Registry.CurrentUser.OpenSubKey(chave, true) }));
                    Assert.StartsWith("Falha ao salvar", erro.InnerException.Message);
                }
                // After the failed save the old key must still exist, so nothing has been lost.
                Assert.NotNull(Registry.CurrentUser.OpenSubKey(chave + @"\FATURAMENTO"));

                // Without the lock, the same call saves the file and deletes the key.
                copiarRegistros.Invoke(registro, new object[] { Registry.CurrentUser.OpenSubKey(chave, true) });
                Assert.Null(Registry.CurrentUser.OpenSubKey(chave + @"\FATURAMENTO"));
                var migrado = Registro.CarregarConfiguracoes();
                Assert.Equal("/tmp/migrado/", migrado.DiretorioRecebimentoArquivos);
                // ExibirPendencias was not in the old key, so it takes its default "N".
                Assert.Equal("N", migrado.Faturamento.ExibirPendencias);
            }
            finally
            {
                // Passing false makes the delete not throw when the key is already gone.
                Registry.CurrentUser.DeleteSubKeyTree(chave, false);
                if (original == null)
                    File.Delete(Arquivo);
                else
                    File.WriteAllText(Arquivo, original);
            }
        }
    }
}
