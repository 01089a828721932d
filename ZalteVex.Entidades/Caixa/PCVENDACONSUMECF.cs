/*
 * Maps a row of table PCVENDACONSUMECF and is listed by PropagadorDeEntidade.ObterEntidades as a
 * Caixa entity.
 */
namespace ZalteVex.Entidades.Caixa
{
    /// <summary>
    /// Final consumer data of checkout sales.
    /// </summary>
    public class PCVENDACONSUMECF : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public string Cgcent { get; set; }
        public decimal? Codcidade { get; set; }
        public string Consumidorfinal { get; set; }
        public string Contribuinte { get; set; }
        /// <summary>
        /// Upper-casing keeps the underscore, so this reads column IDENTIFICACAO_ESTRANGEIRO.
        /// </summary>
        public string Identificacao_estrangeiro { get; set; }
        public decimal? Numped { get; set; }
    }
}
