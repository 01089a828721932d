using ZalteVex.Definicoes.BancoDeDados;
using ZalteVex.ServidorCarga.Definicoes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace ZalteVex.ServidorCarga
{
    /// <summary>
    /// Lists the entity tables and creates the missing tables and columns of the ticked ones on
    /// the server's own database or on the chosen checkouts, showing the messages of the update.
    /// </summary>
    public partial class frmAtualizacaoTabelas : Form
    {
        private ManipuladorDeCarga[] _manipuladores = new ManipuladorDeCarga[0];
        private List<Type> _tabelas = new List<Type>();
        private Thread _atualizacao;

        public frmAtualizacaoTabelas()
        {
            InitializeComponent();
        }

        public void DefinirStringDeConexao(string stringDeConexao)
        {
            this.DefinirCaixasParaAtualizacao(new ManipuladorDeCarga[] { new ManipuladorDeCarga(false, stringDeConexao) });
        }

        public void DefinirCaixasParaAtualizacao(ManipuladorDeCarga[] manipuladores)
        {
            _manipuladores = manipuladores;
        }

        /// <summary>
        /// The server's own database holds the ERP tables and the checkout tables it receives; a
        /// checkout database the checkout tables and PCORCAVENDAC, which ZalteVex.CentralGerenciamento and ZalteVex.SincronizacaoRemota read there.
        /// All start ticked.
        /// </summary>
        public void ListarTabelas(bool bancoDoServidor)
        {
            _tabelas = Entidades.Caixa.PropagadorDeEntidade.ObterEntidades().Concat(new[] { typeof(Entidades.Winthor.PCORCAVENDAC) }).ToList();
            if (bancoDoServidor)
            {
                _tabelas.InsertRange(0, Entidades.Winthor.PropagadorDeEntidade.ObterEntidades().Except(_tabelas));
            }

            this.clbTabelas.Items.Clear();
            foreach (Type tabela in _tabelas)
            {
                this.clbTabelas.Items.Add(tabela.Name, true);
            }
        }

        private void btnAtualizar_Click(object sender, EventArgs e)
        {
            Type[] tabelas = this.clbTabelas.CheckedIndices.Cast<int>().Select(indice => _tabelas[indice]).ToArray();
            if (tabelas.Length == 0)
            {
                return;
            }

            this.btnAtualizar.Enabled = this.btnFechar.Enabled = false;
            this.txtMensagens.Clear();
            _atualizacao = new Thread(this.AtualizarTabelas);
            _atualizacao.Start(tabelas);
        }

        /// <summary>
        /// Runs on its own thread; a failing database is reported and the next one is updated.
        /// </summary>
        private void AtualizarTabelas(object tabelasMarcadas)
        {
            Type[] tabelas = (Type[])tabelasMarcadas;
            foreach (ManipuladorDeCarga manipulador in _manipuladores)
            {
                manipulador.StatusModificado += this.Registrar;
                try
                {
                    this.Registrar((manipulador.NumeroDoCaixa > 0 ? "Atualizando o caixa " + manipulador.NumeroDoCaixa : "Atualizando o banco de dados") + Environment.NewLine, 0);
                    manipulador.AtualizarTabelas(tabelas);
                }
                catch (Exception ex)
                {
                    this.Registrar("Erro: " + ex.Message + Environment.NewLine, -1);
                }
                finally
                {
                    manipulador.StatusModificado -= this.Registrar;
                }
            }

            this.Registrar("Atualização finalizada." + Environment.NewLine, 100);
            this.Invoke(new ThreadStart(() => this.btnAtualizar.Enabled = this.btnFechar.Enabled = true));
        }

        /// <summary>
        /// Null text only moves the bar; a percent outside 0..100 (-1) only adds the text.
        /// </summary>
        private void Registrar(string texto, int percentual)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new AtualizarStatusEventHandler(this.Registrar), texto, percentual);
                return;
            }

            if (!string.IsNullOrEmpty(texto))
            {
                this.txtMensagens.AppendText(texto);
            }
            if (percentual >= 0 && percentual <= 100)
            {
                this.pgbAndamento.Value = percentual;
            }
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void frmAtualizacaoTabelas_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = _atualizacao != null && _atualizacao.IsAlive;
        }
    }
}
