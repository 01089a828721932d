/*
 * Exposes a branch definition to the property editor and keeps the list of editable properties in
 * step with the branch's settings. The constructor publishes three fixed properties and reads the
 * critical percentage, then listens to PropertyChanged. Changing Tipo adds or removes the
 * connection fields, and toggling ExibirCaixasNoMonitoramento adds or removes
 * MenorPercentualPermitido. Each rule raises ListaDePropriedadesModificada so subscribers can
 * rebuild their view. ExecutarValidacoes runs both rules at once.
 */
using System;
using System.ComponentModel;
using ZalteVex.CentralGerenciamento.Controles.Editor;
using ZalteVex.Comunicacao;
using ZalteVex.EstruturaDeCaixas;
using ZalteVex.Entidades.Winthor;
using System.Collections.Generic;

namespace ZalteVex.CentralGerenciamento.Controles
{
    public class DefinicaoFilialApresentacao : DefinicaoFilial, IClasseParaEdicao
    {
        private ListaDePropriedades _publicProperties;
        public DefinicaoFilialApresentacao(PCSERVIDORDELOJA loja)
            : base(loja)
        {
            _publicProperties = new ListaDePropriedades();
            AdicionarPropriedade("CodigoFilial");
            AdicionarPropriedade("ExibirCaixasNoMonitoramento");
            AdicionarPropriedade("ExibirCaixasBloqueados");

            // 100 for a branch without a stored value.
            MenorPercentualPermitido = Convert.ToInt32(loja.Percentualcritico ?? 100);
            // Attached after the initial assignments, so setting MenorPercentualPermitido in the
            // constructor triggers neither rule.
            PropertyChanged += DefinicaoFilialApresentacao_PropertyChanged;
        }

        private void DefinicaoFilialApresentacao_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ExibirCaixasNoMonitoramento")
            {
                ValidarExibicaoNoMonitoramento();
            }
            if (e.PropertyName == "Tipo")
            {
                ValidarTipoDeServidor();
            }
        }


        /// <summary>
        /// Only the Loja type shows Endereco, NomeDoServico, Usuario and Senha; every other type
        /// has them removed. Both branches raise the list-changed event.
        /// </summary>
        private void ValidarTipoDeServidor()
        {
            if (Tipo == TipoDeFilial.Loja)
            {
                AdicionarPropriedade("Endereco");
                AdicionarPropriedade("NomeDoServico");
                AdicionarPropriedade("Usuario");
                AdicionarPropriedade("Senha");
                DoListaDePropriedadesModificada();
            }
            else
            {
                RemoverPropriedade("Endereco");
                RemoverPropriedade("NomeDoServico");
                RemoverPropriedade("Usuario");
                RemoverPropriedade("Senha");
                DoListaDePropriedadesModificada();
            }

        }

        /// <summary>
        /// The minimum percentage is editable only while registers are shown in monitoring. The
        /// event is raised so the editor rebuilds its list.
        /// </summary>
        private void ValidarExibicaoNoMonitoramento()
        {
            if (ExibirCaixasNoMonitoramento)
            {
                AdicionarPropriedade("MenorPercentualPermitido");
            }
            else
            {
                RemoverPropriedade("MenorPercentualPermitido");
            }
            DoListaDePropriedadesModificada();
        }

        /// <summary>
        /// The constructor adds none of the conditional properties, so call this after loading to
        /// make the list match Tipo and ExibirCaixasNoMonitoramento.
        /// </summary>
        public void ExecutarValidacoes()
        {
            ValidarTipoDeServidor();
            ValidarExibicaoNoMonitoramento();
        }

        private void RemoverPropriedade(string nome)
        {
            _publicProperties.Remove(nome);
        }
        /// <summary>
        /// Remove by name runs before Add, so this can be called again each time a rule runs. Every
        /// property here shares the category "Informações da filial".
        /// </summary>
        private void AdicionarPropriedade(string nome)
        {
            _publicProperties.Remove(nome);
            _publicProperties.Add(new Propriedade(nome, "Informações da filial"));
        }

        /// <summary>
        /// Exceptions from subscribers are swallowed, so a failing handler cannot abort the
        /// property change that triggered it. The event args are passed as null.
        /// </summary>
        private void DoListaDePropriedadesModificada()
        {
            if (ListaDePropriedadesModificada != null)
            {
                try
                {
                    ListaDePropriedadesModificada.Invoke(this, null);
                }
                catch { }
            }
        }


        #region Implementações da interface IPublicProperty

        public ListaDePropriedades PropriedadesPublicas
        {
            get { return _publicProperties; }
        }

        /// <summary>
        /// Ocorre quando a lista de propriedade tem algum item modificado. A remoção ou inclusão de propriedades disparam este evento
        /// </summary>
        public event EventHandler ListaDePropriedadesModificada;

        #endregion


    }
}
