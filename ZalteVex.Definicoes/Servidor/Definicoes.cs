/*
 * Plain settings holders for a server: a user name, a table numbering range, audit scheduling and
 * credentials, billing processing options and named groups of tables. Each class has a public
 * parameterless constructor that leaves every property at its default, next to constructors that
 * fill the properties directly, some of them internal and so usable only inside this assembly.
 * Only Faturamento's shorter constructor clamps an input, and only Numerador derives a value, a
 * hash over its four fields built through HashMD5.
 */
using ZalteVex.Utilidades;
using System.Collections.Generic;

namespace ZalteVex.Definicoes
{
    namespace Servidor
    {
        public class WinthorAnyWhere
        {
            internal WinthorAnyWhere(string usuarioWinthor)
            {
                UsuarioWinthor = usuarioWinthor;
            }

            /// <summary>
            /// Leaves UsuarioWinthor null until it is set.
            /// </summary>
            public WinthorAnyWhere()
            {

            }
            public string UsuarioWinthor { get; set; }
        }

        public class Numerador
        {
            public Numerador()
            {

            }

            internal Numerador(string tabela, decimal valorInicial, decimal valorAtual, decimal valorFinal)
            {
                Tabela = tabela;
                ValorInicial = valorInicial;
                ValorAtual = valorAtual;
                ValorFinal = valorFinal;
            }

            /// <summary>
            /// The setter is internal, so code outside this assembly cannot set Tabela at all:
            /// after the public constructor it stays null, and only the internal constructor fills
            /// it.
            /// </summary>
            public string Tabela { get; internal set; }
            public decimal ValorInicial { get; set; }
            public decimal ValorAtual { get; set; }
            public decimal ValorFinal { get; set; }

            /// <summary>
            /// Formats the four fields into one labelled string and hashes it, so any change to a
            /// field changes the result. For example, table X with 1, 5 and 100 hashes
            /// "Tabela:X;ValorInicial:1;ValorAtual:5;ValorFinal:100". Decimals keep their scale and
            /// follow the current culture when formatted, so 5.0m gives "5.0" and a different hash
            /// than 5m, and a comma culture gives "1,5" where others give "1.5".
            /// </summary>
            internal string ObterHash()
            {
                return HashMD5.ObterHashDoTexto(string.Format("Tabela:{0};ValorInicial:{1};ValorAtual:{2};ValorFinal:{3}", Tabela, ValorInicial, ValorAtual, ValorFinal));
            }
        }

        public class Auditoria
        {
            internal Auditoria(bool auditoriaAtiva, string horarioAuditoria, string destinatariosEmail, string usuarioSO, string senhaUsuarioSO, int timeOutParaValidarConexao, bool ExibirLogCaixa)
            {
                AuditoriaAtiva = auditoriaAtiva;
                HorarioAuditoria = horarioAuditoria;
                DestinatariosEmail = destinatariosEmail;
                UsuarioSO = usuarioSO;
                SenhaUsuarioSO = senhaUsuarioSO;
                TimeOutParaValidarConexao = timeOutParaValidarConexao;
                // The parameter has the same name as the property, so "this." is what selects the
                // property; without it the parameter would be assigned to itself and the property
                // would stay false.
                this.ExibirLogCaixa = ExibirLogCaixa;
            }
            public Auditoria()
            {

            }
            public bool AuditoriaAtiva { get; set; }
            public string HorarioAuditoria { get; set; }
            public string DestinatariosEmail { get; set; }
            public string UsuarioSO { get;  set; }
            public string SenhaUsuarioSO { get;  set; }
            public int TimeOutParaValidarConexao { get; set; }
            public bool ExibirLogCaixa { get; set; }
        }

