using System;
using System.IO;
using System.Text;

namespace ZalteVex.Utilidades
{
    /// <summary>
    /// Log of one billing step: lines are gathered with Adicionar and appended to
    /// Log\{nome}_{yyyyMMdd}.log beside the program by Gravar or GravarExcecao.
    /// </summary>
    public class LogFaturamento
    {
        private static readonly object _travaDoArquivo = new object();
        private readonly string _nome;
        private readonly TipoLogFaturamento _tipo;
        private readonly StringBuilder _linhas = new StringBuilder();

        public LogFaturamento(string nome, TipoLogFaturamento tipo)
        {
            _nome = nome;
            _tipo = tipo;
        }

        public void Adicionar(string texto)
        {
            lock (_linhas)
                _linhas.AppendLine(string.Format("{0:dd/MM/yyyy HH:mm:ss.fff} {1}", DateTime.Now, texto));
        }

        /// <summary>
        /// Writes the lines added since the last write.
        /// </summary>
        public void Gravar()
        {
            Escrever(RetirarLinhas());
        }

        /// <summary>
        /// Writes the exception; with EstiloExcecao the lines added before it go first, otherwise
        /// they stay for Gravar.
        /// </summary>
        public void GravarExcecao(Exception excecao)
        {
            string linhas = _tipo == TipoLogFaturamento.EstiloExcecao ? RetirarLinhas() : string.Empty;
            Escrever(linhas + string.Format("{0:dd/MM/yyyy HH:mm:ss.fff} ERRO: {1}{2}", DateTime.Now, excecao, Environment.NewLine));
        }

        private string RetirarLinhas()
        {
            lock (_linhas)
            {
                string linhas = _linhas.ToString();
                _linhas.Clear();
                return linhas;
            }
        }

        private void Escrever(string texto)
        {
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            lock (_travaDoArquivo)
            {
                Directory.CreateDirectory(pasta);
                File.AppendAllText(Path.Combine(pasta, string.Format("{0}_{1:yyyyMMdd}.log", _nome, DateTime.Now)), texto);
            }
        }
    }
}
