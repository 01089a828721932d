using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZalteVex.Utilidades
{
    /// <summary>
    /// MD5 of a file or a text as 32 lowercase hex characters.
    /// </summary>
    public static class HashMD5
    {
        public static string ObterHashDoArquivo(string nomeDoArquivo)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(nomeDoArquivo))
                return ParaTexto(md5.ComputeHash(stream));
        }

        public static string ObterHashDoTexto(string texto)
        {
            using (var md5 = MD5.Create())
                return ParaTexto(md5.ComputeHash(Encoding.UTF8.GetBytes(texto)));
        }

        private static string ParaTexto(byte[] hash)
        {
            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }
    }
}
