/*
 * Event data holding a file-path array; the constructor stores the given array reference, and
 * Arquivos returns that same array.
 */
using System;

namespace ZalteVex.Comunicacao
{
    public class MonitoramentoDiretorioEventArgs : EventArgs
    {
        private string[] _arquivos;

        public MonitoramentoDiretorioEventArgs(string[] arquivos)
        {
            this._arquivos = arquivos;
        }

        public string[] Arquivos
        {
            get { return _arquivos; }
        }
    }
}
