/*
 * Holds the top-level list of Arquivo entries, each of which can carry its own children. The
 * getter creates an empty list on first read.
 */
using System.Collections.Generic;

namespace ZalteVex.GerenciadorDownload.Entidades
{
    public class Listagem
    {
        private List<Arquivo> _arquivos;

        public List<Arquivo> Arquivos
        {
            get
            {
                if(_arquivos == null)
                {
                    _arquivos = new List<Arquivo>();
                }
                return _arquivos;
            }
            set
            {
                _arquivos = value;
            }
        }
    }
}
