using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ZalteVex.Definicoes.Servidor;

namespace ZalteVex.Integracao.ArquivoXML_PC
{
    /// <summary>
    /// Package source of the zips that reach the processing folder (PROCESSAR): each zip becomes a
    /// package; once processed, a zip without inconsistencies is removed and any other is moved to
    /// the rejected folder with its inconsistencies beside it.
    /// </summary>
    public class MonitoramentoDiretorio : IFabricadorDeEsquema
    {
        private static MonitoramentoDiretorio _instancia;
        private readonly Registro _registro = Registro.GetInstance();

        /// <summary>
        /// Zips handed out and not yet finished, so the next poll does not hand them out again.
        /// </summary>
        private readonly List<string> _emProcessamento = new List<string>();

        public static MonitoramentoDiretorio Instancia
        {
            get { return _instancia ?? (_instancia = new MonitoramentoDiretorio()); }
        }

        private MonitoramentoDiretorio() { }

        public PacoteParaProcessamento[] ObterNovosPacotes(int quantidade)
        {
            lock (_emProcessamento)
            {
                var arquivos = Directory.GetFiles(_registro.DiretorioProcessar, "*.zip")
                    .Where(arquivo => !_emProcessamento.Contains(arquivo))
                    .Take(quantidade)
                    .ToArray();
                _emProcessamento.AddRange(arquivos);

                return arquivos.Select(ObterPacoteDeArquivo).ToArray();
            }
        }

        public PacoteParaProcessamento ObterPacoteDeArquivo(string Arquivo)
        {
            return new PacoteArquivoZip(this, Arquivo);
        }

        public void FinalizarProcessamentoDePacote(PacoteParaProcessamento pacote, StringBuilder inconsistencias)
        {
            var arquivo = ((PacoteArquivoZip)pacote).Arquivo;
            try
            {
                if (inconsistencias == null || inconsistencias.Length == 0)
                {
                    File.Delete(arquivo);
                    return;
                }

                Directory.CreateDirectory(_registro.DiretorioArquivosRejeitados);
                var destino = Path.Combine(_registro.DiretorioArquivosRejeitados, Path.GetFileName(arquivo));
                if (File.Exists(destino))
                {
                    File.Delete(destino);
                }
                File.Move(arquivo, destino);
                File.WriteAllText(Path.ChangeExtension(destino, ".log"), inconsistencias.ToString());
            }
            finally
            {
                lock (_emProcessamento)
                {
                    _emProcessamento.Remove(arquivo);
                }
            }
        }
    }
}
