/*
 * Holds one stock transfer row. The origin and destination branches are strings, while the
 * product, the quantities, the transaction numbers and the date are all nullable.
 */
using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Stock transfers between branches for pickup elsewhere.
    /// </summary>
    public class PCTRANSFDEP : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Numtransent { get; set; }
        public string Codfilialdestino { get; set; }
        public string Codfilialorigem { get; set; }
        public decimal? Codprod { get; set; }
        public DateTime? Dttransf { get; set; }
        public decimal? Numtransvenda { get; set; }
        public decimal? Qttransf { get; set; }
        public decimal? Qttransfcont { get; set; }
    }
}
