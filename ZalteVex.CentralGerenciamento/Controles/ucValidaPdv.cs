using System.Drawing;

namespace ZalteVex.CentralGerenciamento.Controles
{
    /// <summary>
    /// Shown while the point-of-sale program has a session open on the checkout database.
    /// </summary>
    public class ucValidaPdv : ucSinalizador
    {
        public ucValidaPdv() : base("PDV aberto", Color.LightSkyBlue) { }
    }
}
