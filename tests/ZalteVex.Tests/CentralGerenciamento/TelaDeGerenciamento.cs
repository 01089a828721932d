/*
 * Opens the management window over freshly seeded databases and lets tests drive it. The
 * constructor seeds the central and both checkouts, then saves the shared Registro values and the
 * settings file text. It points Registro at the test database and a temporary folder, starts a 100
 * ms WinForms timer and shows frmPrincipal; Dispose puts all of it back. On each tick, Vigiar
 * closes message boxes into Mensagens and offers every open form to the callbacks queued by
 * AoAbrir. The timer fires on the UI thread, so it also runs inside modal dialogs and inside
 * Aguardar's DoEvents loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZalteVex.AgenteCaixa;
using ZalteVex.CentralGerenciamento;
using ZalteVex.CentralGerenciamento.Controles;
using ZalteVex.Comunicacao;
using ZalteVex.Definicoes.Servidor;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.Tests.Persistencia;
using ZalteVex.Tests.ServidorCarga;
using Timer = System.Windows.Forms.Timer;

namespace ZalteVex.Tests.CentralGerenciamento
{
    /// <summary>
    /// frmPrincipal opened as the program opens it, on the central stand-in (branch 1 with checkout
    /// 1 at 127.0.0.2 and checkout 2 at the given address). Checkout 1 holds today's sales 1 and 2
    /// and yesterday's sale 3, the central only sale 1; checkout 1 also holds a top-up and a
    /// reduction the central lacks. Message boxes are read and closed; the dialogs the window opens
    /// are handed to the test.
    /// </summary>
    internal sealed class TelaDeGerenciamento : IDisposable
    {
        /// <summary>
        /// Used by Campo and Chamar to reach private instance members.
        /// </summary>
        internal const BindingFlags Privado = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// The settings file sits next to the assembly that holds Registro.
        /// </summary>
        private static readonly string ArquivoDeConfiguracao = Path.Combine(Path.GetDirectoryName(typeof(Registro).Assembly.Location), "ZalteVex.Configuracao.xml");

        /// <summary>
        /// A value as saved in the settings file, which the next start reads (read as XML: loading
        /// a Registro from the file rewrites the file while it is read).
        /// </summary>
        internal static string ValorSalvo(string elemento)
        {
            // Single throws if the element is missing or repeated.
            return System.Xml.Linq.XDocument.Load(ArquivoDeConfiguracao).Descendants(elemento).Single().Value;
        }

        /// <summary>
        /// Registro is a shared singleton, so everything changed here must be undone in Dispose or
        /// it leaks into other tests.
        /// </summary>
        private readonly Registro _registro = Registro.GetInstance();
        private readonly ZalteVex.Definicoes.Servidor.BancoDeDados _bancoOriginal;
        private readonly string[] _valoresOriginais;
        private readonly string _arquivoOriginal;
        /// <summary>
        /// A WinForms timer ticks only while messages are pumped: by Show, modal loops, DoEvents or
        /// Aguardar.
        /// </summary>
        private readonly Timer _vigia = new Timer { Interval = 100 };
        /// <summary>
        /// Pending callbacks; each is removed once it returns true.
        /// </summary>
        private readonly List<Func<Form, bool>> _dialogos = new List<Func<Form, bool>>();
        /// <summary>
        /// A callback that pumps messages or opens a modal dialog re-enters Vigiar. This guard
        /// keeps the nested tick from touching _dialogos during RemoveAll, while message boxes are
        /// still handled.
        /// </summary>
        private bool _vigiando;

        public readonly List<string> Mensagens = new List<string>();
        /// <summary>
        /// A unique folder per window keeps tests from seeing each other's files.
        /// </summary>
        public readonly string Pasta = Path.Combine(Path.GetTempPath(), "gerenciamento" + Guid.NewGuid().ToString("N"));
        public readonly frmPrincipal Tela;

        public TelaDeGerenciamento(string enderecoCaixaDois = LojaDeTeste.CaixaDois, PCNOTIFICACOES notificacao = null)
        {
            PrepararBancos(enderecoCaixaDois, notificacao);
            // null means no file existed, in which case Dispose deletes the file instead of
            // rewriting it.
            _arquivoOriginal = File.Exists(ArquivoDeConfiguracao) ? File.ReadAllText(ArquivoDeConfiguracao) : null;
            _bancoOriginal = _registro.BancoDeDados;
            // The order here must match indices 0 to 3 in Dispose.
            _valoresOriginais = new[] { _registro.DiretorioRecebimentoArquivos, _registro.DiretorioArquivosRejeitados, _registro.AcoesCustomizadas, _registro.Faturamento.ExibirPendencias };
            _registro.BancoDeDados = LojaDeTeste.Registro(TipoDeServidor.ServidorUnico, "ZALTEVEX", "zaltevex").BancoDeDados;
            Directory.CreateDirectory(Path.Combine(Pasta, "rejeitados"));
            _registro.DiretorioRecebimentoArquivos = Pasta + "/";
            _registro.DiretorioArquivosRejeitados = Path.Combine(Pasta, "rejeitados") + "/";
            _registro.AcoesCustomizadas = string.Empty;
            // Starts at "N" so a test can see the window switch it to "S".
            _registro.Faturamento.ExibirPendencias = "N";

            // Started before the window so message boxes raised while it loads are already closed.
            _vigia.Tick += (s, e) => Vigiar();
            _vigia.Start();
            Tela = new frmPrincipal();
            try
            {
                Tela.Show();
            }
            catch (ObjectDisposedException) when (Tela.IsDisposed)
            {
                // Closed while loading by the recall check, as Program.Main allows.
            }
            // Lets work queued during loading run before the test starts.
            Application.DoEvents();
        }

        private static void PrepararBancos(string enderecoCaixaDois, PCNOTIFICACOES notificacao)
        {
            var tabelasDoCaixa = LojaDeTeste.TabelasDoCaixa();
            // Clears the checkout tables held at the central and the management tables, so the
            // counts seen by tests come only from the seed below.
            using (var central = Limpar(LojaDeTeste.Central, tabelasDoCaixa.Concat(new[] { typeof(PCCAIXA), typeof(PCCAIXASFATURAMENTOAUTOSERV), typeof(PCSERVIDORDELOJA), typeof(PCFILIAL), typeof(PCNOTIFICACOES) }).ToArray()))
            {
                central.Persistir(TipoPersistencia.Inserir, new PCFILIAL { Codigo = "1", Razaosocial = "LOJA 1" });
                // A 100% limit means any missing sale puts a checkout on the monitoring panel.
                central.Persistir(TipoPersistencia.Inserir, new PCSERVIDORDELOJA { Codfilial = "1", Exibircaixasmonitoramento = "S", Exibircaixasbloqueados = "N", Percentualcritico = 100, Tipodeservidor = "N" });
                foreach (var numero in new[] { 1, 2 })
                {
                    central.Persistir(TipoPersistencia.Inserir, new PCCAIXA { Numcaixa = numero, Codfilial = "1" });
                    // Checkout 1 always gets the fixed address; checkout 2 gets the caller's.
                    central.Persistir(TipoPersistencia.Inserir, new PCCAIXASFATURAMENTOAUTOSERV { Numcaixa = numero, Descricao = "CAIXA 000" + numero, Ativo = "S", Endereco = numero == 1 ? LojaDeTeste.CaixaUm : enderecoCaixaDois });
                }
                // The central gets only sale 1 of today.
                central.Persistir(TipoPersistencia.Inserir, Venda(1, DateTime.Today));
                if (notificacao != null)
                    central.Persistir(TipoPersistencia.Inserir, notificacao);
            }
            using (var caixa = Limpar(LojaDeTeste.Caixa(LojaDeTeste.CaixaUm), tabelasDoCaixa))
            {
                caixa.Persistir(TipoPersistencia.Inserir, Venda(1, DateTime.Today));
                caixa.Persistir(TipoPersistencia.Inserir, Venda(2, DateTime.Today));
                caixa.Persistir(TipoPersistencia.Inserir, Venda(3, DateTime.Today.AddDays(-1)));
                // Sale 2's top-up, which only the checkout has.
                caixa.Persistir(TipoPersistencia.Inserir, new PCRECARGACEL { Numpedecf = 2, Codfunccx = 5, Numcaixa = 1, Numserieequip = "ECF1", Data = DateTime.Today, Exportado = "S" });
                caixa.Persistir(TipoPersistencia.Inserir, new PCCUPOMFISCALZ { Numreducaoz = 7, Numecf = 1, Codfilial = "1", Dtemissao = DateTime.Today });
            }
            // Always clears the default checkout 2 database, even when another address was given,
            // and releases the connection at once.
            Limpar(LojaDeTeste.Caixa(LojaDeTeste.CaixaDois), tabelasDoCaixa).Dispose();
        }

        /// <summary>
        /// Validates the tables with ValidarObjetoNoBanco, then deletes every row; the caller owns
        /// the returned connection.
        /// </summary>
        private static IPersistencia Limpar(string stringDeConexao, Type[] tabelas)
        {
            var persistencia = PersistenciaOracle.NovaInstancia(stringDeConexao);
            persistencia.ValidarObjetoNoBanco(tabelas, new ObservadorDeTeste());
            foreach (var tabela in tabelas)
                persistencia.ExecutarScript("DELETE FROM " + tabela.Name);
            return persistencia;
        }

        private static PCPEDCECF Venda(decimal numero, DateTime dia)
        {
            // Every sale is marked exported ("S") on the same checkout and fiscal printer; only
            // the number and day differ.
            return new PCPEDCECF { Numpedecf = numero, Codfunccx = 5, Numcaixa = 1, Numserieequip = "ECF1", Codfilial = "1", Data = dia, Posicao = "F", Exportado = "S", Dtexportacao = dia, Versaorotina = "2.1.0.5" };
        }

        /// <summary>"numero:Exportado" of checkout 1's sales.</summary>
        internal static string[] VendasDoCaixaUm()
        {
            using (var caixa = PersistenciaOracle.NovaInstancia(LojaDeTeste.Caixa(LojaDeTeste.CaixaUm)))
                return caixa.CarregarLista(new PCPEDCECF()).OrderBy(v => v.Numpedecf).Select(v => v.Numpedecf + ":" + v.Exportado).ToArray();
        }

        internal static T Campo<T>(object alvo, string nome)
        {
            // Walks up the base types, because GetField with NonPublic does not return private
            // fields declared on a base class.
            for (var tipo = alvo.GetType(); tipo != null; tipo = tipo.BaseType)
            {
                var campo = tipo.GetField(nome, Privado);
                if (campo != null)
                    return (T)campo.GetValue(alvo);
            }
            throw new MissingFieldException(alvo.GetType().Name, nome);
        }

        /// <summary>Runs a handler of the object as its control would (sender and EventArgs.Empty unless given).</summary>
        internal static void Chamar(object alvo, string metodo, params object[] argumentos)
        {
            var info = alvo.GetType().GetMethod(metodo, Privado);
            // With no arguments given, a handler taking (sender, e) gets the object itself and
            // EventArgs.Empty, e.g. Chamar(form, "btnX_Click"). A parameterless method gets an
            // empty array, and given arguments are passed as they are.
            info.Invoke(alvo, argumentos.Length > 0 || info.GetParameters().Length == 0 ? argumentos : new object[] { alvo, EventArgs.Empty });
        }

        internal static void Aguardar(Func<bool> condicao, int segundos = 60)
        {
            var limite = DateTime.Now.AddSeconds(segundos);
            while (!condicao())
            {
                // Fails the test once the limit passes (60 s by default), and otherwise pumps
                // messages and sleeps 50 ms between checks.
                Assert.True(DateTime.Now < limite, "Tempo esgotado");
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        public ucFilial Filial
        {
            // Each branch tab stores its ucFilial panel in Tag.
            get { return (ucFilial)Campo<TabControl>(Tela, "tbcFiliais").TabPages.Cast<TabPage>().Single(t => t.Text == "Filial 1").Tag; }
        }

        public ucCaixa Caixa(int numero)
        {
            // Throws if no tile, or more than one, has that number.
            return Campo<List<ucCaixa>>(Filial, "_caixas").Single(c => c.Definicao.NumeroDoCaixa == numero);
        }

        /// <summary>Tooltip text a tile or meter shows (empty while it waits).</summary>
        internal static string Mensagem(ucMedidor medidor)
        {
            // null (no result yet) reads as empty, so waits can compare against string.Empty.
            return Campo<string>(medidor, "_mensagem") ?? string.Empty;
        }

        /// <summary>Refreshes every tile, as the automatic refresh does, and waits for all of them.</summary>
        public void AtualizarTodos()
        {
            Chamar(Tela, "AtualizarTodasAsFiliais", true);
            // Returns only when both tiles have finished, including the one that fails.
            Aguardar(() => new[] { 1, 2 }.All(n => Atualizado(Caixa(n))));
        }

        /// <summary>The tile finished its refresh: no longer waiting nor refreshing.</summary>
        internal static bool Atualizado(ucCaixa caixa)
        {
            // Both progress texts are checked because a tile can show them while EmAtualizacao is
            // false.
            return !caixa.Definicao.EmAtualizacao && caixa.TextoDaBarraDeProgresso != "Aguardando..." && caixa.TextoDaBarraDeProgresso != "Atualizando...";
        }

        /// <summary>
        /// Hands each open T to acao at every tick until acao returns true (it may close it then).
        /// </summary>
        public void AoAbrir<T>(Func<T, bool> acao) where T : Form
        {
            // The typed callback is wrapped: forms of another type return false, so the callback
            // stays queued.
            _dialogos.Add(janela => janela is T && acao((T)janela));
        }

        private void Vigiar()
        {
            // Message boxes are found by type name, and their text is read from msgbox_text before
            // they are closed.
            foreach (var janela in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
            {
                Mensagens.Add(Campo<string>(janela, "msgbox_text"));
                janela.Close();
            }
            if (_vigiando)
                return;
            _vigiando = true;
            try
            {
                // A snapshot is taken because callbacks may close forms. Every form is offered to
                // every pending callback, and those returning true are dropped.
                foreach (var janela in Application.OpenForms.Cast<Form>().ToArray())
                    _dialogos.RemoveAll(dialogo => dialogo(janela));
            }
            finally
            {
                _vigiando = false;
            }
        }

        /// <summary>The checkout agent stand-in, listening on the checkout's address.</summary>
        internal static ServidorProcessador<ProcessadorAgente> IniciarAgente(string endereco)
        {
            // The processor reads its address from a static, so one agent setup applies to all
            // processors; the agent listens on port 9899.
            ProcessadorAgente.Endereco = endereco;
            var agente = new ServidorProcessador<ProcessadorAgente>(endereco, 9899);
            agente.Iniciar();
            Aguardar(() => agente.EmExecucao);
            return agente;
        }

        public void Dispose()
        {
            // The timer is stopped first so no callback runs during teardown.
            _vigia.Dispose();
            // The window may already be closed by the recall check.
            if (!Tela.IsDisposed)
                Tela.Close();
            Application.DoEvents();
            // Releases the shared connection the window used before Registro is pointed back at
            // the original database.
            PersistenciaDefinida.Persistencia.Dispose();
            _registro.BancoDeDados = _bancoOriginal;
            _registro.DiretorioRecebimentoArquivos = _valoresOriginais[0];
            _registro.DiretorioArquivosRejeitados = _valoresOriginais[1];
            _registro.AcoesCustomizadas = _valoresOriginais[2];
            _registro.Faturamento.ExibirPendencias = _valoresOriginais[3];
            if (_arquivoOriginal == null)
                File.Delete(ArquivoDeConfiguracao);
            else
                File.WriteAllText(ArquivoDeConfiguracao, _arquivoOriginal);
            // Removes the folder recursively, with the rejected files and anything agents sent.
            Directory.Delete(Pasta, true);
        }
    }
}
