using System;
using System.Linq;
using System.Windows.Forms;
using ZalteVex.CentralGerenciamento.Controles;
using ZalteVex.EstruturaDeCaixas;

namespace ZalteVex.CentralGerenciamento
{
    /// <summary>
    /// Looks for the sales of one branch on a day of its own choosing, apart from the day the main
    /// window monitors: a tile per active checkout, refreshed for that day, whose menus reach the
    /// main window through the same events as a branch tab.
    /// </summary>
    public partial class frmEncontrarVendas : Form
    {
        public event EventHandler AtualizarCaixa;
        public event EventHandler TestarComunicacaoCaixa;
        public event EventHandler DefinirAtualizacaoEspecificaCaixa;
        public event EventHandler AtualizarMedidoresDoCaixa;
        public event EventHandler EdicaoFinalizada;
        public event EventHandler SincronizarTabela;

        public frmEncontrarVendas()
        {
            InitializeComponent();
            filial.AtualizarCaixa += (s, e) => { if (AtualizarCaixa != null) AtualizarCaixa(s, e); };
            filial.TestarComunicacaoCaixa += (s, e) => { if (TestarComunicacaoCaixa != null) TestarComunicacaoCaixa(s, e); };
            filial.DefinirAtualizacaoEspecificaCaixa += (s, e) => { if (DefinirAtualizacaoEspecificaCaixa != null) DefinirAtualizacaoEspecificaCaixa(s, e); };
            filial.AtualizarMedidoresDoCaixa += (s, e) => { if (AtualizarMedidoresDoCaixa != null) AtualizarMedidoresDoCaixa(s, e); };
            filial.EdicaoFinalizada += (s, e) => { if (EdicaoFinalizada != null) EdicaoFinalizada(s, e); };
            filial.SincronizarTabela += (s, e) => { if (SincronizarTabela != null) SincronizarTabela(s, e); };
        }

        public void DefinirFilial(DefinicaoFilialApresentacao definicao, string diretorioRecebimento, string diretorioRejeitados)
        {
            filial.Definicao = definicao;
            filial.Descricao = "Filial " + definicao.CodigoFilial;
            filial.DefinirDiretorios(diretorioRecebimento, diretorioRejeitados);
            Text = "Encontrar vendas - Filial " + definicao.CodigoFilial;
        }

        /// <summary>
        /// A tile for every active checkout of the branch, in number order.
        /// </summary>
        public void ListarCaixasParaPesquisa(EstruturaCaixas estrutura)
        {
            foreach (var caixa in estrutura.DefinicaoCaixasFaturamento.Where(c => c.CodigoFilial == filial.Definicao.CodigoFilial).OrderBy(c => c.NumeroDoCaixa))
            {
                // A new tile blanks the description of the entity it shows; it is put back.
                string descricao = caixa.Descricao;
                var ctrCaixa = new ucCaixa(filial.Definicao, caixa.Entidade);
                ctrCaixa.Definicao.Descricao = descricao;
                filial.AdicionarCaixa(ctrCaixa);
            }
        }

        private void btnPesquisar_Click(object sender, EventArgs e)
        {
            filial.DataDePesquisa = dtpData.Value.Date;
            filial.AtualizarTodosOsCaixas();
        }
    }
}
