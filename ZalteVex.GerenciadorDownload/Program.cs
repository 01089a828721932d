using System;
using System.Windows.Forms;
using ZalteVex.Utilidades;

namespace ZalteVex.GerenciadorDownload
{
    static class Program
    {
        /// <summary>
        /// O ponto de entrada principal para o aplicativo.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The name passed here identifies the mutex that keeps the window to a single
            // instance.
            Aplicacao.IniciarComMutex(typeof(frmPrincipal), "GerenciamentoDownload");
        }
    }
}
