namespace ZalteVex.Definicoes.Servidor
{
    /// <summary>
    /// Connection data for the central Oracle database, used to build the connection string.
    /// </summary>
    public class BancoDeDados
    {
        internal BancoDeDados(string Servidor, string Usuario, string Endereco, string NomeDoServico, string Senha, string StringDeConexao, bool DefinicaoSimples, string Porta, string TipoServico)
        {
            this.Servidor = Servidor;
            this.Usuario = Usuario;
            this.Endereco = Endereco;
            this.NomeDoServico = NomeDoServico;
            this.Senha = Senha;
            this.StringDeConexao = StringDeConexao;
            this.DefinicaoSimples = DefinicaoSimples;
            this.Porta = Porta;
            this.TipoServico = TipoServico;
        }

        public BancoDeDados() { }

        /// <summary>
        /// Net service name used as the data source when DefinicaoSimples is set.
        /// </summary>
        public string Servidor { get; set; }
        public string Usuario { get; set; }
        public string Endereco { get; set; }
        public string NomeDoServico { get; set; }
        public string Senha { get; set; }
        public string StringDeConexao { get; set; }
        public bool DefinicaoSimples { get; set; }
        public string Porta { get; set; }
        public string TipoServico { get; set; }

        public string ObterStringDeConexao()
        {
            return string.Format("Data Source={0};User ID={1};Password={2}", this.ObterStringDeIdentificacao(), this.Usuario, this.Senha);
        }

        /// <summary>
        /// The service name alone for a simple definition; otherwise a TCP descriptor from the
        /// address, port, service name and service type (e.g. "SID"), or the StringDeConexao
        /// template with "{ip}" and "{servico}", as ServidorDeLoja does.
        /// </summary>
        public string ObterStringDeIdentificacao()
        {
            if (this.DefinicaoSimples)
                return this.Servidor;

            return string.Format(
                    string.IsNullOrEmpty(this.StringDeConexao) ?
                    "(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT={2})))(CONNECT_DATA=({3}={1})))" :
                    this.StringDeConexao.ToLower().Replace("{ip}", "{0}").Replace("{servico}", "{1}"),
                    this.Endereco, this.NomeDoServico, this.Porta, this.TipoServico.Trim()
                   ).ToUpper();
        }
    }
}
