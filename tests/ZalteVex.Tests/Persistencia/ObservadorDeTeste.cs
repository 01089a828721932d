/*
 * Records, in call order, every message and progress value an update reports, so tests can compare
 * them with expected lists.
 */
using System.Collections.Generic;
using ZalteVex.Persistencia;

namespace ZalteVex.Tests.Persistencia
{
    internal class ObservadorDeTeste : IObservadorAtualizacao
    {
        internal List<string> Textos { get; } = new List<string>();
        internal List<int> Percentuais { get; } = new List<int>();

        public void Registrar(string texto)
        {
            Textos.Add(texto);
        }

        public void RegistrarPercentualAndamento(int parcial, int total)
        {
            // Integer division truncates, so parcial 1 of total 3 gives 33; a total of zero throws
            // DivideByZeroException.
            Percentuais.Add(parcial * 100 / total);
        }
    }
}
