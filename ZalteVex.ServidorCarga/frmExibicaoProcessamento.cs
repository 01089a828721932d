using System.Windows.Forms;

namespace ZalteVex.ServidorCarga
{
    /// <summary>
    /// Shows the progress text and percent of a running process. The window cannot be closed
    /// until the process sets PermiteFecharJanela.
    /// </summary>
    public partial class frmExibicaoProcessamento : Form
    {
        private bool _permiteFecharJanela;

        public frmExibicaoProcessamento()
        {
            InitializeComponent();
        }

        public bool PermiteFecharJanela
        {
            get { return _permiteFecharJanela; }
            set
            {
                _permiteFecharJanela = value;
                this.btnFechar.Enabled = value;
                this.ControlBox = value;
            }
        }

        /// <summary>
        /// Appends the text (null adds nothing) and shows the percent when it is between 0 and 100;
        /// -1 marks a text-only message.
        /// </summary>
        public void AdicionarAndamento(string texto, int percentual)
        {
            if (!string.IsNullOrEmpty(texto))
            {
                this.txtAndamento.AppendText(texto);
            }

            if (percentual >= 0 && percentual <= 100)
            {
                this.pgbAndamento.Value = percentual;
            }
        }

        private void btnFechar_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void frmExibicaoProcessamento_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = !this.PermiteFecharJanela;
        }
    }
}
