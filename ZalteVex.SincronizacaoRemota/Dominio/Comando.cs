using System;
using System.Collections.Generic;

namespace ZalteVex.SincronizacaoRemota.Dominio
{
    /// <summary>
    /// Request line read by the sync server on port 2081: the action, the sales date, and which
    /// checkouts (by branch, by number or by a list of numbers).
    /// </summary>
    public class Comando
    {
        public TipoComando Acao { get; set; }
        public DateTime Data { get; set; }
        public string Codfilial { get; set; }
        public decimal? Numcaixa { get; set; }
        public List<int> iListaCaixasSincronizar { get; set; }
    }
}
