/*
 * Shows one checkout as a monitoring tile and exposes its actions through a context menu on the
 * name label. The constructor builds the checkout definition and a data updater from it.
 * ObterEspelhamento creates a mirror tile that shares that definition, updater and table, and the
 * mirror is visible only while in alert. Most menu choices only raise events for the host to
 * handle. Custom actions run directly against the checkout's IP, evidence collection runs a short
 * text exchange over TCP, and Editar edits the definition in a property grid, restoring the entity
 * if the dialog is cancelled.
 */
using ZalteVex.CentralGerenciamento.Controles.Editor;
using ZalteVex.Comunicacao;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.EstruturaDeCaixas;
using ZalteVex.Persistencia;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Sockets;
using System.Windows.Forms;

namespace ZalteVex.CentralGerenciamento.Controles
{
    public class ucCaixa : ucMedidor
    {
        /// <summary>
        /// Created on the first call to ObterEspelhamento and reused on every later call.
        /// </summary>
        private ucCaixa _espelhamento;
        private DefinicaoCaixaApresentacao _definicaoCaixa;
        /// <summary>
        /// False only on the mirror. It disables the name-label menu and hover styling, and lets
        /// AlterarEstadoVisual drive the tile's visibility.
        /// </summary>
        private bool _permiteExplorar = true;

        /// <summary>
        /// Each event is raised only when it has subscribers. Atualizar differs from the others:
        /// its sender is an object[] holding this tile and DataDePesquisa.
        /// </summary>
        public event EventHandler ExibirDetalhamento;
        public event EventHandler Atualizar;
        public event EventHandler EdicaoFinalizada;
        public event EventHandler TestarComunicacao;
        public event EventHandler DefinirAtualizacaoEspecifica;

        internal ucReducao ucReducao1;
        internal ucPendencia ucPendencia;
        internal ucValidaPdv ucValidaPdv;
        internal ucVersaoRotina ucVersaoRotina;
        internal uCancelamentos uCancelamentos1;
        private AtualizadorDeDados _atualizador;

        internal ucCaixa Espelhamento 
        {
            get
            {
                return _espelhamento;
            }
        }

        public bool PermiteExplorar
        {
            get
            {
                return _permiteExplorar;
            }
            set
            {
                _permiteExplorar = value;
            }
        }

        public DefinicaoCaixaApresentacao Definicao
        {
            get
            {
                return _definicaoCaixa;
            }
        }

        /// <summary>
        /// Order matters here: the definition must exist before AtualizadorDeDados is built from
        /// it, and the PCPEDCECF table information comes from that updater.
        /// </summary>
        public ucCaixa(DefinicaoFilialApresentacao filial, PCCAIXASFATURAMENTOAUTOSERV caixa) : base(null) 
        {
            CriarDefinicao(filial, caixa);
            _atualizador = new AtualizadorDeDados(_definicaoCaixa);
            this._tabela = _atualizador.ObterInformacoesDeTabela<PCPEDCECF>();
        }

        private void CriarDefinicao(DefinicaoFilialApresentacao filial, PCCAIXASFATURAMENTOAUTOSERV caixa)
        {
            _definicaoCaixa = new DefinicaoCaixaApresentacao(this, filial, caixa);
            _definicaoCaixa.ExecutarValidadores();
            // The description and both reduction flags are reset after the validators run, so the
            // tile starts with no description and neither reduction flag set.
            _definicaoCaixa.Descricao = string.Empty;

            _definicaoCaixa.ReducaoNoCaixa = false;
            _definicaoCaixa.ReducaoNoServidor = false;
        }

        public override void DefinirModoDeEspera()
        {
            // A blocked checkout keeps its current display, and its mirror is left untouched as
            // well.
            if (_definicaoCaixa.Bloqueado)
                return;

            // The mirror is hidden and put into waiting mode too, so it does not stay on the
            // monitoring panel showing an old state.
            if (this.Espelhamento != null)
            {
                this.Espelhamento.Visible = false;
                this.Espelhamento.DefinirModoDeEspera();
            }

            base.DefinirModoDeEspera();

            // All three reduction lights go off together.
            ucReducao1.VermelhoAtivo = false;
            ucReducao1.VerdeAtivo = false;
            ucReducao1.AmareloAtivo = false;
        }

