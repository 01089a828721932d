/*
 * Imports gift card sales, writing each definition in its own transaction. Importar tries every
 * definition and removes the ones that succeed from the list passed to the constructor, so that
 * list keeps only definitions not yet imported. Each definition uses one transaction number for
 * all of its cards and instalments. Every card and instalment is written twice: once as the ECF
 * row and once as a Winthor row filled by BuscarSimilaridade. Messages go both to the shared Logs
 * buffer and to a LogImportacao that is written per definition.
 */
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalteVex.Integracao.Importadores
{
    public class ImportadorGiftCards
    {
        /// <summary>
        /// Holds the caller's list object itself, so the removals in Importar change the caller's
        /// list.
        /// </summary>
        private List<DefinicaoGiftCard> _giftCards;
        private IPersistencia _persistencia;
        /// <summary>
        /// Collects messages across every call and is never cleared.
        /// </summary>
        private StringBuilder _logs = new StringBuilder();
        public StringBuilder Logs
        { get { return _logs; } }

        public ImportadorGiftCards(List<DefinicaoGiftCard> giftCards, IPersistencia persistencia)
        {
            _giftCards = giftCards;
            _persistencia = persistencia;
        }

        public void Importar()
        {
            // A null or empty list does nothing.
            if (_giftCards != null && _giftCards.Count > 0)
            {
                var giftCardsImportados = new List<DefinicaoGiftCard>();
                foreach (var item in _giftCards)
                {
                    if (ImportarGiftCard(item))
                    {
                        giftCardsImportados.Add(item);
                    }
                }
                // Removal is deferred until after the loop, because removing from a list while a
                // foreach runs over it throws InvalidOperationException.
                giftCardsImportados.ForEach(item => _giftCards.Remove(item));
            }
        }

        /// <summary>
        /// Returns true only if at least one card was written and the transaction committed without
        /// an exception.
        /// </summary>
        private bool ImportarGiftCard(DefinicaoGiftCard definicao)
        {
            bool sucesso = false;
            // The transaction number is requested before the transaction starts and outside the
            // try block.
            decimal? numeroTransVenda = ObterNumeradores.ProxNumtransvenda(_persistencia);
            // The definition must hold at least one card, because the log header fields are read
            // from the first one; missing values default to 0.
            var log = new LogImportacao<PCVENDAGIFTCARDECF>(_persistencia, definicao.GiftCard.FirstOrDefault().Numpedecf.GetValueOrDefault(0), default(decimal), definicao.GiftCard.FirstOrDefault().Numcaixa.GetValueOrDefault(0), default(decimal), definicao.GiftCard.FirstOrDefault().Numserieequip, definicao.GiftCard.FirstOrDefault().Codfunccx.GetValueOrDefault(0));
            try
            {
                _persistencia.IniciarTransacao();
                log.RegistrarLinha("Iniciando importação");
                foreach (var itemGift in definicao.GiftCard)
                {
                    // A card can only be sold if it is registered in PCCADGIFTCARD.
                    var cartao = _persistencia.CarregarLista(new PCCADGIFTCARD(), cad => cad.Numgiftcard == itemGift.Numgiftcard).FirstOrDefault();
                    if (cartao != null)
                    {
                        // A sale counts as a duplicate when it has the same card number, checkout,
                        // operator and date.
                        var outroGift = _persistencia.CarregarLista(new PCVENDAGIFTCARDECF(), gift => gift.Numpedecf, gift => gift.Numgiftcard == itemGift.Numgiftcard && gift.Numcaixa == itemGift.Numcaixa && gift.Codfunccx == itemGift.Codfunccx && gift.Data == itemGift.Data).FirstOrDefault();
                        if (outroGift == null)
                        {
                            itemGift.Numtransvenda = numeroTransVenda;
                            _persistencia.Persistir(TipoPersistencia.Inserir, itemGift);
                            var giftWinthor = new PCVENDAGIFTCARD();
                            giftWinthor.BuscarSimilaridade(itemGift);
                            _persistencia.Persistir(TipoPersistencia.Inserir, giftWinthor);
                            // A skipped card, whether duplicate or unregistered, does not roll
                            // back the others; the instalments are written once a card is, and
                            // the transaction still commits.
                            sucesso = true;
                        }
                        else
                        {
                            var mensagem = string.Format("Ja existe um gift card com o numero {0} para o caixa {1}", itemGift.Numgiftcard, itemGift.Numcaixa);
                            Logs.AppendLine();
                            Logs.AppendLine(mensagem);
                            Logs.AppendLine();
                            log.RegistrarLinha(mensagem);
                        }
                    }
                    else
                    {
                        var mensagem = string.Format("Não foi encontrado o cadastro do cartão de gift card com o número {0}", itemGift.Numgiftcard);
                        Logs.AppendLine();
                        Logs.AppendLine(mensagem);
                        Logs.AppendLine();
                        log.RegistrarLinha(mensagem);
                    }
                }
                // Instalment numbers restart at 1 for each definition, so three instalments get
                // "1", "2" and "3". A definition with no card written (all already imported or
                // unregistered) writes none and does not count as imported.
                int numPrest = 1;
                foreach (var parcela in sucesso ? definicao.Parcelas : new List<PCPRESTECF>())
                {
                    parcela.Numtransvenda = numeroTransVenda;
                    _persistencia.Persistir(TipoPersistencia.Inserir, parcela);
                    var prestWinthor = new PCPREST();
                    prestWinthor.BuscarSimilaridade(parcela);
                    // Numtransvenda is set again as a non-null value, and Prest is assigned after
                    // BuscarSimilaridade, so both override whatever that call copied.
                    prestWinthor.Numtransvenda = numeroTransVenda.GetValueOrDefault(0);
                    prestWinthor.Prest = (numPrest++).ToString();
                    _persistencia.Persistir(TipoPersistencia.Inserir, prestWinthor);
                }
                _persistencia.FinalizarTransacao();
            }
            catch (Exception ex)
            {
                // Rollback removes every row of this definition, and returning false keeps the
                // definition in the list for a later Importar.
                _persistencia.CancelarTransacao();
                sucesso = false;
                var mensagem = string.Format("Erro desconhecido ao importar gift card com o numero {0} para o caixa {1}:{2}{2}{3}", definicao.GiftCard.FirstOrDefault().Numpedecf,
                                       definicao.GiftCard.FirstOrDefault().Numcaixa, System.Environment.NewLine, ex.Message);
                Logs.AppendLine();
                Logs.AppendLine(mensagem);
                Logs.AppendLine();
                log.RegistrarLinha(mensagem);
            }
            finally
            {
                // The per-definition log is written whether the import succeeded or failed.
                log.Gravar();
            }
            return sucesso;
        }
    }
}
