/*
 * Registers container movements for imported cashier order items, and prepares and inserts each
 * item's pre-billing movement from product and stock data before handing it to
 * GerarComplementoDoItem. Container control rows are either updated in place or created and linked
 * to the matching PCPEDI line. The shared DefinicaoPedido.Pedido supplies the branch, order number
 * and cashier, so it must be loaded before these methods run.
 */
using ZalteVex.Entidades;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using ZalteVex.Utilidades;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace ZalteVex.Integracao.Importadores
{
    public partial class ImportadorNota : ImportadorBase
    {
        /// <summary>
        /// Does nothing unless the branch parameter CONTROLAVASILHAMEFRENTECX is on and
        /// Codvasilhameecf is positive. If the item already has a control code, it adds to that
        /// control's output and returns. Otherwise it creates a new control.
        /// </summary>
        public void ExecutaMovimentacaoDeVasilhame(PCPEDIECF item)
        {
            if (ObterParametroPorFilial("CONTROLAVASILHAMEFRENTECX"))
            {
                if ((item.Codvasilhameecf ?? 0) > 0)
                {
                    if ((item.Codcontrolevasilhame ?? 0) > 0)
                    {
                        // Matches on both control code and Codauxiliar. If no row matches, nothing
                        // is written, but the method still returns without creating a control.
                        PCCONTROLEVASILHAMEEMB controle = Persistencia.CarregarLista(new PCCONTROLEVASILHAMEEMB(), e => e.Codcontrole == item.Codcontrolevasilhame && e.Codauxiliar == item.Codauxiliar).FirstOrDefault();
                        if (controle != null)
                        {
                            // Example: Qtentrada 5, stored Qtsaida 4 and Qtsaidavasilhame 2 give
                            // 6, which exceeds 5, so Vendido becomes "S". Equal totals leave
                            // Vendido unchanged.
                            controle.Qtsaida = (controle.Qtsaida ?? 0) + (item.Qtsaidavasilhame ?? 0);
                            // Qtsaida is never null after the addition above, so in practice only
                            // a null Qtentrada blocks the flag.
                            if ((controle.Qtsaida > controle.Qtentrada) && (controle.Qtsaida != null && controle.Qtentrada != null))
                            {
                                controle.Vendido = "S";
                            }
                            Persistencia.Persistir(TipoPersistencia.Alterar, controle);
                        }
                        return;
                    }

                    // A new control starts with zero entrada. Its saida comes from
                    // Qtvendidavasilhame, not from Qtsaidavasilhame used in the update path.
                    PCCONTROLEVASILHAMEEMB NovoControle = new PCCONTROLEVASILHAMEEMB();
                    NovoControle.Codcontrole = Persistencia.ObterNumeroSequencial("DFSEQ_PCCONTROLEVASILHAMEEMB");
                    NovoControle.Codfilial = DefinicaoPedido.Pedido.Codfilial;
                    NovoControle.Qtentrada = 0;
                    NovoControle.Codvasilhame = (item.Codvasilhameecf ?? 0);
                    NovoControle.Qtsaida = (item.Qtvendidavasilhame ?? 0);
                    NovoControle.Codauxiliar = item.Codauxiliar;
                    NovoControle.Matricula = DefinicaoPedido.Pedido.Codfunccx;

                    // Finds the order line by sequence, product and the current order number. If
                    // no line is found, the control is still inserted but no order line refers to
                    // it.
                    PCPEDI PedProd = Persistencia.CarregarLista(new PCPEDI(), p => p.Numseq == item.Numseq && p.Codprod == item.Codprod && p.Numped == DefinicaoPedido.Pedido.Numped).FirstOrDefault();

                    if (PedProd != null)
                    {
                        PedProd.Codcontrolevasilhame = NovoControle.Codcontrole;
                        Persistencia.Persistir(TipoPersistencia.Alterar, PedProd);
                    }

                    Persistencia.Persistir(TipoPersistencia.Inserir, NovoControle);
                }
            }
        }

        private DateTime AdicionarTempo(DateTime data, TimeSpan tempo)
        {
            return data.Add(tempo);
        }

        /// <summary>
        /// Only strings of exactly 9 characters are parsed; null, empty or any other length becomes
        /// midnight. The first three ':'-separated parts are read as hours, minutes and seconds,
        /// and Convert throws if one is not numeric.
        /// </summary>
        private TimeSpan ConverteTempoStr(string Horacupom)
        {
            if (String.IsNullOrEmpty(Horacupom) || Horacupom.Length != 9)
            {
                Horacupom = "00:00:00";
            }
            string[] partes = Horacupom.Split(':');
            return new TimeSpan(Convert.ToInt32(partes[0]), Convert.ToInt32(partes[1]), Convert.ToInt32(partes[2]));
        }

        /// <summary>
        /// Copies product and stock fields into the movement, gives it a new item transaction
        /// number and inserts it. It then fills stock defaults on the complement before
        /// GerarComplementoDoItem builds the item complement.
        /// </summary>
        private void AtualizarInformacoesDeProdutoEEstoqueEIncluir(  PCMOVCOMPLEPREFAT complemento, PCMOVPREFAT movimentacao, decimal codprod, decimal numseq, string Numlote, decimal? vlitemtributos, decimal? vlitemtributosest, decimal? qtunitemb)
        {
            try
            {
                logFat.Adicionar("INICIO - AtualizarInformacoesDeProdutoEEstoqueEIncluir");

                logFat.Adicionar("INICIO - CarregarLista PCPRODUT");
                // Loads only the listed columns. First() throws when the product is missing, which
                // reaches the catch below.
                PCPRODUT produto = Persistencia.CarregarLista(new PCPRODUT(), prod => new { prod.Codepto, prod.Codsec, prod.Codfornec, prod.Codprodprinc, prod.Estoqueporlote, prod.Extipi }, prod => prod.Codprod == codprod).First();
                logFat.Adicionar("FIM    - CarregarLista PCPRODUT");
              

                movimentacao.Codepto = produto.Codepto;
                movimentacao.Codsec = produto.Codsec;
                movimentacao.Codfornec = produto.Codfornec;
                movimentacao.Codprodprinc = produto.Codprodprinc;
                // The lot is kept only for products stocked by lot ("S"); a null flag counts as
                // "N".
                movimentacao.Numlote = (produto.Estoqueporlote ?? "N") == "S" ? Numlote : null;

                logFat.Adicionar("INICIO - CarregarLista PCEST");
                // Stock row for the order's branch; a missing row throws like the product lookup.
                var estoque = Persistencia.CarregarLista(new PCEST(), est => new { est.Numtransentultent, est.Custoultent, est.Aliqicms1, est.Perfcpstret, est.Numtransultentst }
                                                    , est => ((est.Codprod == codprod) && (est.Codfilial == DefinicaoPedido.Pedido.Codfilial))).First();
                logFat.Adicionar("FIM    - CarregarLista PCEST");

                movimentacao.Numtransentultent = estoque.Numtransentultent;
                movimentacao.Custoultent = estoque.Custoultent;
                movimentacao.Qtunitemb = qtunitemb;

                // Stock values only fill complement rates that are null or zero; explicit nonzero
                // rates stay unchanged.
                if ((complemento.Aliqicms1ret ?? 0) == 0)
                {
                    complemento.Aliqicms1ret = estoque.Aliqicms1;
                }

                if ((complemento.Perfcpstret ?? 0) == 0)
                {
                    complemento.Perfcpstret = estoque.Perfcpstret;
                }

                logFat.Adicionar("INICIO - OBTER NUMTRANSVENDA");
                // Taken from DFSEQ_PCMOVCOMPLE before the insert, so the stored movement carries
                // the number.
                movimentacao.Numtransitem = Persistencia.ObterNumeroSequencial("DFSEQ_PCMOVCOMPLE");
     
                logFat.Adicionar("FIM    - OBTER NUMTRANSVENDA");

                logFat.Adicionar("INICIO - INCLUIR PCMOVPREFAT");
                Persistencia.Persistir(TipoPersistencia.Inserir, movimentacao);
                logFat.Adicionar(string.Format("OS DADOS DA PCMOVPREFAT FOI PERSISTIDO ? {0} , Numtransvenda {1}", (movimentacao != null), movimentacao.Numtransvenda.ToString()));
                logFat.Adicionar("FIM    - INCLUIR PCMOVPREFAT");

                // Only a positive last ST entry transaction replaces the complement's previous
                // value.
                if ((estoque.Numtransultentst ?? 0) > 0)
                {
                    complemento.Numtransultentstant = estoque.Numtransultentst;
                }

                GerarComplementoDoItem(complemento, movimentacao, produto, vlitemtributos, vlitemtributosest);
            

                logFat.Adicionar("FIM    - AtualizarInformacoesDeProdutoEEstoqueEIncluir");
            }
            catch (Exception ex)
            {
                // Every failure is logged to logFat before being rethrown to the caller.
                logFat.GravarExcecao(ex);
                throw ex;
            }
        }
    }
}
