/*
 * Reruns its own executable inside a fresh application domain, passing every DLL in the current
 * directory. That inner run loads the DLLs, picks a type implementing an interface named
 * IConstrutorDeModulo, and calls its Iniciar method. Iniciar's integer result passes back through
 * IniciarPorTipo, ProcessarTipos, Executar and Main to ExecuteAssembly. A negative result makes
 * the launcher delete listed temporary files, unload the domain and start over, while zero or a
 * positive result ends the loop.
 */
namespace ZalteVex.Controlador
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading;

    internal class Program
    {
        /// <summary>
        /// Main checks the first argument against this marker to tell the inner run from a plain
        /// start, so a user argument equal to it skips the launcher.
        /// </summary>
        private const string COMANDO = "#COMANDO";

        /// <summary>
        /// The launcher path returns 0, even when no DLL is found; only the inner path returns the
        /// module's result.
        /// </summary>
        private static int Main(string[] args)
        {
            System.Console.Title = string.Empty;
            System.Console.Clear();
            System.Console.WriteLine();

            // Plain start: args here are the user's own, and they are forwarded as one joined
            // string.
            if (args == null || args.Length == 0 || args[0] != COMANDO)
            {
                var argumentos = new List<string>();
                var dlls = System.IO.Directory.GetFiles(System.IO.Directory.GetCurrentDirectory(), "*.dll");

                foreach (string dll in dlls)
                {
                    argumentos.Add(dll);
                }

                if (argumentos.Count > 0)
                {
                    var argumentosDaAplicacao = new StringBuilder(string.Empty);

                    foreach (string argumento in args)
                    {
                        // Each argument gets a trailing semicolon, so "x" and "y" give "x;y;",
                        // which Executar splits into "x", "y" and an empty last entry; no
                        // arguments give one empty entry.
                        argumentosDaAplicacao.Append(string.Format("{0};", argumento));
                    }

                    // Both inserts go at index 0, so the final order is the marker, then the
                    // joined arguments, then the DLL paths; Trim leaves the trailing semicolon in
                    // place.
                    argumentos.Insert(0, argumentosDaAplicacao.ToString().Trim());
                    argumentos.Insert(0, COMANDO);

                    var finish = -1;

                    while (finish < 0)
                    {
                        // This runs after the previous domain was unloaded, so files that domain
                        // held may now be deletable.
                        ExcluirArquivosTemporarios();

                        var setup = new AppDomainSetup();
                        setup.ApplicationBase = System.IO.Directory.GetCurrentDirectory();

                        var dominio =
                            System.AppDomain.CreateDomain(
                                "ControladorInicio",
                                System.AppDomain.CurrentDomain.Evidence,
                                setup);

                        // This runs this executable's Main again in the new domain; the marker
                        // sends it to Executar, and its exit code decides whether the loop
                        // repeats.
                        finish =
                            dominio.ExecuteAssembly(
                                "ZalteVex.Controlador.exe",
                                System.AppDomain.CurrentDomain.Evidence,
                                argumentos.ToArray());

                        // Only -2 shows the restart notice, but any negative code, including -3
                        // from IniciarPorTipo, repeats the loop.
                        if (finish == -2)
                        {
                            System.Console.Title = string.Empty;
                            System.Console.Clear();
                            System.Console.WriteLine();
                            System.Console.WriteLine("Reiniciando a aplicacao... ");
                            System.Threading.Thread.Sleep(3000);
                        }

                        // Errors from collection or unload are ignored so the loop still reaches
                        // its condition.
                        try
                        {
                            System.GC.Collect();
                            System.AppDomain.Unload(dominio);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            else
            {
                return Executar(args);
            }

            return 0;
        }

        /// <summary>
        /// The method reads arquivos_exclusao.dat as one path per line and deletes each path that
        /// exists. Paths that fail are written to a new list so the next call retries them, and
        /// paths already gone are dropped. Any other error is swallowed and the launch continues.
        /// </summary>
        private static void ExcluirArquivosTemporarios()
        {
            try
            {
                var caminhoArquivoLeitura =
                    System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "arquivos_exclusao.dat");

                if (System.IO.File.Exists(caminhoArquivoLeitura))
                {
                    System.Console.WriteLine();
                    System.Console.WriteLine("Excluindo arquivos temporarios...");
                    System.Console.WriteLine();

                    var errosExclusao = false;
                    var arquivosRemanescentes = new StringBuilder();
                    var linhas = System.IO.File.ReadAllLines(caminhoArquivoLeitura);

                    foreach (string caminhoArquivo in linhas)
                    {
                        if (System.IO.File.Exists(caminhoArquivo))
                        {
                            try
                            {
                                System.Console.WriteLine();
                                System.Console.WriteLine("Excluindo arquivo {0}", caminhoArquivo);
                                System.IO.File.Delete(caminhoArquivo);
                            }
                            catch (Exception ex)
                            {
                                arquivosRemanescentes.AppendLine(caminhoArquivo);

                                System.Console.WriteLine();
                                System.Console.WriteLine("Erro ao excluir arquivo: {0}", ex.Message);
                                System.Console.WriteLine();
                                errosExclusao = true;
                            }
                        }
                    }

                    // The list file is removed first, so after a full success no list file
                    // remains.
                    System.IO.File.Delete(caminhoArquivoLeitura);

                    if (errosExclusao)
                    {
                        System.IO.File.WriteAllText(caminhoArquivoLeitura, arquivosRemanescentes.ToString());
                        System.Console.WriteLine();
                        System.Console.WriteLine("Ocorreram erros ao tentar excluir os arquivos");
                    }

                    System.Threading.Thread.Sleep(3000);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// It expects the layout Main builds: the marker, the semicolon-joined user arguments, then
        /// the DLL paths. If an exception escapes, result keeps the value it had when the exception
        /// was thrown.
        /// </summary>
        private static int Executar(string[] param)
        {
            var result = 0;

            try
            {
                var parametros = new List<string>();
                parametros.AddRange(param);

                if (parametros.Count > 0)
                {
                    var dominio = System.AppDomain.CreateDomain("ControladorFinal");
                    parametros.RemoveAt(0);
                    string[] parametrosInicializacao = parametros[0].Split(';');
                    parametros.RemoveAt(0);

                    foreach (string arquivo in parametros)
                    {
                        // Loading from bytes means the DLL files are not held open by the load. A
                        // DLL that cannot be loaded (not .NET, or broken) is reported and skipped.
                        try
                        {
                            dominio.Load(System.IO.File.ReadAllBytes(arquivo));
                        }
                        catch (Exception ex)
                        {
                            System.Console.WriteLine("Nao foi possivel carregar {0}: {1}", arquivo, ex.Message);
                        }
                    }

                    var tiposEncontrados = new List<Type>();

                    foreach (Assembly assembly in dominio.GetAssemblies())
                    {
                        // An assembly whose types cannot be read (e.g. a dependency is missing) is
                        // reported and skipped.
                        try
                        {
                            foreach (Type tipo in assembly.GetTypes())
                            {
                                // Interfaces are matched by simple name only, whatever their
                                // namespace. The break keeps at most one type per assembly, the
                                // first in GetTypes order.
                                if (tipo.GetInterfaces().Where(tp => tp.Name == "IConstrutorDeModulo").Count() > 0)
                                {
                                    tiposEncontrados.Add(tipo);
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            System.Console.WriteLine("Nao foi possivel ler os tipos de {0}: {1}", assembly.FullName, ex.Message);
                        }
                    }

                    // The domain is unloaded only after Iniciar returns, because ProcessarTipos
                    // runs it synchronously.
                    result = ProcessarTipos(tiposEncontrados, parametrosInicializacao);
                    System.AppDomain.Unload(dominio);
                    System.GC.Collect();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Erro ao iniciar o modulo: {0}", ex.Message);
            }

            return result;
        }

        /// <summary>
        /// With no types the result is 0, and a single type is started directly. Several types
        /// produce a menu where 0 returns 1 without starting anything.
        /// </summary>
        private static int ProcessarTipos(List<Type> tiposEncontrados, string[] parametrosInicializacao)
        {
            var result = 0;

            if (tiposEncontrados.Count > 0)
            {
                if (tiposEncontrados.Count == 1)
                {
                    result = IniciarPorTipo(tiposEncontrados.First(), parametrosInicializacao);
                }
                else
                {
                    var opcao = -50;

                    System.Console.Clear();
                    System.Console.WriteLine();
                    System.Console.WriteLine("Foram encontrados vários tipos de inicializacao.");
                    System.Console.WriteLine();

                    // Valid choices run from 0 to Count; with three types, choices 1 to 3 map to
                    // indexes 0 to 2.
                    while (opcao < 0 || opcao > tiposEncontrados.Count)
                    {
                        System.Console.WriteLine();
                        System.Console.WriteLine("Selecione um incializador:");
                        System.Console.WriteLine();

                        for (int x = 0; x < tiposEncontrados.Count; x++)
                        {
                            System.Console.WriteLine(" {0} - {1}", x + 1, tiposEncontrados[x].FullName);
                        }

                        System.Console.WriteLine(" {0} - {1}", 0, "Sair");
                        System.Console.WriteLine();
                        System.Console.Write("Opcao: ");

                        if (!int.TryParse(System.Console.ReadLine(), out opcao) || opcao < 0 || opcao > tiposEncontrados.Count)
                        {
                            System.Console.WriteLine();
                            System.Console.WriteLine("Opcao invalida!");
                        }
                    }

                    if (opcao > 0)
                    {
                        result = IniciarPorTipo(tiposEncontrados[opcao - 1], parametrosInicializacao);
                    }
                    else
                    {
                        result = 1;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The type is created through its first public constructor, and its Iniciar method is
        /// called while holding a mutex named after the type's full name. A second start is refused
        /// while a mutex of that name exists.
        /// </summary>
        private static int IniciarPorTipo(Type tipo, string[] parametrosInicializacao)
        {
            var result = 0;
            // Assumes the first public constructor takes no arguments; a type whose first
            // constructor has parameters throws here, outside the try, and Executar's catch reports
            // it and returns 0.
            object instancia = tipo.GetConstructors()[0].Invoke(null);
            MethodInfo metodo = tipo.GetMethod("Iniciar");

            try
            {
                bool createdNew = true;

                // initiallyOwned only takes effect when createdNew comes back true.
                using (var mutex = new Mutex(true, tipo.FullName, out createdNew))
                {
                    if (createdNew)
                    {
                        // Iniciar must take a single string[] argument and return something
                        // convertible to int, because that value becomes the launcher's loop code.
                        result = Convert.ToInt32(metodo.Invoke(instancia, new object[] { parametrosInicializacao }));
                        mutex.ReleaseMutex();
                        mutex.Close();
                    }
                    else
                    {
                        System.Console.WriteLine(string.Format("Uma instancia do processo ja esta em execucao!\nProcesso: {0}", tipo.FullName));
                        System.Threading.Thread.Sleep(4000);
                        // The result 1 is non-negative, so the launcher stops instead of retrying.
                        result = 1;
                    }
                }
            }
            catch (Exception)
            {
                // The result -3 is negative, so the launcher clears temporary files and reruns the
                // whole load.
                result = -3;
            }

            metodo = null;
            return result;
        }
    }
}