        /// <summary>
        /// The mirror on the monitoring panel is shown only while its checkout is in alert (below the
        /// branch's lowest allowed percentage) and the branch shows its checkouts there.
        /// </summary>
        public override void AlterarEstadoVisual(bool emAlerta)
        {
            base.AlterarEstadoVisual(emAlerta);
            // Only a tile with PermiteExplorar false changes its visibility here; the main tile
            // stays visible regardless of alert.
            if (!_permiteExplorar)
                this.ExecutarNaTela(() => Visible = emAlerta && _definicaoCaixa.Filial.ExibirCaixasNoMonitoramento);
        }

        /// <summary>
        /// The mirror uses this constructor with criarDefinicao false. No definition, updater or
        /// table is made here, so the caller must assign them before use, as ObterEspelhamento
        /// does.
        /// </summary>
        public ucCaixa(bool criarDefinicao, DefinicaoFilial filial, PCCAIXASFATURAMENTOAUTOSERV caixa) : base(null) 
        {
            if (criarDefinicao)
            {
                _definicaoCaixa = new DefinicaoCaixaApresentacao(this, filial, caixa);
            }
        }

        public ucCaixa ObterEspelhamento()
        {
            if (_espelhamento == null)
            {
                // The mirror is given the same definition, updater and table instances, so any
                // change to them shows on both tiles.
                _espelhamento = new ucCaixa(false, this.Definicao.Filial, this.Definicao.Entidade);
                _espelhamento.Descricao = this.Descricao;
                _espelhamento._definicaoCaixa = _definicaoCaixa;
                _espelhamento._atualizador = this._atualizador;
                _espelhamento._tabela = this.Tabela;
                _espelhamento._permiteExplorar = false;
                _espelhamento.Visible = false;
                // Runs only when the mirror is first created, after all its fields are set.
                _definicaoCaixa.AtualizarEstadoReducao();
                _definicaoCaixa.TratarBloqueio();
            }
            return _espelhamento;
        }

        /// <summary>
        /// Builds the status sub-controls docked to the bottom of pnlControles, the label hover and
        /// click handlers, and the context menu.
        /// </summary>
        protected override void CriarOutrosComponentes()
        {
            this.ucReducao1 = new ucReducao();
            this.uCancelamentos1 = new uCancelamentos();
            this.ucPendencia = new ucPendencia();
            this.ucValidaPdv = new ucValidaPdv();
            this.ucVersaoRotina = new ucVersaoRotina();
            
            this.pnlControles.Controls.Add(this.ucReducao1);
            this.pnlControles.Controls.Add(this.uCancelamentos1);
            this.pnlControles.Controls.Add(this.ucPendencia);
            this.pnlControles.Controls.Add(this.ucValidaPdv);
            this.pnlControles.Controls.Add(this.ucVersaoRotina);
            
            this.uCancelamentos1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.uCancelamentos1.Location = new System.Drawing.Point(17, 137);
            this.uCancelamentos1.Name = "uCancelamentos";
            this.uCancelamentos1.Size = new System.Drawing.Size(127, 20);
            this.uCancelamentos1.TabIndex = 3;

            this.ucPendencia.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ucPendencia.Location = new System.Drawing.Point(17, 137);
            this.ucPendencia.Name = "uPendencias";
            this.ucPendencia.Size = new System.Drawing.Size(127, 20);
            this.ucPendencia.TabIndex = 3;

            this.ucValidaPdv.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ucValidaPdv.Location = new System.Drawing.Point(17, 137);
            this.ucValidaPdv.Name = "uValidaPdv";
            this.ucValidaPdv.Size = new System.Drawing.Size(127, 20);
            this.ucValidaPdv.TabIndex = 3;

            this.ucVersaoRotina.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ucVersaoRotina.Location = new System.Drawing.Point(17, 137);
            this.ucVersaoRotina.Name = "uVersaoRotina";
            this.ucVersaoRotina.Size = new System.Drawing.Size(127, 20);
            this.ucVersaoRotina.TabIndex = 3;
            this.lblNome.MouseEnter += new System.EventHandler(this.lblNome_MouseEnter);
            this.lblNome.MouseLeave += new System.EventHandler(this.lblNome_MouseLeave);

            // ucReducao1
            // 
            this.ucReducao1.AmareloAtivo = false;
            this.ucReducao1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ucReducao1.Location = new System.Drawing.Point(0, 137);
            this.ucReducao1.Name = "ucReducao1";
            this.ucReducao1.Size = new System.Drawing.Size(127, 17);
            this.ucReducao1.TabIndex = 5;
            this.ucReducao1.Tipo = ZalteVex.CentralGerenciamento.Controles.ucReducao.TipoDeSinalizador.Triplo;
            this.ucReducao1.VerdeAtivo = false;
            this.ucReducao1.VermelhoAtivo = false;
            // The reduction indicator starts hidden with all three lights off.
            this.ucReducao1.Visible = false;

            this.lblNome.Click += new System.EventHandler(lblNome_Click);

            // The context menu is created with components, so Dispose releases it along with the
            // tile.
            this.components = new System.ComponentModel.Container();
            this.menuOpcoes = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.atualizarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolSeparadorDetalhamento = new System.Windows.Forms.ToolStripSeparator();
            this.testarComunicacaoStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.definirAtualizacaoEspecificaStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.detalhamentoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.acoesCustomizadasMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolacoesCustomizadas = new System.Windows.Forms.ToolStripSeparator();
            this.coletarEvidenciasStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOpcoes.SuspendLayout();

            // menuOpcoes
            // 
            this.menuOpcoes.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.atualizarToolStripMenuItem,
                this.toolSeparadorDetalhamento,
                this.detalhamentoToolStripMenuItem,
                this.testarComunicacaoStripMenuItem,
                this.definirAtualizacaoEspecificaStripMenuItem,
                this.editarToolStripMenuItem,
                this.coletarEvidenciasStripMenuItem,
                this.toolacoesCustomizadas,
                this.acoesCustomizadasMenuItem});
            this.menuOpcoes.Name = "menuOpcoes";
            this.menuOpcoes.Size = new System.Drawing.Size(179, 98);

