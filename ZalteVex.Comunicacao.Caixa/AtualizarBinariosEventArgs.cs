/*
 * Carries to AtualizarBinarios handlers the file names whose remote name-and-hash entry has no
 * exact local match.
 */
using System;

namespace ZalteVex.Comunicacao.Caixa
{
    public class AtualizarBinariosEventArgs : EventArgs
    {
        public AtualizarBinariosEventArgs(string[] arquivos)
        {
            Arquivos = arquivos;
        }

        public string[] Arquivos { get; private set; }
    }
}
