/*
 * Converts a command and a list of text fields to and from a byte array. The layout is the
 * command's integer value as ten zero-padded UTF-8 digits, followed by the fields joined with
 * SEPARADOR_STRING. Desserializar does not throw: any failure yields a packet whose command is
 * ErroSerializacao.
 */
using System;
using System.IO;
using System.Text;

namespace ZalteVex.Comunicacao.Caixa
{
    public class PacoteCaixa
    {
        /// <summary>
        /// Fields must not contain this text, or Desserializar returns them split into more fields.
        /// </summary>
        private const string SEPARADOR_STRING = "{#$&p}";

        /// <summary>
        /// Starts with an empty array, so a packet decoded from a bare ten-byte header has no
        /// fields rather than null.
        /// </summary>
        public PacoteCaixa()
        {
            Informacoes = new string[0];
        }

        public PacoteCaixa(ProtocoloCaixa comando, string[] informacoes)
        {
            Comando = comando;
            Informacoes = informacoes;
        }

        /// <summary>
        /// Comando que será enviado ao destino.
        /// </summary>
        public ProtocoloCaixa Comando { get; set; }
        public string[] Informacoes { get; set; }


        /// <summary>
        /// Serializa os dados para envio.
        /// </summary>
        /// <returns></returns>
        public byte[] Serializar()
        {
            byte[] retorno = null;

            using (var mem = new MemoryStream())
            {
                // Example: ReenviarUltimoPacote (7) is written as the ten bytes "0000000007".
                mem.Write(Encoding.UTF8.GetBytes(string.Format("{0:0000000000}", (int)Comando)), 0, 10);

                // A null field list writes only the header, which decodes to an empty array, not
                // null.
                if (Informacoes != null)
                {
                    var dados = ObterInformacoesComoBytes();
                    mem.Write(dados, 0, dados.Length);
                }

                // Rewinds and copies the whole stream into an array of exactly its length.
                mem.Seek(0, SeekOrigin.Begin);
                retorno = new byte[mem.Length];
                mem.Read(retorno, 0, retorno.Length);
            }
            return retorno;
        }

        private byte[] ObterInformacoesComoBytes()
        {
            StringBuilder sb = new StringBuilder();
            int campo = 0;
            foreach (var item in Informacoes)
            {
                // Every field after the first, even an empty one, is preceded by the separator.
                if (campo++ > 0)
                {
                    sb.Append(SEPARADOR_STRING);
                }
                sb.Append(item);
            }
            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        /// <summary>
        /// Recebe os dados serializados e converte em um objeto.
        /// </summary>
        /// <param name="valor"></param>
        /// <returns></returns>
        public static PacoteCaixa Desserializar(byte[] valor)
        {
            PacoteCaixa pacote = new PacoteCaixa();

            try
            {
                using (var mem = new MemoryStream())
                {
                    mem.Write(valor, 0, valor.Length);
                    mem.Seek(0, SeekOrigin.Begin);
                    byte[] bytes = new byte[10];
                    mem.Read(bytes, 0, bytes.Length);
                    // Throws if the header is not a number, and the catch turns that into
                    // ErroSerializacao; a null input ends up there as well.
                    pacote.Comando = (ProtocoloCaixa)int.Parse(Encoding.UTF8.GetString(bytes));

                    if (valor.Length > 10)
                    {
                        bytes = new byte[valor.Length - 10];
                        mem.Read(bytes, 0, bytes.Length);
                        // Split keeps empty entries, so ["a", "", "b"] comes back with its empty
                        // middle field.
                        pacote.Informacoes = Encoding.UTF8.GetString(bytes).Split(new string[] { SEPARADOR_STRING }, StringSplitOptions.None);
                    }
                }
            }
            catch (Exception)
            {
                // The caller sees the failure as a command; ProcessadorCaixa answers it by asking
                // for the last packet again.
                pacote.Comando = ProtocoloCaixa.ErroSerializacao;
            }
            return pacote;
        }
    }
}
