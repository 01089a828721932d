/*
 * Pairs cash-register (caixa) records with server records of the same type and decides when they
 * match. Each pair class holds one record from each side. The compare methods treat a pair as
 * matching when the order number, cashier code and equipment serial are equal on both sides. The
 * primeiro methods then take the caixa record back out of a pair. The other small static helpers
 * read one numeric key or date from a record, turning a missing nullable key into 0 except for the
 * NFC-e complement.
 */
using ZalteVex.Definicoes;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using ZalteVex.Utilidades;
using System;

namespace ZalteVex.EstruturaDeCaixas
{
   public partial class AtualizadorDeDados
   {
      /// <summary>
      /// Field-for-field equality on all three identifiers; a difference in any one of them means
      /// the two records are not the same order.
      /// </summary>
      private static Boolean comparaPedidos (ParDePedidos<PCPEDCECF, PCPEDCECF> p)
      {
         return p.pedidoCaixa.Numpedecf == p.pedidoServidor.Numpedecf &&
            p.pedidoCaixa.Codfunccx == p.pedidoServidor.Codfunccx &&
            p.pedidoCaixa.Numserieequip == p.pedidoServidor.Numserieequip;
      }

      /// <summary>
      /// Keeps only the cash-register side, so a set of pairs can be turned back into caixa records
      /// without the server copy.
      /// </summary>
      private static PCPEDCECF primeiroDoPair (ParDePedidos<PCPEDCECF, PCPEDCECF> p)
      {
         return p.pedidoCaixa;
      }

      /// <summary>
      /// A reduction with no Numreducaoz gets key 0, which cannot be told apart from one actually
      /// stored as 0.
      /// </summary>
      private static Decimal retornarCodigoReducao (PCCUPOMFISCALZ ped)
      {
         return ped.Numreducaoz ?? 0;
      }

      /// <summary>
      /// Ignores its argument, so every reduction code passes this condition.
      /// </summary>
      private static Boolean condicaoDeInclusaoAssumidaReducao (Decimal valor)
      {
         return true;
      }

      private static Decimal retornarCodigoOrcamento (PCORCAVENDAC ped)
      {
         return ped.Numorca;
      }

      private static Decimal retornarCodigoVale (PCVALECXECF ped)
      {
         return ped.Numvale;
      }

      /// <summary>
      /// Unlike the neighbouring key readers, keeps a null Numpedecf instead of defaulting it to 0.
      /// </summary>
      private static Decimal? retornarCodigoPedecf (PCCOMPLEMENTONFCE ped)
      {
         return ped.Numpedecf;
      }

      private static Decimal retornarCodigoNota (PCINUTILIZACAONFCE ped)
      {
         return ped.Numnotainicial;
      }

      /// <summary>
      /// A log entry with a null Numseq is keyed as 0.
      /// </summary>
      private static Decimal retornarCodigoLogCaixa (PCLOGCAIXA ped)
      {
         return ped.Numseq ?? 0;
      }

      /// <summary>
      /// Argument order sets the roles: the first record becomes recebimentoCaixa, the second
      /// recebimentoServidor.
      /// </summary>
      private static ParDeRecebimentos<PCRECFATURAECF, PCRECFATURAECF> formarPairRecebimentoCaixa (PCRECFATURAECF recebimentoCaixa,
         PCRECFATURAECF recebimentoServidor)
      {
         return new ParDeRecebimentos<PCRECFATURAECF, PCRECFATURAECF>(recebimentoCaixa, recebimentoServidor);
      }

      /// <summary>
      /// Same three-field identity rule as comparaPedidos, applied to invoice receipts.
      /// </summary>
      private static Boolean compararRecebimentoFatura (ParDeRecebimentos<PCRECFATURAECF, PCRECFATURAECF> p)
      {
         return p.recebimentoCaixa.Numpedecf == p.recebimentoServidor.Numpedecf &&
            p.recebimentoCaixa.Codfunccx == p.recebimentoServidor.Codfunccx &&
            p.recebimentoCaixa.Numserieequip == p.recebimentoServidor.Numserieequip;
      }

      private static PCRECFATURAECF primeiroDoPairRecebimento (ParDeRecebimentos<PCRECFATURAECF, PCRECFATURAECF> p)
      {
         return p.recebimentoCaixa;
      }

