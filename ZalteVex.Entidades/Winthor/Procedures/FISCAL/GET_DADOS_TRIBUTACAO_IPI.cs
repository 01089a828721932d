using System;

namespace ZalteVex.Entidades.Winthor.Procedures.FISCAL
{
    /// <summary>
    /// IPI tax situation (CST) and framing code of a product sold to a client.
    /// </summary>
    public class GET_DADOS_TRIBUTACAO_IPI : Procedure
    {
        public decimal P_CODCLI { get; set; }

        public decimal P_CODPROD { get; set; }

        public string P_CODFILIAL { get; set; }

        public DateTime P_DATAOPERACAO { get; set; }

        public string P_CODENQENTRADA { get; set; }

        public decimal P_CST_SAIDA { get; set; }

        public string P_CODENQSAIDA { get; set; }
    }
}
