using System;

namespace ZalteVex.Entidades.Caixa
{
    /// <summary>
    /// NFC-e number ranges voided at the checkouts.
    /// </summary>
    public class PCINUTILIZACAONFCE : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal Numnotainicial { get; set; }
        public decimal Numcaixa { get; set; }
        public DateTime Data { get; set; }
        public string Posicao { get; set; }
        public string Exportado { get; set; }
    }
}
