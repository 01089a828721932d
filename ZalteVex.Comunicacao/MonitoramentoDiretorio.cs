/*
 * Moves incoming zip files from the receive directory named by the Registro into the processing
 * directory. On a scheduler server, it instead hands them round-robin over a schedule map whose
 * entries mean local processing or a numbered QUEUE subfolder. IniciarEventoMonitoramento first
 * handles the files already present, then feeds paths from a FileSystemWatcher and a 5-second
 * timer into a shared queue whose lock serializes processing. processarArquivo tries each file up
 * to eleven times, and only names accepted by _arquivosConhecidosExpr are moved; others stay where
 * they are. TransferirPastaProcessando separately tops the processing directory up to ten files
 * per FaturamentosSimultaneos and skips files another process holds open. Failures are appended to
 * log_instrumentado.txt beside the executing assembly.
 */
using System.Text.RegularExpressions;
using ZalteVex.Comunicacao.Monitoramento;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ZalteVex.Utilidades;
using ZalteVex.Definicoes.Servidor;
using System.Threading;

namespace ZalteVex.Comunicacao
{
    public class MonitoramentoDiretorio
    {
        /// <summary>
        /// Directory.GetFiles wildcard patterns, walked in this order. They select the files
        /// counted in the processing directory and the files taken from the receive directory.
        /// </summary>
        List<string> vListaArquivosConhecidos;
        private ZalteVex.Definicoes.Servidor.Registro _registro = ZalteVex.Definicoes.Servidor.Registro.GetInstance();
        private string _diretorioDeProcessamento;
        private string _diretorioDeServidor;
        private string _diretorio;
        private Regex _arquivosConhecidosExpr;
        private ThreadStart _metodoIniciar;
        private bool _ativo;

        /// <summary>
        /// Paths waiting for processarArquivo. The list is also the lock object that serializes
        /// enqueueing and processing across the watcher and timer threads.
        /// </summary>
        List<string> filaArquivosProcessamento = new List<string>();
        List<string> _situacaoAtual = new List<string>();

        public event ArquivoRecebidoEventHandler ArquivoRecebido;

        public MonitoramentoDiretorio(string diretorio)
        {
            _diretorio = diretorio;
            this.ExtensaoArquivo = ".ini";
            this._diretorioDeServidor = _registro.DiretorioRecebimentoArquivos;
            this._diretorioDeProcessamento = _registro.DiretorioProcessar;
            // Only the receive directory is created here; the processing directory must already
            // exist when files are moved into it, or File.Move throws.
            if (!Directory.Exists(this._diretorioDeServidor))
            {
                Directory.CreateDirectory(this._diretorioDeServidor);
            }
            this.vListaArquivosConhecidos = new List<string>();
            this.vListaArquivosConhecidos.Add("venda*nf*.zip");
            this.vListaArquivosConhecidos.Add("venda*.zip");
            this.vListaArquivosConhecidos.Add("complemento_cancelamento*.zip");
            this.vListaArquivosConhecidos.Add("recarga*.zip");
            this.vListaArquivosConhecidos.Add("giftcard*.zip");
            this.vListaArquivosConhecidos.Add("recebimentosfatura*.zip");
            this.vListaArquivosConhecidos.Add("complemento*.zip");


            // Matches a lowercased name that starts with one of the prefixes and has at least one
            // character before .zip. For example, vendas01.zip and complemento_x.zip match, while
            // venda.zip and nota.zip do not. The compl prefix covers both complemento patterns.
            this._arquivosConhecidosExpr = new Regex("^(venda|compl|recarga|giftcard|recebimentosfatura)(.+\\.zip)$");

            // Starts at -1 so that the first getQueueID call returns index 0.
            this._idUltimoAgendamento = -1;
        }
        public void EncerrarMonitoramento()
        {
            this._ativo = false;
        }
        private void NotificarAlteracao(object obj)
        {
            DoDiretorioAlterado((string[])obj);
        }
        /// <summary>
        /// Raises NovosArquivos with the path array itself as sender.
        /// </summary>
        private void DoDiretorioAlterado(string[] arquivos)
        {
            if (NovosArquivos != null)
            {
                NovosArquivos(arquivos, new MonitoramentoDiretorioEventArgs(arquivos));
            }
        }
        private void NotificarArquivosExistentes()
        {
            // NovosArquivos is raised only when at least one file with ExtensaoArquivo, .ini by
            // default, exists in the constructor's directory.
            string[] arquivos = Directory.GetFiles(_diretorio, "*" + ExtensaoArquivo);
            if (arquivos.Length > 0)
            {
                DoDiretorioAlterado(arquivos);
            }
        }

