// Stand-in for the checkout agent: answers one connection of ZalteVex.CentralGerenciamento, each message as it arrives.
using System;
using System.Globalization;
using System.IO;
using Oracle.ManagedDataAccess.Client;
using ZalteVex.Comunicacao;
using ZalteVex.Definicoes.Servidor;

namespace ZalteVex.AgenteCaixa
{
    public class ProcessadorAgente : IProcessadorDeMensagens
    {
        public static string Endereco;
        public static string Usuario = "CAIXA";
        public static string Senha = "CAIXA";

        private Cliente _cliente;

        /// <summary>
        /// A new connection is greeted at once.
        /// </summary>
        public void DefinirCliente(Cliente cliente)
        {
            _cliente = cliente;
            _cliente.Enviar("CONEXAORECEBIDA");
        }

        public void ProcessarMensagem(MensagemRecebidaEventArgs mensagem)
        {
            string texto = mensagem.StringRecebida;
            Console.WriteLine("<- {0}", texto.Length > 60 ? texto.Substring(0, 60) + "..." : texto);
            string resposta;

            if (texto == "ENCERRADO")
            {
                _cliente.Desconectar();
                return;
            }
            else if (texto.StartsWith("ARQUIVO;"))
                resposta = EnviarArquivo(texto.Split(new[] { ';' }, 3));
            else if (texto == "TESTARCONEXAOBANCO")
                resposta = TestarConexaoBanco();
            else if (texto.StartsWith("GERAREVIDENCIAS;"))
                resposta = GerarEvidencias(texto.Split(';'));
            else
                resposta = "RECEBIDO " + texto;

            Console.WriteLine("-> {0}", resposta.Length > 60 ? resposta.Substring(0, 60) + "..." : resposta);
            _cliente.Enviar(resposta);
        }

        /// <summary>
        /// The real agent sends the file to the server; here it is written straight into the
        /// folder the settings name for received files.
        /// </summary>
        private static string EnviarArquivo(string[] partes)
        {
            try
            {
                File.WriteAllText(Path.Combine(Registro.GetInstance().DiretorioRecebimentoArquivos, partes[1]), partes.Length > 2 ? partes[2] : string.Empty);
                return "ARQUIVOENVIADO";
            }
            catch (Exception ex)
            {
                return "ERRO;" + ex.Message;
            }
        }

        private static string TestarConexaoBanco()
        {
            string conexao = string.Format("Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT=1521))(CONNECT_DATA=(SERVICE_NAME=XE)));User Id={1};Password={2}", Endereco, Usuario, Senha);
            try
            {
                using (var banco = new OracleConnection(conexao))
                    banco.Open();
                return "CONEXAOOK";
            }
            catch (Exception ex)
            {
                return "ERRO;" + ex.Message;
            }
        }

        /// <summary>
        /// GERAREVIDENCIAS;d/M/yyyy;caixa_n: writes the evidence of that day into the received-files
        /// folder and answers FIM;file.
        /// </summary>
        private static string GerarEvidencias(string[] partes)
        {
            DateTime data;
            if (partes.Length < 3 || !DateTime.TryParseExact(partes[1], "d/M/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out data))
                return "ERRO;Data inválida";

            string arquivo = string.Format("evidencias_{0}_{1:yyyyMMdd}.txt", partes[2], data);
            try
            {
                File.WriteAllText(Path.Combine(Registro.GetInstance().DiretorioRecebimentoArquivos, arquivo),
                    string.Format("Evidências do {0} em {1:dd/MM/yyyy} (agente stand-in em {2})", partes[2], data, Endereco));
                return "FIM;" + arquivo;
            }
            catch (Exception ex)
            {
                return "ERRO;" + ex.Message;
            }
        }

        /// <summary>
        /// Each message is answered as it is read, so there is nothing to wait for.
        /// </summary>
        public void AguardarProcessamento()
        {
        }

        public void Dispose()
        {
        }
    }
}
