using System.Drawing;
using System.Windows.Forms;
using ZalteVex.EstruturaDeCaixas;

namespace ZalteVex.CentralGerenciamento.Controles
{
    /// <summary>
    /// Tile with a name, a vertical bar showing how much of a table reached the central database,
    /// a tooltip with the last message and a bottom panel where subclasses add their own parts.
    /// Every method may be called from a worker thread.
    /// </summary>
    public class ucMedidor : UserControl
    {
        protected InformacoesDeTabela _tabela;
        protected string _mensagem;
        protected Label lblNome;
        protected ProgressBarEx pgbPercentual;
        protected Panel pnlControles;
        private ToolTip _dica = new ToolTip();

        public ucMedidor(InformacoesDeTabela tabela)
        {
            _tabela = tabela;

            lblNome = new Label { Dock = DockStyle.Top, Height = 30, TextAlign = ContentAlignment.MiddleCenter };
            lblNome.Font = new Font(lblNome.Font, FontStyle.Bold);
            pgbPercentual = new ProgressBarEx { Dock = DockStyle.Fill, Maximum = 100 };
            pnlControles = new Panel { Dock = DockStyle.Bottom, Height = 0 };

            Controls.Add(pgbPercentual);
            Controls.Add(pnlControles);
            Controls.Add(lblNome);
            Size = new Size(130, 250);
            BorderStyle = BorderStyle.FixedSingle;
            Margin = new Padding(6);

            CriarOutrosComponentes();
            // The bottom panel keeps room for every part a subclass added, shown or not.
            foreach (Control parte in pnlControles.Controls)
                pnlControles.Height += parte.Height;
            if (tabela != null)
                DefinirDescricao(tabela.Descricao ?? tabela.Nome);
        }

        /// <summary>
        /// Table whose counts the bar shows.
        /// </summary>
        public InformacoesDeTabela Tabela
        {
            get { return _tabela; }
        }

        public string Descricao
        {
            get { return lblNome.Text; }
            set { DefinirDescricao(value); }
        }

        public string TextoDaBarraDeProgresso
        {
            get { return pgbPercentual.Text; }
            set { this.ExecutarNaTela(() => pgbPercentual.Text = value); }
        }

        public bool ExibirTextoNaBarraDeProgresso
        {
            get { return pgbPercentual.ExibirTexto; }
            set { this.ExecutarNaTela(() => pgbPercentual.ExibirTexto = value); }
        }

        /// <summary>
        /// The parts of pnlControles get their windows with the tile's, on the window's thread, hidden
        /// ones too: a window made later on a worker thread would belong to that short-lived thread.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            foreach (Control parte in pnlControles.Controls)
                _ = parte.Handle;
        }

        /// <summary>
        /// Place for the parts a subclass adds to pnlControles; runs once, inside the constructor.
        /// </summary>
        protected virtual void CriarOutrosComponentes()
        {
        }

        public void DefinirDescricao(string descricao)
        {
            this.ExecutarNaTela(() => lblNome.Text = descricao);
        }

        /// <summary>
        /// The message becomes the tooltip of the bar, with the given icon.
        /// </summary>
        public void DefinirMensagem(ToolTipIcon icone, string mensagem)
        {
            _mensagem = mensagem;
            this.ExecutarNaTela(() =>
            {
                _dica.ToolTipIcon = icone;
                _dica.SetToolTip(pgbPercentual, mensagem);
                _dica.SetToolTip(lblNome, mensagem);
            });
        }

        public void DefinirValoresProgressBar(int valor, string texto, bool exibirTexto)
        {
            this.ExecutarNaTela(() =>
            {
                pgbPercentual.Value = valor;
                pgbPercentual.Text = texto;
                pgbPercentual.ExibirTexto = exibirTexto;
            });
        }

        /// <summary>
        /// The bar takes the share of the table's rows received centrally.
        /// </summary>
        public void DefinirPercentual()
        {
            int percentual = _tabela == null ? 0 : _tabela.PercentualRecebido;
            this.ExecutarNaTela(() => pgbPercentual.Value = percentual);
        }

        /// <summary>
        /// Shows the tile as waiting for a new reading.
        /// </summary>
        public virtual void DefinirModoDeEspera()
        {
            DefinirValoresProgressBar(0, "Aguardando...", true);
            DefinirMensagem(ToolTipIcon.None, string.Empty);
        }

        /// <summary>
        /// An alert paints the tile in a warning colour; false restores the normal one.
        /// </summary>
        public virtual void AlterarEstadoVisual(bool emAlerta)
        {
            this.ExecutarNaTela(() => BackColor = emAlerta ? Color.MistyRose : SystemColors.Control);
        }
    }
}
