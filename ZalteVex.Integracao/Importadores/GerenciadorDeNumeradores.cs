/*
 * Hands out sequential numbers for entity fields in two ways: from an Oracle sequence, or from
 * blocks of numbers reserved in a table and cached in the registry. ObterProximoNumeroSequencial
 * checks that the lambda selects a property and builds a sequence name from it. It then reads the
 * next value, and when the sequence is missing or exhausted it rebuilds the sequence from a number
 * reserved through ObterNumeroSequencialDeTabela. ObterProximoNumero instead increments a counter
 * group kept by Registro and reserves a new block only when the current one is used up. One shared
 * instance is reached through Instancia, and each public method holds a lock while it works.
 */
using ZalteVex.Definicoes.Servidor;
using ZalteVex.Entidades;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.Utilidades;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
namespace ZalteVex.Integracao.Importadores
{
    public sealed class GerenciadorDeNumeradores
    {
        /// <summary>
        /// Static lock object, so calls to ObterProximoNumeroSequencial from every thread of the
        /// process are serialized, including any sequence rebuild.
        /// </summary>
        private static readonly object _objectLock = new object();
        private Registro _registro;

        /// <summary>
        /// Size of the range given to a rebuilt sequence: start N and maxvalue N + 499999 give
        /// exactly 500000 values.
        /// </summary>
        private static readonly Decimal QUANTIDADE_DE_NUMERADORES = 500000;
        /// <summary>
        /// Numbers reserved per active checkout when ObterProximoNumero needs a new block.
        /// </summary>
        private static readonly Decimal FATOR_MULTIPLICACAO = 12;

        /// <summary>
        /// Replaced by a new log on each CriarSequence call and written at the end of that call.
        /// </summary>
        private LogFaturamento logFat;
        private static GerenciadorDeNumeradores _instancia;
        /// <summary>
        /// The instance is created on first access and reused afterwards.
        /// </summary>
        public static GerenciadorDeNumeradores Instancia
        {
            get
            {
                if (_instancia == null)
                {
                    _instancia = new GerenciadorDeNumeradores();
                }
                return _instancia;
            }
        }

        private GerenciadorDeNumeradores()
        {
            _registro = Registro.GetInstance();
        }

        /// <summary>
        /// Returns the next value of the sequence derived from the selected property. expressao
        /// must be a direct property access on the lambda parameter, such as x =&gt; x.Prop.
        /// </summary>
        public Decimal ObterProximoNumeroSequencial<TEntidade, TPropriedade>(TEntidade entidade, Expression<Func<TEntidade, TPropriedade>> expressao) where TEntidade : IEntidade, new()
        {
            lock (_objectLock)
            {
                // Rejects anything but parameter.Property where the parameter's type implements
                // IEntidade; x => x.A.B or a method call throws ArgumentException here.
                // ObterNomeDaSequence relies on this check.
                if (!(expressao.Body is MemberExpression && ((MemberExpression)expressao.Body).Member is PropertyInfo && ((MemberExpression)expressao.Body).Expression is ParameterExpression && ((ParameterExpression)((MemberExpression)expressao.Body).Expression).Type.GetInterfaces().Contains(typeof(IEntidade))))
                {
                    throw new ArgumentException("O parâmetro deve fazer referencia à um campo de uma entidade.", "expressao");
                }

                var nomeDaSequence = ObterNomeDaSequence(expressao);

                // A new connection is opened for each call and disposed at the end; the rebuild
                // and the second read also use it.
                using (var persistencia = PersistenciaOracle.NovaInstancia(_registro.BancoDeDados.ObterStringDeConexao()))
                {

                    Decimal proximoNumero;
                    Exception excecaoOriginal;
                    try
                    {
                        proximoNumero = persistencia.ObterNumeroSequencial(nomeDaSequence);
                    }
                    catch (Exception ex)
                    {
                        excecaoOriginal = ex;
                        // The Oracle error is accepted either thrown directly or wrapped one level
                        // deep; it is unwrapped so its message can be inspected.
                        if (excecaoOriginal is Oracle.ManagedDataAccess.Client.OracleException || (excecaoOriginal.InnerException != null && (excecaoOriginal.InnerException is Oracle.ManagedDataAccess.Client.OracleException)))
                        {
                            if (excecaoOriginal.InnerException != null && (excecaoOriginal.InnerException is Oracle.ManagedDataAccess.Client.OracleException))
                            {
                                excecaoOriginal = excecaoOriginal.InnerException;
                            }
                            // Only these two Oracle errors (missing or exhausted sequence) lead to
                            // recreating the sequence and a second read; any other error is
                            // rethrown, and a second failure propagates.
                            if (excecaoOriginal.Message.Contains("ORA-02289") || excecaoOriginal.Message.Contains("ORA-08004"))
                            {
                                CriarSequence(persistencia, nomeDaSequence, entidade, expressao);
                                proximoNumero = persistencia.ObterNumeroSequencial(nomeDaSequence);
                            }
                            else
                            {
                                throw ex;
                            }
                        }
                        else
                        {
                            throw ex;
                        }
                    }
                    return proximoNumero;
                }
            }
        }

