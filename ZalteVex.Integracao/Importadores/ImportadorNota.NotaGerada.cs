/*
 * Loads the pre-invoice note for the current order and then that note's item movements, logging
 * the start and end of each step. GetNota has to run first, because GetMovimentacoes filters by
 * the transaction number of the loaded _nota.
 */
using ZalteVex.Entidades.Winthor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalteVex.Integracao.Importadores
{
    public partial class ImportadorNota : ImportadorBase
    {
        /// <summary>
        /// Static, so one lock object is shared by every ImportadorNota instance.
        /// </summary>
        private static readonly object _objectLock = new object();
        private PCCONSUM _pcconsum = new PCCONSUM();

        private List<PCMOVPREFAT> _movimentacoes = new List<PCMOVPREFAT>();
        private List<PCPRESTPREFAT> _parcelas = new List<PCPRESTPREFAT>();
        /// <summary>
        /// Nullable, but starts at zero rather than null.
        /// </summary>
        private decimal? _valorTotalTxBoleto = 0;

        private void GetMovimentacoes()
        {
            try
            {
                logFat.Adicionar("INICIO - GetMovimentacoes");
                // Replaces the whole list with every movement sharing the note's Numtransvenda.
                _movimentacoes = Persistencia.CarregarLista<PCMOVPREFAT>(new PCMOVPREFAT(), q => q.Numtransvenda == _nota.Numtransvenda);
                logFat.Adicionar("FIM    - GetMovimentacoes");
            }
            catch
            {
                // Any failure in this block, logging included, surfaces only as this fixed
                // message.
                throw new Exception("Erro ao buscar Movimentações");
            }
        }

        private void GetNota()
        {
            try
            {
                logFat.Adicionar("INICIO - GetNota");
                // Takes the first note matching the order number, or null if there is none; an
                // empty result raises no error here.
                _nota = Persistencia.CarregarLista(new PCNFSAIDPREFAT(), nota => nota.Numped == _pedido.Numped).FirstOrDefault();
                logFat.Adicionar("FIM    - GetNota");
            }
            catch
            {
                throw new Exception("Nenhuma Nota Fiscal Encontrada");
            }
        }

        public class DUAL
        {
            public string SID { get; set; }
        }
    }
}