        public class Faturamento
        {
            /// <summary>
            /// FaturamentosSimultaneos is clamped into 1 to 30 after all assignments, and the
            /// integer is cast to the enum without checking that it matches a defined member.
            /// </summary>
            public Faturamento(int faturamentosSimultaneos, int tipoDeProcessamento, string dllIntegracao, string classeDoProcessador, string marcoZero, string exibirPendencias, bool monitorarLog, bool ignorarPrecisaoDosCampos, bool faturamentoLimitado, bool recepcaoJson, bool processamentoServico)
            {
                FaturamentosSimultaneos = faturamentosSimultaneos;
                TipoDeProcessamento = (TipoDeProcessamento)tipoDeProcessamento;
                DllIntegracao = dllIntegracao;
                ClasseDoProcessador = classeDoProcessador;
                MarcoZero = marcoZero;
                MonitorarLog = monitorarLog;
                ExibirPendencias = exibirPendencias;
                IgnorarPrecisaoDosCampos = ignorarPrecisaoDosCampos;
                FaturamentoLimitado = faturamentoLimitado;
                RecepcaoJson = recepcaoJson;
                ProcessamentoServico = processamentoServico;



                // Out of range values go to the nearest bound: 45 becomes 30, 0 or -3 becomes 1,
                // and 12 is kept.
                if ( FaturamentosSimultaneos > 30 )
                {
                    FaturamentosSimultaneos = 30;
                }
                else if(FaturamentosSimultaneos < 1)
                {
                    FaturamentosSimultaneos = 1;
                }
            }

            /// <summary>
            /// This constructor also stores the queue address, user, password, port and log days,
            /// all as strings. It stores FaturamentosSimultaneos exactly as given, with no clamping
            /// into 1 to 30.
            /// </summary>
            public Faturamento(int faturamentosSimultaneos, int tipoDeProcessamento, string dllIntegracao, string classeDoProcessador, string marcoZero, string exibirPendencias, bool monitorarLog, bool ignorarPrecisaoDosCampos, bool faturamentoLimitado, string ipFila, string usuario, string senha, string porta, string qtdDiasLog, bool recepcaoJson, bool processamentoServico)
            {
                FaturamentosSimultaneos = faturamentosSimultaneos;
                TipoDeProcessamento = (TipoDeProcessamento)tipoDeProcessamento;
                DllIntegracao = dllIntegracao;
                ClasseDoProcessador = classeDoProcessador;
                MarcoZero = marcoZero;
                MonitorarLog = monitorarLog;
                ExibirPendencias = exibirPendencias;
                IgnorarPrecisaoDosCampos = ignorarPrecisaoDosCampos;
                FaturamentoLimitado = faturamentoLimitado;
                EnderecoFila = ipFila;
                UsuarioFila = usuario;
                SenhaFila = senha;
                PortaFila = porta;
                QtdDiaslog = qtdDiasLog;
                RecepcaoJson = recepcaoJson;
                ProcessamentoServico = processamentoServico;
            }

            public Faturamento()
            {

            }

            public int FaturamentosSimultaneos { get; set; }
            public TipoDeProcessamento TipoDeProcessamento { get; set; }
            public string DllIntegracao { get; set; }
            public string ClasseDoProcessador { get; set; }
            public string MarcoZero { get; set; }
            public string ExibirPendencias { get; set; }
            public bool MonitorarLog { get; set; }
            public bool IgnorarPrecisaoDosCampos { get; set; }
            public bool FaturamentoLimitado { get; set; }
            public string EnderecoFila { get; set; }
            public string UsuarioFila { get; set; }
            public string SenhaFila { get; set; }
            public string PortaFila { get; set; }
            public string QtdDiaslog { get; set; }
            public bool RecepcaoJson { get; set; }
            public bool ProcessamentoServico { get; set; }
        }
        public class GruposDeCarga
        {
            /// <summary>
            /// Copies the array into a new list, so later changes to the array do not reach
            /// Tabelas. A null tabelas makes AddRange throw ArgumentNullException.
            /// </summary>
            public GruposDeCarga(string nome, string[] tabelas)
            {
                this.Nome = nome;
                this.Tabelas = new List<string>();
                this.Tabelas.AddRange(tabelas);
            }

            /// <summary>
            /// Tabelas stays null here, so callers must assign a list before adding to it.
            /// </summary>
            public GruposDeCarga()
            {

            }
            public string Nome { get; set; }
            public List<string> Tabelas { get; set; }
        }
    }
}
