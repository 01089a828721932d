/*
 * Runs a load-management window. On load it builds a GerenciadorDeCarga from the server registry,
 * fills the table checklist from the load schema, restores settings, groups and schedules, lists
 * the caixas by filial and starts the schedule timer. Manual loads and structure updates run on a
 * worker thread while a modal frmExibicaoProcessamento shows progress; the manager's status events
 * and the banner helpers all pass through _gerenciador_StatusModificado, which marshals onto the
 * UI thread. Load groups live as GruposDeCarga objects in the tree node Tags, and the table
 * checkboxes edit their table lists in place. Schedules live as AgendamentoDeCarga items in the
 * list box, reach the registry only on Salvar, and the timer starts each one at most once per day,
 * as a full load or as a group load to all caixas.
 */
using ZalteVex.Definicoes.BancoDeDados;
using ZalteVex.ServidorCarga.Definicoes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace ZalteVex.ServidorCarga
{
    public partial class frmCaixas : Form
    {
        /// <summary>
        /// Per-day record of the schedules the timer has started. The key is the current date as
        /// day, month and four-digit year digits, and the value holds the ToString identifiers of
        /// the schedules run that day. It is kept only in memory, so it starts empty each time the
        /// form opens, and entries for past days are not removed.
        /// </summary>
        private Dictionary<string, List<string>> _execucoes = new Dictionary<string, List<string>>();
        /// <summary>
        /// Created in IniciarProcessos. Every load, schema and caixa query goes through it, and its
        /// StatusModificado event feeds the progress window.
        /// </summary>
        private GerenciadorDeCarga _gerenciador;
        /// <summary>
        /// Progress window of the last manual operation. Each call of
        /// ExecutarMetodoComExibicaoProcessamento replaces it, and it stays referenced after it
        /// closes, so later status messages, including those of automatic loads, are passed to it.
        /// </summary>
        private frmExibicaoProcessamento _processamento;
        /// <summary>
        /// Worker thread of the current automatic load. The timer starts no new automatic load
        /// while this thread is alive.
        /// </summary>
        private Thread _cargaAutomatica;
        /// <summary>
        /// Worker thread of the current manual operation, whose progress _processamento shows.
        /// </summary>
        private Thread _processamentoSolicitado;
        /// <summary>
        /// Settings source shared by the whole form, obtained from Registro.GetInstance. The form
        /// reads the server type, filial, groups and schedules from it, and
        /// SalvarInformacoesParaRegistro writes them back.
        /// </summary>
        private ZalteVex.Definicoes.Servidor.Registro _registro = ZalteVex.Definicoes.Servidor.Registro.GetInstance();

        /// <summary>
        /// Builds the layout first and then the icon list that the caixa items index into. The Load
        /// handler is attached here rather than in the designer code, so all startup work runs once
        /// the window loads.
        /// </summary>
        public frmCaixas()
        {
            this.InitializeComponent();
            this.CriarImageList();
            this.Load += new EventHandler(this.frmCaixas_Load);
        }

        /// <summary>
        /// Builds a list holding one 32-by-32 image. MontarListaDosCaixas sets ImageIndex 0 on
        /// every caixa item, which points to this single image in the list view's default
        /// large-icon view.
        /// </summary>
        private void CriarImageList()
        {
            ImageList imagens = new ImageList();
            
            imagens.ColorDepth = ColorDepth.Depth32Bit;
            imagens.ImageSize = new System.Drawing.Size(32, 32);
            imagens.TransparentColor = Color.Transparent;
            imagens.Images.Add(global::ZalteVex.ServidorCarga.Properties.Resources.varejo);

            this.ltvCaixas.LargeImageList = imagens;
        }

        /// <summary>
        /// Startup runs inside IniciarProcessos, whose catch shows any failure as a warning.
        /// </summary>
        private void frmCaixas_Load(object sender, EventArgs e)
        {
            this.IniciarProcessos();
        }

        /// <summary>
        /// The order of these steps matters. The schema must be loaded before
        /// CarregarInformacoesDoRegistro, which fills the table lists of unnamed schedules from
        /// _gerenciador.Tabelas. The timer is enabled last, so no schedule is checked before the
        /// list box holds the schedules. An exception in any step skips the remaining steps and
        /// leaves the timer off. BuscarInformacoesDosCaixas catches its own errors, so a failure
        /// there does not stop the timer.
        /// </summary>
        private void IniciarProcessos()
        {
            try
            {
                // On a store server the manager gets the registry's filial code and region number.
                // On any other server type it gets an empty code and region 0.
                this._gerenciador = new GerenciadorDeCarga(this._registro, this._registro.TipoDeServidor == ZalteVex.Definicoes.Servidor.TipoDeServidor.ServidorDeLoja ? this._registro.ServidorDeLoja.CodigoDaFilial : string.Empty, this._registro.TipoDeServidor == ZalteVex.Definicoes.Servidor.TipoDeServidor.ServidorDeLoja ? this._registro.ServidorDeLoja.NumeroDaRegiao : 0);
                this._gerenciador.StatusModificado += new AtualizarStatusEventHandler(this._gerenciador_StatusModificado);
                this.AbrirArquivoEsquemaDeCarga();
                this.CarregarInformacoesDoRegistro();
                this.BuscarInformacoesDosCaixas();
                this.tmrAtualizacaoAutomatica.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Starts with zero attempts, so a first failure offers the repair path.
        /// </summary>
        private void BuscarInformacoesDosCaixas()
        {
            this.BuscarInformacoesDosCaixas(0);
        }

        /// <summary>
        /// Queries the caixas through the manager and lists them. On the first failure (tentativas
        /// 0) the user may run the local database update in a progress window, then the
        /// table-structure dialog, then one retry with tentativas 1. A failure of that retry only
        /// shows the error. The success message appears only after a retry, never on the first try.
        /// </summary>
        private void BuscarInformacoesDosCaixas(int tentativas)
        {
            try
            {
                this._gerenciador.BuscarInformacoesDosCaixas();
                this.MontarListaDosCaixas();

                if (tentativas > 0)
                    MessageBox.Show(this, "As informações sobre os caixas foram buscadas com sucesso!", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                if (tentativas == 0)
                {
                    // If the user declines either question, the method ends and the caixa list
                    // gets no new items.
                    if (MessageBox.Show(this, "Ocorreu um erro ao tentar buscar as informações dos caixas, possivelmente gerado por existir estrutura desatualizada no bando de dados.\nDetalhe do erro:\n\n" + ex.Message + "\n\nDeseja executar a atualização de tabelas e possivelmente solucionar o problema?", "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // Runs AtualizarBancoLocal on a worker thread behind the modal progress
                        // window. This call returns only when that window closes, so the structure
                        // dialog opens afterwards.
                        this.ExecutarMetodoComExibicaoProcessamento(this.AtualizarBancoLocal);
                        this.ExecutarAtualizacaoBancoLocal();
                        if (MessageBox.Show(this, "Deseja tentar buscar as informações do caixa novamente?", "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            this.BuscarInformacoesDosCaixas(tentativas += 1);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(this, "Não foi possível buscar as informações dos caixas.\nDetalhe do erro:\n\n" + ex.Message + "\n\nDeseja executar a atualização de tabelas?", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Adds one item per manipulator and keeps the manipulator in the item's Tag. The second
        /// orderby sorts again by filial, and because LINQ ordering is stable, caixas end up
        /// ordered by filial and, within a filial, by caixa number. With that order each filial's
        /// caixas are consecutive, so a new ListViewGroup and one pair of per-filial check and
        /// uncheck menu entries are created only when the filial code changes. For example, filial
        /// 02 caixas 3 and 1 plus filial 01 caixa 2 come out as 01/2, 02/1, 02/3, with two groups.
        /// </summary>
        private void MontarListaDosCaixas()
        {
            ListViewGroup grupoAtual = null;
            ListViewItem item;
            ToolStripMenuItem stripItem;
            foreach (ManipuladorDeCarga manipulador in (from man in _gerenciador.Manipuladores
                                                        orderby man.NumeroDoCaixa
                                                        orderby man.CodigoFilial
                                                        select man))
            {
                item = this.ltvCaixas.Items.Add("CAIXA " + manipulador.NumeroDoCaixa);
                item.ImageIndex = 0;
                item.Tag = manipulador;

                // The comparison uses the group Name, which holds the raw filial code; only the
                // header text adds the "Filial " prefix.
                if (grupoAtual == null || grupoAtual.Name != manipulador.CodigoFilial)
                {
                    grupoAtual = new ListViewGroup("Filial " + manipulador.CodigoFilial);
                    grupoAtual.Name = manipulador.CodigoFilial;
                    this.ltvCaixas.Groups.Add(grupoAtual);

                    // The Tag holds the filial code that selecionarTodos_Evento reads back. The
                    // next entry follows the same pattern for desmarcarTodos_Evento.
                    stripItem = new ToolStripMenuItem();
                    stripItem.Text = "Filial " + manipulador.CodigoFilial;
                    stripItem.Tag = manipulador.CodigoFilial;
                    stripItem.Click += selecionarTodos_Evento;
                    this.btnSelecionarTodos.DropDownItems.Add(stripItem);

                    stripItem = new ToolStripMenuItem();
                    stripItem.Text = "Filial " + manipulador.CodigoFilial;
                    stripItem.Tag = manipulador.CodigoFilial;
                    stripItem.Click += desmarcarTodos_Evento;
                    this.btnDesmarcarTodos.DropDownItems.Add(stripItem);

                }

                item.Group = grupoAtual;
            }
        }

        /// <summary>
        /// The sender is one of the per-filial menu entries built in MontarListaDosCaixas, and its
        /// Tag is the filial code.
        /// </summary>
        private void selecionarTodos_Evento(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            AlterarSelecaoDosItensDaFilial(item.Tag.ToString(), true);
        }

        /// <summary>
        /// Sets the checkbox of each matching caixa item, not its selection. An item matches by the
        /// CodigoFilial of the manipulator in its Tag. An empty or null filial matches every item,
        /// which is how the "Geral" entries check or uncheck all caixas.
        /// </summary>
        private void AlterarSelecaoDosItensDaFilial(string filial, bool selecionado)
        {
            foreach (ListViewItem item in ltvCaixas.Items)
            {
                if (string.IsNullOrEmpty(filial) || ((ManipuladorDeCarga)item.Tag).CodigoFilial == filial)
                    item.Checked = selecionado;
            }
        }

        private void desmarcarTodos_Evento(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            AlterarSelecaoDosItensDaFilial(item.Tag.ToString(), false);
        }

        /// <summary>
        /// Both the manager's StatusModificado event and the load methods call this, often from
        /// worker threads. Invoke runs it again on the UI thread and waits for it to finish, so
        /// messages keep their order. Before the first progress window has been created,
        /// _processamento is null and the message is dropped.
        /// </summary>
        private void _gerenciador_StatusModificado(string texto, int percentual)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new AtualizarStatusEventHandler(this._gerenciador_StatusModificado), texto, percentual);
                return;
            }

            if (_processamento != null)
            {
                _processamento.AdicionarAndamento(texto, percentual);
            }
        }

        private void RegistrarStatus(object obj)
        {

        }

        /// <summary>
        /// Loads the schema from the manager's list of tables and fills the table checklist.
        /// </summary>
        private void AbrirArquivoEsquemaDeCarga()
        {
            CarregarEsquemaPorLista();
        }

        private void CarregarEsquemaPorArquivo(string arquivoDeCargaPadrao)
        {
            _gerenciador.CarregarEsquemaDeCarga(arquivoDeCargaPadrao);
            CarregarEsquema();
        }

        private void CarregarEsquemaPorLista()
        {
            _gerenciador.CarregarEsquemaDeCargaListadeTabelas();
            CarregarEsquema();
        }

        /// <summary>
        /// Each table becomes an unchecked item with the Tabela in its Tag. ListarTabelasMarcadas
        /// and the ItemChecked handler read the table name from that Tag.
        /// </summary>
        private void CarregarEsquema()
        {
            ListViewItem item;
            foreach (Tabela tabela in _gerenciador.Tabelas)
            {
                item = new ListViewItem(tabela.Nome);
                item.Tag = tabela;
                this.ltvTabelasCargaParcial.Items.Add(item);
            }
        }

        /// <summary>
        /// Cancels the caixa context menu when no item is selected, so its actions never run with
        /// an empty selection. Its entries act on the selected item, while the "Caixas
        /// Selecionados" drop-down acts on checked items.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = this.ltvCaixas.SelectedIndices.Count == 0;
        }

        /// <summary>
        /// Sends a full load to the selected caixa. With MultiSelect off, at most one caixa is
        /// selected.
        /// </summary>
        private void executarCargaTotalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ExecutarMetodoComExibicaoProcessamento(this.ExecutarCargaTotal, this.ObterManipuladoresSelecionados());
        }

        /// <summary>
        /// Adapts a parameterless method to the parameterized overload and passes null as the
        /// argument.
        /// </summary>
        private void ExecutarMetodoComExibicaoProcessamento(ThreadStart metodo)
        {
            this.ExecutarMetodoComExibicaoProcessamento((valor) => metodo(), null);
        }

        /// <summary>
        /// The progress window is created before the worker starts, so status messages sent at once
        /// find _processamento already set. ShowDialog blocks this handler until the user closes
        /// the window, but the message loop keeps running, so the worker's Invoke calls are still
        /// served. The worker receives the method and its argument packed in one object array.
        /// </summary>
        private void ExecutarMetodoComExibicaoProcessamento(ParameterizedThreadStart metodo, object parametro)
        {
            this._processamento = new frmExibicaoProcessamento();

            this._processamentoSolicitado = new Thread(this.ExecutarMetodoComExibicaoProcessamentoAsync);
            this._processamentoSolicitado.Start(new object[] { metodo, parametro });

            this._processamento.ShowDialog(this);
        }

        /// <summary>
        /// Unpacks the object[] { method, argument } that the caller built. Errors are reported in
        /// the progress window, and FinalizarProcessamento runs in every case.
        /// </summary>
        private void ExecutarMetodoComExibicaoProcessamentoAsync(object metodoEParametro)
        {
            object[] parametros = (object[])metodoEParametro;
            ParameterizedThreadStart metodo = (ParameterizedThreadStart)parametros[0];
            object parametroMetodo = parametros[1];
            try
            {
                metodo(parametroMetodo);
            }
            catch (Exception ex)
            {
                // Shown in the progress window: an exception left on this thread would end the program.
                this._gerenciador_StatusModificado("Erro ao executar o processamento: " + Environment.NewLine + Environment.NewLine + ex.Message, 0);
            }
            finally
            {
                this.FinalizarProcessamento();
            }
            
        }

        /// <summary>
        /// Marshals to the UI thread and sets PermiteFecharJanela on the progress window. This
        /// happens once the work ends, whether it succeeded or failed.
        /// </summary>
        private void FinalizarProcessamento()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ThreadStart(this.FinalizarProcessamento));
                return;
            }

            this._processamento.PermiteFecharJanela = true;
        }

        /// <summary>
        /// Returns the checked caixas in checked order; the toolbar drop-down actions use this.
        /// </summary>
        private ManipuladorDeCarga[] ObterManipuladoresMarcados()
        {
            List<ManipuladorDeCarga> manipuladores = new List<ManipuladorDeCarga>();
            foreach (ListViewItem itemCaixa in ltvCaixas.CheckedItems)
            {
                manipuladores.Add((ManipuladorDeCarga)itemCaixa.Tag);
            }
            return manipuladores.ToArray();
        }

        /// <summary>
        /// Returns the highlighted caixas; the context menu actions use this. Because MultiSelect
        /// is off, it holds at most one caixa.
        /// </summary>
        private ManipuladorDeCarga[] ObterManipuladoresSelecionados()
        {
            List<ManipuladorDeCarga> manipuladores = new List<ManipuladorDeCarga>();
            foreach (ListViewItem itemCaixa in ltvCaixas.SelectedItems)
            {
                manipuladores.Add((ManipuladorDeCarga)itemCaixa.Tag);
            }
            return manipuladores.ToArray();
        }

        /// <summary>
        /// Sends a full load to each caixa in turn, between a start banner and an end banner. A
        /// failure for one caixa is written as status and the loop moves on to the next. An empty
        /// array sends nothing.
        /// </summary>
        private void ExecutarCargaTotal(object caixas)
        {
            ManipuladorDeCarga[] manipuladores = (ManipuladorDeCarga[])caixas;

            foreach (var manipulador in manipuladores)
            {
                this.RegistrarInicioDeCargaParaOCaixa(manipulador);
                try
                {
                    this._gerenciador.AtualizarCaixa(manipulador.NumeroDoCaixa);
                }
                catch (Exception ex)
                {
                    this._gerenciador_StatusModificado("Erro ao tentar atualizar o caixa: " + Environment.NewLine + Environment.NewLine + ex.Message, 0);
                }
                this.RegistrarFimDeCargaParaOCaixa();
            }
        }

        /// <summary>
        /// Runs on the automatic-load thread. It sends a group load of the given table names to
        /// every manipulator the manager holds, not only the checked ones.
        /// </summary>
        private void ExecutarCargaParcialParaTodosOsCaixas(object tabelas)
        {
            this.ExecutarCargaParcial(new object[] { this._gerenciador.Manipuladores, tabelas });
        }

        /// <summary>
        /// caixasETabelas is object[] { caixas, table names }. Names not found in
        /// _gerenciador.Tabelas are ignored. If none match, each caixa gets a message and nothing
        /// is sent.
        /// </summary>
        private void ExecutarCargaParcial(object caixasETabelas)
        {
            object[] parametros = (object[])caixasETabelas;
            ManipuladorDeCarga[] manipuladores = (ManipuladorDeCarga[])parametros[0];
            string[] tabelasCargaParcial = (string[])parametros[1];

            foreach (ManipuladorDeCarga manipulador in manipuladores)
            {
                this.RegistrarInicioDeCargaParaOCaixa(manipulador);
                try
                {
                    // Only schema tables whose names appear in the group are sent, in schema
                    // order, and names must match exactly. The match is recomputed for each caixa
                    // because it sits inside the loop.
                    List<Tabela> tabelas = (from tab in this._gerenciador.Tabelas
                                            where tabelasCargaParcial.Contains(tab.Nome)
                                            select tab).ToList();
                    if (tabelas.Count > 0)
                    {
                        this._gerenciador.AtualizarCaixa(manipulador.NumeroDoCaixa, tabelas);
                    } 
                    else
                    {
                        this._gerenciador_StatusModificado("Não existem tabelas marcadas para carga do grupo!", 0);
                    }
                }
                catch (Exception ex)
                {
                    this._gerenciador_StatusModificado("Erro ao tentar atualizar o caixa: " + Environment.NewLine + Environment.NewLine + ex.Message, 0);
                }

                this.RegistrarFimDeCargaParaOCaixa();
            }
        }

        /// <summary>
        /// Writes the closing banner as six status messages, each with percent 0.
        /// </summary>
        private void RegistrarFimDeCargaParaOCaixa()
        {
            this._gerenciador_StatusModificado(Environment.NewLine, 0);
            this._gerenciador_StatusModificado(Environment.NewLine + "##---------------------------------------------------------------------------------------------##", 0);
            this._gerenciador_StatusModificado(Environment.NewLine + "#################################################################################################", 0);
            this._gerenciador_StatusModificado(Environment.NewLine, 0);
            this._gerenciador_StatusModificado(Environment.NewLine, 0);
            this._gerenciador_StatusModificado(Environment.NewLine, 0);
        }

        /// <summary>
        /// Writes the opening banner. The {1,-4} format left-aligns the caixa number in four
        /// characters so the closing "##" lines up for numbers of up to four digits; for example,
        /// caixa 7 shows as "7" followed by three spaces.
        /// </summary>
        private void RegistrarInicioDeCargaParaOCaixa(ManipuladorDeCarga manipulador)
        {
            this._gerenciador_StatusModificado(string.Format("#################################################################################################{0}##   ENVIANDO CARGA PARA O CAIXA: {1,-4}                                                         ##{0}##---------------------------------------------------------------------------------------------##{0}{0}", Environment.NewLine, manipulador.NumeroDoCaixa), 0);
        }

        /// <summary>
        /// Opens the table-structure dialog, modally, against one caixa's connection string. With
        /// several selected caixas, the dialogs open one after another.
        /// </summary>
        private void AtualizarBancoDeDados(ManipuladorDeCarga manipulador)
        {
            using (frmAtualizacaoTabelas atualizacao = new frmAtualizacaoTabelas())
            {
                atualizacao.DefinirStringDeConexao(manipulador.StringDeConexao);
                atualizacao.ListarTabelas(false);
                atualizacao.ShowDialog(this);
            }
        }

        /// <summary>
        /// Opens the same dialog for the checked caixas. With two or more caixas the dialog gets
        /// the whole set, with exactly one it gets that caixa's connection string, and with none
        /// nothing opens.
        /// </summary>
        private void AtualizarCaixasSelecionados()
        {
            List<ManipuladorDeCarga> manipuladores = new List<ManipuladorDeCarga>();
            foreach (ListViewItem itemCaixa in ltvCaixas.CheckedItems)
            {
                manipuladores.Add((ManipuladorDeCarga)itemCaixa.Tag);
            }

            if (manipuladores.Count > 0)
            {
                using (frmAtualizacaoTabelas atualizacao = new frmAtualizacaoTabelas())
                {
                    if (manipuladores.Count > 1)
                    {
                        atualizacao.DefinirCaixasParaAtualizacao(manipuladores.ToArray());
                    }
                    else
                    {
                        atualizacao.DefinirStringDeConexao(manipuladores[0].StringDeConexao);
                    }
                    atualizacao.ListarTabelas(false);
                    atualizacao.ShowDialog(this);
                }
            }
        }

        /// <summary>
        /// Sends a full load to every checked caixa through the progress window.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            this.ExecutarMetodoComExibicaoProcessamento(this.EnviarCargaParaCaixasSelecionados, this.ObterManipuladoresMarcados());
        }

        /// <summary>
        /// Uses the same per-caixa loop as ExecutarCargaTotal, here for the checked caixas.
        /// </summary>
        private void EnviarCargaParaCaixasSelecionados(object caixas)
        {
            ManipuladorDeCarga[] manipuladores = (ManipuladorDeCarga[])caixas;

            foreach (var manipulador in manipuladores)
            {
                this.RegistrarInicioDeCargaParaOCaixa(manipulador);
                try
                {
                    this._gerenciador.AtualizarCaixa(manipulador.NumeroDoCaixa);
                }
                catch (Exception ex)
                {
                    this._gerenciador_StatusModificado("Erro ao tentar atualizar o caixa: " + Environment.NewLine + Environment.NewLine + ex.Message, 0);
                }
                this.RegistrarFimDeCargaParaOCaixa();
            }
        }

        /// <summary>
        /// Opens one structure dialog per selected caixa, on the UI thread and without a progress
        /// window.
        /// </summary>
        private void atualizarEstruturaDoBancoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem itemCaixa in ltvCaixas.SelectedItems)
            {
                this.AtualizarBancoDeDados((ManipuladorDeCarga)itemCaixa.Tag);
            }
        }

        /// <summary>
        /// Adds a schedule for the whole schema: the group has no name and holds all current table
        /// names, and the timer treats an unnamed group as a full load. An empty mask trims to ":"
        /// and is ignored. For hours above 12, the hour is reduced by 12 only for the
        /// TimeSpan.Parse check; a malformed input throws and leads to the warning. The stored time
        /// is the typed text. For example, "18:30" is checked as "6:30" and stored as "18:30",
        /// while "24:00" is checked as "12:00" and stored as "00:00".
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (!this.ltbHorarios.Items.Contains(this.txtHora.Text) && this.txtHora.Text.Trim() != ":")
            {
                try
                {
                    string[] split = this.txtHora.Text.Trim().Split(':');
                    int horaInt = int.Parse(split[0]);
                    if (horaInt > 12)
                    {
                        horaInt -= 12;
                        if (horaInt == 12)
                        {
                            split[0] = "00";
                        }
                    }
                    TimeSpan hora = TimeSpan.Parse(horaInt.ToString() + ":" + split[1]);
                    this.ltbHorarios.Items.Add(new ZalteVex.Definicoes.Servidor.AgendamentoDeCarga(new ZalteVex.Definicoes.Servidor.GruposDeCarga(null, _gerenciador.Tabelas.Select((tab) => tab.Nome).ToArray()), split[0] + ":" + split[1]));
                    this.txtHora.Text = string.Empty;
                    this.txtHora.Focus();
                }
                catch (Exception)
                {
                    MessageBox.Show(this, "A hora informada não é válida!", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Removes the highlighted schedule from the list only; the registry changes on Salvar.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (this.ltbHorarios.SelectedIndex > -1)
            {
                this.ltbHorarios.Items.RemoveAt(this.ltbHorarios.SelectedIndex);
            }
        }

        /// <summary>
        /// The schedule box and the "update server first" checkbox follow the auto-load checkbox.
        /// Unchecking auto-load also clears that option, so it is not saved as true while it is
        /// disabled.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            this.gpbHorariosCargaAutomatica.Enabled =
                this.ckbAtualizarServidorAntesDaCarga.Enabled = this.ckbAtivarCargaAutomatica.Checked;
            if (!this.ckbAtivarCargaAutomatica.Checked)
            {
                this.ckbAtualizarServidorAntesDaCarga.Checked = false;
            }
        }

        /// <summary>
        /// Enters edit mode.
        /// </summary>
        private void toolbtnEditar_Click(object sender, EventArgs e)
        {
            this.DefinirEstadoDosControlesDeEdicao(true);
        }

        /// <summary>
        /// In edit mode the timer stops, so no scheduled load starts while settings are being
        /// changed. The caixa tab is locked, and only Salvar and Cancelar are active. Leaving edit
        /// mode turns the timer back on.
        /// </summary>
        private void DefinirEstadoDosControlesDeEdicao(bool emEdicao)
        {
            this.tmrAtualizacaoAutomatica.Enabled = !emEdicao;

            this.tabCaixas.Enabled = !emEdicao;
            this.toolbtnEditar.Enabled = !emEdicao;

            this.toolbtnSalvar.Enabled = emEdicao;
            this.toolbtnCancelar.Enabled = emEdicao;

            this.gpbCarga.Enabled = emEdicao;
            this.gpbGruposCarga.Enabled = emEdicao;
        }

        /// <summary>
        /// Saves first, then leaves edit mode, which restarts the timer.
        /// </summary>
        private void toolbtnSalvar_Click(object sender, EventArgs e)
        {
            this.SalvarInformacoesParaRegistro();
            this.DefinirEstadoDosControlesDeEdicao(false);
        }

        /// <summary>
        /// Discards edits by reloading the checkboxes, schedule list and group tree from the
        /// registry, then leaves edit mode.
        /// </summary>
        private void toolbtnCancelar_Click(object sender, EventArgs e)
        {
            this.CarregarInformacoesDoRegistro();
            this.DefinirEstadoDosControlesDeEdicao(false);
        }

        /// <summary>
        /// Shows the server-load button and the "update server first" option only on a store
        /// server. The option takes its registry value only while the checkbox reports Visible as
        /// true. Schedules with no group name, which the timer runs as full loads, are given the
        /// whole current table list. The group tree is filled only when the registry's
        /// partial-table string is not empty, and each node holds its GruposDeCarga in its Tag. The
        /// send menus are rebuilt at the end.
        /// </summary>
        private void CarregarInformacoesDoRegistro()
        {
            this.toolbtnExecutarCargaServidor.Visible =
                this.ckbAtualizarServidorAntesDaCarga.Visible = _registro.TipoDeServidor == ZalteVex.Definicoes.Servidor.TipoDeServidor.ServidorDeLoja;

            this.ckbAtualizarServidorAntesDaCarga.Checked =
                this.ckbAtualizarServidorAntesDaCarga.Visible &&
                this._registro.ServidorDeCarga.AtualizarServidorAntesDaCarga;
            this.ckbAtivarCargaAutomatica.Checked = this._registro.ServidorDeCarga.CargaAutomaticaAtiva;

            this.ltbHorarios.Items.Clear();
            foreach (ZalteVex.Definicoes.Servidor.AgendamentoDeCarga agendamento in this._registro.ServidorDeCarga.AgendamentosDeCarga)
            {
                if (string.IsNullOrEmpty(agendamento.Grupo.Nome)) {
                   agendamento.Grupo.Tabelas = (from tab in _gerenciador.Tabelas select tab.Nome).ToList();

                }
                ltbHorarios.Items.Add(agendamento);
            }

            this.trvGruposCarga.Nodes.Clear();

            if (!string.IsNullOrEmpty(this._registro.ServidorDeCarga.TabelasCargaParcial))
            {
                string[] tabelasCargaParcial = this._registro.ServidorDeCarga.TabelasCargaParcial.Split(';');

                foreach(ZalteVex.Definicoes.Servidor.GruposDeCarga grupo in this._registro.ServidorDeCarga.GruposDeCarga)
                {
                    TreeNode novoNode = new TreeNode(grupo.Nome);
                    this.trvGruposCarga.Nodes.Add(novoNode);
                    novoNode.Tag = grupo;
                }
            }
            GerarMenuDeEnvioDeGrupoDeCarga();
        }

        /// <summary>
        /// Rebuilds both group-send menus from the tree nodes. The context-menu entries send to the
        /// selected caixa through menu_Click, and the drop-down entries send to the checked caixas
        /// through enviar_grupo_Click. Each entry carries the node's GruposDeCarga, so table
        /// changes made later are read at click time. A menu with no entries is disabled.
        /// </summary>
        private void GerarMenuDeEnvioDeGrupoDeCarga()
        {
            this.toolbtnEnviarGrupoDeCarga.DropDownItems.Clear();
            this.btnEnviarGrupoDeCarga.DropDownItems.Clear();

            ToolStripMenuItem itemMenu;
            foreach (TreeNode node in this.trvGruposCarga.Nodes)
            {
                itemMenu = new ToolStripMenuItem();
                itemMenu.Text = node.Text;
                itemMenu.Tag = node.Tag;
                itemMenu.Click += new EventHandler(menu_Click);
                this.toolbtnEnviarGrupoDeCarga.DropDownItems.Add(itemMenu);

                itemMenu = new ToolStripMenuItem();
                itemMenu.Text = node.Text;
                itemMenu.Tag = node.Tag;
                itemMenu.Click += new EventHandler(enviar_grupo_Click);
                this.btnEnviarGrupoDeCarga.DropDownItems.Add(itemMenu);
            }

            this.toolbtnEnviarGrupoDeCarga.Enabled = this.toolbtnEnviarGrupoDeCarga.DropDownItems.Count > 0;
            this.btnEnviarGrupoDeCarga.Enabled = this.btnEnviarGrupoDeCarga.DropDownItems.Count > 0;
        }

        private void enviar_grupo_Click(object sender, EventArgs e)
        {
            // Copies the group's table names at click time and sends them to the checked caixas.
            ExecutarMetodoComExibicaoProcessamento(ExecutarCargaParcial, new object[] { ObterManipuladoresMarcados(), ((ZalteVex.Definicoes.Servidor.GruposDeCarga)((ToolStripMenuItem)sender).Tag).Tabelas.ToArray() });
        }

        private void menu_Click(object sender, EventArgs e)
        {

            // Copies the group's table names at click time and sends them to the selected caixa.
            ExecutarMetodoComExibicaoProcessamento(ExecutarCargaParcial, new object[] { ObterManipuladoresSelecionados(), ((ZalteVex.Definicoes.Servidor.GruposDeCarga)((ToolStripMenuItem)sender).Tag).Tabelas.ToArray() });
        }

        private void SalvarInformacoesParaRegistro()
        {
            // Copies the two checkboxes into the registry's load settings.
            this._registro.ServidorDeCarga.AtualizarServidorAntesDaCarga = this.ckbAtualizarServidorAntesDaCarga.Checked;
            this._registro.ServidorDeCarga.CargaAutomaticaAtiva = this.ckbAtivarCargaAutomatica.Checked;

            // Groups and schedules are set before SalvarConfiguracoes writes the settings file (the
            // one read at start). The send menus are rebuilt afterwards from the tree.
            this._registro.ServidorDeCarga.DefinirGruposDeCarga(this.GerarRegistroDeGruposDeCarga());
            this._registro.ServidorDeCarga.DefinirHorariosCargaAutomaticaDeGrupo(this.GerarHorariosCargaAutomaticaDeGrupo());

            this._registro.SalvarConfiguracoes();

            this.GerarMenuDeEnvioDeGrupoDeCarga();
        }

        private ZalteVex.Definicoes.Servidor.AgendamentoDeCarga[] GerarHorariosCargaAutomaticaDeGrupo()
        {
            // Returns the schedules in list order, as the user arranged them.
            return this.ltbHorarios.Items.Cast<ZalteVex.Definicoes.Servidor.AgendamentoDeCarga>().ToArray();
        }

        private ZalteVex.Definicoes.Servidor.GruposDeCarga[] GerarRegistroDeGruposDeCarga()
        {
            // Also empties the context-menu group entries, which SalvarInformacoesParaRegistro
            // fills again after saving.
            this.toolbtnEnviarGrupoDeCarga.DropDownItems.Clear();
            List<ZalteVex.Definicoes.Servidor.GruposDeCarga> grupos = new List<ZalteVex.Definicoes.Servidor.GruposDeCarga>();
            // Collects the groups in tree order from the node Tags.
            foreach (TreeNode node in this.trvGruposCarga.Nodes)
            {
                grupos.Add((ZalteVex.Definicoes.Servidor.GruposDeCarga)node.Tag);
            }

            return grupos.ToArray();
        }

        private void toolbtnExecutarCargaServidor_Click(object sender, EventArgs e)
        {
            // Runs the local database update behind the progress window. The button is shown only
            // on a store server.
            this.ExecutarMetodoComExibicaoProcessamento(this.AtualizarBancoLocal);
        }

        /// <summary>
        /// On a store server, it checks the database link named by the store's identification
        /// string and, if the link is not valid, creates it with the store server's user and
        /// password before the update. Other server types go straight to the update.
        /// </summary>
        private void AtualizarBancoLocal()
        {
            if (_registro.TipoDeServidor == ZalteVex.Definicoes.Servidor.TipoDeServidor.ServidorDeLoja)
            {
                if (!_gerenciador.ManipuladorLocal.DBLinkValido(_registro.ServidorDeLoja.ObterStringDeIdentificacao()))
                {
                    _gerenciador.ManipuladorLocal.CriarDBLink(_registro.ServidorDeLoja.ObterStringDeIdentificacao(), _registro.ServidorDeLoja.UsuarioServidor, _registro.ServidorDeLoja.SenhaServidor);
                }
            }
            _gerenciador.AtualizarBancoLocal();
        }

        /// <summary>
        /// atualizarServidorAntes is the boxed state of the "update server before load" checkbox at
        /// start time. When true, the local server is refreshed before the load goes to all
        /// caixas. An error is reported as status and ends this load.
        /// </summary>
        private void ExecutarCargaAutomatica(object atualizarServidorAntes)
        {
            try
            {
                if ((bool)atualizarServidorAntes)
                {
                    this._gerenciador.AtualizarBancoLocal();
                }
                this._gerenciador.EnviarCargaParaTodosOsCaixas();
            }
            catch (Exception ex)
            {
                this._gerenciador_StatusModificado("Erro ao executar a carga automática: " + Environment.NewLine + Environment.NewLine + ex.Message, 0);
            }
        }

        /// <summary>
        /// The designer sets the interval to 50000 ms, so each clock minute gets one or two ticks
        /// and a schedule matches on at least one of them.
        /// </summary>
        private void tmrAtualizacaoAutomatica_Tick(object sender, EventArgs e)
        {
            string horaAtual = DateTime.Now.ToString("HH:mm");
            // Only the first schedule in list order whose Horario equals the current minute and
            // that has not run today is taken, so schedules of the same minute start on the
            // minute's next ticks. Horario is compared as "HH:mm" text, e.g. "07:05".
            ZalteVex.Definicoes.Servidor.AgendamentoDeCarga encontrado = (from agd in this.ltbHorarios.Items.Cast<ZalteVex.Definicoes.Servidor.AgendamentoDeCarga>()
                                      where agd.Horario == horaAtual && !this.HouveExecucaoNoHorario(agd.ToString())
                                      select agd).FirstOrDefault();
            if (encontrado != null)
            {
                // While an earlier automatic load is still running, nothing is recorded, so a
                // later tick in the same minute can still start this schedule. Once the minute
                // passes, the schedule is missed for that day.
                if (_cargaAutomatica == null || !_cargaAutomatica.IsAlive)
                {
                    if (!this.HouveExecucaoNoHorario(encontrado.ToString()))
                    {
                        // Recorded before the thread starts, so the next tick in this minute skips
                        // it.
                        this.RegistrarHorarioExecucao(encontrado.ToString());
                        // An unnamed group means a full load, and the thread receives the "update
                        // server first" checkbox state captured at this moment. A named group
                        // sends its tables to every caixa.
                        if (string.IsNullOrEmpty(encontrado.Grupo.Nome))
                        {
                            this._cargaAutomatica = new Thread(this.ExecutarCargaAutomatica);
                            this._cargaAutomatica.Start(this.ckbAtualizarServidorAntesDaCarga.Checked);
                        }
                        else
                        {
                            this._cargaAutomatica = new Thread(this.ExecutarCargaParcialParaTodosOsCaixas);
                            this._cargaAutomatica.Start(encontrado.Grupo.Tabelas.ToArray());
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the identifier is recorded under today's date key, so a schedule that
        /// ran yesterday is due again today.
        /// </summary>
        private bool HouveExecucaoNoHorario(string identificadorDeAgendamento)
        {
            bool houveExecucao = false;
            string dataAtual = DateTime.Now.ToString("ddMMyyyy");
            if (this._execucoes.Keys.Contains(dataAtual))
            {
                houveExecucao = this._execucoes[dataAtual].Contains(identificadorDeAgendamento);
            }
            return houveExecucao;
        }

        /// <summary>
        /// Adds the identifier under today's key and creates the day's list on first use. A repeat
        /// on the same day changes nothing.
        /// </summary>
        private void RegistrarHorarioExecucao(string identificadorDeAgendamento)
        {
            string dataAtual = DateTime.Now.ToString("ddMMyyyy");
            if (this._execucoes.Keys.Contains(dataAtual))
            {
                List<string> execucoes = this._execucoes[dataAtual];
                if (!execucoes.Contains(identificadorDeAgendamento))
                {
                    execucoes.Add(identificadorDeAgendamento);
                    return;
                }
            }
            else
            {
                List<string> execucoes = new List<string>();
                execucoes.Add(identificadorDeAgendamento);
                this._execucoes.Add(dataAtual, execucoes);
            }
        }

        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            this.ExecutarAtualizacaoBancoLocal();
        }

        /// <summary>
        /// Opens the table-structure dialog on the registry's local database connection. It lists
        /// with true, where the caixa dialogs pass false.
        /// </summary>
        private void ExecutarAtualizacaoBancoLocal()
        {
            using (frmAtualizacaoTabelas atualizacao = new frmAtualizacaoTabelas())
            {
                atualizacao.DefinirStringDeConexao(this._registro.BancoDeDados.ObterStringDeConexao());
                atualizacao.ListarTabelas(true);
                atualizacao.ShowDialog(this);
            }
        }

        /// <summary>
        /// Starts label editing on the selected node; trvGruposCarga_AfterLabelEdit copies the
        /// result into the group.
        /// </summary>
        private void toolStripButton5_Click(object sender, EventArgs e)
        {
            if (this.trvGruposCarga.SelectedNode != null)
            {
                this.trvGruposCarga.SelectedNode.BeginEdit();
            }
        }

        /// <summary>
        /// Creates a group named "Novo Grupo" with no tables, selects it and opens it for renaming
        /// at once. It reaches the registry only on Salvar.
        /// </summary>
        private void toolStripButton3_Click(object sender, EventArgs e)
        {
            TreeNode node = new TreeNode("Novo Grupo");
            node.Tag = new ZalteVex.Definicoes.Servidor.GruposDeCarga(node.Text, new string[] { });
            this.trvGruposCarga.Nodes.Add(node);
            this.trvGruposCarga.SelectedNode = node;
            node.BeginEdit();
            this.ValidarEstadoBotoesDoGrupo();
        }

        private void toolbtnRemoverGrupoCarga_Click(object sender, EventArgs e)
        {
            if (this.trvGruposCarga.SelectedNode != null)
            {
                // Removes the group's schedules from the list before removing its node, so no
                // schedule is left pointing to a deleted group.
                this.RemoverAgendamentos((ZalteVex.Definicoes.Servidor.GruposDeCarga)this.trvGruposCarga.SelectedNode.Tag);
                this.trvGruposCarga.Nodes.Remove(this.trvGruposCarga.SelectedNode);
                this.ValidarEstadoBotoesDoGrupo();
            }
        }

        private void RemoverAgendamentos(ZalteVex.Definicoes.Servidor.GruposDeCarga gruposDeCarga)
        {
            // Matches schedules whose Grupo is == to the node's GruposDeCarga. The matches are
            // collected into an array first, so the list box items are not changed while they are
            // being enumerated.
            ZalteVex.Definicoes.Servidor.AgendamentoDeCarga[] agendamentos = (from agd in ltbHorarios.Items.Cast<ZalteVex.Definicoes.Servidor.AgendamentoDeCarga>()
                                                                     where agd.Grupo == gruposDeCarga
                                                                     select agd).ToArray();
            if (agendamentos != null && agendamentos.Count() > 0)
            {
                foreach (ZalteVex.Definicoes.Servidor.AgendamentoDeCarga agendamento in agendamentos)
                {
                    ltbHorarios.Items.Remove(agendamento);
                }
            }
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            this.ValidarEstadoBotoesDoGrupo();
        }

        /// <summary>
        /// BeforeSelect runs while the old node is still selected, so the checklist is first
        /// resynced from the group being left; AfterSelect then loads the new one.
        /// </summary>
        private void treeView1_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            this.ValidarEstadoBotoesDoGrupo();
        }

        /// <summary>
        /// Remove, Agendar, Renomear and the table checklist are enabled only when the tree has a
        /// selected node. The checklist is then refreshed.
        /// </summary>
        private void ValidarEstadoBotoesDoGrupo()
        {
            this.toolbtnRemoverGrupoCarga.Enabled =
                this.trvGruposCarga.Nodes.Count > 0 &&
                this.trvGruposCarga.SelectedNode != null;
            this.btnAgendarHorario.Enabled = toolbtnRemoverGrupoCarga.Enabled;
            this.toolbtnRenomearGrupoCarga.Enabled = toolbtnRemoverGrupoCarga.Enabled;
            this.ltvTabelasCargaParcial.Enabled = toolbtnRemoverGrupoCarga.Enabled;
            this.ListarTabelasMarcadas();
        }

        /// <summary>
        /// Checks each table the selected group contains and unchecks the rest. Each change raises
        /// ItemChecked, which writes back to the same group, but since the checkbox state already
        /// matches the list, the write-back adds or removes nothing.
        /// </summary>
        private void ListarTabelasMarcadas()
        {
            if (this.trvGruposCarga.SelectedNode != null)
            {
                List<string> tabelas = ((ZalteVex.Definicoes.Servidor.GruposDeCarga)this.trvGruposCarga.SelectedNode.Tag).Tabelas;
                Tabela tabela;
                foreach (ListViewItem item in ltvTabelasCargaParcial.Items)
                {
                    tabela = (Tabela)item.Tag;
                    item.Checked = tabelas.Contains(tabela.Nome);
                }
            }
        }

        /// <summary>
        /// Keeps the selected group's table list equal to the checked tables by editing, in place,
        /// the list of the GruposDeCarga in the node's Tag. Checking adds a name only if it is
        /// absent, and unchecking removes it only if present, so no duplicates arise. Without a
        /// selected node nothing happens.
        /// </summary>
        private void ltvTabelasCargaParcial_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (this.trvGruposCarga.SelectedNode != null)
            {
                List<string> tabelas = ((ZalteVex.Definicoes.Servidor.GruposDeCarga)this.trvGruposCarga.SelectedNode.Tag).Tabelas;
                Tabela tabela = (Tabela)e.Item.Tag;
                
                if (e.Item.Checked)
                {
                    if (!tabelas.Contains(tabela.Nome))
                    {
                        tabelas.Add(tabela.Nome);
                    }
                }
                else
                {
                    if (tabelas.Contains(tabela.Nome))
                    {
                        tabelas.Remove(tabela.Nome);
                    }
                }
            }
        }

        private void toolStripButton4_Click(object sender, EventArgs e)
        {
            // Runs the structure update for the checked caixas.
            this.AtualizarCaixasSelecionados();
        }

        private void trvGruposCarga_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            ZalteVex.Definicoes.Servidor.GruposDeCarga grupoCarga = (ZalteVex.Definicoes.Servidor.GruposDeCarga)e.Node.Tag;
            // e.Label is null when editing ends without new text, so the node's current text is
            // kept as the name.
            grupoCarga.Nome = e.Label ?? e.Node.Text;
            ZalteVex.Definicoes.Servidor.AgendamentoDeCarga[] agendamentos = ltbHorarios.Items.Cast<ZalteVex.Definicoes.Servidor.AgendamentoDeCarga>().ToArray();
            // Removing and re-adding the schedules makes the list box read each entry's text again
            // after the rename.
            ltbHorarios.Items.Clear();
            ltbHorarios.Items.AddRange(agendamentos);
        }

        private void geralToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // An empty filial checks every caixa.
            AlterarSelecaoDosItensDaFilial(string.Empty, true);
        }

        private void geralToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // An empty filial unchecks every caixa.
            AlterarSelecaoDosItensDaFilial(string.Empty, false);
        }

        private void toolStripButton5_Click_1(object sender, EventArgs e)
        {
            // Asks for a time through frmInformarHorario; an empty or null answer adds nothing.
            // The button is enabled only when a node is selected, so SelectedNode is set here.
            string horario = frmInformarHorario.ObterHorario();
            if (!string.IsNullOrEmpty(horario))
            {
                ZalteVex.Definicoes.Servidor.GruposDeCarga grupo = (ZalteVex.Definicoes.Servidor.GruposDeCarga)this.trvGruposCarga.SelectedNode.Tag;
                // The timer runs a schedule as a group load only when its group has a name, so an
                // unnamed group takes the node's FullPath, which for these top-level nodes is its
                // text.
                if (string.IsNullOrEmpty(grupo.Nome))
                {
                    grupo.Nome = this.trvGruposCarga.SelectedNode.FullPath;
                }
                this.ltbHorarios.Items.Add(new ZalteVex.Definicoes.Servidor.AgendamentoDeCarga(grupo, horario));
            }
        }

        private void ltvCaixas_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
    }
}
