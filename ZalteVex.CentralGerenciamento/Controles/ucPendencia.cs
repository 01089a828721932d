using System.Drawing;

namespace ZalteVex.CentralGerenciamento.Controles
{
    /// <summary>
    /// Shown while some table of the checkout has fewer rows centrally than on the checkout.
    /// </summary>
    public class ucPendencia : ucSinalizador
    {
        public ucPendencia() : base("Pendências", Color.Orange) { }
    }
}
