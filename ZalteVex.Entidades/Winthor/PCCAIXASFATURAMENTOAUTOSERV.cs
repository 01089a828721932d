namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Billing settings of each checkout: address and database login of its own database.
    /// </summary>
    public class PCCAIXASFATURAMENTOAUTOSERV : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal Numcaixa { get; set; }
        public string Descricao { get; set; }
        public string Ativo { get; set; }
        public string Usuario { get; set; }
        public string Senha { get; set; }
        public string Endereco { get; set; }
        public string Nomeservicobanco { get; set; }
        public string Usuariobanco { get; set; }
        public string Senhabanco { get; set; }
        public string Senhavnc { get; set; }
    }
}
