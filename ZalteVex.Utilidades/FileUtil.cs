using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace ZalteVex.Utilidades
{
    public static class FileUtil
    {
        /// <summary>
        /// Processes that hold the file open, found through the descriptors listed in /proc/PID/fd.
        /// </summary>
        public static List<Process> WhoIsLocking(string caminho)
        {
            var arquivo = Path.GetFullPath(caminho);
            var processos = new List<Process>();

            foreach (var pasta in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(pasta), out pid))
                    continue;
                try
                {
                    foreach (var descritor in Directory.GetFiles(Path.Combine(pasta, "fd")))
                    {
                        if (LerLink(descritor) == arquivo)
                        {
                            processos.Add(Process.GetProcessById(pid));
                            break;
                        }
                    }
                }
                catch
                {
                    // Processes of other users or already ended cannot be read.
                }
            }

            return processos;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string caminho, byte[] destino, int tamanho);

        private static string LerLink(string caminho)
        {
            var destino = new byte[4096];
            var tamanho = readlink(caminho, destino, destino.Length);
            return tamanho < 0 ? null : Encoding.UTF8.GetString(destino, 0, tamanho);
        }
    }
}
