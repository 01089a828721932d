/*
 * Event data naming a file that has been received; the name is fixed at construction.
 */
using System;
using ZalteVex.Comunicacao;

namespace ZalteVex.Comunicacao.Monitoramento
{
    public class ArquivoRecebidoEventArgs:EventArgs   
    {
        public string NomeArquivo { get; private set; }

        public ArquivoRecebidoEventArgs(string arquivoRecebido)
        {
            NomeArquivo = arquivoRecebido;
        }     
    }
}