        public event MonitoramentoDiretorioEventHandler NovosArquivos;
        public string ExtensaoArquivo
        {
            get;
            set;
        }
        /// <summary>
        /// Sums the matches for each pattern and stops once the total reaches
        /// FaturamentosSimultaneos*10. For example, with a cap of 20, counts of 15 then 8 give 23
        /// and the loop ends, so the result can pass the cap by the last pattern's count.
        /// </summary>
        private int ContarArquivos()
        {
            var totalArquivos = 0;
            foreach (string extensao in this.vListaArquivosConhecidos)
            {
                totalArquivos += Directory.GetFiles(this._diretorioDeProcessamento, extensao).Count();
                if (totalArquivos >= (_registro.Faturamento.FaturamentosSimultaneos * 10))
                    break;
            }
            return totalArquivos;
        }
        /// <summary>
        /// A successful open means the file is free. On IOException, the low 16 bits of the
        /// HRESULT, which carry the Win32 error code, are compared with 32 and 33; any other
        /// IOException, such as file not found, returns false. Exceptions that are not IOException,
        /// such as UnauthorizedAccessException, reach the caller.
        /// </summary>
        public bool ArquivoEmUso(String arquivo)
        {
            try
            {
                using (File.Open(arquivo, FileMode.Open))
                {
                }
            }
            catch (IOException e)
            {
                var errorCode = System.Runtime.InteropServices.Marshal.GetHRForException(e) & ((1 << 16) - 1);
                return errorCode == 32 || errorCode == 33;
            }
            return false;
        }

        /// <summary>
        /// Each call creates another watcher and timer, so call it once. Files already present are
        /// moved on the caller's thread before the watcher is enabled. The timer rescan then picks
        /// up any file still in the directory, including ones whose move failed or whose name did
        /// not match.
        /// </summary>
        public void IniciarEventoMonitoramento()
        {
            FileSystemWatcher watcher = new FileSystemWatcher();
            watcher.Path = this._diretorioDeServidor;
            watcher.NotifyFilter = NotifyFilters.LastWrite;
            watcher.Filter = "*.*";
            watcher.IncludeSubdirectories = false;

            processarArquivosPreExistentes();
            // Runs on a watcher thread. Repeated Changed events for one file collapse into one
            // queue entry, and processarFilaDeArquivos blocks while another thread holds the
            // queue.
            watcher.Changed += (sender, e) =>
            {
                if (ValidarDiretorioEvento(e.FullPath) && File.Exists(e.FullPath))
                {
                    enfileirarArquivoParaProcessamento(e.FullPath);
                    processarFilaDeArquivos();
                }
            };
            watcher.EnableRaisingEvents = true;


            // System.Timers.Timer raises Elapsed on thread-pool threads, so a pass can overlap the
            // watcher handler or another pass. The queue lock keeps their processing one at a
            // time.
            var timer = new System.Timers.Timer(5000);

            timer.Elapsed += (s, e) =>
            {
                // Unlike the Changed handler, this path queues every entry without
                // ValidarDiretorioEvento; GetFiles returns only files in the top directory.
                var arquivosPreExistentes = Directory.GetFiles(this._diretorioDeServidor);
            if (arquivosPreExistentes.Length > 0)
            {
                foreach (var arquivo in arquivosPreExistentes)
                {

                enfileirarArquivoParaProcessamento(arquivo);
                    processarFilaDeArquivos();
            }
            }
        
        };
            timer.Start();
        }

        /// <summary>
        /// A path is only added if it is not already queued, so repeated events for one file give
        /// one entry. The queue's lock waits for a pass that is processing it.
        /// </summary>
        private void enfileirarArquivoParaProcessamento(string fullPath)
        {
            lock (filaArquivosProcessamento)
            {
                if (filaArquivosProcessamento.IndexOf(fullPath) == -1)
                {
                    filaArquivosProcessamento.Add(fullPath);
                }
            }
        }

        /// <summary>
        /// Holds the queue lock for the whole pass, including every move and retry sleep, which
        /// also stops enfileirarArquivoParaProcessamento from changing the list during the foreach.
        /// After the pass the list is cleared, and a file whose move failed is not re-queued here,
        /// so it waits for the next timer rescan.
        /// </summary>
        private void processarFilaDeArquivos()
        {
            bool gotLock = false;
            try
            {
                Monitor.Enter(filaArquivosProcessamento, ref gotLock);

                if (filaArquivosProcessamento.Count > 0)
                {
                    foreach (var fileFullPath in filaArquivosProcessamento)
                    {
                        processarArquivo(fileFullPath);
                    }
                    filaArquivosProcessamento.Clear();
                }
            }
            finally
            {
                if (gotLock) Monitor.Exit(filaArquivosProcessamento);
            }
        }

