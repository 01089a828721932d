/*
 * Binds a register definition to its ucCaixa control, so that the definition's state appears on
 * screen as block status, description, reduction lights and received-sales percentage. The
 * constructor builds an editable property list and subscribes to PropertyChanged. Changes to
 * Bloqueado, Descricao and NumeroDoCaixa are then pushed into the control. The display methods
 * follow caixa.Espelhamento and apply the same state to each mirrored control down the chain.
 * ExecutarValidadores reapplies the block state and description without waiting for change events.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ZalteVex.CentralGerenciamento.Controles.Editor;
using ZalteVex.Comunicacao;
using ZalteVex.EstruturaDeCaixas;
using ZalteVex.Entidades;
using ZalteVex.Entidades.Winthor;

namespace ZalteVex.CentralGerenciamento.Controles
{
    public class DefinicaoCaixaApresentacao : DefinicaoCaixa, IClasseParaEdicao
    {

        #region Variaveis locais
        /// <summary>
        /// The control this definition draws into; the property getters and setters below read and
        /// write its subcontrols.
        /// </summary>
        private ucCaixa _caixa;

        /// <summary>
        /// Built once in the constructor and never changed afterwards in this class.
        /// </summary>
        private ListaDePropriedades _propriedadesPublicas;
        #endregion

        /// <summary>
        /// These toggles tolerate a missing subcontrol: the setter does nothing and the getter
        /// reports false, or an empty string for the version.
        /// </summary>
        public bool CancelamentosPendentes
        {
            set
            {
                if(_caixa.uCancelamentos1 != null)
                    _caixa.uCancelamentos1.Exibir = value;
            }
            get
            {
                if (_caixa.uCancelamentos1 == null) return false;
                return _caixa.uCancelamentos1.Exibir;
            }
        }
        public bool Pendencias
        {
            set
            {
                if (_caixa.ucPendencia != null)
                    _caixa.ucPendencia.Exibir = value;
            }
            get
            {
                if (_caixa.ucPendencia == null) return false;
                return _caixa.ucPendencia.Exibir;
            }
        }

        public string VersaoRotina
        {
            set
            {
                if(_caixa.ucVersaoRotina != null)
                    _caixa.ucVersaoRotina.Versao = value;
            }
            get {
                if(_caixa.ucVersaoRotina == null)
                    return "";
                // Returns the subcontrol's ToString rather than the Versao value that was set, so
                // the two need not match.
                return _caixa.ucVersaoRotina.ToString(); }
            
        }
        public bool ValidaPdv
        {
            set
            {
                if(_caixa.ucValidaPdv != null)
                    _caixa.ucValidaPdv.Exibir = value;
            }
            get { return _caixa.ucValidaPdv == null ? false : _caixa.ucValidaPdv.Exibir; }
           

        }
        public ucCaixa Apresentacao
        {
            get { return _caixa; }
        }
        public DefinicaoCaixaApresentacao(ucCaixa caixa, DefinicaoFilial filial, PCCAIXASFATURAMENTOAUTOSERV definicao)
            : base(filial, definicao)
        {
            _propriedadesPublicas = new ListaDePropriedades();
            _propriedadesPublicas.Add(new Propriedade("NumeroDoCaixa", "01 - Informações do Caixa"));
            _propriedadesPublicas.Add(new Propriedade("Descricao", "01 - Informações do Caixa"));
            _propriedadesPublicas.Add(new Propriedade("Ip", "01 - Informações do Caixa"));
            _propriedadesPublicas.Add(new Propriedade("Bloqueado", "01 - Informações do Caixa"));
            _propriedadesPublicas.Add(new Propriedade("NomeServicoDoBanco", "02 - Banco de dados"));
            _propriedadesPublicas.Add(new Propriedade("UsuarioBanco", "02 - Banco de dados"));
            _propriedadesPublicas.Add(new Propriedade("SenhaBanco", "02 - Banco de dados"));
            // The handler is attached only after the base constructor has run, so changes made
            // during base construction reach no handler here.
            _caixa = caixa;

            PropertyChanged += DefinicaoCaixaApresentacao_PropertyChanged;
            // Starts with the pending-cancellations indicator hidden. The setter dereferences
            // _caixa, so this line must come after the assignment above or it throws
            // NullReferenceException.
            CancelamentosPendentes = false;
        }

        void DefinicaoCaixaApresentacao_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Bloqueado")
            {
                TratarBloqueio();
            }
            if (e.PropertyName == "Descricao")
            {
                _caixa.DefinirDescricao(Descricao);
            }

            // A default description is filled in only while none exists, e.g. register number 7
            // gives "CAIXA 0007". The assignment goes through the Descricao property.
            if (e.PropertyName == "NumeroDoCaixa" && string.IsNullOrEmpty(Descricao))
            {
                Descricao = "CAIXA " + NumeroDoCaixa.ToString("0000");
            }
        }
        public void ExecutarValidadores()
        {
            TratarBloqueio();
            // The control receives the current description before the default is filled in, so an
            // empty description is passed first when none is set.
            _caixa.DefinirDescricao(Descricao);
            if (string.IsNullOrEmpty(Descricao))
            {
                Descricao = "CAIXA " + NumeroDoCaixa.ToString("0000");
            }
        }
        public void TratarBloqueio()
        {
            TratarBloqueio(_caixa);
        }
        delegate void MetodoAtualizarEstadoReducao(ucCaixa caixa);
        /// <summary>
        /// Block handling applies only to a control that has a mirror. A control without
        /// Espelhamento is just given its non-alert look, and recursion stops at the first such
        /// control. A blocked register remains visible only when the branch sets
        /// ExibirCaixasBloqueados.
        /// </summary>
        private void TratarBloqueio(ucCaixa caixa)
        {
            if (caixa.Espelhamento != null)
            {
                caixa.DefinirMensagem(ToolTipIcon.None, string.Empty);
                //bloqueado 
                if (Bloqueado)
                {
                    caixa.DefinirValoresProgressBar(0, "Bloqueado", true);
                    // AtualizarEstadoReducao walks the mirror chain on its own, separately from
                    // the recursive TratarBloqueio call below.
                    AtualizarEstadoReducao(caixa);
                }
                else
                {
                    caixa.DefinirValoresProgressBar(0, "...", true);
                }
                TratarBloqueio(caixa.Espelhamento);

                caixa.Visible = !Bloqueado || Filial.ExibirCaixasBloqueados;
            }
            else
            {
               caixa.AlterarEstadoVisual(false);
            }            
        }
        public void AtualizarEstadoReducao()
        {
            AtualizarEstadoReducao(_caixa);
        }
        public void AtualizarEstadoContingencia()
        {
            AtualizarEstadoContingencia(_caixa);
        }
        delegate void MetodoAtualizarEstadoContingencia(ucCaixa caixa);
        private void AtualizarEstadoContingencia(ucCaixa caixa)
        {
            if (caixa.Espelhamento != null)
            {
                AtualizarEstadoContingencia(caixa.Espelhamento);
            }
        }
        private void AtualizarEstadoReducao(ucCaixa caixa)
        {
            if (ReducaoNoCaixa)
            {
                caixa.ucReducao1.Exibir = true;
            }
            caixa.ucReducao1.VermelhoAtivo = !Bloqueado && Apresentacao.Tabela.QuantidadeRemota > 0 && !ReducaoNoCaixa && !ReducaoNoServidor;
            caixa.ucReducao1.AmareloAtivo = !Bloqueado && ReducaoNoCaixa;
            caixa.ucReducao1.VerdeAtivo = !Bloqueado && ReducaoNoServidor;

            if (caixa.Espelhamento != null)
            {
                AtualizarEstadoReducao(caixa.Espelhamento);
            }
        }

        public bool ReducaoNoCaixa
        {
            get { return _caixa.ucReducao1.AmareloAtivo; }
            // While blocked, the setter forces false, so neither light can be switched on through
            // these properties.
            set { _caixa.ucReducao1.AmareloAtivo = Bloqueado ? false : value; }
        }

        public bool ReducaoNoServidor
        {
            get { return _caixa.ucReducao1.VerdeAtivo; }
            set { _caixa.ucReducao1.VerdeAtivo = Bloqueado ? false : value; }
        }
        public void ExibirPercentual()
        {
            ExibirPercentual(_caixa);
        }


        /// <summary>
        /// Picks one of three displays. A blocked register goes to TratarBloqueio. With remote
        /// sales it shows the percentage bar and a tooltip such as "Recebido(s) 40 de 50".
        /// Otherwise it shows "Sem Vendas". Counts always come from the primary control's table,
        /// even when drawing a mirror.
        /// </summary>
        public void ExibirPercentual(ucCaixa caixa)
        {
            if (Bloqueado)
            {
                TratarBloqueio(caixa);
            }
            else if (Apresentacao.Tabela.QuantidadeRemota > 0)
            {
                caixa.DefinirValoresProgressBar(0, string.Empty, false);
                caixa.DefinirPercentual();
                caixa.DefinirMensagem(ToolTipIcon.Info, string.Format("Recebido(s) {0} de {1}", Apresentacao.Tabela.QuantidadeLocal, Apresentacao.Tabela.QuantidadeRemota));
            }
            else
            {               
                caixa.DefinirValoresProgressBar(0, "  Sem\nVendas", true);
                caixa.DefinirMensagem(ToolTipIcon.Info, string.Empty);
            }

            if (caixa.Espelhamento != null)
            {
                ExibirPercentual(caixa.Espelhamento);
            }
            else
            {
                if (caixa.Tabela.QuantidadeRemota > 0)
                {
                    // Only the last control in the chain gets the alert look, based on its own
                    // table, e.g. 85 received against a branch minimum of 90 turns it on.
                    caixa.AlterarEstadoVisual( (caixa.Tabela.PercentualRecebido < caixa.Definicao.Filial.MenorPercentualPermitido));
                }
            }
        }

        private void VerificarInformacaoDaTabela(AtualizadorDeDados atualizador, InformacoesDeTabela informacoesDeTabela, DateTime data)
        {
            if (informacoesDeTabela.QuantidadeRemota > 0 && informacoesDeTabela.PercentualRecebido != 100)
            {
                try
                {
                    atualizador.SincronizarTabela(informacoesDeTabela, data);
                }
                catch
                {
                }
            }
        }

        public int PercentualVendaRecebida
        {
            // Read from the primary control's table, so mirrors share one value.
            get { return Apresentacao.Tabela.PercentualRecebido ; }
        }


        #region Implementações da interface IPublicProperty

        public ListaDePropriedades PropriedadesPublicas
        {
            get { return _propriedadesPublicas; }
        }

        /// <summary>
        /// Ocorre quando a lista de propriedade tem algum item modificado. A remoção ou inclusão de propriedades disparam este evento
        /// </summary>
        public event System.EventHandler ListaDePropriedadesModificada;




        #endregion

        #region Eventos disponiveis


        public void IniciarAtualizacao()
        {
            // Puts the bar into text mode with an updating caption.
            _caixa.DefinirValoresProgressBar(0, "Atualizando...", true);
        }

        internal void FinalizarAtualizacao(Exception erro)
        {
            // Always shows the error state. erro must not be null, because its Message becomes the
            // tooltip.
            _caixa.DefinirValoresProgressBar(0, "  Erro de\nAtualizacao", true);
            _caixa.DefinirMensagem(ToolTipIcon.Error, erro.Message);
        }
        #endregion

        public bool EmAtualizacao { get; set; }
    }
}