        /// <summary>
        /// Rebuilds the sequence in four steps: drop, create at a start number taken from the
        /// table, consume the first value, and reserve the sequence's range in the table. Errors
        /// from drop, create and NEXTVAL are logged and swallowed.
        /// </summary>
        private void CriarSequence<TEntidade, TPropriedade>(IPersistencia persistencia, String nomeDaSequence, TEntidade entidade, Expression<Func<TEntidade, TPropriedade>> expressao) where TEntidade : IEntidade, new()
        {
            // Debug logging is forced on during the rebuild and set back to the configured
            // MonitorarLog value at the end.
            LogDebug.Ativo = true;
            logFat = new LogFaturamento("SEQUENCE", TipoLogFaturamento.Inicializar);
            try
            {
                logFat.Adicionar(String.Format("INICIO - Dropar Sequence {0}", nomeDaSequence));
                // Dropping a sequence that does not exist, as in the ORA-02289 case, only logs an
                // error and continues.
                persistencia.ExecutarScript(String.Format("drop sequence {0}", nomeDaSequence));
                logFat.Adicionar(String.Format("FIM    - Dropar Sequence {0}", nomeDaSequence));
            }
            catch (Exception error_drop)
            {
                logFat.Adicionar(String.Format("Erro ao dropar sequence: {0}", nomeDaSequence));
                logFat.GravarExcecao(error_drop);
            }

            // The value returned for a quantity of 1 becomes the sequence's start value.
            var numeroInicial = persistencia.ObterNumeroSequencialDeTabela(entidade, 1, expressao);

            var script = new StringBuilder();

            try
            {
                logFat.Adicionar(String.Format("INICIO - CREATE Sequence {0}", nomeDaSequence));
                // With numeroInicial 1000 this builds "create sequence <name> start with 1000
                // maxvalue 500999".
                script.Append("create sequence ")
                      .Append(nomeDaSequence)
                      .Append(" start with ")
                      .Append(numeroInicial)
                      .Append(" maxvalue ")
                      .Append(numeroInicial + QUANTIDADE_DE_NUMERADORES - 1); // Número final
                logFat.Adicionar(String.Format("Numerador : {0}", numeroInicial));
                logFat.Adicionar(String.Format("Novo Numerador SEQUENCE: {0}", numeroInicial + QUANTIDADE_DE_NUMERADORES - 1));

                persistencia.ExecutarScript(script.ToString());

                logFat.Adicionar(String.Format("FIM    - CREATE Sequence {0}", nomeDaSequence));
            }
            catch (Exception error_create)
            {
                logFat.Adicionar(String.Format("Erro ao criar sequence: {0}", nomeDaSequence));
                logFat.GravarExcecao(error_create);
            }

            try
            {
                // The first NEXTVAL of a new Oracle sequence returns its start value, so
                // numeroInicial is consumed here before the caller reads again.
                persistencia.ExecutarScript(String.Format("SELECT {0}.NEXTVAL FROM DUAL", nomeDaSequence));
            }
            catch (Exception error_sequence)
            {
                logFat.Adicionar(String.Format("Erro ao consultar sequence: {0}", nomeDaSequence));
                logFat.GravarExcecao(error_sequence);
            }

            logFat.Adicionar(String.Format("INICIO - ObterNumeroSequencialDeTabela", nomeDaSequence));
            // The table reservation of QUANTIDADE_DE_NUMERADORES is made only for its effect; the
            // returned number is discarded.
            persistencia.ObterNumeroSequencialDeTabela(entidade, QUANTIDADE_DE_NUMERADORES, expressao);
            logFat.Adicionar(String.Format("FIM    - ObterNumeroSequencialDeTabela", nomeDaSequence));

            logFat.Gravar();
            LogDebug.Ativo = _registro.Faturamento.MonitorarLog;
        }

