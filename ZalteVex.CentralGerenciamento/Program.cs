using System;
using System.Windows.Forms;

namespace ZalteVex.CentralGerenciamento
{
    static class Program
    {
        /// <summary>
        /// O ponto de entrada principal para o aplicativo.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var principal = new frmPrincipal();
            try
            {
                Application.Run(principal);
            }
            catch (ObjectDisposedException) when (principal.IsDisposed)
            {
                // The recall check may close the window while it loads; Mono then fails to show
                // the disposed window, and the program simply ends, as it does on Windows.
            }
        }
    }
}
