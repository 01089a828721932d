using System.Collections.Generic;

namespace ZalteVex.Faturamento
{
    /// <summary>
    /// Contents of Dependencias.xml in the installation folder: the ERP routines billing needs
    /// and the versions of each that it accepts.
    /// </summary>
    public class DadosDependecias
    {
        public List<Dependecia> Dependecias { get; set; }
    }
}