        /// <summary>
        /// Moves the files present at startup without taking the queue lock. It runs before the
        /// watcher and timer start.
        /// </summary>
        private void processarArquivosPreExistentes()
        {
            var preExistentes = Directory.GetFiles(this._diretorioDeServidor, "*.*", SearchOption.TopDirectoryOnly);

            foreach (var fileFullPath in preExistentes)
            {
                processarArquivo(fileFullPath);
            }
        }
        /// <summary>
        /// Makes up to 11 attempts, 100 ms apart: limite reaches 11 on the eleventh failure, which
        /// is logged and ends the loop with the file left in place. An unmatched name counts as
        /// success at once, since moverArquivoProcessamento returns without moving it.
        /// </summary>
        private void processarArquivo(string arquivo)
        {
            bool removido = false;
            int limite = 0;
            while (!removido)
            {
                try
                {
                    moverArquivoProcessamento(arquivo);
                    removido = true;
                }
                catch (Exception ex)
                {
                    Thread.Sleep(100);
                    limite++;
                    if (limite > 10)
                    {
                        var folder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                        File.AppendAllText(folder + "\\log_instrumentado.txt", Environment.NewLine + string.Format("Erro ao trasnferir arquivos: {0}", ex.Message));
                        removido = true;
                    }
                }
            }
        }

        /// <summary>
        /// Accepts only an existing non-directory entry directly inside the receive directory,
        /// compared case-insensitively. For example, with receive directory C:\in, the path
        /// C:\IN\a.zip passes, but C:\in\sub\a.zip fails because Combine yields C:\in\a.zip.
        /// </summary>
        private bool ValidarDiretorioEvento(string fullPath)
        {
            if (!File.Exists(fullPath)) return false;

            FileAttributes attr = System.IO.File.GetAttributes(fullPath);
            if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
            {
                return false;
            }

            return (Path.Combine(_diretorioDeServidor, Path.GetFileName(fullPath)).ToLower() == fullPath.ToLower());
        }

        private void moverArquivoProcessamento(string fullPath)
        {
            // The name is lowercased before matching, so VENDA01.ZIP is tested as venda01.zip.
            string fileSearchPattern = Path.GetFileName(fullPath).ToLower();

            if (_arquivosConhecidosExpr.IsMatch(fileSearchPattern))
            {
                // Without the environment variable the role is default, which takes the direct
                // path to the processing directory below.
                var serverRole = Environment.GetEnvironmentVariable("servidor_faturamento.serverrole") ?? "default";
                if (serverRole == "scheduler")
                {
                    // The map is built once and cached in _scheduleMap. The schedulemap
                    // environment value, when set, is used instead of discovering QUEUE folders.
                    if (_scheduleMap == null || _scheduleMap.Length == 0)
                    {
                        string rawMap = Environment.GetEnvironmentVariable("servidor_faturamento.schedulemap") ?? gerarMapaAgendamento();
                        _scheduleMap = (NormalizeScheduleMap(rawMap.Split(';')));
                    }
                    // Round-robin: with the map 0,1,1,3, successive files go local, to QUEUE\1
                    // twice, then to QUEUE\3, and then the cycle repeats.
                    var queueId = getQueueID();
                    var queueTag = _scheduleMap[queueId];
                    // Tag 0 means process on this machine rather than in a queue folder.
                    if (queueTag == "0")
                    {
                        IncluirFilaProcessamento(fullPath);
                        return;
                    }
                    else
                    {
                        var QueueClientFolder = Path.Combine(Path.Combine(_diretorioDeServidor, "QUEUE"), queueTag);
                        // The QUEUE\tag folder is not created here, so File.Move throws if it is
                        // missing. processarArquivo then retries, and each retry calls getQueueID
                        // again, so the next attempt may pick another tag.
                        File.Move(fullPath, Path.Combine(QueueClientFolder, Path.GetFileName(fullPath)));
                    }
                }
                else
                {
                    IncluirFilaProcessamento(fullPath);
                }
            }
        }

        /// <summary>
        /// Raises ArquivoRecebido with the new path only after the move. File.Move throws if a file
        /// with that name is already in the processing directory, and processarArquivo counts that
        /// as a failed attempt.
        /// </summary>
        private void IncluirFilaProcessamento(string fullPath)
        {
            var fileDestination = Path.Combine(this._diretorioDeProcessamento, Path.GetFileName(fullPath));
            File.Move(fullPath, fileDestination);
            if (ArquivoRecebido != null)
            {
                ArquivoRecebido(this, new ArquivoRecebidoEventArgs(fileDestination));
            }
        }

