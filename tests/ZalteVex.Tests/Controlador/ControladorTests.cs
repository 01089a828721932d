/*
 * Tests for the module launcher. Two tests start ZalteVex.Controlador.exe under mono with
 * redirected input and output. They type commands into it and wait until the captured output holds
 * the expected text: the first runs in the bin folder, the second in a temporary copy of it that
 * also holds a file that is not a DLL. The third test drives GerenciadorDeModulos in this process
 * by swapping Console.In and Console.Out for string readers and writers, with a small module that
 * records what it runs. Each child run ends with "sair", expects exit code 0, and is killed in
 * finally if still running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;
using ZalteVex.Definicoes.Controlador;
using ZalteVex.Tests.Comunicacao;

namespace ZalteVex.Tests.Controlador
{
    public class ControladorTests
    {
        /// <summary>
        /// Runs the launcher as a user does (cd bin; mono ZalteVex.Controlador.exe) and types the
        /// shell commands one at a time.
        /// </summary>
        [Fact]
        public void Controlador_ExecutaOsComandosDoShellEReinicia()
        {
            // The repository root is three folders above the test assembly's folder, and the
            // launcher is run from bin under it.
            var raiz = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ControladorTests).Assembly.Location), "..", "..", ".."));
            var inicio = new ProcessStartInfo("mono", "ZalteVex.Controlador.exe")
            {
                WorkingDirectory = Path.Combine(raiz, "bin"),
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            inicio.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Mono's default trace listener echoes the trace to standard output as well.
            inicio.EnvironmentVariables["MONO_TRACE_LISTENER"] = "Console.Out";
            // Shared by the reader thread and the test thread, so every read, append and clear
            // takes lock(saida).
            var saida = new StringBuilder();
            using (var processo = Process.Start(inicio))
            {
                // Read by characters: the prompt is written without a line end.
                new Thread(() =>
                {
                    var buffer = new char[1024];
                    int lidos;
                    // Read returns 0 only at end of stream, when the child closes its output,
                    // which ends the loop. IsBackground keeps this thread from holding the test
                    // run open if that never happens.
                    while ((lidos = processo.StandardOutput.Read(buffer, 0, buffer.Length)) > 0)
                        lock (saida) saida.Append(buffer, 0, lidos);
                }) { IsBackground = true }.Start();
                try
                {
                    // Returns a snapshot under the same lock, so a condition never sees a
                    // half-appended buffer.
                    string Texto() { lock (saida) return saida.ToString(); }
                    // Each command's output is read on its own, after the previous one is cleared.
                    void Digitar(string comando, string esperado)
                    {
                        // Clearing before sending means the expected text must come from this
                        // command's reply. After "trace", for example, "Trace>" would already be
                        // present when "ativar" is typed.
                        lock (saida) saida.Clear();
                        processo.StandardInput.WriteLine(comando);
                        processo.StandardInput.Flush();
                        // On failure the message shows the command and everything captured since
                        // it was typed.
                        Assert.True(Rede.Aguardar(() => Texto().Contains(esperado)), comando + " -> " + Texto());
                    }

                    Digitar("listar", "MODULOS");
                    Digitar("trace", "Trace>");
                    // Opens the trace window (on the X display test.sh provides); a failure there
                    // would end the process.
                    Digitar("ativar", "Trace>");
                    Digitar("enviar ola mundo", "ola mundo");
                    // Inside trace mode the listing shows the trace commands with their
                    // descriptions.
                    Digitar("listar", "ativar -> Ativar o trace");
                    Digitar("voltar", ">");
                    // The output since "voltar" must not name Trace, so the shell has left trace
                    // mode.
                    Assert.DoesNotContain("Trace", Texto());
                    Digitar("comandoinexistente", "\"comandoinexistente\" nao e' reconhecido como um comando interno");
                    Digitar("reiniciar", "Reiniciando a aplicacao");
                    // The next pass prints its prompt after the pause.
                    Assert.True(Rede.Aguardar(() => Texto().Substring(Texto().IndexOf("Reiniciando")).Contains(">")));
                    Digitar("listar", "ZalteVex - Controlador de modulos");
                    processo.StandardInput.WriteLine("sair");
                    processo.StandardInput.Flush();
                    // Allows 30000 ms for "sair" to end the process.
                    Assert.True(processo.WaitForExit(30000));
                    Assert.Equal(0, processo.ExitCode);
                }
                finally
                {
                    // A failed assertion would otherwise leave the mono process running after the
                    // test.
                    if (!processo.HasExited)
                        processo.Kill();
                }
            }
        }

        /// <summary>
        /// A file in the launcher's folder that is no .NET DLL is named and skipped; the shell
        /// still starts. Runs in a copy of bin/.
        /// </summary>
        [Fact]
        public void Controlador_ComDllQuebradaNaPasta_AvisaEIniciaOShell()
        {
            var bin = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ControladorTests).Assembly.Location), "..", "..", "..", "bin"));
            // A new GUID in "N" format gives each run its own folder, so runs never share files.
            var pasta = Path.Combine(Path.GetTempPath(), "controlador-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            try
            {
                foreach (var arquivo in Directory.GetFiles(bin))
                    File.Copy(arquivo, Path.Combine(pasta, Path.GetFileName(arquivo)));
                // Plain text under a .dll name is a file the launcher cannot load as an assembly.
                File.WriteAllText(Path.Combine(pasta, "Quebrada.dll"), "nao e uma dll");
                var inicio = new ProcessStartInfo("mono", "ZalteVex.Controlador.exe")
                {
                    WorkingDirectory = pasta,
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                };
                var saida = new StringBuilder();
                using (var processo = Process.Start(inicio))
                {
                    // Output is read by lines here, which suffices for the warning because it ends
                    // its line. At end of stream e.Data is null, which appends only a line end.
                    processo.OutputDataReceived += (s, e) => { lock (saida) saida.AppendLine(e.Data); };
                    processo.BeginOutputReadLine();
                    string Texto() { lock (saida) return saida.ToString(); }
                    try
                    {
                        // The warning must name the full path inside the copied folder.
                        Assert.True(Rede.Aguardar(() => Texto().Contains("Nao foi possivel carregar " + Path.Combine(pasta, "Quebrada.dll"))), Texto());
                        // Typed again until the shell answers: its prompt has no line end to wait for.
                        Assert.True(Rede.Aguardar(() =>
                        {
                            // Each retry types "listar" again and waits one second, so the output
                            // may hold several listings; any one of them passes.
                            processo.StandardInput.WriteLine("listar");
                            processo.StandardInput.Flush();
                            Thread.Sleep(1000);
                            return Texto().Contains("MODULOS");
                        }), Texto());
                        processo.StandardInput.WriteLine("sair");
                        processo.StandardInput.Flush();
                        Assert.True(processo.WaitForExit(30000));
                        Assert.Equal(0, processo.ExitCode);
                    }
                    finally
                    {
                        if (!processo.HasExited)
                            processo.Kill();
                    }
                }
            }
            finally
            {
                // Runs after the process was disposed, and removes the copied folder and its
                // files.
                Directory.Delete(pasta, true);
            }
        }

        /// <summary>
        /// The shell in this process: a module's commands registered with capitals are typed in
        /// lowercase, and the input then ends without "sair", which ends the shell.
        /// </summary>
        [Fact]
        public void Shell_AceitaComandosComMaiusculasETerminaNoFimDaEntrada()
        {
            var entrada = Console.In;
            var saida = Console.Out;
            var executados = new List<string>();
            try
            {
                // "teste" selects the module by its name "Teste". Then come one plain command and
                // one with a word after it, and the reader reaches end of input with no "sair".
                Console.SetIn(new StringReader("teste\nexecutar\nenviar ola\n"));
                Console.SetOut(new StringWriter());
                var gerenciador = new GerenciadorDeModulos("ZalteVex", "Teste");
                gerenciador.RegistrarModulo(new ModuloDeTeste(executados));
                gerenciador.Iniciar(false);
                // "enviar ola" reaches the Enviar entry with the words after the command, which
                // its delegate joins into "Enviar ola".
                Assert.Equal(new[] { "Executar", "Enviar ola" }, executados);
                // Ending the input ends the shell with code 0, as "sair" does.
                Assert.Equal(0, gerenciador.CodigoDeEncerramento);
            }
            finally
            {
                // Putting the console back in finally keeps later tests writing to the real
                // console even when an assertion fails.
                Console.SetIn(entrada);
                Console.SetOut(saida);
            }
        }

        /// <summary>
        /// A module with one plain command and one parameterized command, both keyed with a
        /// capital, no submodules and no command descriptions.
        /// </summary>
        private class ModuloDeTeste : IModulo
        {
            public ModuloDeTeste(List<string> executados)
            {
                Comandos = new Dictionary<string, ThreadStart> { { "Executar", () => executados.Add("Executar") } };
                // The parameter is cast to string[], so the shell must pass the words after the
                // command as an array.
                ComandoParametrizado = new Dictionary<string, ParameterizedThreadStart> { { "Enviar", p => executados.Add("Enviar " + string.Join(" ", (string[])p)) } };
            }

            public Dictionary<string, ThreadStart> Comandos { get; private set; }
            public Dictionary<string, string> DescricaoComando { get; } = new Dictionary<string, string>();
            public Dictionary<string, ParameterizedThreadStart> ComandoParametrizado { get; private set; }
            public IModulo ModuloPai { get; set; }
            public IModulo[] Modulos { get; } = new IModulo[0];
            public string Nome { get; } = "Teste";
            public string Descricao { get; } = "Modulo de teste";
            public void Finalizar() { }
        }
    }
}
