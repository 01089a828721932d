/*
 * Builds one branch's panel: a toolbar on top, then a split whose upper half holds the checkout
 * tiles and whose lower half stays collapsed until a tile asks for its detail, showing one detail
 * at a time. Tiles handed to AdicionarCaixa have their requests forwarded through this panel's
 * public events, and refresh requests are reshaped from the tile to its definition so handlers get
 * the data they need. The search date is shared: it is copied into every tile when set, into a
 * tile when it is added, and into a detail each time that detail is refreshed. Details are created
 * on first request and cached per tile, so reopening a checkout reuses its meters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ZalteVex.CentralGerenciamento.Controles.Editor;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;

namespace ZalteVex.CentralGerenciamento.Controles
{
    /// <summary>
    /// Panel of one branch: a tile per checkout and, below them, the detail of the checkout chosen.
    /// The tiles' requests leave through this panel's events, each sender shaped as the handler
    /// expects it.
    /// </summary>
    public class ucFilial : UserControl
    {
        /// <summary>
        /// Assigned only through Definicao so that validations run; stays null until set or until
        /// Editar creates one.
        /// </summary>
        private DefinicaoFilialApresentacao _definicao;
        private List<ucCaixa> _caixas = new List<ucCaixa>();
        /// <summary>
        /// One detail per tile, built on the first request and kept for later showings.
        /// </summary>
        private Dictionary<ucCaixa, ucDetalhamentoCaixa> _detalhamentos = new Dictionary<ucCaixa, ucDetalhamentoCaixa>();
        private ucDetalhamentoCaixa _detalhamentoExibido;
        /// <summary>
        /// Starts as today; tiles and details copy it rather than read it, so a change reaches them
        /// only through DataDePesquisa or the next refresh.
        /// </summary>
        private DateTime _dataDePesquisa = DateTime.Today;
        private string _diretorioRecebimento;
        private string _diretorioRejeitados;

        private ToolStrip tlsFilial = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
        private ToolStripLabel lblDescricao = new ToolStripLabel();
        private ToolStripButton btnAtualizarTodos = new ToolStripButton("Atualizar todos");
        private ToolStripButton btnEncontrarVendas = new ToolStripButton("Encontrar vendas");
        private ToolStripButton btnEditarFilial = new ToolStripButton("Editar filial");
        private ToolStripLabel lblArquivos = new ToolStripLabel { Alignment = ToolStripItemAlignment.Right };
        private SplitContainer sptFilial = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal, Panel2Collapsed = true };
        private FlowLayoutPanel pnlCaixas = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
        private ToolStrip tlsDetalhamento = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
        private ToolStripLabel lblDetalhamento = new ToolStripLabel();
        private ToolStripButton btnAtualizarDetalhamento = new ToolStripButton("Atualizar");
        private ToolStripButton btnFecharDetalhamento = new ToolStripButton("Fechar");

        /// <summary>
        /// Sender: { DefinicaoCaixaApresentacao, DateTime }.
        /// </summary>
        public event EventHandler AtualizarCaixa;
        /// <summary>
        /// Sender: the ucCaixa.
        /// </summary>
        public event EventHandler TestarComunicacaoCaixa;
        /// <summary>
        /// Sender: the ucCaixa.
        /// </summary>
        public event EventHandler DefinirAtualizacaoEspecificaCaixa;
        /// <summary>
        /// Sender: { ucDetalhamentoCaixa, DateTime }.
        /// </summary>
        public event EventHandler AtualizarMedidoresDoCaixa;
        /// <summary>
        /// Sender: { ucPercentualTabelas, DateTime }.
        /// </summary>
        public event EventHandler SincronizarTabela;
        /// <summary>
        /// Sender: this branch, after its definition was edited.
        /// </summary>
        public event EventHandler EdicaoFinalizada;
        /// <summary>
        /// Sender: this branch. The search button shows only while someone handles it.
        /// </summary>
        public event EventHandler EncontrarVendas
        {
            add { _encontrarVendas += value; btnEncontrarVendas.Visible = true; }
            // Removing a handler hides the button only when none is left; with two handlers,
            // removing one keeps it visible.
            remove { _encontrarVendas -= value; btnEncontrarVendas.Visible = _encontrarVendas != null; }
        }
        private EventHandler _encontrarVendas;

        public ucFilial()
        {
            tlsFilial.Items.AddRange(new ToolStripItem[] { lblDescricao, new ToolStripSeparator(), btnAtualizarTodos, btnEncontrarVendas, btnEditarFilial, lblArquivos });
            tlsDetalhamento.Items.AddRange(new ToolStripItem[] { lblDetalhamento, new ToolStripSeparator(), btnAtualizarDetalhamento, btnFecharDetalhamento });
            btnEditarFilial.Visible = false;
            btnEncontrarVendas.Visible = false;
            btnAtualizarTodos.Click += (s, e) => AtualizarTodosOsCaixas();
            // Raised with this panel as sender, not the toolbar button.
            btnEncontrarVendas.Click += (s, e) => { if (_encontrarVendas != null) _encontrarVendas(this, e); };
            btnEditarFilial.Click += btnEditarFilial_Click;
            btnAtualizarDetalhamento.Click += (s, e) => AtualizarDetalhamento(_detalhamentoExibido);
            // Closing only collapses the lower half; the detail stays in Panel2 and in the cache.
            btnFecharDetalhamento.Click += (s, e) => sptFilial.Panel2Collapsed = true;

            sptFilial.Panel1.Controls.Add(pnlCaixas);
            sptFilial.Panel2.Controls.Add(tlsDetalhamento);
            // The toolbar is added after the Fill-docked split, so WinForms docks it first and it
            // keeps the top edge; reversing the order would let the split cover it.
            Controls.Add(sptFilial);
            Controls.Add(tlsFilial);
        }

        public DefinicaoFilialApresentacao Definicao
        {
            get { return _definicao; }
            set
            {
                _definicao = value;
                // The value must not be null, since validations are run on it at once.
                _definicao.ExecutarValidacoes();
            }
        }

        public string Descricao
        {
            get { return lblDescricao.Text; }
            set { lblDescricao.Text = value; }
        }

        /// <summary>
        /// In edit mode the branch definition can be edited.
        /// </summary>
        public bool EmModoEdicao
        {
            get { return btnEditarFilial.Visible; }
            set { btnEditarFilial.Visible = value; }
        }

        /// <summary>
        /// Day every tile of the branch reads.
        /// </summary>
        public DateTime DataDePesquisa
        {
            get { return _dataDePesquisa; }
            set
            {
                _dataDePesquisa = value;
                // Tiles added later get the date in AdicionarCaixa; an open detail gets it only on
                // its next refresh.
                foreach (var caixa in _caixas)
                    caixa.DataDePesquisa = value;
            }
        }

        /// <summary>
        /// Folders where the checkouts' files arrive and where the rejected ones go; the toolbar
        /// counts the files waiting in each.
        /// </summary>
        public void DefinirDiretorios(string diretorioRecebimento, string diretorioRejeitados)
        {
            _diretorioRecebimento = diretorioRecebimento;
            _diretorioRejeitados = diretorioRejeitados;
            ContarArquivos();
        }

        private void ContarArquivos()
        {
            // Recounted only here, from DefinirDiretorios and AtualizarTodosOsCaixas; e.g. three
            // files received and no rejected folder gives "Arquivos recebidos: 3   Rejeitados: 0".
            lblArquivos.Text = string.Format("Arquivos recebidos: {0}   Rejeitados: {1}", ContarArquivos(_diretorioRecebimento), ContarArquivos(_diretorioRejeitados));
        }

        private static int ContarArquivos(string diretorio)
        {
            // A null or missing folder counts as zero; null becomes an empty string, for which
            // Directory.Exists is false.
            return Directory.Exists(diretorio ?? string.Empty) ? Directory.GetFiles(diretorio).Length : 0;
        }

        public void AdicionarCaixa(ucCaixa caixa)
        {
            // caixa_Atualizar expects the tile's sender as { ucCaixa, DateTime }.
            caixa.DataDePesquisa = _dataDePesquisa;
            caixa.Atualizar += caixa_Atualizar;
            // These two requests pass the tile itself as sender, unchanged.
            caixa.TestarComunicacao += (s, e) => { if (TestarComunicacaoCaixa != null) TestarComunicacaoCaixa(s, e); };
            caixa.DefinirAtualizacaoEspecifica += (s, e) => { if (DefinirAtualizacaoEspecificaCaixa != null) DefinirAtualizacaoEspecificaCaixa(s, e); };
            caixa.ExibirDetalhamento += caixa_ExibirDetalhamento;
            _caixas.Add(caixa);
            pnlCaixas.Controls.Add(caixa);
        }

        /// <summary>
        /// Only tiles already added get the actions; a tile added afterwards needs another call.
        /// </summary>
        public void DefinirAcoesCustomizadas(AcaoCustomizada[] acoes)
        {
            foreach (var caixa in _caixas)
                caixa.DefinirAcoesCustomizadas(acoes);
        }

        /// <summary>
        /// Puts every checkout that is not blocked into waiting mode and asks for its refresh.
        /// </summary>
        public void AtualizarTodosOsCaixas()
        {
            ContarArquivos();
            // Blocked checkouts are skipped and keep whatever they show.
            foreach (var caixa in _caixas.Where(c => !c.Definicao.Bloqueado))
            {
                caixa.DefinirModoDeEspera();
                // Builds the same sender a tile sends so both paths share caixa_Atualizar; the
                // date is the branch's, not the tile's.
                caixa_Atualizar(new object[] { caixa, _dataDePesquisa }, EventArgs.Empty);
            }
        }

        private void caixa_Atualizar(object sender, EventArgs e)
        {
            // The tile sends { ucCaixa, DateTime }; the handler takes the definition.
            var parametros = (object[])sender;
            if (AtualizarCaixa != null)
                AtualizarCaixa(new object[] { ((ucCaixa)parametros[0]).Definicao, parametros[1] }, e);
        }

        private void caixa_ExibirDetalhamento(object sender, EventArgs e)
        {
            var caixa = (ucCaixa)sender;
            ucDetalhamentoCaixa detalhamento;
            // Forwarding of the detail's sync requests is wired once, when the detail is first
            // built.
            if (!_detalhamentos.TryGetValue(caixa, out detalhamento))
            {
                detalhamento = new ucDetalhamentoCaixa(caixa.Definicao) { Dock = DockStyle.Fill };
                detalhamento.SincronizarTabela += (s, a) => { if (SincronizarTabela != null) SincronizarTabela(s, a); };
                _detalhamentos.Add(caixa, detalhamento);
            }

            // Panel2 holds at most one detail; the previous one is removed from view but stays
            // cached.
            if (_detalhamentoExibido != null)
                sptFilial.Panel2.Controls.Remove(_detalhamentoExibido);
            _detalhamentoExibido = detalhamento;
            sptFilial.Panel2.Controls.Add(detalhamento);
            // Bringing it to front makes it docked last, so its Fill takes only the space left
            // below tlsDetalhamento.
            detalhamento.BringToFront();
            lblDetalhamento.Text = "Detalhamento - " + caixa.Definicao.Descricao;
            sptFilial.Panel2Collapsed = false;

            // Every showing asks for a new reading, reopening the same checkout included.
            AtualizarDetalhamento(detalhamento);
        }

        private void AtualizarDetalhamento(ucDetalhamentoCaixa detalhamento)
        {
            // Stored on the detail so its meters' sync requests carry the same day as this
            // reading.
            detalhamento.DataDePesquisa = _dataDePesquisa;
            if (AtualizarMedidoresDoCaixa != null)
                AtualizarMedidoresDoCaixa(new object[] { detalhamento, _dataDePesquisa }, EventArgs.Empty);
        }

        private void btnEditarFilial_Click(object sender, EventArgs e)
        {
            // The block handling and EdicaoFinalizada run only when the dialog ended with OK.
            if (Editar())
            {
                // Whether blocked checkouts show depends on the branch.
                foreach (var caixa in _caixas)
                    caixa.Definicao.TratarBloqueio();
                if (EdicaoFinalizada != null)
                    EdicaoFinalizada(this, e);
            }
        }

        /// <summary>
        /// Edits the branch definition (a new one when there is none yet). On cancel the entity gets
        /// its values back. Returns true only on OK.
        /// </summary>
        public bool Editar()
        {
            if (_definicao == null)
                Definicao = new DefinicaoFilialApresentacao(new PCSERVIDORDELOJA());

            // The using block disposes the dialog on both returns.
            using (frmEditor frmEditor = new frmEditor())
            {
                // A snapshot of the entity's values is taken before the dialog opens, because the
                // editor is handed the definition itself, not a copy.
                PCSERVIDORDELOJA copia = new PCSERVIDORDELOJA();
                ExtensaoGerenteDePropriedades.BuscarSimilaridade(copia, _definicao.Entidade);
                frmEditor.Objeto = _definicao;

                // Any other result, Cancel or closing the window, falls through to the restore.
                if (frmEditor.ShowDialog() == DialogResult.OK)
                    return true;

                // The arguments are swapped from the snapshot call, so the saved values go back
                // into the entity.
                ExtensaoGerenteDePropriedades.BuscarSimilaridade(_definicao.Entidade, copia);
                return false;
            }
        }
    }
}
