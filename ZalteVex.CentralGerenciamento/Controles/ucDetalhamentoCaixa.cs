using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZalteVex.Entidades;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.EstruturaDeCaixas;

namespace ZalteVex.CentralGerenciamento.Controles
{
    /// <summary>
    /// Detail of one checkout: one meter per table its updater compares, each with its own sync
    /// button. The meters are read on a worker thread between IniciarAtualizacao and
    /// FinalizarAtualizacao.
    /// </summary>
    public class ucDetalhamentoCaixa : UserControl
    {
        private DefinicaoCaixaApresentacao _caixa;
        private Dictionary<Type, ucPercentualTabelas> _medidores = new Dictionary<Type, ucPercentualTabelas>();
        private FlowLayoutPanel pnlMedidores = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };

        /// <summary>
        /// Raised by a meter's sync button; the sender is { ucPercentualTabelas, DateTime } with the
        /// day this detail was last read for.
        /// </summary>
        public event EventHandler SincronizarTabela;

        public ucDetalhamentoCaixa(DefinicaoCaixaApresentacao caixa)
        {
            _caixa = caixa;
            Controls.Add(pnlMedidores);
        }

        public DefinicaoCaixaApresentacao Caixa { get { return _caixa; } }

        public AtualizadorDeDados Atualizador { get { return _caixa.Apresentacao.Atualizador; } }

        public Dictionary<Type, ucPercentualTabelas> Medidores { get { return _medidores; } }

        public bool EmAtualizacao { get; private set; }

        /// <summary>
        /// Day the meters are read for.
        /// </summary>
        public DateTime DataDePesquisa { get; set; }

        /// <summary>
        /// Creates the meters on the first call only, on the window's thread.
        /// </summary>
        public void CriarControles()
        {
            if (_medidores.Count > 0)
                return;

            this.ExecutarNaTela(() =>
            {
                AdicionarMedidor<PCPEDCECF>();
                AdicionarMedidor<PCCUPOMFISCALZ>();
                AdicionarMedidor<PCPEDCCANCECF>();
                AdicionarMedidor<PCORCAVENDAC>();
                AdicionarMedidor<PCVALECXECF>();
                AdicionarMedidor<PCRECARGACEL>();
                AdicionarMedidor<PCRECFATURAECF>();
                AdicionarMedidor<PCVENDAGIFTCARDECF>();
                AdicionarMedidor<PCCOMPLEMENTONFCE>();
                AdicionarMedidor<PCINUTILIZACAONFCE>();
                AdicionarMedidor<PCLOGCAIXA>();
                AdicionarMedidor<CONTINGENCIANFCE>();
            });
        }

        private void AdicionarMedidor<T>() where T : IEntidade
        {
            var medidor = new ucPercentualTabelas(this, Atualizador.ObterInformacoesDeTabela<T>());
            // The sync button waits for the first reading, which shows it where rows are missing.
            medidor.PermiteSincronizar = false;
            medidor.Sincronizar += medidor_Sincronizar;
            _medidores.Add(typeof(T), medidor);
            pnlMedidores.Controls.Add(medidor);
        }

        private void medidor_Sincronizar(object sender, EventArgs e)
        {
            if (SincronizarTabela != null)
                SincronizarTabela(new object[] { sender, DataDePesquisa }, e);
        }

        public void IniciarAtualizacao()
        {
            EmAtualizacao = true;
            foreach (var medidor in _medidores.Values)
            {
                medidor.PermiteSincronizar = false;
                medidor.DefinirValoresProgressBar(0, "Atualizando...", true);
                medidor.DefinirMensagem(ToolTipIcon.None, string.Empty);
            }
        }

        /// <summary>
        /// On success every meter shows its new counts; on failure they keep the reason already
        /// written to them.
        /// </summary>
        public void FinalizarAtualizacao(bool sucesso)
        {
            if (sucesso)
            {
                foreach (var medidor in _medidores.Values)
                    medidor.Atualizar();
            }
            EmAtualizacao = false;
        }
    }
}