            // atualizarToolStripMenuItem
            // 
            this.atualizarToolStripMenuItem.Name = "atualizarToolStripMenuItem";
            this.atualizarToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.atualizarToolStripMenuItem.Text = "Atualizar";
            this.atualizarToolStripMenuItem.Click += new System.EventHandler(this.atualizarToolStripMenuItem_Click);

            // toolSeparadorDetalhamento
            // 
            this.toolSeparadorDetalhamento.Name = "toolStripMenuItem1";
            this.toolSeparadorDetalhamento.Size = new System.Drawing.Size(175, 6);

            // detalhamentoToolStripMenuItem
            // 
            this.detalhamentoToolStripMenuItem.Name = "detalhamentoToolStripMenuItem";
            this.detalhamentoToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.detalhamentoToolStripMenuItem.Text = "Detalhamento";
            this.detalhamentoToolStripMenuItem.Click += new System.EventHandler(this.detalhamentoToolStripMenuItem_Click);

            // testarComunicacaoStripMenuItem
            // 
            this.testarComunicacaoStripMenuItem.Name = "testarComunicacaoStripMenuItem";
            this.testarComunicacaoStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.testarComunicacaoStripMenuItem.Text = "Testar comunicação";
            this.testarComunicacaoStripMenuItem.Click += new System.EventHandler(this.testarComunicacaoStripMenuItem_Click);

            // definirAtualizacaoEspecificaStripMenuItem
            // 
            this.definirAtualizacaoEspecificaStripMenuItem.Name = "definirAtualizacaoEspecificaStripMenuItem";
            this.definirAtualizacaoEspecificaStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.definirAtualizacaoEspecificaStripMenuItem.Text = "Atualização Específica";
            this.definirAtualizacaoEspecificaStripMenuItem.Click += new System.EventHandler(this.definirAtualizacaoEspecificaStripMenuItem_Click);

            // editarToolStripMenuItem
            // 
            this.editarToolStripMenuItem.Name = "editarToolStripMenuItem";
            this.editarToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.editarToolStripMenuItem.Text = "Editar";
            this.editarToolStripMenuItem.Click += new System.EventHandler(this.editarToolStripMenuItem_Click);

            // acoesCustomizadasMenuItem
            // 
            this.acoesCustomizadasMenuItem.Name = "acoesCustomizadasMenuItem";
            this.acoesCustomizadasMenuItem.Size = new System.Drawing.Size(178, 22);
            this.acoesCustomizadasMenuItem.Text = "Ações Customizadas";

            // toolacoesCustomizadas
            // 
            this.toolacoesCustomizadas.Name = "toolacoesCustomizadas";
            this.toolacoesCustomizadas.Size = new System.Drawing.Size(175, 6);

            // coletarEvidenciasStripMenuItem
            // 
            this.coletarEvidenciasStripMenuItem.Name = "coletarEvidenciasStripMenuItem";
            this.coletarEvidenciasStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.coletarEvidenciasStripMenuItem.Text = "Coletar Evidências";
            this.coletarEvidenciasStripMenuItem.Click += new System.EventHandler(this.coletarEvidenciasStripMenuItem_Click);

