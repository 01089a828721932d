using ZalteVex.Entidades;
using ZalteVex.Persistencia;
using ZalteVex.Utilidades;

namespace ZalteVex.Integracao.Importadores
{
    /// <summary>
    /// Log of one import of a T row from a checkout: a header naming the order, checkout,
    /// equipment and operator, the lines registered and the outcome, written to the log named
    /// after T.
    /// </summary>
    public class LogImportacao<T> where T : IEntidade
    {
        private readonly LogFaturamento _log = new LogFaturamento(typeof(T).Name, TipoLogFaturamento.resumo);

        public bool FinalizadoComSucesso { get; set; }

        public LogImportacao(IPersistencia persistencia, decimal numpedecf, decimal numped, decimal numcaixa, decimal numtransvenda, string numserieequip, decimal codfunccx)
        {
            _log.Adicionar(string.Format("NUMPEDECF: {0} NUMPED: {1} CAIXA: {2} NUMTRANSVENDA: {3} SERIE: {4} OPERADOR: {5}", numpedecf, numped, numcaixa, numtransvenda, numserieequip, codfunccx));
        }

        public void RegistrarLinha(string linha)
        {
            _log.Adicionar(linha);
        }

        public void Gravar()
        {
            _log.Adicionar(FinalizadoComSucesso ? "Finalizado com sucesso" : "Finalizado");
            _log.Gravar();
        }
    }
}
