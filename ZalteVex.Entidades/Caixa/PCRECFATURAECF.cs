using System;

namespace ZalteVex.Entidades.Caixa
{
    /// <summary>
    /// Invoice receipts taken at the checkouts.
    /// </summary>
    public class PCRECFATURAECF : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal Numpedecf { get; set; }
        public decimal Codfunccx { get; set; }
        public decimal Numcaixa { get; set; }
        public string Numserieequip { get; set; }
        public DateTime Data { get; set; }
        public string Exportado { get; set; }
        public string Codfilial { get; set; }
        public decimal? Codoperrecargacel { get; set; }
        public decimal? Numcupom { get; set; }
        public decimal? Numtransvenda { get; set; }
        public decimal? Valor { get; set; }

        /// <summary>
        /// Takes the receipt out of the rows it was loaded from: it no longer names its row, so a
        /// later Persistir(Alterar) of it writes nothing.
        /// </summary>
        public void Excluir()
        {
            IdentificacaoDoRegistro = null;
        }
    }
}
