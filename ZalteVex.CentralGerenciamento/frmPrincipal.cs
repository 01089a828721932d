/*
 * Main management window: at construction it reads saved settings, connects the shared persistence
 * layer to the configured Oracle database, then builds one tab per branch server holding that
 * branch's open registers, and also places a mirror of each register on the monitoring tab.
 * Register and branch controls raise events that this form handles: edits are persisted, and
 * refreshes run on new threads that pull sales, Z-reduction and other tables from each register
 * and then report counts, pending items and errors back into the controls. The date picker and an
 * optional timer push the search date to every branch and can trigger a refresh of all registers.
 * On load it checks for a recall notice tied to the running version and asynchronously looks for a
 * newer installer.
 */
using ZalteVex.CentralGerenciamento.Controles;
using ZalteVex.Definicoes.Servidor;
using ZalteVex.EstruturaDeCaixas;
using ZalteVex.GerenciadorDownload;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.Utilidades;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ZalteVex.CentralGerenciamento
{
    public partial class frmPrincipal : Form
    {
        #region Variáveis de instância
        /// <summary>
        /// Settings instance used for the database connection, the file directories and the custom
        /// actions; SalvarListaDeAcoes replaces it with a fresh Registro.GetInstance() before
        /// saving.
        /// </summary>
        private Registro _registro;
        /// <summary>
        /// Register structure read from the database by MontarEstrutura; frmEncontrarVendas
        /// receives a separate, freshly loaded instance.
        /// </summary>
        private EstruturaCaixas _estruturaDeCaixas;
        /// <summary>
        /// Branch panels built by MontarEstrutura; AtualizarTodasAsFiliais and
        /// DefinirAcoesCustomizadasParaAsFiliais reach only the panels in this list.
        /// </summary>
        private List<ucFilial> _filiais = new List<ucFilial>();
        /// <summary>
        /// Custom actions parsed from settings by ResgatarAcoesSalvas; the editing dialog may
        /// replace the whole array through a ref parameter.
        /// </summary>
        private AcaoCustomizada[] _acoes;
        public class RetornoVersao
        {
           public long Versao
            {
                get;set;
            }
           public string Link
            {
                get; set;
            }

            public string VersaoOriginal
            {
                get; set;
            }
        }
        #endregion

        #region Construtor
        public frmPrincipal()
        {
            // Order matters: persistence must be defined before MontarEstrutura because
            // EstruturaCaixas reads PersistenciaDefinida.Persistencia, and _acoes must be loaded
            // before MontarEstrutura hands it to each branch.
            InitializeComponent();
            DefinirPersistencia();
            MontarEstrutura();
            // Index 0 selects the first interval, one minute, so automatic refresh always has a
            // value to parse.
            this.toolcmbTempo.SelectedIndex = 0;
            Registro reg = Registro.GetInstance();
            // Setting Checked raises CheckedChanged only if the value actually changes, which then
            // saves the same flag back to the settings.
            this.chkPendencias.Checked = reg.Faturamento.ExibirPendencias == "S" ? true : false;
        }
        #endregion

        #region Métodos de Inicialização
        /// <summary>
        /// Configura o acesso ao banco de dados
        /// </summary>
        private void DefinirPersistencia()
        {
            // Any failure, including a missing database configuration, is only shown to the user;
            // persistence then stays unset and MontarEstrutura reports its own error when it tries
            // to use it.
            try
            {
                _registro = Registro.GetInstance();
                // Custom actions are read before the database check, so they load even when the
                // connection settings are missing.
                this.ResgatarAcoesSalvas(_registro.AcoesCustomizadas);
                if (_registro.BancoDeDados == null)
                {
                    throw new Exception("Configuração de conexão com banco de dados não realizada, favor verificar em configuradorFaturamento.exe");
                }
               
                PersistenciaDefinida.Persistencia = PersistenciaOracle.NovaInstancia(String.Format(_registro.BancoDeDados.ObterStringDeConexao()));
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format("Erro ao conectar no banco de dados: {0}", e.Message), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        #endregion

        #region Botões
        /// <summary>
        /// Verifica a necessidade de exbir o botão de criação de uma nova filial
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // Edit mode is copied to the branch panel kept in each tab's Tag; the monitoring tab
            // is skipped because its Tag holds no ucFilial.
            foreach (TabPage tab in this.tbcFiliais.TabPages)
            {
                if (tab != this.tabMonitoramento)
                {
                    ucFilial filial = (ucFilial)tab.Tag;
                    filial.EmModoEdicao = this.toolbtnModoDeEdicao.Checked;
                }
            }
            this.toolAdicionarFilial.Visible = this.toolbtnModoDeEdicao.Checked;
        }
        /// <summary>
        /// Cria uma nova aba com as caracteristicas estabelecidas na filial
        /// </summary>
        private void toolAdicionarFilial_Click(object sender, EventArgs e)
        {
            ucFilial novaFilial = new ucFilial();
            // Editar decides whether the branch is kept; if it is cancelled the unused control is
            // disposed.
            if (novaFilial.Editar())
            {
                novaFilial.Dock = DockStyle.Fill;
                novaFilial.EmModoEdicao = true;
                TabPage tb = new TabPage();
                tb.Text = "Filial " + novaFilial.Definicao.CodigoFilial;
                tb.Tag = novaFilial;
                tb.Controls.Add(novaFilial);

                // This panel is not added to _filiais and subscribes to no events, so date
                // changes, automatic refresh and action updates do not reach it.
                tbcFiliais.TabPages.Add(tb);
                tbcFiliais.SelectedTab = tb;
            }
            else
            {
                novaFilial.Dispose();
            }
        }
        /// <summary>
        /// Formata o código numérico da filial com zeros à esquerda para que a ordenação respeite o valor numérico
        /// </summary>
        private string ValorDeOrdenacaoDeFilial(string codigoDaFilial)
        {
            // Pads numeric codes to four digits so string ordering follows numeric order: "7"
            // becomes "0007" and sorts before "12" ("0012"), whereas raw strings would put "12"
            // first. Non-numeric codes are returned unchanged, and codes with more than four
            // digits produce longer strings.
            decimal codigoDecimalDaFilial = new decimal(0);
            if (decimal.TryParse(codigoDaFilial, out codigoDecimalDaFilial))
            {
                return codigoDecimalDaFilial.ToString("0000");
            }
            return codigoDaFilial;
        }
        #endregion

        #region Criação da estrutura inicial
        /// <summary>
        /// Monta a estrutura de caixas definida no banco de dados
        /// </summary>
        public void MontarEstrutura()
        {
            try
            {
                _estruturaDeCaixas = new EstruturaCaixas(PersistenciaDefinida.Persistencia);
                // Pairs every register from CaixasZalteVex with the billing register of the same
                // number, keeping only pairs whose ZalteVex side has no end date. The projected
                // Ativo flag is true when the billing flag is null or "N", and it is what later
                // sets Bloqueado.
                var caixasCombinadas = _estruturaDeCaixas.CaixasZalteVex.SelectMany(caixaAuto => _estruturaDeCaixas.CaixasFaturamento, (caixaAuto, caixaFaturamento) => new { caixaAuto, caixaFaturamento })
                                .Where(c => c.caixaAuto.Numcaixa == c.caixaFaturamento.Numcaixa && c.caixaAuto.Dtfim == null)
                                .Select(c => new { c.caixaAuto, c.caixaFaturamento, c.caixaAuto.Numcaixa, c.caixaAuto.Codfilial, c.caixaFaturamento.Descricao, Ativo = (c.caixaFaturamento.Ativo ?? "N") == "N", c.caixaFaturamento.Endereco, c.caixaFaturamento.Senhavnc, c.caixaFaturamento.Nomeservicobanco, c.caixaFaturamento.Usuariobanco, c.caixaFaturamento.Senhabanco });


                // The query above is lazy, so it is evaluated again for every branch, once by
                // Count and again by the loop.
                foreach (var servidor in _estruturaDeCaixas.FiliaisServidores.OrderBy(filial=> ValorDeOrdenacaoDeFilial(filial.Codfilial)))
                {
                    var caixasFilial = caixasCombinadas.Where(cx => cx.Codfilial == servidor.Codfilial).OrderBy(cx=>cx.Numcaixa);

                    // Branches with no open register get no tab and are not added to _filiais.
                    if (caixasFilial.Count() > 0)
                    {
                        ucFilial filial = CriarNovaFilial(servidor);
                        foreach (var caixa in caixasFilial)
                        {
                            // Each register control is attached to its branch panel, while its
                            // mirror is added to the monitoring tab, so one register is shown in
                            // both places.
                            ucCaixa ctrCaixa = new ucCaixa(filial.Definicao, caixa.caixaFaturamento);

                            ctrCaixa.Definicao.NumeroDoCaixa = Convert.ToInt32(caixa.Numcaixa);
                            ctrCaixa.Definicao.Descricao = caixa.Descricao;
                            ctrCaixa.Definicao.Ip = caixa.Endereco;
                            ctrCaixa.Definicao.Bloqueado = caixa.Ativo;
                            // Empty or null connection values fall back to fixed defaults; a
                            // stored password is Base64 text decoded as UTF-8, so a value that is
                            // not valid Base64 throws and aborts the remaining structure through
                            // the outer catch.
                            ctrCaixa.Definicao.NomeServicoDoBanco = String.IsNullOrEmpty(caixa.Nomeservicobanco ?? string.Empty)  ? "XE" : caixa.Nomeservicobanco;
                            ctrCaixa.Definicao.UsuarioBanco = String.IsNullOrEmpty(caixa.Usuariobanco ?? string.Empty)  ? "CAIXA" : caixa.Usuariobanco;
                            ctrCaixa.Definicao.SenhaBanco = String.IsNullOrEmpty(caixa.Senhabanco ?? string.Empty)       ? "CAIXA" : Encoding.UTF8.GetString(Convert.FromBase64String(caixa.Senhabanco));
                            ctrCaixa.EdicaoFinalizada += new EventHandler(caixa_EdicaoFinalizada);
                            filial.AdicionarCaixa(ctrCaixa);

                            pnlPainelCaixas.Controls.Add(ctrCaixa.ObterEspelhamento());
                        }
                        filial.DefinirAcoesCustomizadas(_acoes);
                        // Only the date part is passed on, so the time of day in the picker never
                        // affects searches.
                        filial.DataDePesquisa = dtpDataPesquisa.Value.Date;
                        _filiais.Add(filial);
                    }
                }
            }
            catch(Exception e)
            {
                MessageBox.Show(string.Format("Erro ao montar estrutura de caixas: {0}\n\n{1}", e.Message, "Verifique as configurações de conexão com o banco de dados!"), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        /// <summary>
        /// Valida e persiste as alterações efetuadas em um caixa
        /// </summary>
        private void caixa_EdicaoFinalizada(object sender, EventArgs e)
        {
            ucCaixa caixaEmEdicao = (ucCaixa)sender;
            // Validators run before saving, so the entity written is the validated state of the
            // register definition.
            caixaEmEdicao.Definicao.ExecutarValidadores();
            PersistenciaDefinida.Persistencia.Persistir(TipoPersistencia.Alterar, caixaEmEdicao.Definicao.Entidade);
        }
        /// <summary>
        /// Cria o novo painel que irá gerenciar os caixas de uma filial
        /// </summary>
        private ucFilial CriarNovaFilial(Entidades.Winthor.PCSERVIDORDELOJA servidor)
        {
            ucFilial novaFilial = new ucFilial();
            // Every branch event is routed to handlers on this form; the same handlers also serve
            // frmEncontrarVendas.
            novaFilial.AtualizarCaixa += new EventHandler(filial_AtualizarCaixa);
            novaFilial.TestarComunicacaoCaixa += new EventHandler(filial_TestarComunicacaoCaixa);
            novaFilial.DefinirAtualizacaoEspecificaCaixa += new EventHandler(filial_DefinirAtualizacaoEspecificaCaixa);
            novaFilial.AtualizarMedidoresDoCaixa += new EventHandler(filial_AtualizarMedidoresDoCaixa);
            novaFilial.SincronizarTabela += filial_SincronizarTabela;
            novaFilial.EdicaoFinalizada += new EventHandler(filial_EdicaoFinalizada);
            novaFilial.EncontrarVendas += new EventHandler(filial_EncontrarVendas);
            novaFilial.DefinirDiretorios(_registro.DiretorioRecebimentoArquivos, _registro.DiretorioArquivosRejeitados);
            novaFilial.Dock = DockStyle.Fill;
            // Branches built from the database start in edit mode even though the edit-mode button
            // starts unchecked.
            novaFilial.EmModoEdicao = true;
            novaFilial.Definicao = new DefinicaoFilialApresentacao(servidor);
            TabPage tb = new TabPage();
            // The same text is used for the tab caption and for the panel's Descricao.
            novaFilial.Descricao = tb.Text = "Filial " + novaFilial.Definicao.CodigoFilial;
            tb.Tag = novaFilial;
            tb.Controls.Add(novaFilial);

            tbcFiliais.TabPages.Add(tb);
            // Selecting each new tab leaves the last created branch selected after MontarEstrutura
            // finishes.
            tbcFiliais.SelectedTab = tb;
            return novaFilial;
        }

        private void filial_SincronizarTabela(object sender, EventArgs e)
        {
            // The arguments travel in sender as an object array: [0] is the table gauge and [1]
            // the search date. The sync runs on the thread that raised the event.
            object[] param = (object[])sender;
            ucPercentualTabelas percentual = (ucPercentualTabelas)param[0];
            percentual.Detalhamento.Atualizador.SincronizarTabela(percentual.Tabela, (DateTime)param[1]);
        }
        /// <summary>
        /// Exibe formulario de pesquisa de vendas
        /// </summary>
        private void filial_EncontrarVendas(object sender, EventArgs e)
        {
            // The dialog raises the same events as a branch panel and uses the same handlers;
            // using disposes it once ShowDialog returns.
            using (frmEncontrarVendas f = new frmEncontrarVendas())
            {
                f.AtualizarCaixa += new EventHandler(filial_AtualizarCaixa);
                f.TestarComunicacaoCaixa += new EventHandler(filial_TestarComunicacaoCaixa);
                f.DefinirAtualizacaoEspecificaCaixa += new EventHandler(filial_DefinirAtualizacaoEspecificaCaixa);
                f.AtualizarMedidoresDoCaixa += new EventHandler(filial_AtualizarMedidoresDoCaixa);
                f.EdicaoFinalizada += new EventHandler(filial_EdicaoFinalizada);
                f.SincronizarTabela += filial_SincronizarTabela;

                f.DefinirFilial(((ucFilial)sender).Definicao, _registro.DiretorioRecebimentoArquivos, _registro.DiretorioArquivosRejeitados);
                // A new EstruturaCaixas is loaded from the database here rather than reusing
                // _estruturaDeCaixas.
                f.ListarCaixasParaPesquisa(new EstruturaCaixas(PersistenciaDefinida.Persistencia));
                f.ShowDialog();

            }
        }
        /// <summary>
        /// Efetua testes de acesso a rede.
        /// </summary>
        private void filial_TestarComunicacaoCaixa(object sender, EventArgs e)
        {
            ucCaixa caixaSelecionado = (ucCaixa)sender;
            frmTestarComunicacao.Testar(this, caixaSelecionado.Definicao, _registro);
        }
        /// <summary>
        /// Define apenas qual a entidade deve ser atualizada
        /// </summary>
        private void filial_DefinirAtualizacaoEspecificaCaixa(object sender, EventArgs e)
        {
            ucCaixa caixaSelecionado = (ucCaixa)sender;
            frmDefinirAtualizacaoEspecifica.Definir(this, caixaSelecionado.Definicao, _registro);
        }
        /// <summary>
        /// Persiste as alterações efetuadas na filial
        /// </summary>
        void filial_EdicaoFinalizada(object sender, EventArgs e)
        {
            ucFilial filialEmEdicao = (ucFilial)sender;
            PersistenciaDefinida.Persistencia.Persistir(TipoPersistencia.Alterar, filialEmEdicao.Definicao.Entidade);
        }
        /// <summary>
        /// Inicia o detalhamento dos caixas de uma filial
        /// </summary>
        private void filial_AtualizarMedidoresDoCaixa(object sender, EventArgs e)
        {
            // sender is an object array: [0] is the ucDetalhamentoCaixa and [1] the search date.
            // The thread is a foreground thread, so the process stays alive until it ends.
            ParameterizedThreadStart processo = new ParameterizedThreadStart(ExibirDetalhamentoCaixa);
            new Thread(processo).Start(sender);
        }
        /// <summary>
        /// Atualiza o detalhamento dos caixas de uma filial
        /// </summary>
        private void ExibirDetalhamentoCaixa(object obj)
        {
            try
            {

               
            object[] parametros = (object[])obj;
            var definicao = (ucDetalhamentoCaixa)(parametros[0]);
            // Controls are created before the EmAtualizacao check, so they exist even when a
            // refresh is already running and this one is skipped.
            definicao.CriarControles();
            if (!definicao.EmAtualizacao)
            {
                definicao.IniciarAtualizacao();
                bool sucesso = true;
                // sucesso starts true and is cleared by the unreachable-register branch or by an
                // exception; finally always reports it through FinalizarAtualizacao.
                try
                {
                    string motivo = string.Empty;
                    // If the register is unreachable, motivo holds the reason, and every gauge
                    // shows the no-connection text with that reason as a warning.
                    if (definicao.Atualizador.CaixaRespondeNaRede(out motivo))
                    {
                        definicao.Atualizador.AtualizarTabelas((DateTime)parametros[1]);

                        definicao.Caixa.ExibirPercentual();

                        definicao.Caixa.AtualizarEstadoReducao();
                        definicao.Atualizador.ValidarPdvAberto();
                    }
                    else
                    {
                        sucesso = false;
                        string msg = "O detalhamento do caixa não pôde ser executado.\n\nMotivo:\n" + motivo;
                        foreach (ucPercentualTabelas tabela in definicao.Medidores.Values)
                        {
                            tabela.TextoDaBarraDeProgresso = "   Sem\nConexão";
                            tabela.DefinirMensagem(ToolTipIcon.Warning, msg);
                        }
                    }
                }
                catch (Exception ex)
                {
                    sucesso = false;
                    // Any failure while updating marks every gauge with the error text and the
                    // exception message instead of leaving it unchanged.
                    foreach (ucPercentualTabelas tabela in definicao.Medidores.Values)
                    {
                        tabela.TextoDaBarraDeProgresso = "  Erro de\nAtualizacao";
                        tabela.DefinirMensagem(ToolTipIcon.Error, ex.Message);
                    }
                }
                finally
                {
                    definicao.FinalizarAtualizacao(sucesso);
                }
            }
            }
            catch(Exception e)
            {
                // Catches failures from the cast or from CriarControles outside the inner handler
                // and shows the message with the stack trace.
                MessageBox.Show(e.Message + "\n" + e.StackTrace, "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
            }
        }
        /// <summary>
        /// Inicia em uma nova Thread a atualização de um determinado caixa
        /// </summary>
        private void filial_AtualizarCaixa(object sender, EventArgs e)
        {
            // sender is an object array: [0] is the register definition and [1] the search date,
            // which is read with Convert.ToDateTime.
            ParameterizedThreadStart processo = new ParameterizedThreadStart(AtualizarCaixa);
            new Thread(processo).Start(sender);
        }
        /// <summary>
        /// Atualiza um determinado caixa
        /// </summary>
        private void AtualizarCaixa(object obj)
        {
            object[] parametros = (object[])obj;
            DefinicaoCaixaApresentacao definicao = (DefinicaoCaixaApresentacao)parametros[0];
            DateTime pesquisaDeDataEntrada = Convert.ToDateTime(parametros[1]);
            // A register that is already updating is skipped, so repeated triggers for the same
            // register do not overlap.
            if (!definicao.EmAtualizacao)
            {
                try
                {
                    definicao.EmAtualizacao = true;
                    string motivo = string.Empty;
                    definicao.IniciarAtualizacao();
                    // Waits ten seconds after the update is marked as started before checking the
                    // network.
                    Thread.Sleep(10000);
                    if (definicao.Apresentacao.Atualizador.CaixaRespondeNaRede(out motivo))
                    {
                        // Tables are pulled in this fixed order; the counts read afterwards
                        // reflect the state after every pull.
                        definicao.Apresentacao.Atualizador.AtualizarVendas(pesquisaDeDataEntrada);
                        definicao.Apresentacao.Atualizador.AtualizarReducao(pesquisaDeDataEntrada);
                        definicao.Apresentacao.Atualizador.AtualizarCancelamento(pesquisaDeDataEntrada);
                        definicao.Apresentacao.Atualizador.AtualizarInutilizacaoNFCE(pesquisaDeDataEntrada);
                        definicao.Apresentacao.Atualizador.AtualizarRecarga(pesquisaDeDataEntrada);  
                        definicao.Apresentacao.Atualizador.AtualizarGiftCard(pesquisaDeDataEntrada);                    
                        definicao.Apresentacao.Atualizador.AtualizarOrcamento(pesquisaDeDataEntrada);                        
                        definicao.Apresentacao.Atualizador.AtualizarSangria(pesquisaDeDataEntrada);
                        definicao.Apresentacao.Atualizador.AtualizarComplementoNFCE(pesquisaDeDataEntrada);
                        InformacoesDeTabela<Entidades.Caixa.PCCUPOMFISCALZ> reducao =  definicao.Apresentacao.Atualizador.ObterInformacoesDeTabela<Entidades.Caixa.PCCUPOMFISCALZ>();

                        // The server flag is set when the local copy of the Z-reduction table has
                        // rows, and the register flag when the remote side has rows;
                        // AtualizarEstadoReducao then shows the state, matching the red, yellow
                        // and green legend of the main window.
                        definicao.ReducaoNoServidor = reducao.QuantidadeLocal > 0;
                        definicao.ReducaoNoCaixa = reducao.QuantidadeRemota > 0;
                        definicao.AtualizarEstadoReducao();
                        InformacoesDeTabela<Entidades.Caixa.PCPEDCCANCECF> cancelamento = definicao.Apresentacao.Atualizador.ObterInformacoesDeTabela<Entidades.Caixa.PCPEDCCANCECF>();
                        InformacoesDeTabela<Entidades.Caixa.PCINUTILIZACAONFCE> inutilizacao = definicao.Apresentacao.Atualizador.ObterInformacoesDeTabela<Entidades.Caixa.PCINUTILIZACAONFCE>();
                        InformacoesDeTabela<Entidades.Caixa.PCRECARGACEL> recarga = definicao.Apresentacao.Atualizador.ObterInformacoesDeTabela<Entidades.Caixa.PCRECARGACEL>();
                        InformacoesDeTabela<Entidades.Caixa.PCVENDAGIFTCARDECF> giftCard = definicao.Apresentacao.Atualizador.ObterInformacoesDeTabela<Entidades.Caixa.PCVENDAGIFTCARDECF>();
                        InformacoesDeTabela<Entidades.Winthor.PCORCAVENDAC> orcamento = definicao.Apresentacao.Atualizador.ObterInformacoesDeTabela<Entidades.Winthor.PCORCAVENDAC>();
                        InformacoesDeTabela<Entidades.Caixa.PCVALECXECF> sangria = definicao.Apresentacao.Atualizador.ObterInformacoesDeTabela<Entidades.Caixa.PCVALECXECF>();
                        InformacoesDeTabela<Entidades.Caixa.PCCOMPLEMENTONFCE> complementoNFCE = definicao.Apresentacao.Atualizador.ObterInformacoesDeTabela<Entidades.Caixa.PCCOMPLEMENTONFCE>();

                        // With the checkbox on, a register is pending when any listed table has
                        // fewer local than remote rows; for example 3 local and 5 remote top-ups
                        // mark it pending. With the checkbox off it is always cleared.
                        if (chkPendencias.Checked )
                            definicao.Pendencias = recarga.QuantidadeLocal < recarga.QuantidadeRemota
                                || giftCard.QuantidadeLocal < giftCard.QuantidadeRemota
                                || orcamento.QuantidadeLocal < orcamento.QuantidadeRemota
                                || sangria.QuantidadeLocal < sangria.QuantidadeRemota
                                || inutilizacao.QuantidadeLocal < inutilizacao.QuantidadeRemota
                                 || cancelamento.QuantidadeLocal < cancelamento.QuantidadeRemota
                                 || complementoNFCE.QuantidadeLocal < complementoNFCE.QuantidadeRemota;
                        else
                            definicao.Pendencias = false; 

                        definicao.ExibirPercentual();
                        definicao.ValidaPdv = definicao.Apresentacao.Atualizador.ValidarPdvAberto();
                        definicao.VersaoRotina = definicao.Apresentacao.Atualizador.VersaoRotina();
                    }
                    else
                    {
                        // Without network access only the message and the progress text change;
                        // the reduction flags and counts keep their previous values.
                        string msg = "A atualização do caixa não pôde ser executada.\n\nMotivo:\n" + motivo;
                        definicao.Apresentacao.TextoDaBarraDeProgresso = "   Sem\nConexão";
                        definicao.Apresentacao.DefinirMensagem(ToolTipIcon.Warning, msg);
                    }
                }
                catch (Exception ex)
                {
                    // FinalizarAtualizacao is called here only on an exception; the success path
                    // ends with ExibirPercentual.
                    definicao.FinalizarAtualizacao(ex);
                }
                finally
                {
                    // Clearing the flag in finally lets the next trigger run even after a failure.
                    definicao.EmAtualizacao = false;
                }
            }
        }
        /// <summary>
        /// Atualiza as informações de todos os caixas de todas as filiais de acordo com a data estabelecida
        /// </summary>
        private void dtpDataPesquisa_ValueChanged(object sender, EventArgs e)
        {
            // Passing false only pushes the new date to the branches; no register is refreshed
            // until a manual or timed update.
            this.AtualizarTodasAsFiliais(false);
        }

        private void AtualizarTodasAsFiliais(bool atualizarCaixas)
        {
            foreach (var filial in _filiais)
            {
                // The date is set before the refresh, so the refresh uses the newly chosen day.
                filial.DataDePesquisa = dtpDataPesquisa.Value.Date;
                // Branch updates run on the UI thread; each register update then starts its own
                // thread through filial_AtualizarCaixa.
                if(atualizarCaixas)
                    filial.AtualizarTodosOsCaixas();
            }
        }
        /// <summary>
        /// Cria um temporizador para atualizar os caixas de forma automática
        /// </summary>
        private void toolbtnPesquisaAutomatica_Click(object sender, EventArgs e)
        {
            // CheckOnClick has already toggled the button, so Checked holds the new state.
            if (toolbtnPesquisaAutomatica.Checked)
            {
                // The combo is a drop-down list starting at index 0, so it normally has text;
                // otherwise the button is unchecked again.
                if (!string.IsNullOrEmpty(this.toolcmbTempo.Text))
                {
                    //Defino o tempo de acordo com a combobox
                    this.tmrAtualizacaoAutomatica.Interval = int.Parse(this.toolcmbTempo.Text) * 60000;
                    //Iniciando a contagem deste tempo, e desativei a combobox  
                    this.tmrAtualizacaoAutomatica.Enabled = true;
                    // Disabling the combo keeps the running interval in step with the visible
                    // choice; for example "5" gives 300000 ms.
                    this.toolcmbTempo.Enabled = false;
                    this.toolbtnPesquisaAutomatica.Text = "Desativar";
                    // Repainting first lets the button show its new text before the first full
                    // refresh runs.
                    this.Refresh();
                    this.AtualizarTodasAsFiliais(true);
                }
                else
                {
                    toolbtnPesquisaAutomatica.Checked = false;
                }
            }
            else
            {
                //Se o usuario escolheu cancelar, o cronometro deve ser desativado o mais rapido possivel pois pode haver uma atualização prestes a começar
                tmrAtualizacaoAutomatica.Enabled = false;
                // The interval is reset when the timer stops; it is set again from the combo on
                // the next activation.
                tmrAtualizacaoAutomatica.Interval = 1;
                toolcmbTempo.Enabled = true;
                toolbtnPesquisaAutomatica.Text = "Ativar";
            }

        }
        /// <summary>
        /// Dispara a sincronização automatica dos caixas
        /// </summary>
        private void tmrAtualizacaoAutomatica_Tick(object sender, EventArgs e)
        {
            // Each tick refreshes every register of every listed branch for the currently picked
            // date.
            this.AtualizarTodasAsFiliais(true);
        }
        /// <summary>
        /// Edição de botões de ação customizada
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // The dialog receives _acoes by reference and may replace the array; saving and
            // pushing to branches then use the new array.
            frmAcoesCustomizadas.EditarAcoesCustomizadas(ref _acoes);
            this.SalvarListaDeAcoes();
            this.DefinirAcoesCustomizadasParaAsFiliais();
        }
        /// <summary>
        /// Percorre a lista de ações customizadas e adiciona os elementos dinamicamente ao frame utilizado para efetuar os testes
        /// </summary>
        private void DefinirAcoesCustomizadasParaAsFiliais()
        {
            foreach (var filial in _filiais)
            {
                filial.DefinirAcoesCustomizadas(_acoes);
            }
        }
        /// <summary>
        /// Salva a lista de ações customizadas no registro de configurações
        /// </summary>
        private void SalvarListaDeAcoes()
        {
            // The previous value is kept to compare with, so settings are written only if the
            // serialized list changed.
            var acoesAnteriores = _registro.AcoesCustomizadas;
            this._registro = Registro.GetInstance();
            StringBuilder acoes = new StringBuilder();
            // Actions are joined with ';', so two actions A and B are stored as "A;B";
            // ResgatarAcoesSalvas splits on the same character.
            foreach (AcaoCustomizada item in _acoes)
            {
                if (acoes.Length > 0)
                {
                    acoes.Append(String.Format(";{0}", item.ToString()));
                }
                else
                {
                    acoes.Append(item.ToString());
                }
            }
            _registro.AcoesCustomizadas = acoes.ToString();
            if (acoesAnteriores != _registro.AcoesCustomizadas)
                _registro.SalvarConfiguracoes();
        }
        /// <summary>
        /// Lista de ações para a criação dos botões customizados
        /// </summary>
        private void ResgatarAcoesSalvas(string valores)
        {
            // A null or empty value yields an empty array, never null. Every piece between
            // separators is parsed, so a ';' inside an action's text would split it.
            List<AcaoCustomizada> acoes = new List<AcaoCustomizada>();
            if (!String.IsNullOrEmpty(valores))
            {
                foreach (string item in valores.Split(';'))
                {
                    acoes.Add(AcaoCustomizada.DeString(item));
                }
            }
            // Branches created later receive this array in MontarEstrutura.
            _acoes = acoes.ToArray();
        }
        #endregion

        private void btnSincronizar_Click(object sender, EventArgs e)
        {
            // The dialog gets only the date part of the picker.
            var janela = new frmSincronizarCaixas(dtpDataPesquisa.Value.Date);
            janela.ShowDialog();
        }

        private void dtpDataPesquisa_MouseEnter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs on the interval set in the designer (360000 ms, six minutes).
        /// </summary>
        private void tmrLimpaDiretorio_Tick(object sender, EventArgs e)
        {
            try
            {
                var diretorioExecucao = new DirectoryInfo(_registro.DiretorioArquivosRejeitados);

                // Selects files created on a day at least three days before today, at most 100 per
                // tick, so a large backlog is cleared over several ticks.
                var arquivos = diretorioExecucao.GetFiles()
                   .Where(x => x.CreationTime.Date <= DateTime.Today.AddDays(-3))
                   .Select(x => x.Name)
                   .Take(100)
                   .ToList();
                // Errors from listing or deleting are ignored; the next tick tries again.
                foreach (var arquivo in arquivos)
                {
                    File.Delete(Path.Combine(_registro.DiretorioArquivosRejeitados, arquivo));
                }
            }
            catch
            {
            }
        }

        private void frmPrincipal_Load(object sender, EventArgs e)
        {
            // The recall check runs first and can close the form before the title and the version
            // lookup are set.
            this.ValidarRecall();
            this.Text = $"Gerenciamento - {VersaoFaturamento.VersaoAtual}";
            ValidarUltimaVersao();
        }

        private void ValidarUltimaVersao()
        {
            this.ObterUltimaVersao();
        }

        private void ObterUltimaVersao()
        {
                this.ObterLinkParaDownload();
        }

        private void ObterLinkParaDownload()
        {

            // The download is asynchronous, so the form opens without waiting; the completed event
            // is raised back on the UI thread, which lets the callback update the label.
            WebClient client = new WebClient();
            client.DownloadStringCompleted += DownloadStringCallback;
            client.DownloadStringAsync(new Uri("http://servicos.instaladores.example/zaltevex/instaladores/ServidorFaturamento_/"));
        }

        private void DownloadStringCallback(object sender, DownloadStringCompletedEventArgs e)
        {
            // A cancelled or failed download leaves the label unchanged.
            if (!e.Cancelled && e.Error == null)
            {
                List<LinkHREF> links = new List<LinkHREF>();
                MapeadorLinksURL mp = new MapeadorLinksURL();
                // Links are parsed from the listing page; only names containing the installer
                // marker are compared.
                links = mp.Mapear(e.Result,"http://servicos.instaladores.example/zaltevex/instaladores/ServidorFaturamento_/");
                foreach (var link in links)
                {
                    if(link.Nome.Contains("INSTALADORSERVIDORFATURAMENTO"))
                    {
                        // The version is the text before the first '_' of the file name, split on
                        // '.'; a version of three parts reads as if its fourth were 0.
                        var nome = link.Nome.Split('_')[0];
                       var partesDoInstalador = nome.Split('.');
                        if (partesDoInstalador.Length >= 3)
                        {
                            try
                            {
                                long primeiraParteDoInstalador = Convert.ToInt64(partesDoInstalador[0]);
                                // Each part is padded to three digits and concatenated into one
                                // number, so "2.1.15" becomes 002001015000 and compares as
                                // 2001015000. The ordering holds only while every part stays at or
                                // below 999.
                                var versaoDoInstaladorFormatada = primeiraParteDoInstalador.ToString().PadLeft(3, '0') + Convert.ToInt64(partesDoInstalador[1]).ToString().PadLeft(3, '0') +
                                    Convert.ToInt64(partesDoInstalador[2]).ToString().PadLeft(3, '0') + Convert.ToInt64(partesDoInstalador.Length > 3 ? partesDoInstalador[3] : "0").ToString().PadLeft(3, '0');
                                // The running version is expected to have at least four parts;
                                // fewer parts throw inside the try and that link is skipped.
                                var partesDaVersaoAtual = VersaoFaturamento.VersaoAtual.Split('.');


                                {

                                    long primeiraParteDaVersaoAtual = Convert.ToInt64(partesDaVersaoAtual[0]);
                                    var versaoAtualFormatada = primeiraParteDaVersaoAtual.ToString().PadLeft(3, '0') + Convert.ToInt64(partesDaVersaoAtual[1]).ToString().PadLeft(3, '0') +
                                        Convert.ToInt64(partesDaVersaoAtual[2]).ToString().PadLeft(3, '0') + Convert.ToInt64(partesDaVersaoAtual[3]).ToString().PadLeft(3, '0');
                                    long versaoAtual = Convert.ToInt64(versaoAtualFormatada);
                                    long versaoDoInstalador = Convert.ToInt64(versaoDoInstaladorFormatada);
                                    if (versaoAtual < versaoDoInstalador)
                                    {
                                        // The link starts at character 25, right after the "Nova
                                        // versão disponivel : " prefix, so the clickable span
                                        // covers the version text; LinkData holds the download
                                        // address.
                                        this.lblUltimaVersao.Links.Add(25, 19, link.LinkDownload);

                                        // Each matching link rewrites the label, so the last
                                        // matching installer in the listing decides what is shown.
                                        this.lblUltimaVersao.Text = $"Nova versão disponivel : {link.Nome.Split('_')[0]}";
                                    }
                                    else
                                    {
                                        this.lblUltimaVersao.Text = "";
                                    }
                                }
                            }
                            catch
                            { 
                            }
                        }
                    }
                }
            }
        }

        private void ValidarRecall()
        {
            // Without database settings persistence was never defined, so the check is skipped.
            if (_registro.BancoDeDados == null)
            {
                return;
            }

            var acessoBanco = PersistenciaDefinida.Persistencia;

            // Looks up the notification for this routine code whose error version equals the
            // running version.
            var recall = acessoBanco.CarregarLista(new Entidades.Winthor.PCNOTIFICACOES(), p => p.Codigorotina == 2099 && p.Versaoerro == VersaoFaturamento.VersaoAtual).FirstOrDefault();

            if (recall != null && recall != null)
            {
                // "N" only informs the user; any other value starts the countdown to blocking the
                // routine.
                if (recall.Bloqueiaaberturarotina == "N")
                {
                    MessageBox.Show("Existe uma atualização importante para o Faturamento Autosserviço, por gentileza efetue a atualização ou contacte a equipe de TI.", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    if (!recall.Datahoraprimeiraexecucao.HasValue)
                    {
                        // The first run date is saved once, on the first start that finds the
                        // notice, and the countdown is measured from it.
                        recall.Datahoraprimeiraexecucao = DateTime.Now;
                        PersistenciaDefinida.Persistencia.Persistir(TipoPersistencia.Alterar, recall);
                    }

                    // The result is the number of whole days elapsed since the first run, not days
                    // remaining.
                    var diasRestantes = (decimal)(DateTime.Now.Date - recall.Datahoraprimeiraexecucao.GetValueOrDefault(DateTime.Now)).Days;

                    if (diasRestantes < recall.Bloquearexecucaoemdias)
                    {
                        // Example: first run two days ago and a limit of five days gives a warning
                        // of 3 remaining days; choosing No closes the window.
                        var resultado = MessageBox.Show($"Caso opte por não atualizar a rotina agora, dentro de {recall.Bloquearexecucaoemdias - diasRestantes} dia(s) não será possível utilizá-la.{Environment.NewLine}Deseja continuar com a utilização da rotina?", "Atualização Necessária", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                        if (resultado == DialogResult.No)
                        {
                            Close();
                        }
                    }
                    else
                    {
                        // Once elapsed days reach the limit the form always closes after the
                        // message.
                        MessageBox.Show($"É necessário atualizar o Faturamento Autosserviço para versão {recall.Versaosolucao} ou superior para utiliza-lo, por gentileza efetue a atualização ou contacte a equipe de TI.", "Atualização Necessária", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        Close();
                    }
                }
            }
        }

        private void chkPendencias_CheckedChanged(object sender, EventArgs e)
        {
            Registro reg = Registro.GetInstance();
            // The choice is stored as "S" or "N" and applies from the next register update onward;
            // flags already shown are not recomputed.
            reg.Faturamento.ExibirPendencias = this.chkPendencias.Checked ? "S" : "N";
            reg.SalvarConfiguracoes();
        }

        private void lblUltimaVersao_LinkClicked_1(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Uri destino;
            // The link data is resolved against the installer listing address, and only http or
            // https targets are opened in the default handler.
            if (Uri.TryCreate(new Uri("http://servicos.instaladores.example/zaltevex/instaladores/ServidorFaturamento_/"), e.Link.LinkData.ToString(), out destino)
                && (destino.Scheme == Uri.UriSchemeHttp || destino.Scheme == Uri.UriSchemeHttps))
            {
                System.Diagnostics.Process.Start(destino.AbsoluteUri);
            }
        }
    }
}
