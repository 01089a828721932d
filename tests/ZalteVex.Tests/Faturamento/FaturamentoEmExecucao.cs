using System;
using System.IO;
using System.IO.Compression;
using System.IO.Pipes;
using System.Net.Sockets;
using System.Threading;
using ZalteVex.Definicoes.Servidor;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Faturamento;
using ZalteVex.Integracao;
using ZalteVex.Persistencia;
using ZalteVex.Tests.Integracao;
using ZalteVex.Utilidades;

namespace ZalteVex.Tests.Faturamento
{
    /// <summary>
    /// The billing service runtime (as ServiceLoader starts it) once for the tests of the class:
    /// central stand-in with PCVERSAOBD for the dependency check, file billing from a temporary
    /// receive folder, sync server on 2081 (server type Compatibilidade), the command pipe and the
    /// Remoting queue (processing AppDomain at start). The settings are saved for the child runs
    /// and put back at the end.
    /// </summary>
    public sealed class FaturamentoEmExecucao : IDisposable
    {
        private static readonly string ArquivoDeConfiguracao =
            Path.Combine(Path.GetDirectoryName(typeof(Registro).Assembly.Location), "ZalteVex.Configuracao.xml");

        private readonly string _configuracaoOriginal;
        private readonly string _diretorioAtual;
        private readonly TipoDeServidor _tipoDeServidor;
        private readonly string _recebimento;
        private readonly string _rejeitados;
        private readonly global::ZalteVex.Definicoes.Servidor.Faturamento _faturamento;

        public Registro Registro { get; private set; }
        public string Recebimento { get; private set; }
        public string Rejeitados { get; private set; }

        public FaturamentoEmExecucao()
        {
            _configuracaoOriginal = File.Exists(ArquivoDeConfiguracao) ? File.ReadAllText(ArquivoDeConfiguracao) : null;
            // A run in another AppDomain loads its assemblies from the current directory, which is
            // the program's folder when it runs.
            _diretorioAtual = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(Path.GetDirectoryName(typeof(ServiceRuntime).Assembly.Location));

            Registro = CentralDeTeste.Registro();
            _tipoDeServidor = Registro.TipoDeServidor;
            _recebimento = Registro.DiretorioRecebimentoArquivos;
            _rejeitados = Registro.DiretorioArquivosRejeitados;
            _faturamento = Registro.Faturamento;

            Recebimento = Path.Combine(Path.GetTempPath(), "zaltevex-faturamento-" + Guid.NewGuid().ToString("N")) + "/";
            Rejeitados = Recebimento + "NAO PROCESSADOS/";
            Directory.CreateDirectory(Recebimento);
            Registro.TipoDeServidor = TipoDeServidor.Compatibilidade;
            Registro.DiretorioRecebimentoArquivos = Recebimento;
            Registro.DiretorioArquivosRejeitados = Rejeitados;
            Registro.Faturamento = new global::ZalteVex.Definicoes.Servidor.Faturamento
            {
                FaturamentosSimultaneos = 2, FaturamentoLimitado = true, TipoDeProcessamento = TipoDeProcessamento.AppDomain,
                MarcoZero = "99,99", RecepcaoJson = false, EnderecoFila = "127.0.0.1", UsuarioFila = "guest", SenhaFila = "guest", PortaFila = "5672"
            };
            Registro.SalvarConfiguracoes();

            PrepararCentral().Dispose();
            ServiceRuntime.getInstance().Iniciar();
        }

        public void Dispose()
        {
            ServiceRuntime.getInstance().FecharFaturamento();
            Registro.TipoDeServidor = _tipoDeServidor;
            Registro.DiretorioRecebimentoArquivos = _recebimento;
            Registro.DiretorioArquivosRejeitados = _rejeitados;
            Registro.Faturamento = _faturamento;
            Directory.SetCurrentDirectory(_diretorioAtual);
            if (_configuracaoOriginal == null)
                File.Delete(ArquivoDeConfiguracao);
            else
                File.WriteAllText(ArquivoDeConfiguracao, _configuracaoOriginal);
            Directory.Delete(Recebimento, true);
        }

        /// <summary>
        /// The emptied central stand-in with the routine version the service's dependency check
        /// reads.
        /// </summary>
        public IPersistencia PrepararCentral()
        {
            var central = CentralDeTeste.Preparar();
            central.Persistir(TipoPersistencia.Inserir, new PCVERSAOBD { Rotina = "PCSIS300.PC", Opcao = 13, Versao = "29.07.00.110" });
            return central;
        }

        /// <summary>Billing active again from files (or from the queues), as "1030" then "1029" leave it.</summary>
        public void Ativar(bool fila)
        {
            Registro.Faturamento.RecepcaoJson = fila;
            ServiceRuntime.getInstance().DesativarFaturamento();
            ServiceRuntime.getInstance().AtivarFaturamento();
        }

        /// <summary>
        /// A package zip as a checkout leaves it in the receive folder: the package's XML inside,
        /// the zip moved in whole.
        /// </summary>
        public void DeixarPacote(string nome, EsquemaExportacao esquema)
        {
            var temporario = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
            using (var zip = ZipFile.Open(temporario, ZipArchiveMode.Create))
            using (var escritor = new StreamWriter(zip.CreateEntry(Path.ChangeExtension(nome, ".xml")).Open()))
            {
                escritor.Write(Serializador.Serializar(esquema));
            }
            File.Move(temporario, Recebimento + nome);
        }

        /// <summary>One line on the billing's command pipe.</summary>
        public static void EnviarComando(string comando)
        {
            using (var pipe = new NamedPipeClientStream(".", "FaturamentoVarejo", PipeDirection.Out))
            {
                pipe.Connect(5000);
                using (var escritor = new StreamWriter(pipe))
                {
                    escritor.WriteLine(comando);
                }
            }
        }

        /// <summary>One request line to the sync server on 2081 and all it answers.</summary>
        public static string PedirAoServidorDeSincronizacao(string linha)
        {
            using (var cliente = new TcpClient("127.0.0.1", 2081))
            using (var fluxo = cliente.GetStream())
            {
                var escritor = new StreamWriter(fluxo);
                escritor.WriteLine(linha);
                escritor.Flush();
                return new StreamReader(fluxo).ReadToEnd().Trim();
            }
        }

        public static void Aguardar(Func<bool> condicao, int segundos = 90)
        {
            var limite = DateTime.Now.AddSeconds(segundos);
            while (!condicao())
            {
                if (DateTime.Now > limite)
                    throw new TimeoutException("a condição não ocorreu em " + segundos + " s");
                Thread.Sleep(500);
            }
        }
    }
}
