/*
 * Refreshes one chosen table of one checkout for a picked day and shows the local and remote row
 * counts. DefinirCaixa maps each table description from the checkout's updater to its refresh
 * method and fills the drop-down and the date. The click handler checks that the checkout answers
 * on the network, runs the mapped refresh and writes the counts, or the failure, into the result
 * label. It depends on DefinirCaixa having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZalteVex.CentralGerenciamento.Controles;
using ZalteVex.Definicoes.Servidor;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.EstruturaDeCaixas;

namespace ZalteVex.CentralGerenciamento
{
    /// <summary>
    /// Refreshes a single table of one checkout, chosen by the user, for a chosen day, and shows how
    /// many of its rows the central database holds.
    /// </summary>
    public partial class frmDefinirAtualizacaoEspecifica : Form
    {
        private DefinicaoCaixaApresentacao _caixa;
        /// <summary>
        /// Keyed by the description objects the updater returns. The collection initializer calls
        /// Add, so two equal keys would throw ArgumentException before ShowDialog is reached.
        /// </summary>
        private Dictionary<InformacoesDeTabela, Action<DateTime>> _atualizacoes;

        public frmDefinirAtualizacaoEspecifica()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the choice modally for one checkout, in the same form as the communication test.
        /// </summary>
        public static void Definir(IWin32Window janela, DefinicaoCaixaApresentacao caixa, Registro registro)
        {
            // Both fields stay null until DefinirCaixa runs, so it must come before ShowDialog.
            using (var f = new frmDefinirAtualizacaoEspecifica())
            {
                f.DefinirCaixa(caixa);
                f.ShowDialog(janela);
            }
        }

        private void DefinirCaixa(DefinicaoCaixaApresentacao caixa)
        {
            _caixa = caixa;
            var atualizador = caixa.Apresentacao.Atualizador;
            // The tables the updater compares, each with its own refresh.
            _atualizacoes = new Dictionary<InformacoesDeTabela, Action<DateTime>>
            {
                { atualizador.ObterInformacoesDeTabela<PCPEDCECF>(), atualizador.AtualizarVendas },
                { atualizador.ObterInformacoesDeTabela<PCCUPOMFISCALZ>(), atualizador.AtualizarReducao },
                { atualizador.ObterInformacoesDeTabela<PCPEDCCANCECF>(), atualizador.AtualizarCancelamento },
                { atualizador.ObterInformacoesDeTabela<PCORCAVENDAC>(), atualizador.AtualizarOrcamento },
                { atualizador.ObterInformacoesDeTabela<PCVALECXECF>(), atualizador.AtualizarSangria },
                { atualizador.ObterInformacoesDeTabela<PCRECARGACEL>(), atualizador.AtualizarRecarga },
                { atualizador.ObterInformacoesDeTabela<PCRECFATURAECF>(), atualizador.AtualizarRecebimento },
                { atualizador.ObterInformacoesDeTabela<PCVENDAGIFTCARDECF>(), atualizador.AtualizarGiftCard },
                { atualizador.ObterInformacoesDeTabela<PCCOMPLEMENTONFCE>(), atualizador.AtualizarComplementoNFCE },
                { atualizador.ObterInformacoesDeTabela<PCINUTILIZACAONFCE>(), atualizador.AtualizarInutilizacaoNFCE },
                { atualizador.ObterInformacoesDeTabela<PCLOGCAIXA>(), atualizador.AtualizarPCLOGCAIXA },
                { atualizador.ObterInformacoesDeTabela<CONTINGENCIANFCE>(), atualizador.AtualizarContingenciaNFCe },
            };
            cmbTabela.DisplayMember = "Descricao";
            cmbTabela.Items.AddRange(_atualizacoes.Keys.ToArray());
            // Preselects the first of the twelve entries, so SelectedItem in the click handler is
            // never null.
            cmbTabela.SelectedIndex = 0;
            // Setting Value below MinDate throws, so a search date at or under it, such as
            // DateTime.MinValue, leaves the picker's own default.
            if (caixa.Apresentacao.DataDePesquisa > dtpData.MinDate)
                dtpData.Value = caixa.Apresentacao.DataDePesquisa;
            Text = "Atualização Específica - " + caixa.Descricao;
        }

        private void btnAtualizar_Click(object sender, EventArgs e)
        {
            var tabela = (InformacoesDeTabela)cmbTabela.SelectedItem;
            string motivo;
            Cursor = Cursors.WaitCursor;
            try
            {
                // Stops before any refresh when the checkout does not answer. The return still
                // passes through finally, so the cursor is restored.
                if (!_caixa.Apresentacao.Atualizador.CaixaRespondeNaRede(out motivo))
                {
                    lblResultado.Text = "O caixa não respondeu na rede.\n" + motivo;
                    return;
                }
                // .Date drops the picker's time, so a pick of 14:35 on a day hands the refresh
                // that day at 00:00.
                _atualizacoes[tabela](dtpData.Value.Date);
                // Reads both counts from the same key object after the refresh. With local 40 and
                // remote 42 this shows "<Descricao>: recebido(s) 40 de 42".
                lblResultado.Text = string.Format("{0}: recebido(s) {1} de {2}", tabela.Descricao, tabela.QuantidadeLocal, tabela.QuantidadeRemota);
                // Reached only when the refresh returned without throwing.
                _caixa.ExibirPercentual();
            }
            catch (Exception ex)
            {
                // Any exception from the network check or the refresh is shown here, and the
                // dialog stays open for another try.
                lblResultado.Text = "Erro de atualização: " + ex.Message;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
    }
}
