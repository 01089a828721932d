using System.Drawing;

namespace ZalteVex.CentralGerenciamento.Controles
{
    /// <summary>
    /// Shown while the checkout has cancellations not yet received centrally.
    /// </summary>
    public class uCancelamentos : ucSinalizador
    {
        public uCancelamentos() : base("Cancelamentos pendentes", Color.LightCoral) { }
    }
}
