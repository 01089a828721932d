/*
 * Holds one terminal's number and branch, both fixed at construction, plus a settable raw load
 * count. NumCarga reports that count with negatives shown as 0 (for example, -1 reads as 0), and
 * its setter does nothing.
 */
using System;

namespace ZalteVex.ServidorCarga.Definicoes
{
    public class CaixaParaCarga : MarshalByRefObject
    {
        internal CaixaParaCarga(int numeroDoCaixa, String filial)
        {
            NumeroDoCaixa = numeroDoCaixa;
            Filial = filial;
        }

        public Int32 NumeroDoCaixa { get; private set; }
        public String Filial { get; private set; }
        public int NumCargaReal { get; set; }
        public int NumCarga
        {
            get
            {
                return NumCargaReal < 0 ? 0 : NumCargaReal;
            }
            private set
            {

            }
        }

        public string Observacao { get; set; }

    }
}
