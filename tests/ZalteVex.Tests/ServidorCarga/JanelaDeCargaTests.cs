/*
 * Opens the real frmCaixas form on the shared Registro and reads its private controls and fields
 * through reflection. The constructor saves the Registro's database, load-server settings and
 * server type, prepares the central database and switches to a single server. Dispose closes the
 * window and restores those three values, so later tests see the Registro unchanged. Tique runs
 * the timer handler directly and waits for the load thread it starts. Tests that depend on the
 * current minute wait for a suitable second before opening.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZalteVex.Definicoes.Servidor;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.ServidorCarga.Definicoes;

namespace ZalteVex.Tests.ServidorCarga
{
    /// <summary>
    /// The window frmCaixas as the program opens it, with the settings of the shared registry:
    /// the central database of the test command and a group "Precos" scheduled at a given time.
    /// </summary>
    public class JanelaDeCargaTests : IDisposable
    {
        /// <summary>
        /// Finds private instance fields and methods of the form; static members are not found with
        /// these flags.
        /// </summary>
        private const BindingFlags Privado = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// Shared instance returned by GetInstance; the tests change it, and Dispose puts back the
        /// values saved in the fields below.
        /// </summary>
        private readonly Registro _registro = Registro.GetInstance();
        private readonly ZalteVex.Definicoes.Servidor.BancoDeDados _bancoDeDados;
        private readonly ServidorDeCarga _servidorDeCarga;
        private readonly TipoDeServidor _tipoDeServidor;
        /// <summary>
        /// Stays null until Abrir runs, which is why Dispose uses ?. to close it.
        /// </summary>
        private ZalteVex.ServidorCarga.frmCaixas _janela;

        public JanelaDeCargaTests()
        {
            // The originals are read before anything below changes them, so Dispose can put them
            // back.
            _bancoDeDados = _registro.BancoDeDados;
            _servidorDeCarga = _registro.ServidorDeCarga;
            _tipoDeServidor = _registro.TipoDeServidor;
            LojaDeTeste.PrepararCentral();
            _registro.TipoDeServidor = TipoDeServidor.ServidorUnico;
            _registro.BancoDeDados = LojaDeTeste.Registro(TipoDeServidor.ServidorUnico, "ZALTEVEX", "zaltevex").BancoDeDados;
        }

        public void Dispose()
        {
            _janela?.Close();
            _registro.BancoDeDados = _bancoDeDados;
            _registro.ServidorDeCarga = _servidorDeCarga;
            _registro.TipoDeServidor = _tipoDeServidor;
        }

        /// <summary>
        /// outrosGrupos and outrosHorarios are appended to the setting strings. Abrir("07:30")
        /// gives "Precos,07:30;,22:00", where the empty group at 22:00 is shown as "22:00 - Total".
        /// </summary>
        private void Abrir(string horarioDoGrupo, string outrosGrupos = "", string outrosHorarios = ";,22:00")
        {
            // The settings are set before frmCaixas is constructed, and the opened window then
            // lists these groups and schedules.
            _registro.ServidorDeCarga = new ServidorDeCarga
            {
                CargaAutomaticaAtiva = true,
                AtualizarServidorAntesDaCarga = true,
                TabelasCargaParcial = "Precos:PCTABPR,PCPRECOPROM" + outrosGrupos,
                HorariosCargaAutomaticaDeGrupo = "Precos," + horarioDoGrupo + outrosHorarios
            };
            _janela = new ZalteVex.ServidorCarga.frmCaixas();
            _janela.Show();
            // Application.DoEvents processes the messages that Show queued before the test
            // continues.
            Application.DoEvents();
        }

        private T Controle<T>(string nome)
        {
            // A wrong field name makes GetField return null, and the call then throws
            // NullReferenceException.
            return (T)_janela.GetType().GetField(nome, Privado).GetValue(_janela);
        }

        [Fact]
        public void AbrirListaOsCaixasPorFilialAsTabelasEAsConfiguracoes()
        {
            Abrir("07:30");

            var caixas = Controle<ListView>("ltvCaixas").Items.Cast<ListViewItem>();
            // Each item reads as its group header followed by its text, giving branch 1 with CAIXA
            // 1 and branch 2 with CAIXA 2.
            Assert.Equal(new[] { "Filial 1: CAIXA 1", "Filial 2: CAIXA 2" }, caixas.Select(c => c.Group.Header + ": " + c.Text));
            Assert.Equal(83, Controle<ListView>("ltvTabelasCargaParcial").Items.Count);
            Assert.True(Controle<CheckBox>("ckbAtivarCargaAutomatica").Checked);
            Assert.Equal(new[] { "07:30 - Precos", "22:00 - Total" }, Controle<ListBox>("ltbHorarios").Items.Cast<object>().Select(h => h.ToString()));
            // Precos is the only group defined, so the tree holds a single node.
            Assert.Equal(new[] { "Precos" }, Controle<TreeView>("trvGruposCarga").Nodes.Cast<TreeNode>().Select(n => n.Text));
        }

        /// <summary>
        /// At the group's time the timer sends the group's tables to every checkout, and only once
        /// that day.
        /// </summary>
        [Fact]
        public void AgendamentoEnviaOGrupoATodosOsCaixasUmaVezPorDia()
        {
            using (var caixaUm = LojaDeTeste.PrepararCaixa(LojaDeTeste.CaixaUm))
            using (var caixaDois = LojaDeTeste.PrepararCaixa(LojaDeTeste.CaixaDois))
            {
                // Waiting until at most second 50 keeps opening and both ticks inside one minute:
                // at 12:04:55 the loop sleeps to 12:05:00, leaving about ten seconds.
                while (DateTime.Now.Second > 50)
                    Thread.Sleep(1000);
                // The group is scheduled at the current HH:mm, so the first tick finds it due.
                Abrir(DateTime.Now.ToString("HH:mm"));

                // The first tick sends the two Precos tables to both checkouts.
                Tique();
                Assert.Equal(new[] { "PCPRECOPROM", "PCTABPR" }, LojaDeTeste.TabelasDaCarga(caixaUm));
                Assert.Equal(new[] { "PCPRECOPROM", "PCTABPR" }, LojaDeTeste.TabelasDaCarga(caixaDois));

                // The requests are cleared and the timer ticks again in the same minute; nothing
                // arrives, so Precos is sent only once that day.
                caixaUm.ExecutarScript("DELETE FROM PCCARGA");
                Tique();
                Assert.Empty(LojaDeTeste.TabelasDaCarga(caixaUm));
            }
        }

        /// <summary>Two groups at the same time: the minute's next tick sends the one not yet sent.</summary>
        [Fact]
        public void DoisGruposNoMesmoHorarioSaoEnviadosAmbos()
        {
            using (var caixaUm = LojaDeTeste.PrepararCaixa(LojaDeTeste.CaixaUm))
            {
                // The limit is 40 here because this test runs two loads inside the same minute.
                while (DateTime.Now.Second > 40)
                    Thread.Sleep(1000);
                var agora = DateTime.Now.ToString("HH:mm");
                // Adds the group Clientes:PCCLIENT at the same minute, so the schedules become
                // "Precos,HH:mm;,22:00" followed by ";Clientes,HH:mm".
                Abrir(agora, ";Clientes:PCCLIENT", ";Clientes," + agora);

                Tique();
                // The first tick's requests are cleared, so whatever remains after the second tick
                // came from that tick alone.
                caixaUm.ExecutarScript("DELETE FROM PCCARGA");
                Tique();
                Assert.Equal(new[] { "PCCLIENT" }, LojaDeTeste.TabelasDaCarga(caixaUm));
            }
        }

        /// <summary>
        /// The store database out of reach after the window opened: "Executar Carga do Servidor"
        /// shows the error and lets its window close, and the scheduled full load that refreshes
        /// the server first ends without taking the program down.
        /// </summary>
        [Fact]
        public void ServidorDeLojaForaDoArNaoDerrubaOPrograma()
        {
            // Set before Abrir, so the window opens as a store server.
            _registro.TipoDeServidor = TipoDeServidor.ServidorDeLoja;
            while (DateTime.Now.Second > 50)
                Thread.Sleep(1000);
            // Precos stays at 07:30, and the empty group, shown as Total, is scheduled at the
            // current minute. The tick at the end therefore starts the full load.
            Abrir("07:30", "", ";," + DateTime.Now.ToString("HH:mm"));
            var foraDoAr = LojaDeTeste.Registro(TipoDeServidor.ServidorDeLoja, "LOJA", "LOJA");
            // With this address, every connection made by this GerenciadorDeCarga fails.
            foraDoAr.BancoDeDados.Endereco = "127.0.0.9";
            // Replaces the window's private _gerenciador after it opened, so only the actions that
            // follow use the failing database.
            _janela.GetType().GetField("_gerenciador", Privado).SetValue(_janela, new GerenciadorDeCarga(foraDoAr, "1", 1));

            string andamento = null;
            // The click handler below does not return while the processing window is open. This
            // timer runs on the same thread, closes that window once PermiteFecharJanela is true,
            // and keeps its text.
            var fechar = new System.Windows.Forms.Timer { Interval = 100 };
            fechar.Tick += (s, e) =>
            {
                var processamento = Controle<ZalteVex.ServidorCarga.frmExibicaoProcessamento>("_processamento");
                if (processamento.PermiteFecharJanela)
                {
                    fechar.Stop();
                    // The text is read before Close, so the error message is captured while the
                    // window still exists.
                    andamento = ((TextBox)processamento.GetType().GetField("txtAndamento", Privado).GetValue(processamento)).Text;
                    processamento.Close();
                }
            };
            fechar.Start();
            _janela.GetType().GetMethod("toolbtnExecutarCargaServidor_Click", Privado).Invoke(_janela, new object[] { null, EventArgs.Empty });
            Assert.Contains("Erro ao executar o processamento", andamento);

            // The failure leaves the refresh-before-load setting checked, so the tick below runs
            // the full load that refreshes the server first.
            Assert.True(Controle<CheckBox>("ckbAtualizarServidorAntesDaCarga").Checked);
            // The test passes if this scheduled load ends without an exception escaping.
            Tique();
        }

        /// <summary>One tick of the timer, waiting for the load it starts (its messages go through this thread).</summary>
        private void Tique()
        {
            // Calls the private Tick handler directly instead of waiting for the timer's interval.
            _janela.GetType().GetMethod("tmrAtualizacaoAutomatica_Tick", Privado).Invoke(_janela, new object[] { null, EventArgs.Empty });
            // _cargaAutomatica can be null when the tick started no load, which the loop condition
            // allows for.
            var carga = (Thread)_janela.GetType().GetField("_cargaAutomatica", Privado).GetValue(_janela);
            while (carga != null && carga.IsAlive)
            {
                // The load thread's calls into this thread only complete while messages are
                // processed. Pumping messages between short sleeps avoids waiting on a thread that
                // is itself waiting on this one.
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }
}
