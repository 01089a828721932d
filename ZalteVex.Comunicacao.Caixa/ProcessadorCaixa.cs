/*
 * Handles one side of a binary-version exchange over a Cliente connection. DefinirDiretorio builds
 * the local list of name-and-hash entries for the .exe and .dll files in a directory. When the
 * peer sends its own list, any remote entry with no exact local match is reported through
 * AtualizarBinarios, and the local list is then sent back once. A ManualResetEvent lets
 * AguardarProcessamento block until that send has happened or the object is disposed.
 */
using ZalteVex.Utilidades;
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace ZalteVex.Comunicacao.Caixa
{
    public delegate void AtualizaBinariosEventHandler(object sender, AtualizarBinariosEventArgs e);

    public class ProcessadorCaixa : IProcessadorDeMensagens, IDisposable
    {
        private Cliente _cliente;
        /// <summary>
        /// Starts unsignalled; it is set after update handlers run, after the local list is sent,
        /// or on Dispose, and setting it releases AguardarProcessamento.
        /// </summary>
        private ManualResetEvent _aguardarAtualizacao = new ManualResetEvent(false);
        /// <summary>
        /// Never reset, so the local list goes out at most once per instance.
        /// </summary>
        private bool _configuracoesEnviadas;
        private string _diretorioBinarios;

        public void DefinirCliente(Cliente cliente)
        {
            _cliente = cliente;
        }

        private void AplicarConfiguracoes()
        {
            var extensoesBinarios = new string[] { ".exe", ".dll" };
            // Only the top level of the directory is scanned; the extension is lowercased, so
            // APP.DLL also matches.
            var binarios = Directory.GetFiles(_diretorioBinarios)
                .Where(c => extensoesBinarios.Contains(Path.GetExtension(c).ToLower())).ToArray();

            // Each entry is the file name, a semicolon and the file's MD5 text; remote entries are
            // compared against these as whole strings.
            InformacoesLocais = binarios.Select(c => $"{Path.GetFileName(c)};{HashMD5.ObterHashDoArquivo(c)}").ToArray();
        }

        public string DiretorioBinarios { get { return _diretorioBinarios; } }

        public void EnviarConfiguracoes()
        {
            if (!_configuracoesEnviadas)
            {
                // Requires DefinirCliente to have been called first; the flag is set only after
                // the send call returns.
                EnviarComando(ProtocoloCaixa.InformacoesDeBinarios, InformacoesLocais);
                _configuracoesEnviadas = true;

                if (_aguardarAtualizacao != null)
                {
                    _aguardarAtualizacao.Set();
                }
            }
        }

        /// <summary>
        /// Malformed bytes arrive here as ErroSerializacao, not as an exception from Desserializar.
        /// </summary>
        public void ProcessarMensagem(MensagemRecebidaEventArgs mensagem)
        {
            PacoteCaixa pacote = PacoteCaixa.Desserializar(mensagem.ValorRecebido);
            ProcessarPacote(pacote);
        }

        private void ProcessarPacote(PacoteCaixa pacote)
        {
            // Only these two commands are acted on; any other command is ignored.
            switch (pacote.Comando)
            {
                case ProtocoloCaixa.InformacoesDeBinarios:
                    InformacoesDeBinarios(pacote);
                    break;
                case ProtocoloCaixa.ErroSerializacao:
                    EnviarComando(ProtocoloCaixa.ReenviarUltimoPacote);
                    break;
            }
        }


        /// <summary>
        /// Recebe as informações do Ponto De Venda.
        /// </summary>
        /// <param name="pacote"></param>
        private void InformacoesDeBinarios(PacoteCaixa pacote)
        {
            // Stored even when the local list was already sent, although the comparison below then
            // does not run.
            InformacoesRemotas = pacote.Informacoes;

            // A null or empty remote list skips the comparison; InformacoesLocais must already be
            // set by DefinirDiretorio, or the Contains query throws.
            if (!_configuracoesEnviadas &&
                InformacoesRemotas != null &&
                InformacoesRemotas.Length > 0)
            {
                //Necessita atualizar.
                var arquivosAtualizar = (from remoto in InformacoesRemotas
                                         where !InformacoesLocais.Contains(remoto)
                                         select remoto).ToArray();

                // Example: remote "app.exe;X" and local "app.exe;Y" differ as whole strings, so
                // app.exe is reported; a remote file that is absent locally is reported too.
                if (arquivosAtualizar.Length > 0)
                {
                    ExecutarAtualizacaoArquivos(arquivosAtualizar);
                }

                // Waiters are released only after the AtualizarBinarios handlers have returned,
                // since those handlers run synchronously above.
                _aguardarAtualizacao.Set();
            }
            // Reached for every InformacoesDeBinarios packet; after the first send it does
            // nothing.
            EnviarConfiguracoes();

        }

        public event AtualizaBinariosEventHandler AtualizarBinarios;

        private void ExecutarAtualizacaoArquivos(string[] arquivos)
        {
            if (AtualizarBinarios != null)
            {
                // Handlers get only the text before the first semicolon; with no subscribers
                // nothing is reported.
                var eventArgs = new AtualizarBinariosEventArgs(arquivos.Select(c => c.Split(';')[0]).ToArray());
                AtualizarBinarios(this, eventArgs);
            }
        }

        /// <summary>
        /// Envia um comando simples ao Ponto de venda.
        /// </summary>
        /// <param name="comando"></param>
        public void EnviarComando(ProtocoloCaixa comando)
        {
            EnviarComando(comando, null);
        }

        /// <summary>
        /// Envia um comando com informações ao Ponto de venda.
        /// </summary>
        /// <param name="comando"></param>
        /// <param name="informacoes"></param>
        public void EnviarComando(ProtocoloCaixa comando, string[] informacoes)
        {
            // Each call builds and serializes a new packet; a null field list sends only the
            // ten-byte header.
            _cliente.Enviar(new PacoteCaixa(comando, informacoes).Serializar());
        }

        /// <summary>
        /// Informações dos arquivos em execução no computador atual.
        /// </summary>
        public string[] InformacoesLocais { get; set; }

        /// <summary>
        /// Informações dos arquivos em execução no ponto de venda.
        /// </summary>
        public string[] InformacoesRemotas { get; set; }

        /// <summary>
        /// Define o diretório onde estão todos os binários.
        /// </summary>
        /// <param name="diretorioBinarios"></param>
        public void DefinirDiretorio(string diretorioBinarios)
        {
            // Recomputes InformacoesLocais at once, hashing every matching file.
            _diretorioBinarios = diretorioBinarios;
            AplicarConfiguracoes();
        }

        /// <summary>
        /// Aguarda os processamentos do ProcessadorCaixa.
        /// </summary>
        public void AguardarProcessamento()
        {
            // Blocks with no timeout until the event is set; returns at once if the local list was
            // already sent.
            if (!_configuracoesEnviadas)
            {
                _aguardarAtualizacao.WaitOne();
            }
        }


        /// <summary>
        /// Signals the event so that a thread blocked in AguardarProcessamento is released even if
        /// nothing was exchanged.
        /// </summary>
        public void Dispose()
        {
            if (_aguardarAtualizacao != null)
            {
                _aguardarAtualizacao.Set();
            }
            GC.SuppressFinalize(this);
        }
    }
}
