using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using ZalteVex.Integracao;

namespace ZalteVex.Faturamento
{
    static class Program
    {
        private const string ParametroRemoto = "/faturarremotamente=";
        private static System.Threading.Timer _encerramento;

        /// <summary>
        /// Set by ControleDoFaturamento for its daily restart: the tray waits before closing and a
        /// new instance of the program is started once it has closed.
        /// </summary>
        public static bool Reiniciar { get; set; }

        /// <summary>
        /// A child run (/faturarremotamente=key) imports the one package held by the parent under
        /// that key; a run under the service manager starts the service; any other run starts the
        /// tray.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            var remoto = args.FirstOrDefault(a => a.StartsWith(ParametroRemoto, StringComparison.OrdinalIgnoreCase));
            if (remoto != null)
            {
                ProcessadorDePacotes.ProcessarPorIdentificadorRemoto(remoto.Substring(ParametroRemoto.Length));
                return;
            }

            if (ExecutandoComoServico())
            {
                ServiceBase.Run(new ServiceLoader());
                // A stop deactivates nothing (DesativarFaturamento(true)) and billing runs on
                // foreground threads, so the process ends shortly after Main has returned to the
                // service host, which then removes its lock.
                _encerramento = new System.Threading.Timer(_ => Environment.Exit(0), null, 1000, System.Threading.Timeout.Infinite);
                return;
            }

            ControleDoFaturamento.Iniciar();
            Application.Run();

            if (Reiniciar)
            {
                Process.Start(typeof(Program).Assembly.Location);
            }
        }

        /// <summary>
        /// Windows starts a service without a desktop; on Mono, where UserInteractive is always
        /// false, a service is this program loaded by mono-service.
        /// </summary>
        private static bool ExecutandoComoServico()
        {
            if (Type.GetType("Mono.Runtime") == null)
            {
                return !Environment.UserInteractive;
            }

            return Path.GetFileName(Environment.GetCommandLineArgs()[0]).Equals("mono-service.exe", StringComparison.OrdinalIgnoreCase);
        }
    }
}
