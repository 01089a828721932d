/*
 * Describes one file in transfer and turns it into a byte message: a fixed-layout text header of
 * five ';'-separated fields followed by the raw content bytes. Desserializar reverses this,
 * parsing the header and rejecting names that include a directory. The open FileStream travels
 * alongside the description but is never written into the message.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;

namespace ZalteVex.Comunicacao.EnvioArquivo
{
    [Serializable]
    public class IdentificacaoDoArquivo
    {
        public IdentificacaoDoArquivo()
        {
            Conteudo = new byte[0];
            Arquivo = null;
        }

        public String Nome { get; set; }

        public int TamanhoDoArquivo { get; set; }

        /// <summary>
        /// Bytes moved so far. The receiver adds each written fragment here, and the sender sizes
        /// the next fragment from the value sent back in the request.
        /// </summary>
        private int _tamanhoRecebido;

        public int TamanhoTotalTrafegado
        {
            get { return _tamanhoRecebido; }
            set { _tamanhoRecebido = value; }
        }

        public int TamanhoDoFragmento { get; set; }

        public string Hash { get; set; }

        public byte[] Conteudo { get; set; }

        [XmlIgnore]
        public FileStream Arquivo { get; set; }

        /// <summary>
        /// The receiving side writes here, directly under the system temp path, before moving the
        /// file to its destination.
        /// </summary>
        public string ObterNomeTemporario()
        {
            return System.IO.Path.GetTempPath() + Nome;
        }

        /// <summary>
        /// The name is right-aligned in 200 characters, the three sizes are written as 10
        /// zero-padded digits, and the hash is right-aligned in 60. An empty instance therefore
        /// yields 200+1+10+1+10+1+10+1+60 = 294 characters.
        /// </summary>
        public string GerarIdentificacaoDoArquivo()
        {
            return string.Format("{0,200};{1:0000000000};{2:0000000000};{3:0000000000};{4,60}",
                this.Nome, this.TamanhoDoArquivo, this.TamanhoTotalTrafegado, this.TamanhoDoFragmento, this.Hash);
        }

        #region Serializacao\Desserializacao

        /// <summary>
        /// Header bytes come first, then Conteudo; the result is exactly their combined length.
        /// </summary>
        public byte[] Serializar()
        {
            byte[] identificacaoArquivo = Encoding.UTF8.GetBytes(this.GerarIdentificacaoDoArquivo());
            byte[] enviarArquivo = new byte[Conteudo.Length + identificacaoArquivo.Length];

            using (MemoryStream memoriaDeEscrita = new MemoryStream())
            {
                memoriaDeEscrita.Write(identificacaoArquivo, 0, identificacaoArquivo.Length);
                memoriaDeEscrita.Write(this.Conteudo, 0, this.Conteudo.Length);

                memoriaDeEscrita.Seek(0, SeekOrigin.Begin);
                memoriaDeEscrita.Read(enviarArquivo, 0, enviarArquivo.Length);
                memoriaDeEscrita.Close();
            }

            return enviarArquivo;
        }

        public static IdentificacaoDoArquivo Desserializar(byte[] valor)
        {
            // A blank instance gives the header's character length, 294. For example, a name with
            // two 2-byte UTF-8 characters makes the header 296 bytes.
            IdentificacaoDoArquivo arquivo = new IdentificacaoDoArquivo();
            //O cabeçalho tem tamanho fixo em caracteres, mas foi escrito em UTF-8: o nome pode ocupar mais bytes
            byte[] identificacaoArquivo = new byte[Encoding.UTF8.GetByteCount(Encoding.UTF8.GetString(valor).Substring(0, arquivo.GerarIdentificacaoDoArquivo().Length))];

            using (MemoryStream memoriaDeLeitura = new MemoryStream())
            {
                memoriaDeLeitura.Write(valor, 0, valor.Length);

                memoriaDeLeitura.Seek(0, SeekOrigin.Begin);
                memoriaDeLeitura.Read(identificacaoArquivo, 0, identificacaoArquivo.Length);

                // Everything after the header becomes Conteudo.
                arquivo.Conteudo = new byte[valor.Length - identificacaoArquivo.Length];
                memoriaDeLeitura.Read(arquivo.Conteudo, 0, valor.Length - identificacaoArquivo.Length);

                memoriaDeLeitura.Close();
            }

            // Can throw FormatException or InvalidDataException; PacoteEnvioArquivo.Desserializar
            // turns these into ErroSerializacao.
            arquivo.DefinirAtributos(identificacaoArquivo);

            return arquivo;
        }

        private void DefinirAtributos(byte[] identificacao)
        {
            // Expects five fields: name, size, transferred, fragment size and hash. Padding is
            // trimmed from the text fields, and int.Parse accepts the zero-padded numbers.
            string[] atributos = Encoding.UTF8.GetString(identificacao).Split(';');

            this.Nome = ObterNomeSemDiretorio(atributos[0].Trim());
            this.TamanhoDoArquivo = int.Parse(atributos[1]);
            this.TamanhoTotalTrafegado = int.Parse(atributos[2]);
            this.TamanhoDoFragmento = int.Parse(atributos[3]);
            this.Hash = atributos[4].Trim();
        }

        /// <summary>
        /// Throws InvalidDataException unless the name is a bare file name with no directory part;
        /// "." and ".." are refused too.
        /// </summary>
        private static string ObterNomeSemDiretorio(string nome)
        {
            if (Path.GetFileName(nome) != nome || nome == "." || nome == "..")
            {
                throw new InvalidDataException("Nome de arquivo inválido.");
            }

            return nome;
        }
        #endregion
    }
}
