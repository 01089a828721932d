/*
 * Contract for obtaining packages to process, either a batch of new ones or one from a file, and
 * finishing each with its inconsistency text.
 */
using System.Text;

namespace ZalteVex.Integracao
{
    public interface IFabricadorDeEsquema
    {
        PacoteParaProcessamento[] ObterNovosPacotes(int quantidade);

        PacoteParaProcessamento ObterPacoteDeArquivo(string Arquivo);

        void FinalizarProcessamentoDePacote(PacoteParaProcessamento pacote, StringBuilder inconsistencias);
    }
}
