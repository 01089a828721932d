/*
 * Maps a row of table PCCLIENT, each property to the column of its upper-cased name, e.g.
 * Dtultcomp to DTULTCOMP.
 */
using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Clients.
    /// </summary>
    public class PCCLIENT : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        /// <summary>
        /// Every column is nullable: text columns are strings, and Codatv1, Codcidade, Codcli and
        /// Dtultcomp are nullable value types, so a new instance holds null throughout.
        /// </summary>
        public string Cgcent { get; set; }
        public string Cliente { get; set; }
        public string Clientefontest { get; set; }
        public decimal? Codatv1 { get; set; }
        public decimal? Codcidade { get; set; }
        public decimal? Codcli { get; set; }
        public string Consumidorfinal { get; set; }
        public string Contribuinte { get; set; }
        public DateTime? Dtultcomp { get; set; }
        public string Estent { get; set; }
        public string Ieent { get; set; }
        public string Isentotxboleto { get; set; }
        public string Orgaopub { get; set; }
        public string Paisent { get; set; }
        public string Tipofj { get; set; }
    }
}
