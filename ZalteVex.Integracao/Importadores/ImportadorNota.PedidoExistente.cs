/*
 * Reconciles an order already stored in the order tables with the incoming order in
 * DefinicaoPedido. PrepararPedidoOrigem316 does work only when _vendaJaExistente is set. It loads
 * the header by order number, copies billing fields onto it and saves it, then updates the
 * consumer-sale row. After that it marks each stored item as billed and copies quantity and price
 * from the matching incoming item. CalcularPisCofins runs a stored procedure for the sale
 * transaction, and CarregarInformacoesGerais fills the shared fields _pcconsum, _filial, _cliente
 * and _dataProcessamento.
 */
using ZalteVex.Definicoes;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Entidades.Winthor.Procedures.FISCAL;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Persistencia;
using System;
using System.Linq;

namespace ZalteVex.Integracao.Importadores
{
    public partial class ImportadorNota : ImportadorBase
    {


        private void PrepararPedidoOrigem316()
        {
            logFat.Adicionar("INICIO - PrepararPedidoOrigem316");
            // A null order number becomes 0, so every lookup below then searches for order 0.
            decimal numPed = DefinicaoPedido.Pedido.Numped ?? 0;

            #region PedidoPrincipal

            if (_vendaJaExistente)
            {
                logFat.Adicionar("INICIO - CARREGAR LISTA PCPEDC");
                // Only the first header with this number is used. When none is found, the header
                // and consumer updates are skipped, but the item loop below still runs.
                _pedidoExistente = Persistencia.CarregarLista(new PCPEDC(), pcped => pcped.Numped == numPed).FirstOrDefault();
                logFat.Adicionar("FIM    - CARREGAR LISTA PCPEDC");

                if (_pedidoExistente != null)
                {
                    _pedidoExistente.Versaofaturamento = DefinicaoPedido.Pedido.Versaofaturamento;
                    _pedidoExistente.Numtransvenda = DefinicaoPedido.Pedido.Numtransvenda ?? 0;
                    _pedidoExistente.Posicao = "F";
                    _pedidoExistente.Numpedecf = DefinicaoPedido.Pedido.Numpedecf;
                    _pedidoExistente.Codfunccx = DefinicaoPedido.Pedido.Codfunccx;
                    _pedidoExistente.Serieecf = "X";
                    _pedidoExistente.Versaorotina = DefinicaoPedido.Pedido.Versaorotina;

                    // An existing Codfilialnf is kept; the incoming branch is used only when it is
                    // null or empty.
                    if (string.IsNullOrEmpty(_pedidoExistente.Codfilialnf))
                    {
                        _pedidoExistente.Codfilialnf = DefinicaoPedido.Pedido.Codfilial;
                    }

                    // A null or zero incoming subtotal leaves the stored value unchanged.
                    if ((DefinicaoPedido.Pedido.Vlsubtotal ?? 0) > 0)
                    {
                        _pedidoExistente.Vlsubtotal = DefinicaoPedido.Pedido.Vlsubtotal;
                    }

                    _pedidoExistente.Dtmovimentocx = DefinicaoPedido.Pedido.Dtmovimentocx;
                    _pedidoExistente.Numfechamentomovcx = DefinicaoPedido.Pedido.Numfechamentomovcx;
                    _pedidoExistente.Dtfat = DefinicaoPedido.Pedido.Data;

                    // Horacupom is expected to have at least one colon, e.g. "14:35" gives Horafat
                    // 14 and Minutofat 35.
                    if (DefinicaoPedido.Pedido.Horacupom.Length > 0)
                    {
                        _pedidoExistente.Horafat = Convert.ToDecimal(DefinicaoPedido.Pedido.Horacupom.Split(':')[0]);
                        _pedidoExistente.Minutofat = Convert.ToDecimal(DefinicaoPedido.Pedido.Horacupom.Split(':')[1]);
                    }

                    _pedidoExistente.Protocolonfce = DefinicaoPedido.Pedido.Protocolonfce;
                    _pedidoExistente.Chavenfce = DefinicaoPedido.Pedido.Chavenfce;
                    _pedidoExistente.Docemissao = DefinicaoPedido.Pedido.Docemissao;
                    // Contains matches any parameter whose name includes this text for the order's
                    // branch, and the first match wins.
                    var config = Persistencia.CarregarLista(new PCPARAMFILIAL(), c => c.Nome.Contains("DTBASEVENCTITULOFATURAMENTO") && c.Codfilial == DefinicaoPedido.Pedido.Codfilial).FirstOrDefault();
                    // With value "DE" and document "NF", the delivery date becomes the sale date,
                    // and the header is saved in this branch as well as below.
                    if (config != null && config.Valor == "DE" && DefinicaoPedido.Pedido.Docemissao == "NF")
                    {
                        _pedidoExistente.Dtentrega = DefinicaoPedido.Pedido.Data;
                        Persistencia.Persistir(TipoPersistencia.Alterar, _pedidoExistente);
                    }
                    Persistencia.Persistir(TipoPersistencia.Alterar, _pedidoExistente);

                    logFat.Adicionar("INICIO - CARREGAR LISTA PCVENDACONSUM");
                    var vendaconsum = Persistencia.CarregarLista(new PCVENDACONSUM(), c => c.Numped == _pedidoExistente.Numped).FirstOrDefault();
                    logFat.Adicionar("FIM    - CARREGAR LISTA PCVENDACONSUM");


                    if (vendaconsum != null) 
                    {
                        if (DefinicaoPedido.ConsumidorFinal != null)
                        {
                            // The check passes if any consumer has a non-empty Cgcent, but the
                            // value copied always comes from the first consumer in the list.
                            if (DefinicaoPedido.ConsumidorFinal.Where(p => p.Cgcent != null && p.Cgcent != "").Count() > 0)
                            {
                                vendaconsum.Cgcent = DefinicaoPedido.ConsumidorFinal[0].Cgcent;
                                Persistencia.Persistir(TipoPersistencia.Alterar, vendaconsum);
                            }
                        }

                    }
                }

                logFat.Adicionar("INICIO - CARREGAR LISTA PCPEDI");
                // Items are loaded by order number whether or not a header was found above.
                var pedisExistentes = Persistencia.CarregarLista(new PCPEDI(), item => new { item.Codauxiliar, item.Numseq }, pcpedi => pcpedi.Numped == numPed);
                logFat.Adicionar("FIM    - CARREGAR LISTA PCPEDI");

                foreach (var itemExistente in pedisExistentes)
                {
                    itemExistente.Posicao = "F";
                    // A stored item matches an incoming one when Codauxiliar is equal and the
                    // incoming Numseqepdi equals the stored Numseq. An unmatched stored item is
                    // still saved with position "F" and its other values unchanged.
                    var itemECF = DefinicaoPedido.Itens.Where(i => i.Codauxiliar == itemExistente.Codauxiliar && i.Numseqepdi == itemExistente.Numseq).FirstOrDefault();
                    if (itemECF != null)
                    {
                        itemExistente.Qt = itemECF.Qt;
                        itemExistente.Pvenda = itemECF.Pvenda;
                        itemExistente.Vlipiecf = itemECF.Vlipiecf;

                        // For gift items, the sale price is also stored as the bonus price.
                        if (itemECF.Brinde == "S")
                        {
                            itemExistente.Pbonific = itemECF.Pvenda;
                        }
                    }

                    Persistencia.Persistir(TipoPersistencia.Alterar, itemExistente);
                }
                logFat.Adicionar("FIM    - LOOP PCPEDI");

            }
            #endregion

            logFat.Adicionar("FIM    - PrepararPedidoOrigem316");

        }

