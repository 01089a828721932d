/*
 * Runs a console command loop over a tree of modules, with the manager itself as the root module.
 * Iniciar reads each line, lowercases and trims it, and passes it to ProcessarComando. That method
 * looks the text up, in order, among the current module's commands, its child modules, the
 * manager's global commands, and then the parametrized commands. _moduloAtual is the shared state
 * that every lookup and the prompt depend on: typing a child's name moves into that child, and
 * voltar moves to its parent. The loop ends on "sair", end of input or a nonzero
 * CodigoDeEncerramento, and then each direct child module is told to finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
namespace ZalteVex.Definicoes.Controlador
{
    public class GerenciadorDeModulos : IModulo
    {
        /// <summary>
        /// Stays 0 while the command loop should keep running; any other value stops Iniciar before
        /// the next read, and reiniciar sets it to -2.
        /// </summary>
        public int CodigoDeEncerramento { get; set; }
        public bool PreparandoEncerramento { get; set; }

        /// <summary>
        /// Module whose commands and children are searched first and whose path forms the prompt;
        /// it starts as the manager itself, which ExibirIdentificador treats as the root.
        /// </summary>
        public IModulo _moduloAtual;
        /// <summary>
        /// Holds the module matched by name from the moment ComandoEncontrado finds it until
        /// DefinirModuloFuturo runs and makes it current.
        /// </summary>
        public IModulo _moduloFuturo;
        /// <summary>
        /// Direct children of the manager; Modulos exposes them as an array and Finalizar walks
        /// them on exit.
        /// </summary>
        public List<IModulo> _modulos = new List<IModulo>();
        private string _nome;
        private string _descricao;
        private ModuloTrace _trace;
        /// <summary>
        /// Global commands, looked up after the current module's own commands and children, so they
        /// work from inside any module unless that module defines a command with the same name.
        /// </summary>
        private Dictionary<string, ThreadStart> _comandos;
        /// <summary>
        /// Descriptions by command name; ListarModulo puts a command under COMANDOS only when it
        /// has an entry here.
        /// </summary>
        private Dictionary<string, string> _descricaoComando;
        
        public GerenciadorDeModulos(string nome, string descricao)
        {
            _nome = nome;
            _descricao = descricao;
                
            CodigoDeEncerramento = 0;
            PreparandoEncerramento = false;

            // The title joins both constructor arguments; nome "A" and descricao "B" give "A - B".
            Console.Title = String.Format("{0} - {1}", _nome, _descricao);
            // Starting at the manager makes the first lookups use its own dictionaries and makes
            // the prompt show a bare ">".
            _moduloAtual = this;
            // Both dictionaries must exist before any lookup runs; ListarComandos also creates
            // ComandoParametrizado.
            ListarComandos();
            ListarDescricaoComandos();

            // Registering sets the trace module's parent to this manager, so typing "trace" at the
            // root enters it and voltar returns here.
            RegistrarModulo(_trace = new ModuloTrace());

        }

        private void ListarDescricaoComandos()
        {
            _descricaoComando = new Dictionary<string, string>();
            _descricaoComando.Add("listar", "Exibe a descrição dos comandos e modulos do sistema");
            _descricaoComando.Add("limpar", "Limpar a tela");
            _descricaoComando.Add("voltar", "Sai do modulo atual e volta para o nivel anterior");
            _descricaoComando.Add("reiniciar", "Reinicia a aplicacao");
        }


        private void ListarComandos()
        {
            _comandos = new Dictionary<string, ThreadStart>();
            _comandos.Add("listar", Listar);
            _comandos.Add("limpar", Console.Clear);
            _comandos.Add("voltar", Voltar);
            _comandos.Add("reiniciar", Reiniciar);

            // Only listar takes arguments at this level, and it resolves to the Listar(object)
            // overload, so "listar trace" lists that child module.
            ComandoParametrizado = new Dictionary<string, ParameterizedThreadStart>();
            ComandoParametrizado.Add("listar", Listar);
            
        }

        public void RegistrarModulo(IModulo comando)
        {
            _modulos.Add(comando);
            // Setting the parent is what lets Voltar and the prompt path climb back up; the list
            // accepts the same module twice.
            comando.ModuloPai = this;
        }

        public void RemoverModulo(IModulo comando)
        {
            if(_modulos.Contains(comando))
                _modulos.Remove(comando);
            // The parent link is cleared even when the module was not in the list.
            comando.ModuloPai = null;
        }

        public void Iniciar()
        {
            // The parameterless form always clears the screen first.
            Iniciar(true);
        }

        public void Iniciar(Boolean limparTela)
        {
            try
            {
                if (limparTela)
                {
                    Console.Clear();
                }
                LimparBuffer();
                Console.WriteLine();
                // The first prompt is always a bare ">", whatever module is current; every later
                // prompt comes from ExibirIdentificador.
                ImprimirTextoColorido(">", ConsoleColor.Gray);

                string comando = String.Empty;
                // "sair" is compared before lowercasing and trimming, so only the exact lowercase
                // text ends the loop; the end of the input ends it too.
                while (CodigoDeEncerramento == 0 && (comando = Console.ReadLine()) != null && comando != "sair")
                {
                    // Because of this, "LISTAR" and "  listar " both run listar; the lookups also
                    // lowercase each dictionary key, so keys may use any case.
                    comando = comando.ToLower().Trim();
                    // Blank lines skip processing but still redraw the prompt.
                    if (!String.IsNullOrEmpty(comando))
                    {
                        ProcessarComando(comando);
                    }
                    // The prompt is drawn after every command, so a module change made by that
                    // command shows at once.
                    ExibirIdentificador();
                }
            }
            finally
            {
                // Runs on sair, end of input, a nonzero exit code or an exception escaping the
                // loop, so each direct child module gets its Finalizar call.
                Finalizar();
            }
        }

        /// <summary>
        /// Método que limpa o buffer de teclas pressionadas antes do aparecimento da solicitação de digitação do usuario.
        /// Isso acontece porque uma tecla "enter" pode ter gerado um caracter de retorno que ficou no buffer.
        /// </summary>
        private void LimparBuffer()
        {
            while (Console.KeyAvailable)
            {
                Console.ReadKey();
            }

        }

        private void ExibirIdentificador()
        {
            // The root gets a plain ">"; any other module gets its chain of names up to, but not
            // including, the manager.
            if (_moduloAtual != this)
            {
                IModulo modulo = _moduloAtual;
                String texto = modulo.Nome;
                // Walks up the parent links, adding each name to the front; for B inside A inside
                // the root this builds "A>B" and prints "A>B>". A chain that ends at a null parent
                // also stops there.
                while (modulo.ModuloPai != null && modulo.ModuloPai != this)
                {
                    modulo = modulo.ModuloPai;
                    texto = modulo.Nome + ">" + texto;
                }
                ImprimirTextoColorido(String.Format("{0}>", texto), ConsoleColor.Gray);
            }
            else
            {
                ImprimirTextoColorido(">", ConsoleColor.Gray);
            }
        }

        private void ProcessarComando(string comando)
        {
            ThreadStart metodoExecucao = null;
            // The whole line, arguments included, is tried first as a plain command, so "listar"
            // on its own runs the parameterless Listar.
            if (ComandoEncontrado(comando, out metodoExecucao))
            {
                ExecutarMetodo(metodoExecucao);
                Console.WriteLine();
                return;
            }
            ParameterizedThreadStart metodoParametrizado = null;
            // The first word is tried as a parametrized command name only when no plain command
            // matched.
            if (ComandoEncontrado(comando, out metodoParametrizado))
            {
                var parametro = new List<String>();
                // Splitting on single spaces means "enviar a  b" gives ["enviar","a","","b"], and
                // the method then receives ["a","","b"].
                parametro.AddRange(comando.Split(' '));
                // A parametrized command typed with no arguments falls through and prints nothing.
                if (parametro.Count > 1)
                {

                    // Drops the command name: the first element equal to parametro[0] is element 0
                    // itself.
                    parametro.Remove(parametro[0]);
                    ExecutarMetodo(metodoParametrizado, parametro.ToArray());
                    Console.WriteLine();
                    return;
                }
            }
            else if (comando != "sair" && !String.IsNullOrEmpty(comando))
            {
                // Text that lowercases to "sair" but was typed differently, such as "SAIR", passes
                // the loop check in Iniciar, reaches here and is ignored without a message.
                Console.WriteLine("\"{0}\" nao e' reconhecido como um comando interno", comando);
                Console.WriteLine();
            }

        }

        /// <summary>
        /// Both ExecutarMetodo overloads catch any exception a command throws and report it through
        /// TratarExcecao, so a failing command never ends the loop.
        /// </summary>
        private static void ExecutarMetodo(ParameterizedThreadStart metodoParametrizado, string[] comandosParametrizacao)
        {
            try
            {
                metodoParametrizado(comandosParametrizacao);
            }
            catch(Exception ex)
            {
                TratarExcecao(ex);
            }
        }

        private void ExecutarMetodo(ThreadStart metodoExecucao)
        {
            try
            {
                metodoExecucao();
            }
            catch (Exception ex)
            {
                TratarExcecao(ex);
             
            }
        }

        /// <summary>
        /// Blocks until a key is pressed; only S shows the exception message, and any other key
        /// returns without detail.
        /// </summary>
        private static void TratarExcecao(Exception erro)
        {
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine("Ocorreu um erro ao tentar executar uma acao.");
            Console.Write("Deseja ver a descricao do erro? (S = sim, N = Nao)");
            Console.ResetColor();
            Console.Beep(1000, 100);
            if (Console.ReadKey().Key == ConsoleKey.S)
            {
                Console.WriteLine();
                Console.WriteLine();
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine(erro.Message);
                Console.ResetColor();
            }
        }

        private bool ComandoEncontrado(string comando, out ParameterizedThreadStart metodoExecucao)
        {
            // Searches the current module's parametrized commands before the manager's own.
            return ComandoEncontrado(_moduloAtual, comando, out metodoExecucao);
        }

        private bool ComandoEncontrado(IModulo modulo, string comando, out ParameterizedThreadStart metodoExecucao)
        {
            comando = comando.ToLower();
            metodoExecucao = null;
            // Only the first word is compared, already lowercased, with each lowercased key; the
            // first match wins.
            var cmmds = comando.Split(' ');
            if (cmmds.Length > 0)
            {
                foreach (var itemComando in _moduloAtual.ComandoParametrizado.Keys)
                {
                    if (itemComando.ToLower() == cmmds[0])
                    {
                        metodoExecucao = _moduloAtual.ComandoParametrizado[itemComando];
                        break;
                    }
                }
                // Falls back to the manager's parametrized commands, which makes "listar <modulo>"
                // available inside every module.
                if (metodoExecucao == null)
                {
                    foreach (var itemComando in ComandoParametrizado.Keys)
                    {
                        if (itemComando.ToLower() == cmmds[0])
                        {
                            metodoExecucao = ComandoParametrizado[itemComando];
                            break;
                        }
                    }
                }
            }
 


            return metodoExecucao != null;
        }

        private bool ComandoEncontrado(string comando, out ThreadStart metodoExecucao)
        {
            comando = comando.ToLower();
            metodoExecucao = null;
            // Order: the current module's commands by full text, then its children by name, then
            // the global commands. Inside the trace module, "listar" misses the first two and
            // reaches the global Listar, which lists the trace module.
            foreach (var itemComando in _moduloAtual.Comandos.Keys)
            {
                if (itemComando.ToLower() == comando)
                {
                    metodoExecucao = _moduloAtual.Comandos[itemComando];
                    break;
                }
            }

            if (metodoExecucao == null)
            {
                // A child's name acts as a navigation command: the match is stored in
                // _moduloFuturo, and returning DefinirModuloFuturo delays the switch until
                // ProcessarComando runs it. With duplicate names the first registered child wins.
                var modulo = _moduloAtual.Modulos.Where(mod => mod.Nome.ToLower() == comando).FirstOrDefault();
                if (modulo != null)
                {
                    _moduloFuturo = modulo;
                    metodoExecucao = DefinirModuloFuturo;
                }
                else
                {
                    foreach (var itemComando in _comandos.Keys)
                    {
                        if (itemComando.ToLower() == comando)
                        {
                            metodoExecucao = _comandos[itemComando];
                            break;
                        }
                    }
                }
            }

            return metodoExecucao != null;
        }

        private void DefinirModuloFuturo()
        {
            // Runs as an ordinary command, so entering a module goes through the same exception
            // handling as any other command.
            _moduloAtual = _moduloFuturo;
        }

        private void Reiniciar()
        {
            // Only sets the code; Iniciar sees it at the next loop check, after the prompt is
            // drawn, and stops without reading more input.
            CodigoDeEncerramento = -2;
        }

        private void Voltar()
        {
            // With no parent, voltar leaves the current module unchanged; otherwise _moduloFuturo
            // is moved as well, so both stay in step.
            if (_moduloAtual.ModuloPai != null)
            {
                _moduloAtual = _moduloFuturo = _moduloAtual.ModuloPai;
            }
        }

        private void Listar()
        {
            // Lists whichever module is current, not always the root.
            ListarModulo(_moduloAtual);
        }

        private void Listar(object obj)
        {
            // The arguments arrive already lowercased, so matching them against lowercased names
            // ignores case; only children of the current module are searched.
            string[] cmmds = (string[])obj;
            if (cmmds.Length > 0)
            {
                var encontrado = false;
                foreach (var item in _moduloAtual.Modulos)
                {
                    if (item.Nome.ToLower() == cmmds[0])
                    {
                        encontrado = true;
                        ListarModulo(item);
                        break;
                    }
                }
                if (!encontrado)
                {
                    Console.WriteLine("Modulo nao encontrado");
                }
            }
        }

        private void ListarModulo(IModulo modulo)
        {
            Console.WriteLine();
            Console.WriteLine("========================================================================");
            ImprimirLinhaColorida(String.Format("{0} - {1}", modulo.Nome, modulo.Descricao), ConsoleColor.White);
            Console.WriteLine("------------------------------------------------------------------------");
            // The MODULOS section appears only when the module has children.
            if (modulo.Modulos.Length > 0)
            {
                Console.WriteLine();
                ImprimirLinhaColorida("MODULOS: ", ConsoleColor.Yellow);
                Console.WriteLine();
                foreach (var item in modulo.Modulos)
                {
                    ImprimirTextoColorido(item.Nome, ConsoleColor.White);
                    Console.WriteLine(" -> {0}", item.Descricao);
                }
            }
            Console.WriteLine();
            ImprimirLinhaColorida("COMANDOS: ", ConsoleColor.Yellow);
            Console.WriteLine();
            // Commands that have a description are printed sorted by name.
            foreach (var comando in modulo.Comandos.Keys.Where(cm => modulo.DescricaoComando.Keys.Contains(cm)).OrderBy(cm => cm))
            {
                ImprimirTextoColorido(comando, ConsoleColor.White);
                Console.WriteLine(" -> {0}", modulo.DescricaoComando[comando]);
            }
            // Commands with no description entry are listed separately, by name only.
            var comandosSemDescricao = modulo.Comandos.Keys.Where(cm => !modulo.DescricaoComando.Keys.Contains(cm)).ToArray();
            if (comandosSemDescricao.Length > 0)
            {
                Console.WriteLine();
                ImprimirLinhaColorida("COMANDOS SEM DESCRICAO: ", ConsoleColor.Yellow);
                Console.WriteLine();
                foreach (var item in comandosSemDescricao)
                {
                    ImprimirTextoColorido(item, ConsoleColor.White);
                }
            }
            if (modulo.ComandoParametrizado.Count > 0)
            {
                Console.WriteLine();
                ImprimirLinhaColorida("COMANDOS PARAMETRIZADOS: ", ConsoleColor.Yellow);
                Console.WriteLine();
                foreach (var comando in modulo.ComandoParametrizado.Keys)
                {
                    ImprimirTextoColorido(comando, ConsoleColor.White);
                    // Each parametrized command's text comes from DescricaoComando, so every
                    // parametrized key needs an entry there, as the trace module's "enviar" has.
                    Console.WriteLine(" -> {0}", modulo.DescricaoComando[comando]);
                }
            }

            Console.WriteLine();
        }

        /// <summary>
        /// Both print helpers reset the colour afterwards so later plain output is not tinted.
        /// </summary>
        private void ImprimirTextoColorido(string texto, ConsoleColor cor)
        {
            Console.ForegroundColor = cor;
            Console.Write(texto);
            Console.ResetColor();
        }

        private void ImprimirLinhaColorida(string texto, ConsoleColor cor)
        {
            Console.ForegroundColor = cor;
            Console.WriteLine(texto);
            Console.ResetColor();
        }

        #region IModulo membros

        public Dictionary<string, ThreadStart> Comandos
        {
            get { return _comandos; }
        }

        public Dictionary<string, string> DescricaoComando
        {
            get { return _descricaoComando; }
        }

        public IModulo ModuloPai { get; set; }

        public IModulo[] Modulos
        {
            // Builds a new array on each call, so changing it does not change the registered list.
            get {return _modulos.ToArray();}
        }

        public string Nome
        {
            get { return _nome; }
        }

        public string Descricao
        {
            get { return _descricao; }
        }

        /// <summary>
        /// Set only in ListarComandos; the lookups and ListarModulo need it to be non-null.
        /// </summary>
        public Dictionary<string, ParameterizedThreadStart> ComandoParametrizado { get; private set; } 
        #endregion

        public void Finalizar()
        {
            // Reaches only the direct children; a child with children of its own must pass the
            // call on.
            foreach (var item in this.Modulos)
            {
                item.Finalizar();
            }
        }
    }
}
