using ZalteVex.Persistencia;

namespace ZalteVex.Integracao.Importadores
{
    /// <summary>
    /// The ERP's transaction numbers, drawn from the PCCONSUM counters in the open transaction.
    /// </summary>
    public static class ObterNumeradores
    {
        public static decimal ProxNumtransvenda(IPersistencia persistencia)
        {
            return persistencia.ObterNumeroSequencialDeTabela(ParametrosDoSistema.ObterParametros(persistencia), consum => consum.Proxnumtransvenda);
        }

        public static decimal ProxNumtransent(IPersistencia persistencia)
        {
            return persistencia.ObterNumeroSequencialDeTabela(ParametrosDoSistema.ObterParametros(persistencia), consum => consum.Proxnumtransent);
        }
    }
}
