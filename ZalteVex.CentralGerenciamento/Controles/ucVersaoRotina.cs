using System.Drawing;

namespace ZalteVex.CentralGerenciamento.Controles
{
    /// <summary>
    /// Version of the checkout routine found in its latest sales; hidden while none is known.
    /// </summary>
    public class ucVersaoRotina : ucSinalizador
    {
        private string _versao = string.Empty;

        public ucVersaoRotina() : base(string.Empty, Color.Gainsboro) { }

        public string Versao
        {
            get { return _versao; }
            set
            {
                _versao = value ?? string.Empty;
                this.ExecutarNaTela(() => lblTexto.Text = "Versão " + _versao);
                Exibir = _versao.Length > 0;
            }
        }

        public override string ToString()
        {
            return _versao;
        }
    }
}