        /// <summary>
        /// Index of the last schedule map entry used; only getQueueID advances it.
        /// </summary>
        int _idUltimoAgendamento;

        /// <summary>
        /// Expanded queue tags, null until the first move in scheduler role.
        /// </summary>
        string[] _scheduleMap;

        /// <summary>
        /// Advances the index and wraps to 0 at the map length; with length 3, successive calls
        /// yield 0, 1, 2, 0.
        /// </summary>
        private int getQueueID()
        {
            _idUltimoAgendamento++;
            if (_idUltimoAgendamento >= _scheduleMap.Length)
                _idUltimoAgendamento = 0;
            return _idUltimoAgendamento;
        }

        /// <summary>
        /// Expands a token of the form digits*count into count copies of the digits, so 2*3 becomes
        /// 2,2,2 and 4*0 adds nothing. Any other token, including an empty one, is kept as it is.
        /// </summary>
        private string[] NormalizeScheduleMap(string[] originalMap)
        {
            var dirPattern = new Regex(@"^\d+\*\d+$");

            var newMap = new List<string>();

            foreach (var token in originalMap)
            {

                if (dirPattern.IsMatch(token))
                {
                    var tags = token.Split('*');
                    newMap.AddRange(Enumerable.Repeat(tags[0], int.Parse(tags[1])));
                }
                else
                {
                    newMap.Add(token);
                }
            }
            return newMap.ToArray();
        }

        /// <summary>
        /// Builds 0 followed by the name of each all-digit QUEUE subfolder; folders 1, 2 and tmp
        /// give 0;1;2. Without a QUEUE directory it returns just 0, so every file stays local.
        /// </summary>
        private string gerarMapaAgendamento()
        {
            string queueBasePath = Path.Combine(this._diretorioDeServidor, "QUEUE");
            Regex dirNamePattern = new Regex(@"^\d+$");
            string _queueMap = "0";
            if (Directory.Exists(queueBasePath))
            {

                foreach (var folder in Directory.GetDirectories(queueBasePath).Where(f => dirNamePattern.IsMatch(Path.GetFileName(f))))
                {
                    _queueMap += ";" + Path.GetFileName(folder);
                }
            }
            return _queueMap;
        }

        /// <summary>
        /// Fills the processing directory up to FaturamentosSimultaneos*10 files; for example, 2
        /// simultaneous and 15 counted leaves room for 5. Candidates are gathered pattern by
        /// pattern, with the room recalculated after each, then moved unless another process has
        /// them open. A candidate whose name already exists in the processing directory is deleted
        /// from the receive directory instead. Any exception ends the pass and is logged.
        /// </summary>
        public void TransferirPastaProcessando()
        {
            try
            {
                var contarArquivos = this.ContarArquivos();
                var qtdeArquivosTransferencia = _registro.Faturamento.FaturamentosSimultaneos*10 - contarArquivos;
                if (qtdeArquivosTransferencia > 0)
                {
                    List<string> lstArquivos = new List<string>();
                    foreach (string extensao in this.vListaArquivosConhecidos)
                    {
                        if (qtdeArquivosTransferencia <= 0) break;
                        lstArquivos.AddRange(Directory.GetFiles(this._diretorioDeServidor, "compl*.zip").Take(3));
                        lstArquivos.AddRange(Directory.GetFiles(this._diretorioDeServidor, extensao).Take(qtdeArquivosTransferencia));
                        qtdeArquivosTransferencia = (_registro.Faturamento.FaturamentosSimultaneos*10) - (contarArquivos + lstArquivos.Count);
                    }
                    foreach (string file in lstArquivos)
                    {
                        if (!ArquivoEmUso(file))
                        {
                            if (File.Exists(Path.Combine(_diretorioDeProcessamento, Path.GetFileName(file))))
                            {
                                File.Delete(file);
                                continue;
                            }
                            File.Move(file, Path.Combine(_diretorioDeProcessamento, Path.GetFileName(file)));
                            continue;
                        }
                        // Files held open are only logged, one pair of lines per locking process,
                        // and stay in the receive directory for a later call.
                        var processos = FileUtil.WhoIsLocking(file);
                        foreach (var process in processos)
                        {
                            var folder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                            File.AppendAllText(folder + "\\log_instrumentado.txt", Environment.NewLine + string.Format("O arquivo {0} está em uso!", Path.GetFileName(file)));
                            File.AppendAllText(folder + "\\log_instrumentado.txt", Environment.NewLine + string.Format("Nome do Processo {0}, PID: {1}", process.ProcessName, process.Id));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var folder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                File.AppendAllText(folder + "\\log_instrumentado.txt", Environment.NewLine + string.Format("Erro ao trasnferir arquivos: {0}", ex.Message));
            }
        }
    }
}
