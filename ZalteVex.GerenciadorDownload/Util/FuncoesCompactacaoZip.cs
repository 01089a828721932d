using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace ZalteVex.GerenciadorDownload.Util
{
    public static class FuncoesCompactacaoZip
    {
        /// <summary>
        /// Unpacks the zip into its own folder, keeping the entries' sub-folders and overwriting
        /// files of the same name; arquivos receives the full path of every unpacked file.
        /// </summary>
        public static void Descompactar(string arquivoZip, out string[] arquivos)
        {
            var pasta = Path.GetDirectoryName(Path.GetFullPath(arquivoZip));
            var lista = new List<string>();

            using (var zip = ZipFile.OpenRead(arquivoZip))
            {
                foreach (var entrada in zip.Entries)
                {
                    // Folder entries have no file name.
                    if (string.IsNullOrEmpty(entrada.Name))
                    {
                        continue;
                    }

                    var destino = Path.Combine(pasta, entrada.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(destino));
                    entrada.ExtractToFile(destino, true);
                    lista.Add(destino);
                }
            }

            arquivos = lista.ToArray();
        }
    }
}
