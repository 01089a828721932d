/*
 * Drives the management window end to end through TelaDeGerenciamento. Each test builds a fresh
 * window over seeded central and checkout databases. It then runs private handlers by reflection
 * with Chamar, reads private fields with Campo, and polls with Aguardar until background refreshes
 * settle. Dialogs are answered by callbacks queued with AoAbrir before the handler that opens them
 * runs, and message boxes end up as text in Mensagens. Results are checked on the controls, in the
 * saved settings file through ValorSalvo, and in the databases directly; disposing each window
 * restores settings and folders for the next test.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZalteVex.CentralGerenciamento;
using ZalteVex.CentralGerenciamento.Controles;
using ZalteVex.CentralGerenciamento.Controles.Editor;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.Tests.ServidorCarga;
using ZalteVex.Utilidades;
using static ZalteVex.Tests.CentralGerenciamento.TelaDeGerenciamento;

namespace ZalteVex.Tests.CentralGerenciamento
{
    /// <summary>
    /// The jobs of the Central de Gerenciamento (ZalteVex.CentralGerenciamento), worked through its window as a user would.
    /// </summary>
    public class CentralGerenciamentoTests
    {
        [Fact]
        public void Abrir_UmaAbaPorFilialEUmBlocoPorCaixa()
        {
            using (var tela = new TelaDeGerenciamento())
            {
                // The caption carries the running version, so a mismatch here means the title was
                // built from something else.
                Assert.Equal("Gerenciamento - " + VersaoFaturamento.VersaoAtual, tela.Tela.Text);
                // The first tab is always monitoring, followed by one tab per branch; the seed
                // holds only branch "1".
                Assert.Equal(new[] { "Monitoramento", "Filial 1" }, Campo<TabControl>(tela.Tela, "tbcFiliais").TabPages.Cast<TabPage>().Select(t => t.Text));
                // Descriptions come from the seeded PCCAIXASFATURAMENTOAUTOSERV rows ("CAIXA 000"
                // + number).
                Assert.Equal(new[] { "CAIXA 0001", "CAIXA 0002" }, new[] { 1, 2 }.Select(n => tela.Caixa(n).Descricao));
                // A normal start raises no message box.
                Assert.Empty(tela.Mensagens);
            }
        }

        [Fact]
        public void Recall_FechaAJanelaVencidosOsDiasDeCarencia()
        {
            // The notification targets the running version and first ran 3 days ago, with a 2-day
            // grace period, so 3 > 2 and opening is blocked.
            var notificacao = new PCNOTIFICACOES { Codigorotina = 2099, Versaoerro = VersaoFaturamento.VersaoAtual, Versaosolucao = "9.9.9.9", Bloqueiaaberturarotina = "S", Bloquearexecucaoemdias = 2, Datahoraprimeiraexecucao = DateTime.Today.AddDays(-3) };
            using (var tela = new TelaDeGerenciamento(notificacao: notificacao))
            {
                // The window closes itself during or after loading; the constructor tolerates the
                // disposal, so here we only wait for it.
                Aguardar(() => tela.Tela.IsDisposed);
                // Exactly one message box appears, and it names the version that carries the
                // solution.
                Assert.Contains("versão 9.9.9.9 ou superior", tela.Mensagens.Single());
            }
        }

        [Fact]
        public void MonitorarODia_LevaADataATodosOsCaixas()
        {
            using (var tela = new TelaDeGerenciamento())
            {
                // A day other than today is picked so the change is visible on every tile.
                Campo<DateTimePicker>(tela.Tela, "dtpDataPesquisa").Value = DateTime.Today.AddDays(-1);
                Assert.All(new[] { 1, 2 }, n => Assert.Equal(DateTime.Today.AddDays(-1), tela.Caixa(n).DataDePesquisa));
            }
        }

        [Fact]
        public void Atualizar_MostraAVendaPendenteEOCaixaQueNaoResponde()
        {
            // Checkout 2 points at an address where nothing answers, so its tile must end in the
            // error state.
            using (var tela = new TelaDeGerenciamento("127.0.0.254"))
            {
                // Checking the box is what turns ExibirPendencias from the constructor's "N" into
                // the saved "S" checked below.
                Campo<CheckBox>(tela.Tela, "chkPendencias").Checked = true;

                // Waits for both tiles, including the failing one.
                tela.AtualizarTodos();

                var caixaUm = tela.Caixa(1);
                // The checkout has sales 1 and 2 today and the central only sale 1, which gives "1
                // de 2" and 1/2 = 50%.
                Assert.Equal("Recebido(s) 1 de 2", Mensagem(caixaUm));
                Assert.Equal(50, caixaUm.Definicao.PercentualVendaRecebida);
                // The top-up the central lacks is pending, as the setting asks.
                Assert.True(caixaUm.Definicao.Pendencias);
                Assert.Equal("S", ValorSalvo("ExibirPendencias"));
                // No session of the checkout program on the checkout's database: no "PDV aberto".
                Assert.False(caixaUm.Definicao.ValidaPdv);
                // Below the branch's 100%, the checkout shows on the monitoring panel.
                Campo<TabControl>(tela.Tela, "tbcFiliais").SelectedIndex = 0;
                // 50% is under the branch's Percentualcritico of 100, so the tile is mirrored on
                // the monitoring tab.
                Assert.True(Campo<ucCaixa>(caixaUm, "_espelhamento").Visible);
                Assert.Equal("  Erro de\nAtualizacao", tela.Caixa(2).TextoDaBarraDeProgresso);

                // A second refresh of the tile, from its own menu, finishes as well.
                Chamar(caixaUm, "atualizarToolStripMenuItem_Click");
                // Waiting for EmAtualizacao first matters: the tile is already refreshed, so
                // without it the next wait would pass before the new refresh even starts.
                Aguardar(() => caixaUm.Definicao.EmAtualizacao);
                Aguardar(() => Atualizado(caixaUm));
                Assert.Equal("Recebido(s) 1 de 2", Mensagem(caixaUm));
            }
        }

        [Fact]
        public void Detalhamento_ReenviaAsVendasQueACentralNaoTem()
        {
            using (var tela = new TelaDeGerenciamento())
            {
                // Opens the detail view for checkout 1 inside the branch panel.
                Chamar(tela.Caixa(1), "detalhamentoToolStripMenuItem_Click");
                var detalhamento = Campo<ucDetalhamentoCaixa>(tela.Filial, "_detalhamentoExibido");
                // The meters fill in asynchronously; 12 means every table has its meter.
                Aguardar(() => detalhamento.Medidores.Count == 12);
                // Meters are keyed by entity type; PCPEDCECF is the sales table.
                var vendas = detalhamento.Medidores[typeof(ZalteVex.Entidades.Caixa.PCPEDCECF)];
                // Waits for both a result and the end of the refresh, so PermiteSincronizar
                // reflects the finished count.
                Aguardar(() => Mensagem(vendas) != string.Empty && !detalhamento.EmAtualizacao);
                Assert.Equal("Recebido(s) 1 de 2", Mensagem(vendas));
                Assert.True(vendas.PermiteSincronizar);

                // Syncing flags the sales the central lacks on the checkout.
                Chamar(vendas, "btnSincronizar_Click");

                // Sale 2 (today, missing at the central) flips to "N". Sale 3 is yesterday's,
                // outside the day shown, so it keeps "S", and sale 1 is already at the central.
                Assert.Equal(new[] { "1:S", "2:N", "3:S" }, VendasDoCaixaUm());
            }
        }

        [Fact]
        public void TestarComunicacao_PassaPorTodasAsEtapasEMostraAFalhaSemOAgente()
        {
            // The agent listens only on checkout 1's address, so checkout 2's test must fail.
            using (var tela = new TelaDeGerenciamento())
            using (var agente = IniciarAgente(LojaDeTeste.CaixaUm))
            {
                string[] etapas = null;
                string falha = null;
                // The callback returns false until the last step is checked, which keeps it queued
                // and retried on every watcher tick.
                tela.AoAbrir<frmTestarComunicacao>(f =>
                {
                    if (Campo<CheckBox>(f, "ckbTesteFinalizado").CheckState != CheckState.Checked)
                        return false;
                    // Distinct over all six states collapses to a single "Checked" only if every
                    // step passed.
                    etapas = new[] { "ckbConectando", "ckbEnviandoMensagem", "ckbAguardandoResposta", "ckbEnvioArquivo", "ckbTestarConexao", "ckbTesteFinalizado" }
                        .Select(c => Campo<CheckBox>(f, c).CheckState.ToString()).Distinct().ToArray();
                    f.Close();
                    return true;
                });
                // The callback is queued before the handler so the dialog is found as soon as it
                // opens.
                Chamar(tela.Tela, "filial_TestarComunicacaoCaixa", tela.Caixa(1), null);
                tela.AoAbrir<frmTestarComunicacao>(f =>
                {
                    // The Details button appearing is how the dialog signals a failure; _mensagem
                    // then holds its text.
                    if (!Campo<Button>(f, "btnDetalhes").Visible)
                        return false;
                    falha = Campo<string>(f, "_mensagem");
                    f.Close();
                    return true;
                });
                Chamar(tela.Tela, "filial_TestarComunicacaoCaixa", tela.Caixa(2), null);

                Assert.Equal(new[] { "Checked" }, etapas);
                Assert.False(string.IsNullOrEmpty(falha));
                // Neither run may leave a test file behind in the receiving folder.
                Assert.Empty(Directory.GetFiles(tela.Pasta, "*.testecomunicacao"));
            }
        }

        [Fact]
        public void ColetarEvidencias_OArquivoChegaNaPastaDeRecebimento()
        {
            using (var tela = new TelaDeGerenciamento())
            using (var agente = IniciarAgente(LojaDeTeste.CaixaUm))
            {
                // The agent on checkout 1 sends the evidence file back to the central's receiving
                // folder.
                Chamar(tela.Caixa(1), "coletarEvidenciasStripMenuItem_Click");

                // The confirmation arrives as a message box once the file is in.
                Aguardar(() => tela.Mensagens.Count > 0);
                // The expected name is built from the checkout number and today's date, e.g.
                // evidencias_caixa_1_20240105.txt.
                var arquivo = "evidencias_caixa_1_" + DateTime.Today.ToString("yyyyMMdd") + ".txt";
                Assert.Contains(arquivo, tela.Mensagens.Single());
                Assert.True(File.Exists(Path.Combine(tela.Pasta, arquivo)));
            }
        }

        [Fact]
        public void Editar_GuardaOCaixaEAFilialNaCentral()
        {
            using (var tela = new TelaDeGerenciamento())
            {
                string[] filtrados = null, exibidos = null;
                // The first editor is the checkout's; its changed description must be saved on OK.
                tela.AoAbrir<frmEditor>(f =>
                {
                    ((DefinicaoCaixaApresentacao)f.Objeto).Descricao = "CAIXA UM";
                    // Listed properties the filter leaves out are left out, not handed over empty.
                    filtrados = new DescritorDeClasse().GetProperties(f.Objeto, new Attribute[] { ReadOnlyAttribute.Yes }).Cast<PropertyDescriptor>().Select(p => p.Name).ToArray();
                    f.DialogResult = DialogResult.OK;
                    return true;
                });
                Chamar(tela.Caixa(1), "editarToolStripMenuItem_Click");
                // The second editor is the branch's, opened by btnEditarFilial_Click.
                tela.AoAbrir<frmEditor>(f =>
                {
                    var filial = (DefinicaoFilialApresentacao)f.Objeto;
                    filial.MenorPercentualPermitido = 90;
                    // Checkouts no longer shown in monitoring: the editor drops the minimum percentage.
                    filial.ExibirCaixasNoMonitoramento = false;
                    // The grid's root is reached by climbing from the selected item; its
                    // grandchildren are the properties under each category.
                    var raiz = Campo<PropertyGridEditor>(f, "pgdEditor").SelectedGridItem;
                    while (raiz.Parent != null)
                        raiz = raiz.Parent;
                    exibidos = raiz.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).Select(i => i.PropertyDescriptor.Name).ToArray();
                    f.DialogResult = DialogResult.OK;
                    return true;
                });
                Chamar(tela.Filial, "btnEditarFilial_Click");

                Assert.Equal(new[] { "NumeroDoCaixa" }, filtrados);
                // MenorPercentualPermitido is absent once ExibirCaixasNoMonitoramento is false.
                Assert.Equal(new[] { "CodigoFilial", "ExibirCaixasNoMonitoramento", "ExibirCaixasBloqueados" }, exibidos);

                // Both edits are read straight from the central database, not from the window.
                using (var central = PersistenciaOracle.NovaInstancia(LojaDeTeste.Central))
                {
                    Assert.Equal("CAIXA UM", central.CarregarLista(new PCCAIXASFATURAMENTOAUTOSERV(), c => c.Numcaixa == 1).Single().Descricao);
                    // The hidden percentage is still saved as Percentualcritico.
                    Assert.Equal(90m, central.CarregarLista(new PCSERVIDORDELOJA()).Single().Percentualcritico);
                }
                // Started again, the window reads the branch's value back.
                using (var reaberta = new frmPrincipal())
                    Assert.Equal(90, ((ucFilial)Campo<TabControl>(reaberta, "tbcFiliais").SelectedTab.Tag).Definicao.MenorPercentualPermitido);
            }
        }

        [Fact]
        public void AcoesCustomizadas_EditaExecutaNoCaixaEGuarda()
        {
            using (var tela = new TelaDeGerenciamento())
            {
                // "{ip}" in the argument is replaced by the tile's address when the action runs.
                var argumento = Path.Combine(tela.Pasta, "acao_{ip}");
                tela.AoAbrir<frmAcoesCustomizadas>(f =>
                {
                    // The row holds the name, the command, the argument and the enabled flag.
                    f.Controls.OfType<DataGridView>().Single().Rows.Add("Marcar", "touch", argumento, true);
                    f.DialogResult = DialogResult.OK;
                    return true;
                });
                // button1_Click opens the custom actions dialog; OK saves the rows and rebuilds
                // each tile's menu.
                Chamar(tela.Tela, "button1_Click");

                // The tile's menu now holds exactly the one saved action, which is passed as
                // sender to the click handler.
                var item = Campo<ToolStripMenuItem>(tela.Caixa(1), "acoesCustomizadasMenuItem").DropDownItems.Cast<ToolStripItem>().Single();
                Chamar(tela.Caixa(1), "novoMenu_Click", item, EventArgs.Empty);

                Assert.True(File.Exists(Path.Combine(tela.Pasta, "acao_127.0.0.2")));
                // Saved as pipe-separated fields, with the true flag stored as "1".
                Assert.Equal("Marcar|touch|" + argumento + "|1", ValorSalvo("AcoesCustomizadas"));
            }
        }

        [Fact]
        public void SincronizarCaixas_ReenviaCadaDiaDeCadaCaixaEscolhido()
        {
            using (var tela = new TelaDeGerenciamento())
            using (var sincronizar = new frmSincronizarCaixas(DateTime.Today))
            {
                // Shown so the form loads its branch and checkout lists as it does on screen.
                sincronizar.Show();
                Campo<DateTimePicker>(sincronizar, "dtpDataInicial").Value = DateTime.Today.AddDays(-1);
                Assert.Equal("1 - LOJA 1", ((ListViewItem)Campo<ComboBox>(sincronizar, "cmbFilial").SelectedItem).Text);
                // Selects every checkout of the branch before syncing.
                Chamar(sincronizar, "btnSelTodos_Click");
                Chamar(sincronizar, "btnSincronizar_Click");

                // The range now covers yesterday and today, so sales 2 and 3, which the central
                // lacks, flip to "N" and sale 1 stays. The sync runs in the background, hence the
                // polling.
                Aguardar(() => VendasDoCaixaUm().SequenceEqual(new[] { "1:S", "2:N", "3:N" }));
            }
        }

        [Fact]
        public void EncontrarVendas_MostraOsCaixasDaFilialNoDiaEscolhido()
        {
            using (var tela = new TelaDeGerenciamento())
            {
                string resultado = null;
                // The callback runs on every tick. The first run marks resultado empty and starts
                // the search once, and later runs wait for the tiles.
                tela.AoAbrir<frmEncontrarVendas>(f =>
                {
                    // The dialog keeps its own branch panel, whose tiles are read here.
                    var caixas = Campo<System.Collections.Generic.List<ucCaixa>>(Campo<ucFilial>(f, "filial"), "_caixas");
                    if (resultado == null)
                    {
                        resultado = string.Empty;
                        Chamar(f, "btnPesquisar_Click");
                    }
                    // Stays queued until each tile of the dialog has finished.
                    if (!caixas.All(Atualizado))
                        return false;
                    resultado = string.Join(";", caixas.Select(c => c.Descricao + ":" + Mensagem(c)));
                    f.Close();
                    return true;
                });
                Chamar(tela.Tela, "filial_EncontrarVendas", tela.Filial, null);

                // Checkout 2 has no sales on its database, so its message stays empty.
                Assert.Equal("CAIXA 0001:Recebido(s) 1 de 2;CAIXA 0002:", resultado);
            }
        }

        [Fact]
        public void AtualizacaoEspecifica_AtualizaSoATabelaEscolhida()
        {
            using (var tela = new TelaDeGerenciamento())
            {
                string resultado = null;
                tela.AoAbrir<frmDefinirAtualizacaoEspecifica>(f =>
                {
                    // With the dialog's default choice, updating reports only the sales table.
                    Chamar(f, "btnAtualizar_Click");
                    resultado = Campo<Label>(f, "lblResultado").Text;
                    f.Close();
                    return true;
                });
                Chamar(tela.Tela, "filial_DefinirAtualizacaoEspecificaCaixa", tela.Caixa(1), null);

                Assert.Equal("Vendas: recebido(s) 1 de 2", resultado);
            }
        }

        [Fact]
        public void LimpezaDosRejeitados_ApagaSoOsDeTresDiasOuMais()
        {
            using (var tela = new TelaDeGerenciamento())
            {
                // The constructor created this folder, and Registro points its rejected files
                // there.
                var rejeitados = Path.Combine(tela.Pasta, "rejeitados");
                File.WriteAllText(Path.Combine(rejeitados, "venda_antiga.zip"), string.Empty);
                // Three days old, at the cleanup limit, so it is deleted; the file written now is
                // kept.
                File.SetLastWriteTime(Path.Combine(rejeitados, "venda_antiga.zip"), DateTime.Today.AddDays(-3));
                File.WriteAllText(Path.Combine(rejeitados, "venda_recente.zip"), string.Empty);

                // The timer's tick is run directly, without waiting for its interval.
                Chamar(tela.Tela, "tmrLimpaDiretorio_Tick");

                Assert.Equal(new[] { "venda_recente.zip" }, Directory.GetFiles(rejeitados).Select(Path.GetFileName));
            }
        }
    }
}
