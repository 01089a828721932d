/*
 * Defines the contract for a data collector: it raises ArquivoGerado with the paths of files to
 * send and rechecks for pending files on request.
 */
namespace ZalteVex.Comunicacao.Caixa
{
    public delegate void DadosColetadosEvent(object sender, DadosColetadosEventArgs e);
}

namespace ZalteVex.Comunicacao.Caixa.Coletor
{
    public interface IColetorDeDados
    {
        event DadosColetadosEvent ArquivoGerado;
        string ExtensaoArquivo { get; }
        void VerificarExistenciaDeArquivosParaEnvio();

    }
}
