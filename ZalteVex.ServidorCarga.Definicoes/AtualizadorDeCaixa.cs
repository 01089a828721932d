/*
 * Drives data loads from this server's database to its registers and, on a store server, to the
 * store's own database, using the load manager built once in the constructor. Construction
 * resolves the registry, builds the manager, snapshots the registers it reports, loads the load
 * schema and reads the store server list. Each public operation then finds a register's handler by
 * number and sends either the whole table set or a named group's subset. Status from the manager
 * and from single-use handlers is forwarded to the registered listeners. A static claim lets one
 * remote client at a time control the instance.
 */
using ZalteVex.Definicoes;
using ZalteVex.Definicoes.BancoDeDados;
using ZalteVex.Definicoes.Servidor;
using ZalteVex.EstruturaDeCaixas;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.Utilidades;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZalteVex.ServidorCarga.Definicoes
{
    /// <summary>
    /// Deriving from MarshalByRefObject makes remote callers work with a reference to this instance
    /// rather than a copy, so events and the static claim act on the one server-side object.
    /// </summary>
    public class AtualizadorDeCaixa :MarshalByRefObject
    {
        /// <summary>
        /// Listeners added by RegistrarEvento; every status message is relayed to them with its
        /// text and percentage.
        /// </summary>
        private event RegistrarMensagem _evento;
        private GerenciadorDeCarga _gerenciador;
        private Registro _registro;
        private CaixaParaCarga[] _caixasParaCarga;
        private CaixaParaCarga[] _caixasParaCargaAtivos;
        private static Guid _instanciaRemota = Guid.Empty;
        private static readonly object _travaInstanciaRemota = new object();
        private EstruturaCaixas _estruturaCaixas;
        private ServidorDeLoja[] _servidoresDeLoja;
        /// <summary>
        /// Holds the last number read by ObterNumeroCarga and is returned again when a later lookup
        /// finds no handler; it starts at 0.
        /// </summary>
        private int numCargaAtualDoCaixa = 0;

        public AtualizadorDeCaixa(Registro registro)
        {
            // A null registry falls back to the shared instance from Registro.GetInstance, so both
            // constructors end up with a usable registry.
            if (registro == null)
            {
                _registro = Registro.GetInstance();
            }
            else
            {
                _registro = registro;
            }
            DefinirGerenciador();

        }
        public AtualizadorDeCaixa()
        {
            _registro = Registro.GetInstance();
            DefinirGerenciador();
        }

        public void RegistrarEvento(RegistrarMensagem evento)
        {
            _evento += evento;
        }

        private void DefinirGerenciador()
        {
            // Only a store server passes its branch code and region number; any other server type
            // passes an empty code and region 0.
            _gerenciador = new GerenciadorDeCarga(_registro, _registro.TipoDeServidor == TipoDeServidor.ServidorDeLoja ? _registro.ServidorDeLoja.CodigoDaFilial : string.Empty, _registro.TipoDeServidor == TipoDeServidor.ServidorDeLoja ? _registro.ServidorDeLoja.NumeroDaRegiao : 0);
            _gerenciador.StatusModificado += _gerenciador_StatusModificado;

            _gerenciador.BuscarInformacoesDosCaixas();
            // Both arrays are built once here and are not rebuilt later. For example, handlers
            // numbered 3, 1 and 2 with 2 inactive give Caixas [1, 2, 3] and CaixasAtivos [1, 3].
            _caixasParaCarga = _gerenciador.Manipuladores.Select(manip => new CaixaParaCarga(manip.NumeroDoCaixa, manip.CodigoFilial)).OrderBy(caixa=>caixa.NumeroDoCaixa).ToArray();
            _caixasParaCargaAtivos = _gerenciador.Manipuladores.Where(manip => manip.Ativo).Select(manip => new CaixaParaCarga(manip.NumeroDoCaixa, manip.CodigoFilial)).OrderBy(caixa=>caixa.NumeroDoCaixa).ToArray();
            AbrirArquivoEsquemaDeCarga();
            BuscarInformacoesDasLojas();
        }

        private void BuscarInformacoesDasLojas()
        {
            try {
                using (IPersistencia persistencia = PersistenciaOracle.NovaInstancia(_registro.BancoDeDados.ObterStringDeConexao()))
                {
                    _estruturaCaixas = new EstruturaCaixas(persistencia);
                    // Only entries of type "LJ" become store servers, each holding its branch code
                    // and address.
                    _servidoresDeLoja = _estruturaCaixas.FiliaisServidores.Where(serv => serv.Tipodeservidor == "LJ").Select(serv=>new ServidorDeLoja(serv.Codfilial,serv.Endereco)).ToArray();
                }
            } catch(Exception e) {
                // A connection failure is only appended to a log file in the working directory, so
                // ServidoresDeLoja stays null and construction still completes.
                File.AppendAllText("Log-Atualizador.txt","Erro ao conectar para obter filiais: "+e.Message+"\n");
            }
        }

        private void AbrirArquivoEsquemaDeCarga()
        {
            // The load schema file ships with this library and is copied beside the program by the build.
            // If it is absent, no schema is loaded and the manager keeps whatever tables it already has.
            string caminhoDoEsquema = Path.Combine(_registro.DiretorioDeInstalacao, "carga_total.xml");
            if (File.Exists(caminhoDoEsquema))
            {
                _gerenciador.CarregarEsquemaDeCarga(caminhoDoEsquema);
            }
        }

        private void _gerenciador_StatusModificado(string texto, int percentual)
        {
            _evento?.Invoke(texto, percentual);
        }

        public void AtualizarTabelas(string[] tabelas)
        {
            // A new handler is built for each call on this server's own connection string and is
            // subscribed so its progress reaches the same listeners.
            ManipuladorDeCarga manipulador = new ManipuladorDeCarga(false, _registro.BancoDeDados.ObterStringDeConexao());
            manipulador.StatusModificado += _gerenciador_StatusModificado;
            AtualizarTabelas(tabelas, manipulador);
        }

        private void AtualizarTabelas(string[] tabelas, ManipuladorDeCarga manipulador)
        {
            List<Type> paraAtualizar = new List<Type>();
            // Names are matched exactly against entity type names. Winthor entities are added
            // first and register entities after them, and a name found in both lists is added once
            // from each.
            var paraAtualizarAux = Entidades.Winthor.PropagadorDeEntidade.ObterEntidades().Where(tab => tabelas.Contains(tab.Name));
            if (paraAtualizarAux.Count() > 0)
            {
                paraAtualizar.AddRange(paraAtualizarAux);
            }
            paraAtualizarAux = Entidades.Caixa.PropagadorDeEntidade.ObterEntidades().Where(tab => tabelas.Contains(tab.Name));
            if (paraAtualizarAux.Count() > 0)
            {
                paraAtualizar.AddRange(paraAtualizarAux);
            }
            // When no name matches, the handler is not called at all.
            if (paraAtualizar.Count > 0)
            {
                manipulador.AtualizarTabelas(paraAtualizar.ToArray());
            }
        }

        public void AtualizarTabelasDoCaixa(CaixaParaCarga caixa, string[] tabelas)
        {
            // The lookup uses only the register number and ignores the branch code, taking the
            // first handler with that number. An unknown register is silently ignored.
            ManipuladorDeCarga manipulador = _gerenciador.Manipuladores.Where(manip => manip.NumeroDoCaixa == caixa.NumeroDoCaixa).FirstOrDefault();
            if (manipulador != null)
            {
                AtualizarTabelas(tabelas, manipulador);
            }
        }

        public void EnviarCargaParcial(CaixaParaCarga caixa, string nomeDoGrupo)
        {
            ManipuladorDeCarga manipulador = _gerenciador.Manipuladores.Where(manip => manip.NumeroDoCaixa == caixa.NumeroDoCaixa).FirstOrDefault();
            if (manipulador != null)
            {
                var grupos = _registro.ServidorDeCarga.GruposDeCarga;
                var grupo = grupos.Where(gp => gp.Nome == nomeDoGrupo).FirstOrDefault();
                // An unknown group name does not narrow the set: "X" with no such group sends
                // every table in the manager's list, though still through the partial-load call
                // without the extra true argument that EnviarCargaTotal passes.
                List<Tabela> tabelasParaEnvio = grupo == null ? _gerenciador.Tabelas : _gerenciador.Tabelas.Where(tab => grupo.Tabelas.Contains(tab.Nome)).ToList();
                if (tabelasParaEnvio.Count > 0)
                {
                    manipulador.ExecutarCarga(tabelasParaEnvio);
                }
            }
        }

        public int ObterNumeroCarga(CaixaParaCarga caixa)
        {
            ManipuladorDeCarga manipulador = _gerenciador.Manipuladores.Where(manip => manip.NumeroDoCaixa == caixa.NumeroDoCaixa).FirstOrDefault();
            if (manipulador != null)
            {
                // The stored number is overwritten only on a successful lookup, so an unknown
                // register returns the previous result.
                numCargaAtualDoCaixa = manipulador.ObterNumeroCarga();
            }
            return numCargaAtualDoCaixa;
        }

        public void EnviarCargaTotal(CaixaParaCarga caixa)
        {
            ManipuladorDeCarga manipulador = _gerenciador.Manipuladores.Where(manip => manip.NumeroDoCaixa == caixa.NumeroDoCaixa).FirstOrDefault();
            if (manipulador != null)
            {
                manipulador.ExecutarCarga(_gerenciador.Tabelas, true);
            }
        }

        public bool CriarDBLink(CaixaParaCarga caixa)
        {
            ManipuladorDeCarga manipulador = _gerenciador.Manipuladores.Where(manip => manip.NumeroDoCaixa == caixa.NumeroDoCaixa).FirstOrDefault();
            // Short-circuits to false when no handler has this register number; otherwise the
            // result is whatever the handler reports, using this server's identification string
            // and credentials.
            return manipulador != null && manipulador.CriarDBLink(_registro.BancoDeDados.ObterStringDeIdentificacao(), _registro.BancoDeDados.Usuario, _registro.BancoDeDados.Senha);
        }

        public bool CriarDBLinkServidorDeLoja()
        {
            // Returns false on any server that is not a store server, without touching the local
            // handler.
            return _registro.TipoDeServidor == TipoDeServidor.ServidorDeLoja && _gerenciador.ManipuladorLocal.CriarDBLink(_registro.BancoDeDados.ObterStringDeIdentificacao(), _registro.BancoDeDados.Usuario, _registro.BancoDeDados.Senha);
        }

        public void EnviarCargaTotalServidorDeLoja()
        {
            if (_registro.TipoDeServidor == TipoDeServidor.ServidorDeLoja)
            {
                _gerenciador.ManipuladorLocal.ExecutarCarga(_gerenciador.Tabelas, true);
            }
        }

        public void EnviarCargaParcialServidorDeLoja(string nomeDoGrupo)
        {
            if (_registro.TipoDeServidor == TipoDeServidor.ServidorDeLoja)
            {
                var grupos = _registro.ServidorDeCarga.GruposDeCarga;
                var grupo = grupos.Where(gp => gp.Nome == nomeDoGrupo).FirstOrDefault();
                List<Tabela> tabelasParaEnvio = grupo == null ? _gerenciador.Tabelas : _gerenciador.Tabelas.Where(tab => grupo.Tabelas.Contains(tab.Nome)).ToList();
                if (tabelasParaEnvio.Count > 0)
                {
                    _gerenciador.ManipuladorLocal.ExecutarCarga(tabelasParaEnvio);
                }
            }
        }

        public string[] ObterEsquemasDeCarga()
        {
            // These group names are the values EnviarCargaParcial and
            // EnviarCargaParcialServidorDeLoja look up by name.
            return _registro.ServidorDeCarga.GruposDeCarga.Select(grupo => grupo.Nome).ToArray();
        }

        /// <summary>
        /// The claim is held in a static field, so one remote client at a time holds it across
        /// every instance in the process. Returns true only when the caller gets the claim; the
        /// lock keeps two callers from both getting it.
        /// </summary>
        public bool DefinirInstanciaRemota(Guid guid)
        {
            lock (_travaInstanciaRemota)
            {
                if (_instanciaRemota == Guid.Empty)
                {
                    _instanciaRemota = guid;
                    return true;
                }
                else
                {
                    try
                    {
                        // Raising an empty status with percentage -1 probes the current listeners.
                        // If invoking them throws, the holder is treated as gone, the claim is
                        // cleared and the call is retried. The retry happens inside the same lock,
                        // which is re-entrant for the same thread, and now finds the claim free.
                        _gerenciador_StatusModificado(null, -1);
                    }
                    catch {
                        _instanciaRemota = Guid.Empty;
                        return DefinirInstanciaRemota(guid);
                    }
                    return false;
                }
            }
        }

        public void FinalizarInstanciaRemota()
        {
            // No guid is taken, so any caller clears the claim whoever holds it, and it does so
            // outside the lock.
            _instanciaRemota = Guid.Empty;
        }

        public CaixaParaCarga[] Caixas
        {
            get{
                return _caixasParaCarga;
            }
        }

        public CaixaParaCarga[] CaixasAtivos
        {
            get
            {
                return _caixasParaCargaAtivos;
            }
        }

        public ServidorDeLoja[] ServidoresDeLoja
        {
            get
            {
                return _servidoresDeLoja;
            }
        }

        public string[] TabelasWinthor
        {
            get
            {
                // Rebuilt on every read; these are the names AtualizarTabelas can match from the
                // Winthor entities.
                return Entidades.Winthor.PropagadorDeEntidade.ObterEntidades().Select(tab => tab.Name).ToArray();
            }
        }
        public string[] TabelasCaixa
        {
            get
            {
                return Entidades.Caixa.PropagadorDeEntidade.ObterEntidades().Select(tab => tab.Name).ToArray();
            }
        }

        public bool ConexaoRemotaAtiva()
        {
                // The value never changes, so a remote caller learns only whether the call itself
                // got through.
                return true;
        }

    }
}
