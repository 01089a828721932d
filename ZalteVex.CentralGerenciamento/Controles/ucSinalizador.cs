using System.Drawing;
using System.Windows.Forms;

namespace ZalteVex.CentralGerenciamento.Controles
{
    /// <summary>
    /// Coloured strip of a checkout tile that is shown only while its condition holds. Exibir may be
    /// set from a worker thread.
    /// </summary>
    public class ucSinalizador : UserControl
    {
        protected Label lblTexto = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
        private bool _exibir;

        protected ucSinalizador(string texto, Color cor)
        {
            lblTexto.Text = texto;
            BackColor = cor;
            Controls.Add(lblTexto);
            Visible = false;
        }

        public bool Exibir
        {
            get { return _exibir; }
            set
            {
                _exibir = value;
                this.ExecutarNaTela(() => Visible = _exibir);
            }
        }
    }
}
