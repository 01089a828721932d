/*
 * Defines the "Trace" module that the command manager registers under its root. ativar opens the
 * trace window through AcompanhamentoTrace's singleton, desativar and Finalizar ask that window to
 * close, and enviar writes its arguments to the trace.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
namespace ZalteVex.Definicoes.Controlador
{
    class ModuloTrace : IModulo
    {
        public ModuloTrace()
        {
            Nome = "Trace";
            Descricao = "Exibe as mensagens de trace do sistema";
            DefinirComandos();
        }

        private void DefinirComandos()
        {
            Comandos = new Dictionary<string, ThreadStart>
            {
                {"ativar", Ativar},
                {"desativar", Desativar}
            };
            // "enviar" needs an entry here even though it is not in Comandos, because the
            // manager's listing reads parametrized descriptions from this dictionary.
            DescricaoComando = new Dictionary<string, string>
            {
                {"ativar", "Ativar o trace"},
                {"desativar", "Desativa o trace"},
                {"enviar", "Envia um texto para a janela de saida do trace\n\n\tenviar [texto]\n\t[texto] = Mensagem que sera enviada para a janela de saida"}
            };
            ComandoParametrizado = new Dictionary<string, ParameterizedThreadStart>
            {
                {"enviar", EnviarTexto}
            };
            // An empty array rather than null, because the manager searches and counts child
            // modules when navigating and listing.
            Modulos = new IModulo[0];
        }

        /// <summary>
        /// Joins the arguments with a trailing space after each, e.g. ["a","b"] gives "a b ", and
        /// writes the line to the trace, which the trace window shows.
        /// </summary>
        private void EnviarTexto(object obj)
        {
            var parametros = (string[])obj;
            var texto = new StringBuilder();
            foreach (var item in parametros)
            {
                texto.Append(string.Format("{0} ", item));
            }
            Trace.WriteLine(texto.ToString());
        }

        public void Ativar()
        {
            // Creates the window only when no instance exists, so repeating ativar while the
            // window is open does nothing.
            AcompanhamentoTrace.AtivarAcompanhamento();
        }

        private void Desativar()
        {
            // With no instance there is no window, so desativar then does nothing; the instance
            // sets itself back to null once its window closes.
            if (AcompanhamentoTrace.Instancia != null)
            {
                AcompanhamentoTrace.Instancia.Finalizar();
            }
        }

        public Dictionary<string, System.Threading.ThreadStart> Comandos { get;private set; }

        public Dictionary<string, string> DescricaoComando { get; private set; }

        public Dictionary<string, System.Threading.ParameterizedThreadStart> ComandoParametrizado { get; private set; }

        public IModulo ModuloPai { get; set; }

        public IModulo[] Modulos { get; private set; }

        public string Nome { get; private set; }

        public string Descricao { get; private set; }

        public void Finalizar()
        {
            // The manager calls this on exit, so an open trace window is asked to close.
            Desativar();
        }
    }
}
