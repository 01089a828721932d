/*
 * Holds one price authorisation row, all of it as nullable numbers or strings. The single-table
 * refresh screen does not offer this table.
 */
namespace ZalteVex.Entidades.Caixa
{
    /// <summary>
    /// Price authorisation given at a checkout.
    /// </summary>
    public class PCAUTORIECF : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Nrautorizacao { get; set; }
        public string Statusutiliz { get; set; }
        public string Excedecota { get; set; }
        public string Basecreddebrca { get; set; }
        public string Obs { get; set; }
        public decimal? Fimintervalo { get; set; }
        public decimal? Iniciointervalo { get; set; }
        public string Geradebrca { get; set; }
    }
}
