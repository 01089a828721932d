/*
 * Hosts the Windows service. On start it attaches a log sink and a status sink to the shared
 * ServiceRuntime singleton and then starts that runtime. On stop it calls the runtime's
 * deactivation and writes any exception to the event log instead of letting it escape.
 */
using System;
using System.ComponentModel;

namespace ZalteVex.Faturamento
{
    public class ServiceLoader : System.ServiceProcess.ServiceBase
	{
        private IContainer components;
        public ServiceLoader()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            String nomeServico = "ZalteVex.Faturamento";
            System.Diagnostics.Process.GetProcessesByName(nomeServico);

            // The sinks are attached before Iniciar, so messages and status changes raised during
            // startup already reach them.
            ServiceRuntime.getInstance()
                .addServiceRuntimeMensagens(new LogService())
                .addServiceRuntimeStatus(new StatusService())
                .Iniciar();
        }

        protected override void OnStop()
        {
            try
            {
                // Passing true makes DesativarFaturamento skip both processor shutdowns, so this
                // call leaves their Ativo flags as they are.
                ServiceRuntime.getInstance().DesativarFaturamento(true);
            }
            catch (Exception ex)
            {
                System.Diagnostics.EventLog.WriteEntry("ZalteVex.Faturamento.exe", "Erro ao finalizar o serviço: " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "ZalteVex.Faturamento";
        }
    }
}
