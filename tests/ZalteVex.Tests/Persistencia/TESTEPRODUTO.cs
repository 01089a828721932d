/*
 * Entity for the TESTEPRODUTO table used by the persistence tests. Its nullable properties allow
 * rows without those values, and Proxnum is the counter that the table numbering advances.
 */
using System;
using ZalteVex.Entidades;

namespace ZalteVex.Tests.Persistencia
{
    public class TESTEPRODUTO : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }
        public decimal Codigo { get; set; }
        public string Descricao { get; set; }
        public decimal? Preco { get; set; }
        public DateTime? Cadastro { get; set; }
        public string Grupo { get; set; }
        public decimal? Proxnum { get; set; }
    }
}
