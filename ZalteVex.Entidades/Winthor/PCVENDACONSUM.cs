/*
 * Holds one final consumer row of an order. It is keyed by a nullable Numped that matches the
 * decimal? Numped of PCPEDI, and the other fields are free strings plus a nullable Codcidade.
 */
namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Final consumer data of orders.
    /// </summary>
    public class PCVENDACONSUM : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Numped { get; set; }
        public string Cgcent { get; set; }
        public decimal? Codcidade { get; set; }
        public string Consumidorfinal { get; set; }
        public string Contribuinte { get; set; }
        public string Identificacao_estrangeiro { get; set; }
    }
}
