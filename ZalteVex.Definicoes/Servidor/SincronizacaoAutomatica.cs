/*
 * Holds automatic sync settings: an interval in minutes and a log flag.
 */
namespace ZalteVex.Definicoes.Servidor
{
    public class SincronizacaoAutomatica
    {
        public SincronizacaoAutomatica()
        {

        }

        /// <summary>
        /// The interval is clamped to 5 through 60, so 3 becomes 5 and 90 becomes 60. The setter
        /// and the parameterless constructor do no clamping, so the interval defaults to 0.
        /// </summary>
        public SincronizacaoAutomatica(int minutosEntreSincronizacao, bool gerarLog)
        {
            this.GerarLog = gerarLog;

            this.MinutosEntreSincronizacao = minutosEntreSincronizacao;

            if (this.MinutosEntreSincronizacao > 60)
            {
                this.MinutosEntreSincronizacao = 60;
            }
            else if (this.MinutosEntreSincronizacao < 5)
            {
                this.MinutosEntreSincronizacao = 5;
            }
        }

        public int MinutosEntreSincronizacao { get; set; }
        public bool GerarLog { get; set; }
    }
}