            this.menuOpcoes.ResumeLayout(false);
        }

        #region Designer generated code
        private System.ComponentModel.IContainer components;

        private ContextMenuStrip menuOpcoes;
        private ToolStripMenuItem atualizarToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolSeparadorDetalhamento;
        private ToolStripMenuItem detalhamentoToolStripMenuItem;
        private ToolStripMenuItem editarToolStripMenuItem;
        private ToolStripMenuItem testarComunicacaoStripMenuItem;
        private ToolStripMenuItem definirAtualizacaoEspecificaStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem acoesCustomizadasMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolacoesCustomizadas;

        private ToolStripMenuItem coletarEvidenciasStripMenuItem;

        #endregion 

        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
                components.Dispose();
            base.Dispose(disposing);
        }

        private void lblNome_Click(object sender, EventArgs e)
        {
            if(_permiteExplorar)
            {
                // The menu opens directly below the label, at the label's height from the tile's
                // top-left corner, converted to screen coordinates.
                Point local = this.PointToScreen(new Point(0, lblNome.Height));
                menuOpcoes.Show(local);
            }
        }

        private void detalhamentoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ExibirDetalhamento != null)
                ExibirDetalhamento(this, null);
        }

        private void atualizarToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Atualizar != null)
                Atualizar(new object[] { this, DataDePesquisa }, e);
        }

        private void testarComunicacaoStripMenuItem_Click(object sender, EventArgs e)
        {
            if (TestarComunicacao != null)
                TestarComunicacao(this, null);
        }

        private void definirAtualizacaoEspecificaStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.DefinirAtualizacaoEspecifica != null)
                DefinirAtualizacaoEspecifica(this, null);
        }

        public DateTime DataDePesquisa { get; set; }

        public void DefinirAcoesCustomizadas(AcaoCustomizada[] acoes)
        {
            // Clearing first means a repeated call replaces the submenu instead of appending to
            // it. A null or empty array leaves the submenu empty and disabled.
            acoesCustomizadasMenuItem.DropDownItems.Clear();
            acoesCustomizadasMenuItem.Enabled = acoes != null && acoes.Length > 0;
            if (acoesCustomizadasMenuItem.Enabled)
            {
                foreach (var acoesCustomizadas in acoes)
                {
                    var novoMenu = new ToolStripMenuItem(acoesCustomizadas.Apelido);
                    // The action is kept in Tag so that the single shared click handler can tell
                    // which item was chosen.
                    novoMenu.Tag = acoesCustomizadas;
                    novoMenu.Click += new System.EventHandler(this.novoMenu_Click);

                    acoesCustomizadasMenuItem.DropDownItems.Add(novoMenu);
                }
            }
        }

        private void novoMenu_Click(object sender, EventArgs e)
        {
            var acao = (AcaoCustomizada)((ToolStripMenuItem)sender).Tag;
            // The IP is read from the definition at click time, not when the menu is built.
            acao.Executar(this.Definicao.Ip);
        }

        private void coletarEvidenciasStripMenuItem_Click(object sender, EventArgs e)
        {
            ColetarEvidencias(_definicaoCaixa);
        }

        /// <summary>
        /// Connects to port 9899 on the checkout's IP and starts the client; the rest of the
        /// exchange happens in cliente_MensagemRecebida. A connection failure is stored in
        /// _mensagem and is not shown to the user.
        /// </summary>
        private void ColetarEvidencias(DefinicaoCaixaApresentacao caixa)
        {
            try
            {
                TcpClient tcpClient = new TcpClient(caixa.Ip, 9899);
                Cliente cliente = new Cliente(tcpClient);
                // Read timeout of 10000 ms (10 seconds).
                cliente.TimeOutLeitura = 10000;
                cliente.MensagemRecebida += new MensagemRecebidaEventHandler(cliente_MensagemRecebida);
                cliente.Desconectado += new ClienteDesconectadoEventHandler(cliente_Desconectado);
                cliente.Iniciar();
            }
            catch (Exception erro)
            {
                this._mensagem = erro.Message;
            }
        }

        void cliente_Desconectado(object sender, ClienteDesconectadoEventArgs e)
        {
            // A clean disconnect leaves _mensagem unchanged; only a closing error overwrites it.
            if (e.ErroEncerramento != null)
            {
                this._mensagem = e.ErroEncerramento.Message;
            }
        }

        /// <summary>
        /// The checkout greets with CONEXAORECEBIDA and is answered with a request for evidence for
        /// DataDePesquisa and this checkout number. For checkout 12 the request reads
        /// GERAREVIDENCIAS;&lt;date&gt;;caixa_12. A FIM reply carries a file name, and an ERRO
        /// reply means no log exists for that date.
        /// </summary>
        private void cliente_MensagemRecebida(object sender, MensagemRecebidaEventArgs e)
        {
            if (e.StringRecebida == "CONEXAORECEBIDA")
            {
                e.Cliente.Enviar(String.Format("GERAREVIDENCIAS;{0};caixa_{1}", gerarDataPadrao(this.DataDePesquisa), this._definicaoCaixa.NumeroDoCaixa));
            }

            if (e.StringRecebida.StartsWith("FIM"))
            {
                // Takes the second ';'-separated field as the file name, so a FIM reply must
                // contain at least one ';'. In the message the receiving directory ({1}) is
                // printed directly before the name ({0}).
                string texto = e.StringRecebida.Split(new char[] { ';' })[1];
                MessageBox.Show(String.Format("Comando parar gerar evidências enviado com sucesso!\nO arquivo será recebido no seguinte local:\n{1}{0}\nAtenção: Em alguns casos pode haver demora por depender da rede.", texto, ZalteVex.Definicoes.Servidor.Registro.GetInstance().DiretorioRecebimentoArquivos), "Informação!");
            }

            if (e.StringRecebida.StartsWith("ERRO"))
            {
                MessageBox.Show("Não foi possível obter LOG para a data especificada.", "Atenção!");
            }

            // Only FIM or ERRO end the session. The client replies ENCERRADO and disconnects; any
            // other message leaves the connection open.
            if (e.StringRecebida.StartsWith("ERRO") || e.StringRecebida.StartsWith("FIM"))
            {
                e.Cliente.Enviar("ENCERRADO");
                e.Cliente.Desconectar();
            }
        }

        private string gerarDataPadrao(DateTime data)
        {
            // The parts are not zero-padded, so day 5 of month 3 becomes 5/3/ followed by the
            // year.
            return String.Format("{0}/{1}/{2}", data.Day.ToString(), data.Month.ToString(), data.Year.ToString());
        }

        private void editarToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Editing does nothing unless EdicaoFinalizada has a subscriber. The event fires only
            // when Editar returns true, which happens when the dialog closes with OK.
            if (EdicaoFinalizada != null)
            {
                if (Editar())
                    EdicaoFinalizada(this, null);
            }
        }

        public AtualizadorDeDados Atualizador
        {
            get
            {
                return _atualizador;
            }
        }

        /// <summary>
        /// The grid edits _definicaoCaixa in place, so the entity is first snapshotted into a fresh
        /// copy (copy passed first) and copied back on cancel (entity passed first). Only the
        /// entity is restored this way, and the label is then refreshed from Descricao. Returns
        /// true only on OK.
        /// </summary>
        public bool Editar()
        {
            bool retorno = false;

            using (frmEditor frmEditor = new frmEditor())
            {
                PCCAIXASFATURAMENTOAUTOSERV copia = new PCCAIXASFATURAMENTOAUTOSERV();
                ExtensaoGerenteDePropriedades.BuscarSimilaridade(copia, Definicao.Entidade);

                frmEditor.Objeto = this._definicaoCaixa;

                if (frmEditor.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    retorno = true;
                }
                else
                {
                    ExtensaoGerenteDePropriedades.BuscarSimilaridade(Definicao.Entidade, copia);

                    this.lblNome.Text = _definicaoCaixa.Descricao;
                }
            }

            return retorno;
        }

        private void lblNome_MouseLeave(object sender, EventArgs e)
        {
            if(_permiteExplorar)
            {
                // Restores the label's normal look, bold black with the default cursor, after the
                // hover styling.
                lblNome.Font = new System.Drawing.Font(lblNome.Font, (System.Drawing.FontStyle.Bold));
                lblNome.ForeColor = Color.Black;
                lblNome.Cursor = Cursors.Default;
            }
        }

        private void lblNome_MouseEnter(object sender, EventArgs e)
        {
            if(_permiteExplorar)
            {
                // Bold underlined blue text with a hand cursor signals that the label opens a
                // menu; the mirror never gets this look.
                lblNome.Font = new System.Drawing.Font(lblNome.Font, (System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline));
                lblNome.ForeColor = Color.Blue;
                lblNome.Cursor = Cursors.Hand;
            }
        }
    }
}
