/*
 * Holds a store server's connection settings and builds connection text from them.
 * ObterStringDeIdentificacao builds the data source from either a built-in TCP descriptor on port
 * 1521 or the StringDeConexao template, and ObterStringDeConexao adds the user and password to it.
 */
namespace ZalteVex.Definicoes.Servidor
{
    public class ServidorDeLoja
    {
        internal ServidorDeLoja(string codigoDaFilial, int numeroDaRegiao, string enderecoServidor, string nomeServicoServidor, string usuarioServidor, string stringDeConexao, string senhaServidor, string tipoServico)
        {
            this.CodigoDaFilial = codigoDaFilial;
            this.NumeroDaRegiao = numeroDaRegiao;
            this.EnderecoServidor = enderecoServidor;
            this.NomeServicoServidor = nomeServicoServidor;
            this.UsuarioServidor = usuarioServidor;
            this.StringDeConexao = stringDeConexao;
            this.SenhaServidor = senhaServidor;
            this.TipoServico = tipoServico;
        }

        public ServidorDeLoja() { }

        public string CodigoDaFilial { get; set; }
        public int NumeroDaRegiao { get; set; }
        public string EnderecoServidor { get; set; }
        public string NomeServicoServidor { get; set; }
        public string UsuarioServidor { get; set; }
        public string SenhaServidor { get; set; }
        public string TipoServico { get; set; }
        public string StringDeConexao { get; set; }

        /// <summary>
        /// Only the data source part is uppercased; the user and password are inserted as they are.
        /// </summary>
        public string ObterStringDeConexao()
        {
            return string.Format("Data Source={0};User ID={1};Password={2}", this.ObterStringDeIdentificacao(), this.UsuarioServidor, this.SenhaServidor);
        }

        /// <summary>
        /// If StringDeConexao is set, it is lowercased and its {ip} and {servico} placeholders
        /// become format slots 0 and 1. Otherwise the built-in descriptor uses the service type as
        /// the CONNECT_DATA key, so host h, service s and type t give (HOST=H) and
        /// (CONNECT_DATA=(T=S)). The whole result is uppercased. tipoServico must be non-null even
        /// when a template is used, because it is trimmed before formatting.
        /// </summary>
        public string ObterStringDeIdentificacao(string endereco, string nomeDoServico, string tipoServico)
        {
            return string.Format(
                    string.IsNullOrEmpty(this.StringDeConexao) ?
                    "(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT=1521)))(CONNECT_DATA=({2}={1})))" :
                    this.StringDeConexao.ToLower().Replace("{ip}", "{0}").Replace("{servico}", "{1}"),
                    endereco, nomeDoServico,
                    tipoServico.Trim()
                   ).ToUpper();
        }

        public string ObterStringDeIdentificacao()
        {
            return this.ObterStringDeIdentificacao(this.EnderecoServidor, this.NomeServicoServidor, this.TipoServico);
        }
    }
}
