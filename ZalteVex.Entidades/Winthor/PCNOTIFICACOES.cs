using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Recall notice of a routine version: warns, or blocks after a number of days, the routine
    /// running the faulty version.
    /// </summary>
    public class PCNOTIFICACOES : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }
        public decimal Codigorotina { get; set; }
        public string Versaoerro { get; set; }
        public string Versaosolucao { get; set; }
        public string Bloqueiaaberturarotina { get; set; }
        public decimal? Bloquearexecucaoemdias { get; set; }
        public DateTime? Datahoraprimeiraexecucao { get; set; }
    }
}
