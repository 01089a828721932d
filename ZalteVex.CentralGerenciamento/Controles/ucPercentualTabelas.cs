/*
 * Gauge control for one table that shows how far the local record count has caught up with the
 * remote one, with a button to sync the gap. Atualizar rebuilds the button state, the progress bar
 * text and the tooltip message from the table's counts. Clicking the button hides it and raises
 * Sincronizar for the owner to handle. The CriarOutrosComponentes override docks the button into
 * the base class's pnlControles.
 */
using System;
using System.Windows.Forms;
using ZalteVex.EstruturaDeCaixas;

namespace ZalteVex.CentralGerenciamento.Controles
{
    public class ucPercentualTabelas : ucMedidor
    {
        private ucDetalhamentoCaixa _detalhamento;
        protected Button btnSincronizar = new Button();

        public ucPercentualTabelas(ucDetalhamentoCaixa detalhamento, InformacoesDeTabela tabela)
            : base(tabela)
        {
            _detalhamento = detalhamento;
        }

        private void AtualizarEstadoBotao()
        {
            // Marshals back to the UI thread, so Atualizar can be called from a worker thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new System.Threading.ThreadStart(this.AtualizarEstadoBotao));
                return;
            }
            // For example, remote 10 and local 7 shows the button, while remote 0 or local 10
            // hides it.
            btnSincronizar.Visible = Tabela.QuantidadeRemota > 0 && Tabela.QuantidadeLocal < Tabela.QuantidadeRemota;
        }

        public bool PermiteSincronizar
        {
            get { return btnSincronizar.Visible; }
            set { btnSincronizar.Visible = value; }
        }

        public void Atualizar()
        {
            AtualizarEstadoBotao();
            // With no remote records, the bar shows a text label instead of a percentage and the
            // message is cleared.
            if (_tabela.QuantidadeRemota == 0)
            {
                this.ExibirTextoNaBarraDeProgresso = true;
                this.TextoDaBarraDeProgresso = "   Sem\nregistros";
                this.DefinirPercentual();
                this.DefinirMensagem(ToolTipIcon.None, string.Empty);
                return;
            }
            this.ExibirTextoNaBarraDeProgresso = false;
            this.DefinirPercentual();
            // Once records have been generated, the message reports approvals rather than
            // receipts.
            if (_tabela.QuantidadeGerada > 0)
            {
                this.DefinirMensagem(ToolTipIcon.Info, string.Format("Aprovada(s) {0} de {1}", this._tabela.QuantidadeAprovada, this._tabela.QuantidadeGerada));
                this.btnSincronizar.Text = "Reenviar";
            }
            else
                this.DefinirMensagem(ToolTipIcon.Info, string.Format("Recebido(s) {0} de {1}", this._tabela.QuantidadeLocal, this._tabela.QuantidadeRemota));
        }

        protected override void CriarOutrosComponentes()
        {
            btnSincronizar.Dock = DockStyle.Bottom;
            btnSincronizar.Text = "Sincronizar";
            btnSincronizar.Height = 22;
            btnSincronizar.Click += new EventHandler(btnSincronizar_Click);
            pnlControles.Controls.Add(btnSincronizar);
        }

        private void btnSincronizar_Click(object sender, EventArgs e)
        {
            if (this.Sincronizar != null)
            {
                // The button is hidden and pending UI messages are pumped before the handler runs,
                // so the screen repaints first; a later Atualizar can show the button again.
                btnSincronizar.Visible = false;
                Application.DoEvents();
                this.Sincronizar(this, null);
            }
        }

        public event EventHandler Sincronizar;

        public ucDetalhamentoCaixa Detalhamento { get { return _detalhamento; } }
    }
}
