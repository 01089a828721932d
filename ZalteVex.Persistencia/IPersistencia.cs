using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ZalteVex.Entidades;

namespace ZalteVex.Persistencia
{
    /// <summary>
    /// One connection to a database with the entity mapping: table = class name, column =
    /// property name upper-cased, the row's ROWID in IEntidade.IdentificacaoDoRegistro.
    /// </summary>
    public interface IPersistencia : IDisposable
    {
        /// <summary>Every row of the entity's table.</summary>
        List<T> CarregarLista<T>(T entidade) where T : IEntidade, new();

        List<T> CarregarLista<T>(Expression<Func<T, bool>> filtro) where T : IEntidade, new();

        List<T> CarregarLista<T>(T entidade, Expression<Func<T, bool>> filtro) where T : IEntidade, new();

        /// <summary>
        /// Loads only the columns campos names (one property or a new { ... } of properties) of
        /// the rows that match every filter; a later Persistir(Alterar) of such a row writes only
        /// those columns.
        /// </summary>
        List<T> CarregarLista<T>(T entidade, Expression<Func<T, object>> campos, params Expression<Func<T, bool>>[] filtros) where T : IEntidade, new();

        /// <summary>The rows that match every filter.</summary>
        List<T> CarregarLista<T>(FiltroDinamico[] filtros) where T : IEntidade, new();

        int ContarRegistros<T>(Expression<Func<T, bool>> filtro) where T : IEntidade;

        /// <summary>
        /// Inserir writes a new row and puts its ROWID into IdentificacaoDoRegistro; Alterar writes
        /// the row found by IdentificacaoDoRegistro.
        /// </summary>
        void Persistir(TipoPersistencia tipo, IEntidade entidade);

        void IniciarTransacao();

        void FinalizarTransacao();

        /// <summary>Rolls back the open transaction; without one it does nothing.</summary>
        void CancelarTransacao();

        bool TransacaoAberta { get; }

        /// <summary>The next value of an Oracle sequence.</summary>
        decimal ObterNumeroSequencial(string nomeDaSequence);

        /// <summary>
        /// Hands out the number held in the campo column of the entity's row and advances it by
        /// one, in the open transaction.
        /// </summary>
        decimal ObterNumeroSequencialDeTabela<TEntidade, TPropriedade>(TEntidade entidade, Expression<Func<TEntidade, TPropriedade>> campo) where TEntidade : IEntidade;

        /// <summary>
        /// Hands out the number held in the campo column of the entity's row and advances it by
        /// quantidade, in the open transaction.
        /// </summary>
        decimal ObterNumeroSequencialDeTabela<TEntidade, TPropriedade>(TEntidade entidade, decimal quantidade, Expression<Func<TEntidade, TPropriedade>> campo) where TEntidade : IEntidade;

        /// <summary>
        /// Locks the rows (SELECT ... FOR UPDATE by ROWID) until the transaction ends; with
        /// aguardarLiberacao false a row locked elsewhere fails at once instead of waiting.
        /// </summary>
        void BloquearRegistros<T>(IEnumerable<T> registros, bool aguardarLiberacao) where T : IEntidade;

        /// <summary>The database server's date and time, also kept in UltimaDataHora.</summary>
        DateTime DataHoraAtual();

        /// <summary>The value the last DataHoraAtual returned.</summary>
        DateTime UltimaDataHora { get; }

        void ExecutarScript(string script);

        /// <summary>Runs a query and fills one T per row, by column name.</summary>
        List<T> ConsultaPorSQL<T>(string sql);

        List<T> CarregarListaVisao<T>(T visao, Expression<Func<T, bool>> filtro) where T : IVisao;

        void ExecutarProcedure(Procedure procedure);

        bool ProcedureValidaExiste(Procedure procedure);

        bool FuncaoValidaExiste(Procedure procedure);

        bool PackageValidaExiste(Procedure procedure);

        /// <summary>
        /// Creates the tables of the entity classes that do not exist and adds the columns that
        /// are missing, reporting to the observer.
        /// </summary>
        void ValidarObjetoNoBanco(Type[] tabelas, IObservadorAtualizacao observador);
    }
}