        /// <summary>
        /// Builds "DFSEQ_" + type name without a leading "PC" + uppercased property name without a
        /// leading "PROX". For example, type PCPEDC with property ProxNumped gives
        /// DFSEQ_PEDC_NUMPED. The property name is uppercased before "^PROX" is matched, but the
        /// type name is not uppercased, so "^PC" is case sensitive.
        /// </summary>
        private String ObterNomeDaSequence(Expression expressao)
        {
            var ADD_DFSEQ = "DFSEQ_";
            var campoSemPrefixo = Regex.Replace(((PropertyInfo)((MemberExpression)(((LambdaExpression)expressao).Body)).Member).Name.ToUpper(), "^PROX", String.Empty);
            var tabelaSemPrefixo = Regex.Replace(((ParameterExpression)((MemberExpression)(((LambdaExpression)expressao).Body)).Expression).Type.Name, "^PC", String.Empty);
            return String.Format("{0}{1}_{2}", ADD_DFSEQ, tabelaSemPrefixo, campoSemPrefixo);
        }

        /// <summary>
        /// Hands out numbers from a block cached per table in the registry, and goes to the
        /// database only when the block runs out.
        /// </summary>
        public decimal ObterProximoNumero<TEntidade, TPropriedade>(TEntidade entidade, Expression<Func<TEntidade, TPropriedade>> expressao)
            where TEntidade : IEntidade, new()
        {
            lock (this)
            {
                // Counter groups are keyed by the entity's table name.
                var numerador = _registro.ObterGrupoDeNumeracao(entidade.ObterNomeTabela());
                // With ValorAtual 100 and ValorFinal 159 this returns 101. Once ValorAtual equals
                // ValorFinal, a new block is reserved and its first value is returned.
                if (numerador.ValorAtual < numerador.ValorFinal)
                {
                    numerador.ValorAtual += 1;
                }
                else
                {
                    using (var persistencia = PersistenciaOracle.NovaInstancia(_registro.BancoDeDados.ObterStringDeConexao()))
                    {
                        // The block size scales with active checkouts, counting at least one: 5
                        // active checkouts times 12 reserves 60 numbers, none active reserves 12.
                        var QTD_MINIMA_NUMERADORES = Math.Max(persistencia.ContarRegistros<PCCAIXASFATURAMENTOAUTOSERV>(caixa => (caixa.Ativo ?? "N") == "S"), 1) * FATOR_MULTIPLICACAO;
                        // The first number handed out is ValorInicial itself, and later calls
                        // increment up to ValorInicial + size - 1, so a size of 60 gives 60
                        // values and the next block starts after them.
                        numerador.ValorAtual = numerador.ValorInicial = persistencia.ObterNumeroSequencialDeTabela(entidade, QTD_MINIMA_NUMERADORES, expressao);
                        numerador.ValorFinal = numerador.ValorInicial + QTD_MINIMA_NUMERADORES - 1;
                    }
                }
                // The group is saved on both paths, so the registry always holds the last number
                // handed out.
                _registro.SalvarGrupoDeNumeracao(numerador);
                return numerador.ValorAtual;
            }
        }
    }
}
