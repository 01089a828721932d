/*
 * Carries the file paths a collector reports through ArquivoGerado, which ColetorDeDados appends
 * to its send list.
 */
using System;

namespace ZalteVex.Comunicacao.Caixa
{
    public class DadosColetadosEventArgs : EventArgs
    {
        public DadosColetadosEventArgs() { }
        public DadosColetadosEventArgs(string[] arquivos)
        {
            Arquivos = arquivos;
        }


        public string[] Arquivos { get; set; }
    }
}
