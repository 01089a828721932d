using System.Windows.Forms;

namespace ZalteVex.ServidorCarga
{
    /// <summary>
    /// Asks for a time of day for a schedule.
    /// </summary>
    public partial class frmInformarHorario : Form
    {
        public frmInformarHorario()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The time chosen as "HH:mm", or an empty string when the dialog is cancelled.
        /// </summary>
        public static string ObterHorario()
        {
            using (frmInformarHorario informarHorario = new frmInformarHorario())
            {
                if (informarHorario.ShowDialog() == DialogResult.OK)
                {
                    return informarHorario.dtpHorario.Value.ToString("HH:mm");
                }
            }
            return string.Empty;
        }
    }
}
