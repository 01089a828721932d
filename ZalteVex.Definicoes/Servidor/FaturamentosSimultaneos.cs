/*
 * Holds eight per-kind counts of simultaneous billing work and their sum. The eight-argument
 * constructor stores the counts, then ValidarQuantidades clamps each into 1 to 30 and calls
 * TotalizarQtdThreads to set TotalThreads, so after that constructor the sum lies between 8 and
 * 240. Setting a property later neither clamps nor updates the sum, so TotalizarQtdThreads has to
 * be called again to refresh TotalThreads.
 */
namespace ZalteVex.Definicoes.Servidor
{
    public class FaturamentosSimultaneos
    {
        public FaturamentosSimultaneos(int vendaNf, int venda, int complemento_cancelamento, int recarga, int giftcard, int recebimentofatura, int complemento, int orcamentos)
        {
            VendaNF = vendaNf;
            Venda = venda;
            Complemento_cancelamento = complemento_cancelamento;
            Recarga = recarga;
            Giftcard = giftcard;
            RecebimentoFatura = recebimentofatura;
            Complemento = complemento;
            Orcamentos = orcamentos;



            // Must come after every assignment, because it reads and rewrites the properties
            // themselves.
            ValidarQuantidades();
        }

        /// <summary>
        /// Each count is clamped on its own and the sum is taken last, from the clamped values. For
        /// example, VendaNF 0 becomes 1, Venda 50 becomes 30, and the other six at 2 stay, for a
        /// TotalThreads of 43.
        /// </summary>
        private void ValidarQuantidades()
        {
            if (VendaNF > 30)
            {
                VendaNF = 30;
            }
            else if (VendaNF < 1)
            {
                VendaNF = 1;
            }

            if (Venda > 30)
            {
                Venda = 30;
            }
            else if (Venda < 1)
            {
                Venda = 1;
            }

            if (Complemento_cancelamento > 30)
            {
                Complemento_cancelamento = 30;
            }
            else if (Complemento_cancelamento < 1)
            {
                Complemento_cancelamento = 1;
            }

            if (Recarga > 30)
            {
                Recarga = 30;
            }
            else if (Recarga < 1)
            {
                Recarga = 1;
            }

            if (Giftcard > 30)
            {
                Giftcard = 30;
            }
            else if (Giftcard < 1)
            {
                Giftcard = 1;
            }

            if (RecebimentoFatura > 30)
            {
                RecebimentoFatura = 30;
            }
            else if (RecebimentoFatura < 1)
            {
                RecebimentoFatura = 1;
            }

            if (Complemento > 30)
            {
                Complemento = 30;
            }
            else if (Complemento < 1)
            {
                Complemento = 1;
            }

            if (Orcamentos > 30)
            {
                Orcamentos = 30;
            }
            else if (Orcamentos < 1)
            {
                Orcamentos = 1;
            }

            TotalizarQtdThreads();
        }

        /// <summary>
        /// Adds the eight current values as they stand, without clamping, so calling it after
        /// setting properties directly can total values outside 1 to 30.
        /// </summary>
        public void TotalizarQtdThreads()
        {
            TotalThreads = VendaNF + Venda + Complemento_cancelamento + Giftcard + Recarga + RecebimentoFatura + Complemento + Orcamentos;
        }
        /// <summary>
        /// Leaves every count, TotalThreads included, at 0 until the properties are set or
        /// TotalizarQtdThreads is called.
        /// </summary>
        public FaturamentosSimultaneos()
        {

        }
        public int VendaNF { get; set; }
        public int Venda { get; set; }
        public int Complemento_cancelamento { get; set; }
        public int Recarga { get; set; }
        public int Giftcard { get; set; }
        public int RecebimentoFatura { get; set; }
        public int Complemento { get; set; }
        public int Orcamentos { get; set; }
        public int TotalThreads { get; set; }


    }
}
