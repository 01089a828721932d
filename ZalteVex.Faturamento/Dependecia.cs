using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalteVex.Faturamento
{
    /// <summary>
    /// One routine and option of PCVERSAOBD, with its accepted versions ("29.00.140.05", ...).
    /// </summary>
    public class Dependecia
    {
        public string NomeRotina { get; set; }
        public decimal Opcao { get; set; }
        public string Descricao { get; set; }

        [XmlArrayItem("Versao")]
        public List<string> Versoes { get; set; }
    }
}