        /// <summary>
        /// Runs the procedure only when the transaction number is positive and the procedure
        /// exists. Any exception is swallowed, so a failure here does not stop the import, and the
        /// end log line is then not written.
        /// </summary>
        private void CalcularPisCofins()
        {
            try
            {
                logFat.Adicionar("INICIO - CalcularPisCofins");
                CALCULARPISCOFINS_VENDA calcularpiscofins = new CALCULARPISCOFINS_VENDA();
                calcularpiscofins.NUMTRANSACAO = DefinicaoPedido.Pedido.Numtransvenda ?? 0;
                if (calcularpiscofins.NUMTRANSACAO > 0)
                {
                    if (Persistencia.ProcedureValidaExiste(calcularpiscofins))
                    {
                        Persistencia.ExecutarProcedure(calcularpiscofins);
                    }
                }
                logFat.Adicionar("FIM   - CalcularPisCofins");
            }
            catch
            {

            }
        }

        private void CarregarInformacoesGerais()
        {
            _pcconsum = ParametrosDoSistema.ObterParametros(Persistencia);

            // First throws if the order's branch is not found, while the client lookup below can
            // leave _cliente null.
            _filial = Persistencia.CarregarLista(new PCFILIAL(), fil => fil.Codigo == DefinicaoPedido.Pedido.Codfilial).First();
            _cliente = Persistencia.CarregarLista(new PCCLIENT(), cli => cli.Codcli == DefinicaoPedido.Pedido.Codcli).FirstOrDefault();
            // The processing timestamp comes from the Persistencia layer.
            _dataProcessamento = Persistencia.DataHoraAtual();
        }
    }
}
