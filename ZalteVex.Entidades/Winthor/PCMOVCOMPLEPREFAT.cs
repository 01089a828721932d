/*
 * Maps a row of table PCMOVCOMPLEPREFAT, each property to the column of its upper-cased name, e.g.
 * Aliqinterorigpart to ALIQINTERORIGPART. Every column is a string or a nullable decimal or
 * DateTime, so a new instance holds null throughout and nothing here fills a default.
 */
using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Complement of a pre-invoice stock movement.
    /// </summary>
    public class PCMOVCOMPLEPREFAT : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Aliqfcp { get; set; }
        public decimal? Aliqicms1ret { get; set; }
        public decimal? Aliqinternadest { get; set; }
        public decimal? Aliqinterorigpart { get; set; }
        public string Codenqipi { get; set; }
        public decimal? Codmotivoicmsdesonerado { get; set; }
        public decimal? Codsittribipi { get; set; }
        public DateTime? Dtregistro { get; set; }
        public string Extipi { get; set; }
        public decimal? Numlista { get; set; }
        public decimal? Numseqorig { get; set; }
        /// <summary>
        /// Numtransitem is also a column of PCMOV and PCMOVPREFAT, with the same decimal? type
        /// there.
        /// </summary>
        public decimal? Numtransitem { get; set; }
        /// <summary>
        /// Numtransultentstant differs from PCEST's Numtransultentst by its suffix, and each name
        /// maps to its own column.
        /// </summary>
        public decimal? Numtransultentstant { get; set; }
        public string Origmerctrib { get; set; }
        public decimal? Percprovpart { get; set; }
        /// <summary>
        /// Perfcpstret also exists on PCEST with the same decimal? type.
        /// </summary>
        public decimal? Perfcpstret { get; set; }
        public decimal? Versaoservicopartilha { get; set; }
        public decimal? Vlbaseipiecf { get; set; }
        public decimal? Vlbasepartdest { get; set; }
        public decimal? Vlfcppart { get; set; }
        public decimal? Vlicms { get; set; }
        public decimal? Vlicmsdesoneracao { get; set; }
        public decimal? Vlicmsdifaliqpart { get; set; }
        public decimal? Vlicmsdiferido { get; set; }
        public decimal? Vlicmspart { get; set; }
        public decimal? Vlicmspartdest { get; set; }
        public decimal? Vlicmspartrem { get; set; }
        public decimal? Vlitemtributos { get; set; }
        public decimal? Vlitemtributosest { get; set; }
        public decimal? Vlsubtotitem { get; set; }
    }
}
