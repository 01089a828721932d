/*
 * Describes one node of a file tree: a name, a link, a TipoInformacao kind and child entries in
 * Arquivos. The getter creates the child list on first read, so it returns an empty list rather
 * than null unless null is assigned.
 */
using System;
using System.Collections.Generic;

namespace ZalteVex.GerenciadorDownload.Entidades
{
    public class Arquivo
    {
        private List< Arquivo> arquivos_;

        public String Nome { get; set; }
        public String Link { get; set; }
        public TipoInformacao Tipo { get; set; }
        public List<Arquivo> Arquivos
        {
            get
            {
                if(arquivos_ == null)
                {
                    arquivos_ = new List<Arquivo>();
                }

                return arquivos_;
            }
            set
            {
                arquivos_ = value;
            }
        }
    }
}