      private static ParDeRecargas<PCRECARGACEL, PCRECARGACEL> formarPairRecargaCel (PCRECARGACEL recargaCaixa,
         PCRECARGACEL recargaServidor)
      {
         return new ParDeRecargas<PCRECARGACEL, PCRECARGACEL>(recargaCaixa, recargaServidor);
      }

      /// <summary>
      /// Phone top-ups match on the same three identifiers as orders and receipts.
      /// </summary>
      private static Boolean compararRecargaCel (ParDeRecargas<PCRECARGACEL, PCRECARGACEL> p)
      {
         return p.recargaCaixa.Numpedecf == p.recargaServidor.Numpedecf &&
            p.recargaCaixa.Codfunccx == p.recargaServidor.Codfunccx &&
            p.recargaCaixa.Numserieequip == p.recargaServidor.Numserieequip;
      }

      private static PCRECARGACEL primeiroDoPairRecargaCel (ParDeRecargas<PCRECARGACEL, PCRECARGACEL> p)
      {
         return p.recargaCaixa;
      }

      private static ParDeItens<PCVENDAGIFTCARDECF, PCVENDAGIFTCARDECF> formarPairItemGiftCard (PCVENDAGIFTCARDECF itemCaixa,
         PCVENDAGIFTCARDECF itemServidor)
      {
         return new ParDeItens<PCVENDAGIFTCARDECF, PCVENDAGIFTCARDECF>(itemCaixa, itemServidor);
      }

      /// <summary>
      /// Gift-card sale items also match only when all three identifiers agree.
      /// </summary>
      private static Boolean compararPairGiftCard (ParDeItens<PCVENDAGIFTCARDECF, PCVENDAGIFTCARDECF> p)
      {
         return p.itemCaixa.Numpedecf == p.itemServidor.Numpedecf &&
            p.itemCaixa.Codfunccx == p.itemServidor.Codfunccx &&
            p.itemCaixa.Numserieequip == p.itemServidor.Numserieequip;
      }

      private static PCVENDAGIFTCARDECF primeiroPair (ParDeItens<PCVENDAGIFTCARDECF, PCVENDAGIFTCARDECF> p)
      {
         return p.itemCaixa;
      }

      /// <summary>
      /// Gives the order date as a plain DateTime value.
      /// </summary>
      private static DateTime pegarData (PCPEDCECF p)
      {
         return p.Data;
      }

      /// <summary>
      /// Both values are set only in the constructor because the setters are private. The two type
      /// parameters allow different caixa and server types, although every use in this file passes
      /// the same type twice.
      /// </summary>
      private sealed class ParDePedidos<TCaixa, TServidor>
      {
         public TCaixa pedidoCaixa { get; private set; }
         public TServidor pedidoServidor { get; private set; }

         public ParDePedidos (TCaixa pedidoCaixa, TServidor pedidoServidor)
         {
            this.pedidoCaixa = pedidoCaixa;
            this.pedidoServidor = pedidoServidor;
         }
      }

      /// <summary>
      /// Same caixa/server shape as ParDePedidos, with member names for receipts.
      /// </summary>
      private sealed class ParDeRecebimentos<TCaixa, TServidor>
      {
         public TCaixa recebimentoCaixa { get; private set; }
         public TServidor recebimentoServidor { get; private set; }

         public ParDeRecebimentos (TCaixa recebimentoCaixa, TServidor recebimentoServidor)
         {
            this.recebimentoCaixa = recebimentoCaixa;
            this.recebimentoServidor = recebimentoServidor;
         }
      }

      /// <summary>
      /// Same two-sided holder, named for phone top-ups.
      /// </summary>
      private sealed class ParDeRecargas<TCaixa, TServidor>
      {
         public TCaixa recargaCaixa { get; private set; }
         public TServidor recargaServidor { get; private set; }

         public ParDeRecargas (TCaixa recargaCaixa, TServidor recargaServidor)
         {
            this.recargaCaixa = recargaCaixa;
            this.recargaServidor = recargaServidor;
         }
      }

      /// <summary>
      /// Same two-sided holder, named for sale items such as gift cards.
      /// </summary>
      private sealed class ParDeItens<TCaixa, TServidor>
      {
         public TCaixa itemCaixa { get; private set; }
         public TServidor itemServidor { get; private set; }

         public ParDeItens (TCaixa itemCaixa, TServidor itemServidor)
         {
            this.itemCaixa = itemCaixa;
            this.itemServidor = itemServidor;
         }
      }
   }
}
