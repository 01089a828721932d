/*
 * Copies the order data captured at the checkout into the billing tables: customer data onto the
 * pre-invoice note, personal-data logs, price origins, final-consumer records, authorizations and
 * installments. Each Gerar method walks a list in DefinicaoPedido, maps every entry onto a new
 * entity with BuscarSimilaridade, adjusts a few fields and inserts it through Persistencia,
 * writing INICIO/FIM markers to logFat. The methods read shared state such as _cliente, _pcconsum,
 * _filial, _vendaJaExistente, _pedidoExistente, _numcar and _numnota. GerarParcelas zeroes
 * _valorTotalTxBoleto, lets PreencherTaxadeBoleto add to it for each installment, and appends
 * every inserted installment to _parcelas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Entidades;
using ZalteVex.Persistencia;
using System.Data.SqlClient;
using System.Data;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.Utilidades;
using System.Runtime.Caching;

namespace ZalteVex.Integracao.Importadores
{
    public partial class ImportadorNota : ImportadorBase 
    {

        /// <summary>
        /// Looks up the branch of the order's register, then loads the BAIXAITENSAUTOMATICO
        /// parameters whose value is "S" for that branch or for branch "99".
        /// </summary>
        private bool EhParaBaixarItensListaPresente()
        {
            logFat.Adicionar("INICIO - EhParaBaixarItensListaPresente");

            string codFilial = this.Persistencia.CarregarLista<PCCAIXA>(new PCCAIXA(), cx => cx.Numcaixa == this.DefinicaoPedido.Pedido.Numcaixa).FirstOrDefault().Codfilial;
            
            var pcParamsFilial = this.Persistencia.CarregarLista<PCPARAMFILIAL>(new PCPARAMFILIAL(), 
                pcp => pcp.Nome.ToUpper().Equals("BAIXAITENSAUTOMATICO") &&
                pcp.Valor.ToUpper().Equals("S") &&
                (pcp.Codfilial.Equals(codFilial) || pcp.Codfilial.Equals("99")));

            logFat.Adicionar("FIM   - EhParaBaixarItensListaPresente");
            // Because && binds tighter than ||, this reads as "a branch row exists, or a 99 row
            // exists and no branch row does". For example, branch "3" with no row and a "99" row
            // gives true. Since the query keeps only rows valued "S", any row found makes the
            // result true.
            return
                pcParamsFilial.Where(pcp => pcp.Codfilial == codFilial).Count() > 0 ||
                pcParamsFilial.Where(pcp => pcp.Codfilial == "99").Count() > 0 &&
                pcParamsFilial.Where(pcp => pcp.Codfilial == codFilial).Count() == 0;
        }

        /// <summary>
        /// Copies the customer's fiscal fields onto the note. Atacadista is set only when the
        /// customer's activity is found; otherwise the note keeps whatever value it already had.
        /// </summary>
        private void PreencherDadosDoClienteEComplementares(PCNFSAIDPREFAT Nota)
        {
            logFat.Adicionar("INICIO - PreencherDadosDoClienteEComplementares");

            PCATIVI atividade = this.Persistencia.CarregarLista(new PCATIVI(), atv => atv.Codativ == _cliente.Codatv1).FirstOrDefault();

            if (atividade != null)
                Nota.Atacadista = atividade.Atacadista;
            Nota.Cliente = _cliente.Cliente;
            Nota.Cgc = _cliente.Cgcent;
            Nota.Ie = _cliente.Ieent;
            Nota.Ieent = _cliente.Ieent;
            Nota.Tipofj = _cliente.Tipofj;
            Nota.Consumidorfinal = _cliente.Consumidorfinal;
            Nota.Codatv1 = _cliente.Codatv1;
            Nota.Descpais = _cliente.Paisent;
            Nota.Contribuinte = _cliente.Contribuinte;
            Nota.Clientefontest = _cliente.Clientefontest;
            Nota.Orgaopub = _cliente.Orgaopub;
            Nota.Codcontcli = _pcconsum.Codcontcli;

            logFat.Adicionar("FIM   - PreencherDadosDoClienteEComplementares");
        }

        private void GerarLogDadosPessoa()
        {
            logFat.Adicionar("INICIO - GravarLogDadosPessoa");

            // A null list returns before the FIM marker is logged.
            if (this.DefinicaoPedido.LogDadosPessoas == null)
                return;

            if (this.DefinicaoPedido.LogDadosPessoas.Count > 0)
                logFat.Adicionar("Gerando informações de log de dados Pessoais");

            // The time is read once, so every log row inserted in this call gets the same
            // registration date.
            DateTime agora = this.Persistencia.DataHoraAtual();
            PCLOGDADOSPESSOAS log;

            foreach (var item in this.DefinicaoPedido.LogDadosPessoas)
            {
                // The registration date is written into the order's own log list.
                log = item;
                log.Data_registro = agora;

                this.Persistencia.Persistir(TipoPersistencia.Inserir, log);
            }
            logFat.Adicionar("FIM    - GravarLogDadosPessoa");
        }

        private void GerarOrigemDePrecos()
        {
            logFat.Adicionar("INICIO - GerarOrigemDePrecos");

            if (this.DefinicaoPedido.OrigemDePreco.Count > 0)
                logFat.Adicionar("Gerando informacoes de origem de preco");

            PCORIGEMPRECO origem;
            foreach (PCORIGEMPRECOECF item in this.DefinicaoPedido.OrigemDePreco)
            {
                // The order number is set on the source item before BuscarSimilaridade runs, so it
                // is already there when the item is mapped.
                item.Numped = this.DefinicaoPedido.Pedido.Numped;

                origem = new PCORIGEMPRECO();
                origem.BuscarSimilaridade(item);

                this.Persistencia.Persistir(TipoPersistencia.Inserir, origem);
            }

            logFat.Adicionar("FIM   - GerarOrigemDePrecos");
        }

        private void GerarInformacoesDeConsumidorFinal()
        {
            logFat.Adicionar("INICIO - GerarInformacoesDeConsumidorFinal");

            if (this.DefinicaoPedido.ConsumidorFinal.Count > 0)
                RegistrarLog("Gerando informacoes de consumidor final");

            PCVENDACONSUM vendaConsumidor;

            // For an order that already exists, an existing PCVENDACONSUM row for its number ends
            // the method early, so consumer rows are not inserted a second time. That early return
            // skips the FIM marker.
            if (_vendaJaExistente)
            {
                vendaConsumidor = this.Persistencia.CarregarLista(new PCVENDACONSUM(), c => c.Numped == _pedidoExistente.Numped).FirstOrDefault();

                if (vendaConsumidor != null)
                    return;
            }

            // Only consumers with a CPF/CNPJ or foreign ID are written.
            foreach (var consumidor in DefinicaoPedido.ConsumidorFinal.Where(p => (p.Cgcent != null && p.Cgcent != "") || !string.IsNullOrEmpty(p.Identificacao_estrangeiro)))
            {
                vendaConsumidor = new PCVENDACONSUM();
                vendaConsumidor.BuscarSimilaridade(consumidor);
                Persistencia.Persistir(TipoPersistencia.Inserir, vendaConsumidor);
            }

            logFat.Adicionar("FIM   - GerarInformacoesDeConsumidorFinal");
        }

        private void GerarAutorizacoes()
        {
            logFat.Adicionar("INICIO - GerarAutorizacoes");

            if (this.DefinicaoPedido.Autorizacao.Count > 0)
                RegistrarLog("Gerando autorizações (PCAUTORI)");

            PCAUTORI autorizacao;
            // Each authorization gets a fresh number from PCAUTORI_SEQ. Six fields are then
            // cleared after mapping, so whatever the checkout record held for them is not stored.
            foreach (PCAUTORIECF item in this.DefinicaoPedido.Autorizacao)
            {
                autorizacao = new PCAUTORI();
                autorizacao.BuscarSimilaridade(item);

                autorizacao.Nrautorizacao = this.Persistencia.ObterNumeroSequencial("PCAUTORI_SEQ");
                autorizacao.Statusutiliz = "S";
                autorizacao.Excedecota = null;
                autorizacao.Basecreddebrca = null;
                autorizacao.Obs = null;
                autorizacao.Fimintervalo = null;
                autorizacao.Iniciointervalo = null;
                autorizacao.Geradebrca = null;

                this.Persistencia.Persistir(TipoPersistencia.Inserir, autorizacao);
            }

            logFat.Adicionar("FIM   - GerarAutorizacoes");
        }

        private void GerarParcelas()
        {
            logFat.Adicionar("INICIO - GerarParcelas");

            if (this.DefinicaoPedido.Parcelas.Count > 0)
                RegistrarLog("Gerando parcelas");

            // Reset here because PreencherTaxadeBoleto only adds to this total, once per
            // installment.
            _valorTotalTxBoleto = 0;

            int contadorParcelas = 1;
            bool contemCredito = false;
            PCPRESTPREFAT prest;
            foreach (PCPRESTECF item in this.DefinicaoPedido.Parcelas)
            {
                prest = new PCPRESTPREFAT();

                logFat.Adicionar("INICIO - BuscarSimilaridade");
                prest.BuscarSimilaridade(item);
                logFat.Adicionar("FIM    - BuscarSimilaridade");

                // Keeps the mapped emission date as the original emission date.
                prest.Dtemissaoorig = prest.Dtemissao;



                // When the checkout sends no installment number, or "0", the 1-based position is
                // used instead. For example, the third item with Prestecf "0" becomes "3". The
                // counter advances for every item, including those that kept their own number.
                if (String.IsNullOrEmpty(item.Prestecf) || item.Prestecf == "0")
                    prest.Prest = contadorParcelas.ToString();
                else
                    prest.Prest = item.Prestecf;

                // Taken from item.Valor before the boleto step, so Valorliqcom never includes a
                // tariff that PreencherTaxadeBoleto adds to prest.Valor.
                prest.Valorliqcom = item.Valor;
                prest.Codusur2 = item.Codusur2;

                PreencherTaxadeBoleto(item, prest);


                prest.Operacao = "N";
                prest.Status = "A";
                prest.Percom = 0;
                prest.Rotinalanc = 2075;
                
                // When ZeraNumCar is true, Numcar is always 0. Otherwise only an order that
                // already exists receives _numcar, either when Usanumcarvendabalcao is "S" (null
                // is read as "N") or when the existing order's Origemped is "T".
                if (this.ZeraNumCar())
                {
                    prest.Numcar = 0;
                }
                else
                {
                    if (_vendaJaExistente)
                    {
                        if ((_pcconsum.Usanumcarvendabalcao == null ? "N" : _pcconsum.Usanumcarvendabalcao).ToUpper().Equals("S"))
                        {
                            prest.Numcar = _numcar;
                        }

                        if (_pedidoExistente != null && _pedidoExistente.Origemped != null)
                        {
                            if (_pedidoExistente.Origemped.Equals("T"))
                                prest.Numcar = _numcar;
                        }
                    }
                }

                // Any case that left Numcar unset stores 0.
                if (prest.Numcar == null)
                    prest.Numcar = 0;

                // Duplic keeps its mapped value when there is no invoice number.
                if (_numnota.HasValue)
                    prest.Duplic = _numnota.GetValueOrDefault();


                // A CRED installment is recorded as already paid. The payment, close and write-off
                // fields are filled from the processing date, the checkout operator and the full
                // value. Dtbaixa falls back to today when there is no Persistencia.
                if (item.Codcob == "CRED")
                {
                    prest.Codfunccxmot = item.Codfunccheckout;
                    prest.Dtcxmot = _dataProcessamento.Date;
                    prest.Dtpag = prest.Dtcxmot;
                    prest.Dtultalter = prest.Dtcxmot;
                    prest.Vpago = item.Valor;

                    prest.Dtfecha = prest.Dtemissao;
                    prest.Dtbaixa = this.Persistencia != null ? this.Persistencia.UltimaDataHora.Date : DateTime.Now.Date;
                    prest.Codbaixa = item.Codfunccheckout;

                    contemCredito = true;
                }
                else
                {
                    // Every other charge type stays open, with its payment fields cleared.
                    prest.Codfunccxmot = null;
                    prest.Dtcxmot = null;
                    prest.Dtpag = null;
                    prest.Dtultalter = null;
                    prest.Vpago = null;
                }

                prest.Hubnumcaixapadrao = item.Hubnumcaixapadrao;

                this.Persistencia.Persistir(TipoPersistencia.Inserir, prest);

                _parcelas.Add(prest);

                contadorParcelas++;
            }

            logFat.Adicionar("Valor Total da Taxa de Boleto : " + _valorTotalTxBoleto);

            // The credit the customer used is updated only when at least one CRED installment was
            // written. Generated credits and the load close run after the loop even when the list
            // is empty.
            if (contemCredito)
                AtualizarCreditoUtilizadoPeloCliente();

            this.AtualizarCreditosGeradosParaCliente();
            this.FecharCarregamento();

            logFat.Adicionar("FIM   - GerarParcelas");
        }

        /// <summary>
        /// Decides whether the installment is a boleto and what tariff it carries, adding any
        /// tariff counted into the note to _valorTotalTxBoleto.
        /// </summary>
        private void PreencherTaxadeBoleto(PCPRESTECF item, PCPRESTPREFAT parcela)
        {
            logFat.Adicionar("INICIO - Preencher taxa de boleto");

            // The query only matches charge types that are marked as boleto, so cob is null for
            // any other type.
            PCCOB cob = this.Persistencia.CarregarLista<PCCOB>(new PCCOB(), c => new { c.Boleto }, c => c.Codcob == item.Codcob && c.Boleto == "S").FirstOrDefault();
            PCPARAMFILIAL somaTaxaBoleto = this.CarregarPcParamFilial(CON_SOMATXBOLETO, null);
            PCPARAMFILIAL somaTarifaBanco = this.CarregarPcParamFilial(CON_SOMATARIFABANCDUPLIC, null);
            // Prefers the branch-specific setting for the bank tariff, then falls back to the
            // setting loaded with a null branch.
            PCPARAMFILIAL filSomaTarifaBanco = this.CarregarPcParamFilial(FIL_SOMATARIFABANCDUPLIC, _filial.Codigo);
            if (filSomaTarifaBanco == null)
                filSomaTarifaBanco = this.CarregarPcParamFilial(FIL_SOMATARIFABANCDUPLIC, null);

            if (cob != null && cob.Boleto == "S")
            {
                logFat.Adicionar("Boleto = S");

                parcela.Boleto = "S";
                // A tariff sent by the checkout is used as it is and counted in the total, without
                // any parameter checks.
                if (item.Vltxboleto > 0)
                {
                    logFat.Adicionar("VLTXBOLETO > 0");
                    parcela.Vltxboleto = item.Vltxboleto;

                    _valorTotalTxBoleto += item.Vltxboleto;

                    logFat.Adicionar("VLTXBOLETO : " + item.Vltxboleto);
                }
                else
                {
                    logFat.Adicionar("VLTXBOLETO = 0");

                    // A missing customer, or a null Isentotxboleto, counts as not exempt. All
                    // three parameters must exist, or no tariff is applied.
                    if ((_cliente == null || !(_cliente.Isentotxboleto ?? "N").Equals("S")) &&
                        somaTaxaBoleto != null && somaTarifaBanco != null && filSomaTarifaBanco != null)
                    {
                        // This test runs first, so a branch value of "S" always takes this path.
                        // Here the tariff is recorded on the installment but is not added to its
                        // value or to the total.
                        if ((somaTaxaBoleto.Valor.Equals("N") && somaTarifaBanco.Valor.Equals("S")) ||
                            filSomaTarifaBanco.Valor.Equals("S"))
                        {
                            logFat.Adicionar("Não grava valor da tarifa na nota, pois ele será acrescentado na geração do boleto na rotina 1504");
                            parcela.Vltxboleto = _pcconsum.Vltarifa.GetValueOrDefault(0);
                            parcela.Somatxboleto = somaTaxaBoleto.Valor;
                        }
                        else if ((somaTaxaBoleto.Valor.Equals("S") && somaTarifaBanco.Valor.Equals("N")) ||
                                  filSomaTarifaBanco.Valor.Equals("N"))
                        {
                            logFat.Adicionar("CLIENTE ISENTO TAXA DE BOLETO = N");

                            parcela.Vltxboleto = _pcconsum.Vltarifa.GetValueOrDefault(0);

                            _valorTotalTxBoleto += _pcconsum.Vltarifa.GetValueOrDefault(0);
                            parcela.Valor += _pcconsum.Vltarifa.GetValueOrDefault(0);
                            parcela.Somatxboleto = somaTaxaBoleto.Valor;

                            logFat.Adicionar("VLTXBOLETO : " + _pcconsum.Vltarifa.GetValueOrDefault(0));
                        }
                    }
                }
            }
            else
            {
                parcela.Boleto = "N";
                logFat.Adicionar("Boleto = N");
            }

            logFat.Adicionar("FIM   - Preencher taxa de boleto");
        }
    }
}
