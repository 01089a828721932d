using System.IO;
using System.Text;
using IniParser;
using IniParser.Model;

namespace ZalteVex.GerenciadorDownload.Util
{
    /// <summary>
    /// Keys of an INI file, read and written in managed code; every write saves the file.
    /// </summary>
    public class INIFile
    {
        // UTF-8 without a byte order mark, so the first line is the first section.
        private static readonly Encoding Codificacao = new UTF8Encoding(false);

        private readonly string _caminho;

        public INIFile(string caminho)
        {
            _caminho = caminho;
        }

        /// <summary>
        /// Sets the key in the section, creating the file, the section or the key when missing.
        /// </summary>
        public void IniWriteValue(string secao, string chave, string valor)
        {
            var parser = new FileIniDataParser();
            var dados = File.Exists(_caminho) ? parser.ReadFile(_caminho, Codificacao) : new IniData();
            dados.Sections.AddSection(secao);
            dados[secao][chave] = valor;
            parser.WriteFile(_caminho, dados, Codificacao);
        }
    }
}
