using System.IO;
using ZalteVex.Comunicacao.Caixa;
using ZalteVex.Comunicacao.Caixa.Coletor;

namespace ZalteVex.Tests.ComunicacaoCaixa
{
    /// <summary>
    /// The collector a checkout program hands to ColetorDeDados: it reports the files of its folder
    /// that carry its extension.
    /// </summary>
    public class ColetorDeTeste : IColetorDeDados
    {
        private readonly string _diretorio;

        public ColetorDeTeste(string diretorio)
        {
            _diretorio = diretorio;
        }

        public event DadosColetadosEvent ArquivoGerado;

        public string ExtensaoArquivo { get { return ".zip"; } }

        public void VerificarExistenciaDeArquivosParaEnvio()
        {
            ArquivoGerado?.Invoke(this, new DadosColetadosEventArgs(Directory.GetFiles(_diretorio, "*" + ExtensaoArquivo)));
        }
    }
}
