using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace ZalteVex.GerenciadorDownload
{
    public class MapeadorLinksURL
    {

        public List<LinkHREF> Mapear(string inputString, string linkdiretorio)
        {

            List<LinkHREF> iLinksSaida = new List<LinkHREF>();

            string regex;
            // Takes the value inside double or single quotes, or else the run up to the next
            // whitespace or the tag's closing bracket; both forms fill group 1.
            regex = @"href\s*=\s*(?:[""'](?<1>[^""']*)[""']|(?<1>[^\s>]+))";
            for (Match m = Regex.Match(inputString, regex, RegexOptions.IgnoreCase | RegexOptions.Compiled); m.Success; m = m.NextMatch())
            {

                TipoLink iTipoLink = TipoLink.Arquivo;

                // A link ending in a slash has an empty file name, so it is treated as a folder.
                string iLink = Path.GetFileName(m.Groups[1].ToString());

                if (string.IsNullOrEmpty(iLink))
                {
                    // For "docs/sub/", this gives "docs\sub", the path without the trailing slash;
                    // the site root ("/") has no parent, so it stays as given.
                    iLink = Path.GetDirectoryName(m.Groups[1].ToString()) ?? m.Groups[1].ToString();
                    iTipoLink = TipoLink.Diretorio;
                }


                LinkHREF iLinkSaida = new LinkHREF(iLink, iTipoLink);

                // Path.Combine returns iLink alone when iLink is rooted.
                iLinkSaida.LinkDownload = Path.Combine(linkdiretorio, iLink);

                iLinksSaida.Add(iLinkSaida);

            }

            // Markup with no href yields an empty list.
            return iLinksSaida;
        }


    }

    public enum TipoLink
    {
        Arquivo,
        Diretorio
    }

    public class LinkHREF
    {
        public string Nome { get; set; }

        public TipoLink Tipo { get; set; }

        public string LinkDownload { get; set; }

        public LinkHREF(string nome, TipoLink tipo)
        {
            Nome = nome;
            Tipo = tipo;
        }
    }
}
