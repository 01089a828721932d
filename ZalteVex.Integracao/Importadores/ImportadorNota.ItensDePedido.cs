using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalteVex.Integracao.Importadores
{
    public partial class ImportadorNota : ImportadorBase
    {
        /// <summary>
        /// What is left of the client's credits taken for a "CRED" payment once the payment is
        /// covered; AtualizarCreditosGeradosParaCliente gives it back as a new credit.
        /// </summary>
        private decimal _saldoDeCreditoDoCliente = 0;

        /// <summary>
        /// One PCPEDI row per sold item (an existing sale reuses its rows), then its movement and
        /// container control. Rebate funds of the cost-rebate account are loaded first for
        /// AplicarRebaixaDeCMV.
        /// </summary>
        private void GerarItensDePedido()
        {
            logFat.Adicionar("INICIO - GerarItensDePedido");
            RegistrarLog("Gerando itens do pedido (PCPEDI)");

            var contaRebaixaCMV = _pcconsum.Codcontarebaixacmv;
            _ListaVerba = contaRebaixaCMV == null ? new List<PCVERBA>() : Persistencia.CarregarLista(new PCVERBA(), v => v.Codconta == contaRebaixaCMV);
            numeroVerbas = _ListaVerba.Select(v => v.Numverba).ToArray();

            decimal numped = DefinicaoPedido.Pedido.Numped.GetValueOrDefault();
            foreach (PCPEDIECF item in DefinicaoPedido.Itens)
            {
                PCPEDI itemPedido = null;
                if (_vendaJaExistente)
                {
                    itemPedido = Persistencia.CarregarLista(new PCPEDI(), p => p.Numped == numped && p.Codauxiliar == item.Codauxiliar && p.Numseq == item.Numseqepdi).FirstOrDefault();
                }

                if (itemPedido == null)
                {
                    itemPedido = new PCPEDI();
                    itemPedido.BuscarSimilaridade(item);
                    itemPedido.Numped = numped;
                    itemPedido.Posicao = "F";
                    AplicarRebaixaDeCMV(itemPedido);
                    Persistencia.Persistir(TipoPersistencia.Inserir, itemPedido);
                }

                GerarMovimentacao(item, itemPedido);
                ExecutaMovimentacaoDeVasilhame(item);
            }

            logFat.Adicionar("FIM    - GerarItensDePedido");
        }

        /// <summary>
        /// One PCPEDICESTA row per basket/kit component of a new sale, then its movement.
        /// </summary>
        private void GerarItensDePedidoCesta()
        {
            logFat.Adicionar("INICIO - GerarItensDePedidoCesta");

            foreach (PCPEDIECFCESTA item in DefinicaoPedido.ItensCesta)
            {
                if (!_vendaJaExistente)
                {
                    var itemCesta = new PCPEDICESTA();
                    itemCesta.BuscarSimilaridade(item);
                    itemCesta.Numped = DefinicaoPedido.Pedido.Numped;
                    Persistencia.Persistir(TipoPersistencia.Inserir, itemCesta);
                }

                GerarMovimentacao(item);
            }

            logFat.Adicionar("FIM    - GerarItensDePedidoCesta");
        }

        /// <summary>
        /// Sets _pedido: the existing order of an existing sale, otherwise a new PCPEDC built from
        /// the checkout header, invoiced ("F") at the sale's date and hour.
        /// </summary>
        private void GerarCabecalho()
        {
            logFat.Adicionar("INICIO - GerarCabecalho");

            decimal numped = DefinicaoPedido.Pedido.Numped.GetValueOrDefault();
            if (_vendaJaExistente)
            {
                _pedido = _pedidoExistente ?? Persistencia.CarregarLista(new PCPEDC(), p => p.Numped == numped).FirstOrDefault();
            }
            else
            {
                RegistrarLog("Gerando cabecalho do pedido (PCPEDC)");

                _pedido = new PCPEDC();
                _pedido.BuscarSimilaridade(DefinicaoPedido.Pedido);
                _pedido.Numped = numped;
                _pedido.Posicao = "F";
                _pedido.Codfilialnf = DefinicaoPedido.Pedido.Codfilial;
                _pedido.Dtfat = DefinicaoPedido.Pedido.Data;
                _pedido.Numitens = DefinicaoPedido.Itens.Count;
                _pedido.Numcar = ZeraNumCar() ? 0 : _numcar;

                if (!string.IsNullOrEmpty(DefinicaoPedido.Pedido.Horacupom))
                {
                    _pedido.Horafat = Convert.ToDecimal(DefinicaoPedido.Pedido.Horacupom.Split(':')[0]);
                    _pedido.Minutofat = Convert.ToDecimal(DefinicaoPedido.Pedido.Horacupom.Split(':')[1]);
                }

                Persistencia.Persistir(TipoPersistencia.Inserir, _pedido);
            }

            if (EhParaChamarInclusaoDeItem())
            {
                CalcularSaldoRCAIncluirItemPedido();
            }

            logFat.Adicionar("FIM    - GerarCabecalho");
        }

        /// <summary>
        /// Completes the invoice header with the client's data.
        /// </summary>
        private void GerarComplementoDaNota()
        {
            logFat.Adicionar("INICIO - GerarComplementoDaNota");

            if (_cliente != null)
            {
                PreencherDadosDoClienteEComplementares(_nota);
                Persistencia.Persistir(TipoPersistencia.Alterar, _nota);
            }

            logFat.Adicionar("FIM    - GerarComplementoDaNota");
        }

        /// <summary>
        /// Own cheques are settled at invoicing when the branch parameter BAIXACHEQUEPROPRIO is on.
        /// </summary>
        private bool EhParaBaixarChequeProprio()
        {
            return ObterParametroPorFilial("BAIXACHEQUEPROPRIO");
        }

        /// <summary>
        /// Settles the installments paid with own cheque (collection "CHP") on the processing date,
        /// as "CRED" installments are.
        /// </summary>
        private void BaixarChequeProprio()
        {
            logFat.Adicionar("INICIO - BaixarChequeProprio");

            foreach (var parcela in _parcelas.Where(p => p.Codcob == "CHP"))
            {
                parcela.Dtpag = _dataProcessamento.Date;
                parcela.Dtbaixa = _dataProcessamento.Date;
                parcela.Vpago = parcela.Valor;
                parcela.Codbaixa = DefinicaoPedido.Pedido.Codfunccx;
                Persistencia.Persistir(TipoPersistencia.Alterar, parcela);
            }

            logFat.Adicionar("FIM    - BaixarChequeProprio");
        }

        /// <summary>
        /// Takes the client's open credits (PCCRECLI), oldest first, until the "CRED" installments
        /// are covered; each credit taken is marked with the sale's transaction and date.
        /// </summary>
        private void AtualizarCreditoUtilizadoPeloCliente()
        {
            logFat.Adicionar("INICIO - AtualizarCreditoUtilizadoPeloCliente");

            decimal codcli = DefinicaoPedido.Pedido.Codcli.GetValueOrDefault();
            decimal valorUtilizado = DefinicaoPedido.Parcelas.Where(p => p.Codcob == "CRED").Sum(p => p.Valor.GetValueOrDefault(0));
            var creditos = Persistencia.CarregarLista(new PCCRECLI(), c => c.Codcli == codcli && c.Dtdesconto == null).OrderBy(c => c.Dtlanc).ToList();

            foreach (var credito in creditos)
            {
                if (valorUtilizado <= 0)
                    break;

                credito.Dtdesconto = _dataProcessamento.Date;
                credito.Numtransvendadesc = DefinicaoPedido.Pedido.Numtransvenda;
                valorUtilizado -= credito.Valor.GetValueOrDefault(0);
                Persistencia.Persistir(TipoPersistencia.Alterar, credito);
            }

            _saldoDeCreditoDoCliente = valorUtilizado < 0 ? -valorUtilizado : 0;

            logFat.Adicionar("FIM    - AtualizarCreditoUtilizadoPeloCliente");
        }

        /// <summary>
        /// The part of the credits taken beyond the "CRED" payment goes back to the client as a new
        /// credit of this sale.
        /// </summary>
        private void AtualizarCreditosGeradosParaCliente()
        {
            logFat.Adicionar("INICIO - AtualizarCreditosGeradosParaCliente");

            if (_saldoDeCreditoDoCliente > 0)
            {
                var credito = new PCCRECLI();
                credito.Codcli = DefinicaoPedido.Pedido.Codcli;
                credito.Codfilial = DefinicaoPedido.Pedido.Codfilial;
                credito.Dtlanc = _dataProcessamento.Date;
                credito.Valor = _saldoDeCreditoDoCliente;
                credito.Numtransvenda = DefinicaoPedido.Pedido.Numtransvenda;
                credito.Historico = "SALDO DE CREDITO DA VENDA " + DefinicaoPedido.Pedido.Numpedecf;
                Persistencia.Persistir(TipoPersistencia.Inserir, credito);
                _saldoDeCreditoDoCliente = 0;
            }

            logFat.Adicionar("FIM    - AtualizarCreditosGeradosParaCliente");
        }

        /// <summary>
        /// A sale that keeps a load number closes that load (PCCARREG) as invoiced.
        /// </summary>
        private void FecharCarregamento()
        {
            logFat.Adicionar("INICIO - FecharCarregamento");

            if (!ZeraNumCar() && _numcar > 0)
            {
                var carregamento = Persistencia.CarregarLista(new PCCARREG(), c => c.Numcar == _numcar).FirstOrDefault();
                if (carregamento != null)
                {
                    carregamento.Dtfat = _dataProcessamento.Date;
                    Persistencia.Persistir(TipoPersistencia.Alterar, carregamento);
                }
            }

            logFat.Adicionar("FIM    - FecharCarregamento");
        }
    }
}
