/*
 * Frames one file-transfer command as a 10-byte zero-padded decimal code followed by the
 * serialized IdentificacaoDoArquivo, if any. Desserializar does not throw: any failure turns the
 * packet into ErroSerializacao, with the error message in Descricao and no file.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.IO;

using ZalteVex.Comunicacao;

namespace ZalteVex.Comunicacao.EnvioArquivo
{
    [Serializable]
    public class PacoteEnvioArquivo
    {
        /// <summary>
        /// Width in bytes of the command prefix; ten digits hold any non-negative int.
        /// </summary>
        protected const int TamanhoPacote = 10;

        public PacoteEnvioArquivo()
        {
            Arquivo = null;
        }

        public PacoteEnvioArquivo(ProtocoloEnvioArquivo comando, IdentificacaoDoArquivo arquivo)
        {
            Arquivo = arquivo;
            Comando = comando;
        }

        public IdentificacaoDoArquivo Arquivo { get; set; }

        public ProtocoloEnvioArquivo Comando { get; set; }

        [XmlIgnore]
        public string Descricao { get; set; }

        /// <summary>
        /// Not part of the bytes produced by Serializar.
        /// </summary>
        public string VersaoProtocolo { get; set; }

        #region Serializacao\Desserializacao

        public byte[] Serializar()
        {
            // Without a file, the packet is just the 10-byte command.
            byte[] informacoesDoArquivo = this.Arquivo == null ? new byte[0] : Arquivo.Serializar();
            byte[] transportar = new byte[informacoesDoArquivo.Length + TamanhoPacote];

            using (MemoryStream memoriaDeEscrita = new MemoryStream())
            {
                // For example, a command with value 3 is written as "0000000003".
                byte[] comando = Encoding.UTF8.GetBytes(string.Format("{0:0000000000}", (int)Comando));
                memoriaDeEscrita.Write(comando, 0, comando.Length);
                memoriaDeEscrita.Write(informacoesDoArquivo, 0, informacoesDoArquivo.Length);

                memoriaDeEscrita.Seek(0, SeekOrigin.Begin);
                memoriaDeEscrita.Read(transportar, 0, transportar.Length);
                memoriaDeEscrita.Close();
            }

            return transportar;
        }

        public static PacoteEnvioArquivo Desserializar(byte[] valor)
        {
            PacoteEnvioArquivo pacote = new PacoteEnvioArquivo();

            try
            {
                using (MemoryStream memoriaDeLeitura = new MemoryStream())
                {
                    memoriaDeLeitura.Write(valor, 0, valor.Length);

                    memoriaDeLeitura.Seek(0, SeekOrigin.Begin);
                    byte[] comando = new byte[TamanhoPacote];

                    memoriaDeLeitura.Read(comando, 0, comando.Length);
                    // NUL characters are removed before parsing. The number is cast without
                    // checking that it is a defined command, and the processor's switch ignores
                    // unknown values.
                    pacote.Comando = (ProtocoloEnvioArquivo)int.Parse(Encoding.UTF8.GetString(comando).Replace("\0", string.Empty));
                    comando = new byte[valor.Length - TamanhoPacote];

                    memoriaDeLeitura.Read(comando, 0, comando.Length);
                    // The rest goes to IdentificacaoDoArquivo.Desserializar; a payload shorter
                    // than its header throws and ends up as ErroSerializacao.
                    pacote.Arquivo = IdentificacaoDoArquivo.Desserializar(comando);

                    memoriaDeLeitura.Close();
                }
            }
            catch (Exception erro)
            {
                pacote.Comando = ProtocoloEnvioArquivo.ErroSerializacao;
                pacote.Descricao = erro.Message;
                pacote.Arquivo = null;
            }

            return pacote;
        }
        #endregion
    }
}
