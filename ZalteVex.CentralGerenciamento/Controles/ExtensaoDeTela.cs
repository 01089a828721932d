using System;
using System.Windows.Forms;

namespace ZalteVex.CentralGerenciamento.Controles
{
    /// <summary>
    /// The tiles are updated from worker threads; their changes must run on the thread that owns
    /// the window.
    /// </summary>
    public static class ExtensaoDeTela
    {
        /// <summary>
        /// Runs the action on the thread of the first control up the chain that has a window (a
        /// hidden control may have none yet), or at once when there is none or it is this thread.
        /// </summary>
        public static void ExecutarNaTela(this Control controle, Action acao)
        {
            while (controle != null && !controle.IsHandleCreated)
                controle = controle.Parent;

            if (controle != null && controle.InvokeRequired)
                controle.Invoke(acao);
            else
                acao();
        }
    }
}
