/*
 * Paints a status indicator either as three side-by-side cells lit red, yellow or green, or as one
 * cell filled with a single color. Setting any color flag, Tipo or Exibir calls Refresh, which
 * moves to the UI thread, copies Exibir into Visible and repaints; OnPaint then picks the layout.
 * Each cell gets a vertical progress-bar frame when visual styles are supported, or a two-pen
 * outline otherwise, and is then filled inside that frame. The control starts hidden because
 * _Exibir defaults to false.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
namespace ZalteVex.CentralGerenciamento.Controles
{
    public partial class ucReducao : UserControl
    {
        public enum TipoDeSinalizador
        {
            Inteiro,
            Triplo
        }

        /// <summary>
        /// Without an assignment the control uses the three-cell layout.
        /// </summary>
        private TipoDeSinalizador _tipo = TipoDeSinalizador.Triplo;

        public ucReducao()
        {
            InitializeComponent();
            // UserPaint makes the control paint itself through the OnPaint override below.
            SetStyle(ControlStyles.UserPaint, true);
        }

        private bool _amareloAtivo;
        public bool AmareloAtivo
        {
            get
            {
                return _amareloAtivo;
            }
            set
            {
                // Assigning the current value again does nothing, so repeated identical updates
                // cause no repaint.
                if (_amareloAtivo != value)
                {
                    _amareloAtivo = value;
                    Refresh();
                }
            }
        }

        public override void Refresh()
        {
            // When called from any thread other than the one the control was
            // created on, Invoke this method on its own thread.
            if (InvokeRequired)
            {
                // Invoke is synchronous, so the calling thread waits until the repaint has
                // finished on the UI thread.
                Invoke(new ThreadStart(Refresh));
                return;
            }

            // Visibility is reapplied on every refresh, so setting Visible directly is undone by
            // the next Refresh call.
            Visible = _Exibir;
            base.Refresh();
        }

        private bool _verdeAtivo;
        public bool VerdeAtivo
        {
            get
            {
                return _verdeAtivo;
            }
            set
            {
                if (_verdeAtivo != value)
                {
                    _verdeAtivo = value;
                    Refresh();
                }
            }
        }

        private bool _vermelhoAtivo;
        public bool VermelhoAtivo
        {
            get
            {
                return _vermelhoAtivo;
            }
            set
            {
                if (_vermelhoAtivo != value)
                {
                    _vermelhoAtivo = value;
                    Refresh();
                }
            }
        }

        public TipoDeSinalizador Tipo
        {
            get
            {
                return _tipo;
            }
            set
            {
                if (_tipo != value)
                {
                    _tipo = value;
                    Refresh();
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {

            // Any value other than Inteiro, including Triplo, falls through to the three-cell
            // layout.
            if (Tipo == TipoDeSinalizador.Inteiro)
            {
                DesenharSinalizadorInteiro(e.Graphics);
                return;
            }
            else
            {
                DesenharSinalizadorTriplo(e.Graphics);
            }

        }
        private void DesenharSinalizadorTriplo(Graphics graphics)
        {
            // The 2-pixel margins on each side are removed before splitting in thirds; a client
            // width of 151 gives (151-4)/3 = 49, so cells start at x=2, 51 and 100, each 48 wide.
            int largura = (this.ClientRectangle.Width - 4) / 3;

            var rec = new Rectangle(2, 2, largura - 1, this.ClientRectangle.Height - 4);
            Brush brush = null;

            // Red lights only when it is the sole active flag, yellow only when green is off, and
            // green whenever set, so at most one cell is ever lit.
            if (VermelhoAtivo && (!AmareloAtivo) && (!VerdeAtivo))
            {
                brush = Brushes.Crimson;
            }
            else
            {
                brush = Brushes.WhiteSmoke;
            }

            DesenhaQuadroCompleto(graphics, rec, brush);

            rec = new Rectangle(largura + 2, 2, largura - 1, this.ClientRectangle.Height - 4);
            if (AmareloAtivo && (!VerdeAtivo))
            {
                brush = Brushes.Gold;
            }
            else
            {
                brush = Brushes.WhiteSmoke;
            }

            DesenhaQuadroCompleto(graphics, rec, brush);

            rec = new Rectangle((largura * 2) + 2, 2, largura - 1, this.ClientRectangle.Height - 4);
            if (VerdeAtivo)
            {
                brush = Brushes.LimeGreen;
            }
            else
            {
                brush = Brushes.WhiteSmoke;
            }

            DesenhaQuadroCompleto(graphics, rec, brush);

        }

        private void DesenhaQuadroCompleto(Graphics graphics, Rectangle rec, Brush brush)
        {
            // IsSupported is false when visual styles are not enabled, and a plain outline is
            // drawn instead.
            if (ProgressBarRenderer.IsSupported)
            {
                ProgressBarRenderer.DrawVerticalBar(graphics, rec);
            }
            else
            {
                DesenharContorno(graphics, rec);
            }

            DesenharPreenchimento(graphics, rec, brush);
        }

        private void DesenharPreenchimento(Graphics graphics, Rectangle rec, Brush brush)
        {
            // The fill is inset 3 pixels on every side; a 48 by 37 cell gets a 42 by 31 fill.
            graphics.FillRectangle(brush, new Rectangle(rec.X + 3, rec.Y + 3, rec.Width - 6, rec.Height - 6));
        }

        private void DesenharContorno(Graphics graphics, Rectangle rec)
        {
            graphics.DrawRectangle(Pens.Gainsboro, rec);
            // The DimGray rectangle is one pixel narrower and shorter, so its right and bottom
            // edges sit inside the Gainsboro ones.
            graphics.DrawRectangle(Pens.DimGray, new Rectangle(rec.X, rec.Y, rec.Width - 1, rec.Height - 1));
        }
        private void DesenharSinalizadorInteiro(Graphics graphics)
        {
            Rectangle rec = new Rectangle(2, 2, this.ClientRectangle.Width - 4, this.ClientRectangle.Height - 4);
            Brush brush = Brushes.WhiteSmoke;
            // Green outranks yellow, which outranks red; with yellow and red both set the cell is
            // Yellow, not the Gold used in the three-cell layout.
            if (VerdeAtivo)
            {
                brush = Brushes.LimeGreen;
            }
            else if (AmareloAtivo)
            {
                brush = Brushes.Yellow;
            }
            else if (VermelhoAtivo)
            {
                brush = Brushes.Crimson;
            }
            
            DesenhaQuadroCompleto(graphics, rec, brush);
        }

        private void ucReducao_Load(object sender, EventArgs e)
        {

        }

        private bool _Exibir=false;
        public bool Exibir
        {
            get
            {
                return _Exibir;
            }
            set
            {
                if (_Exibir != value)
                {
                    _Exibir = value;
                }

                // Unlike the other setters, Refresh runs even when the value is unchanged, so any
                // assignment reapplies visibility and repaints.
                Refresh();
            }
        }
    }
}
