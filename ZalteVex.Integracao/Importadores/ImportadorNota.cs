/*
 * Imports a point-of-sale order as an invoice. TratarRegistros reads Faturanotaservfat to decide
 * whether the order is only stored as pending or is invoiced, and in the latter case prepares data
 * before the base class processes the records. ExecutarProcessosAdicionaisEFinalizar then builds
 * the order and invoice records on one of two paths: through a database billing procedure when the
 * branch recalculates at checkout, or step by step in code otherwise. After the base import,
 * Importar posts rep credit and PIS/COFINS for invoiced orders and writes the billing log.
 */
using ZalteVex.Entidades;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Entidades.Winthor.Procedures;
using ZalteVex.Utilidades;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ZalteVex.Entidades.Winthor.Procedures.PC_PKG_CONTROLARSALDORCA;
using ZalteVex.Persistencia;

namespace ZalteVex.Integracao.Importadores
{
    public partial class ImportadorNota : ImportadorBase
    {
        private const string FRETE = "F";
        private const string OUTRASDESPESAS = "O";
        private const string CON_SOMATXBOLETO = "CON_SOMATXBOLETO";
        private const string CON_SOMATARIFABANCDUPLIC = "CON_SOMATARIFABANCDUPLIC";
        private const string FIL_SOMATARIFABANCDUPLIC = "FIL_SOMATARIFABANCDUPLIC";

        /// <summary>
        /// Branch settings; its Utilizarecalculostcheckout picks the invoicing path, so it must be
        /// loaded before ExecutarProcessosAdicionaisEFinalizar runs.
        /// </summary>
        Entidades.Winthor.PCFILIAL _filial;
        DateTime _dataProcessamento;
        Entidades.Winthor.PCCLIENT _cliente;
        /// <summary>
        /// Order whose Numped is handed to the billing procedure on the procedure-based path.
        /// </summary>
        Entidades.Winthor.PCPEDC _pedido;
        Entidades.Winthor.PCNFSAIDPREFAT _nota;
        decimal? _numnota;

        decimal _numcar = 0;
        List<PCVERBA> _ListaVerba = new List<PCVERBA>();
        decimal[] numeroVerbas;

        /// <summary>
        /// Together with _pedidoExistente, decides in ZeraNumCar whether the load number is
        /// cleared.
        /// </summary>
        bool _vendaJaExistente;
        /// <summary>
        /// When true, EhParaChamarInclusaoDeItem returns true even if Tipomovccrca is not "FF", as
        /// long as Tipomovccrca is not null.
        /// </summary>
        bool _vendaOrcamento;
        PCPEDC _pedidoExistente;
        /// <summary>
        /// Database session id, read once per run and logged so a thread's transaction can be
        /// matched to its Oracle session.
        /// </summary>
        string SID;
        decimal _valorRebaixaCMV = 0;
        /// <summary>
        /// Recreated on each ExecutarProcessosAdicionaisEFinalizar call and written only when an
        /// exception occurs.
        /// </summary>
        LogFaturamento logFatEstoque;

        /// <summary>
        /// New sales always return true; existing sales return true only when balcony numbering is
        /// off and the existing order's origin is "R" or "B". Example: existing sale, setting null,
        /// Origemped "B" gives true; Origemped "T" or "b" gives false.
        /// </summary>
        private bool ZeraNumCar()
        {
            if (!this._vendaJaExistente)
                return true;
            // A null setting counts as "N"; the comparison ignores case, unlike the Origemped
            // check below.
            bool usaNumcarVendaBalcao = (this._pcconsum.Usanumcarvendabalcao ?? "N").ToUpper().Equals("S");
            if (!usaNumcarVendaBalcao && this._pedidoExistente != null && !string.IsNullOrEmpty(this._pedidoExistente.Origemped))
                return this._pedidoExistente.Origemped.Equals("R") || this._pedidoExistente.Origemped.Equals("B");
            return false;
        }

        protected override void TratarRegistros()
        {
            // Null, empty or exactly "N" keeps the order pending and not imported; any other
            // value, not just "S", takes the invoicing branch.
            if (string.IsNullOrEmpty(DefinicaoPedido.Pedido.Faturanotaservfat) || DefinicaoPedido.Pedido.Faturanotaservfat.Equals("N") )
            {
                DefinicaoPedido.Pedido.Posicao = "L";
                DefinicaoPedido.Pedido.Importado = "N";
            }
            else
            {
                DefinicaoPedido.Pedido.Posicao = "F";
                DefinicaoPedido.Pedido.Importado = "S";
                // General information is loaded before numbering is generated, and both run before
                // base.TratarRegistros, so the base step sees them.
                CarregarInformacoesGerais();
                GerarNumeracoes();
            }

            // Runs after Posicao and Importado are set, so base processing works with the chosen
            // status.
            base.TratarRegistros();

            RegistrarLog($"Preparando para importar pedido de nota fiscal");
        }

        protected override void Importar()
        {
            base.Importar();

            // Only the exact value "S" triggers these postings, so a value such as "s" is invoiced
            // by TratarRegistros but gets no rep credit or PIS/COFINS here.
            if (!string.IsNullOrEmpty(DefinicaoPedido.Pedido.Faturanotaservfat) && DefinicaoPedido.Pedido.Faturanotaservfat.Equals("S") )
            {
                this.CalcularSaldoRCA();

                this.CalcularPisCofins();
            }

            logFat.Adicionar("Processo Finalizado");
            logFat.Gravar();
        }

        private void CalcularSaldoRCA()
        {
            // Any failure while posting rep credit is logged and swallowed, so a broken balance
            // update never aborts an invoice that has already been imported.
            try
             {
                RegistrarLog("Validando se é para chamar a procedure CCRCA_INCLUIR_ITEM_NF.");

                if (this.EhParaCalcularSaldoRCA())
                {
                    RegistrarLog("Preparando para chamar a procedure CCRCA_INCLUIR_ITEM_NF.");

                    // One procedure object is reused; every parameter is reassigned for each item,
                    // so no value carries over between items.
                    CCRCA_INCLUIR_ITEM_NF procedure = new CCRCA_INCLUIR_ITEM_NF();
                    foreach (PCPEDIECF item in DefinicaoPedido.Itens)
                    {
                        procedure.P_CODFUNCLANC = DefinicaoPedido.Pedido.Codfunccx;
                        procedure.P_CODPROD = item.Codprod;
                        procedure.P_CODUSUR = DefinicaoPedido.Pedido.Codusur;
                        procedure.P_NUMTRANSVENDA = DefinicaoPedido.Pedido.Numtransvenda.GetValueOrDefault();
                        procedure.P_NUMSEQ = item.Numseq;
                        // Fixed launch-routine value, the same for every item.
                        procedure.P_ROTINALANC = 2075m;

                        // Checked per item; when the procedure is missing or invalid, the item is
                        // skipped without a log entry.
                        if (Persistencia.ProcedureValidaExiste(procedure))
                        {
                            RegistrarLog($"Procedure CCRCA_INCLUIR_ITEM_NF. CODPROD = {item.Codprod} ");

                            Persistencia.ExecutarProcedure(procedure);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logFat.GravarExcecao(ex);
            }
        }

        /// <summary>
        /// Same rep-credit posting as CalcularSaldoRCA, but keyed by order number instead of sale
        /// transaction number; failures are likewise logged and swallowed.
        /// </summary>
        private void CalcularSaldoRCAIncluirItemPedido()
        {
            try
            {
                RegistrarLog("Validando se é para chamar a procedure INCLUIR_ITEM_PEDIDO.");

                if (this.EhParaCalcularSaldoRCA())
                {
                    RegistrarLog("Preparando para chamar a procedure INCLUIR_ITEM_PEDIDO.");


                    CCRCA_INCLUIR_ITEM_PEDIDO procedure = new CCRCA_INCLUIR_ITEM_PEDIDO();
                    foreach (PCPEDIECF item in DefinicaoPedido.Itens)
                    {
                        procedure.P_CODFUNCLANC = DefinicaoPedido.Pedido.Codfunccx;
                        procedure.P_CODPROD = item.Codprod;
                        procedure.P_CODUSUR = DefinicaoPedido.Pedido.Codusur;
                        // A missing order number is sent as 0.
                        procedure.P_NUMPED = DefinicaoPedido.Pedido.Numped.GetValueOrDefault(0);
                        procedure.P_NUMSEQ = item.Numseq;
                        procedure.P_ROTINALANC = 2075m;

                        if (Persistencia.ProcedureValidaExiste(procedure))
                        {
                            RegistrarLog($"Procedure INCLUIR_ITEM_PEDIDO. CODPROD = {item.Codprod} ");

                            Persistencia.ExecutarProcedure(procedure);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logFat.GravarExcecao(ex);
            }
        }

        private bool EhParaCalcularSaldoRCA()
        {
            var caixa = Persistencia.CarregarLista<PCCAIXA>(filtros: new[] 
                                                                { 
                                                                    FiltroDinamico.Novo<PCCAIXA>(cx => cx.Numcaixa == DefinicaoPedido.Pedido.Numcaixa) 
                                                                })
                                                                .FirstOrDefault();
            var usuario = Persistencia.CarregarLista<PCUSUARI>(filtros: new[] 
                                                                { 
                                                                    FiltroDinamico.Novo<PCUSUARI>(pcusu => pcusu.Codusur == DefinicaoPedido.Pedido.Codusur 
                                                                                                                     && pcusu.Codfilial == DefinicaoPedido.Pedido.Codfilial) 
                                                                }).FirstOrDefault();

           // Example: Usacredrca "S", Usadebcredrca "s" and Tipomovccrca "VF" give true;
           // Usacredrca "s" gives false because only Usadebcredrca is upper-cased.
           return (this.DefinicaoPedido.Pedido.Usacredrca != null && this.DefinicaoPedido.Pedido.Usadebcredrca != null && this.DefinicaoPedido.Pedido.Usacredrca.Equals("S") && this.DefinicaoPedido.Pedido.Usadebcredrca.ToUpper().Equals("S") && this.MovimentarSaldoFaturamento());
        }

        private bool MovimentarSaldoFaturamento()
        {
            string[] tipomovccrca = new string[2] { "VF", "FF" };
            // Exact, case-sensitive match; null or "vf" yields false.
            return Array.IndexOf<string>(tipomovccrca, DefinicaoPedido.Pedido.Tipomovccrca) >= 0;
        }

        private bool EhParaChamarInclusaoDeItem()
        {
            // A null movement type returns false even for a quote sale; otherwise "FF" in any case
            // or a quote sale returns true.
            return this.DefinicaoPedido.Pedido.Tipomovccrca != null && (this.DefinicaoPedido.Pedido.Tipomovccrca.ToUpper().Equals("FF") || _vendaOrcamento);
        }

        protected override void ExecutarProcessosAdicionaisEFinalizar()
        {
            logFatEstoque = new LogFaturamento("ESTOQUE", TipoLogFaturamento.EstiloExcecao);
            logFat.Adicionar($"-> Thread: {Thread.CurrentThread.ManagedThreadId}.");
            try
            {
                logFat.Adicionar("Iniciando Processo");

                // Reads the current Oracle session id from the USERENV context.
                SID = Persistencia.ConsultaPorSQL<DUAL>($"SELECT SYS_CONTEXT('USERENV','SID') SID FROM DUAL")
                                .FirstOrDefault().SID;

                logFat.Adicionar($@"THREAD {Thread.CurrentThread.ManagedThreadId} - TRANSAÇÃO COM O NUMERO DE SID: {this.SID}");

                // Any value other than "S" (any case), including null, takes the code-driven path
                // below.
                if (this._filial.Utilizarecalculostcheckout != null && this._filial.Utilizarecalculostcheckout.ToUpper().Equals("S"))
                {                    
                    // Order items, header and related rows are written first, so the billing
                    // procedure finds them by order number.
                    this.GerarItensDePedido();
                    this.GerarItensDePedidoCesta();
                    this.GerarCabecalho();
                    this.GerarAutorizacoes();
                    this.GerarInformacoesDeConsumidorFinal();
                    this.GerarLogDadosPessoa();
                    this.GerarOrigemDePrecos();

                    Entidades.Winthor.Procedures.P_PC_FATURAMENTOZALTEVEX pFaturamento = new P_PC_FATURAMENTOZALTEVEX();

                    if (this.Persistencia.ProcedureValidaExiste(pFaturamento)){
                        pFaturamento.PNUMPEDIDO = this._pedido.Numped;

                        logFat.Adicionar($"INICIO - EXECUTA PROCEDURE FATURAMENTO");

                        this.Persistencia.ExecutarProcedure(pFaturamento);

                        logFat.Adicionar($"FIM    - EXECUTA PROCEDURE FATURAMENTO");

                        // Any return text other than exactly "OK" becomes the exception message
                        // and is handled by the catch below.
                        if (!pFaturamento.AMSGRETORNO.Equals("OK"))
                        {
                            throw new Exception(pFaturamento.AMSGRETORNO);
                        }
                    }
                    else
                    {
                        throw new Exception("Objeto \"P_PC_FATURAMENTOZALTEVEX\" não existe ou está inválido no Banco de Dados.");
                    }

                    // On this path the invoice, movements and installments are read back from what
                    // the procedure produced instead of being generated here.
                    GetNota();
                    GetMovimentacoes();
                    AtualizaVendaFrenteLojaPorEmbalagem();
                    GetParcelas();
                    AtualizarComissaoParcelas();
                    GravarDataDeUltimaCompraDoCliente();
                }
                else
                {
                    logFat.Adicionar($"INICIO - TRANSACAO ESTA ABERTA ? {this.Persistencia.TransacaoAberta}");
                    // Each step builds on the rows written by the steps before it; the stock
                    // write-down runs last, after the invoice and tax data exist.
                    this.PrepararPedidoOrigem316();
                    this.GerarItensDePedido();
                    this.GerarItensDePedidoCesta();
                    this.GerarCabecalho();
                    this.GerarParcelas();
                    this.GerarAutorizacoes();
                    this.GerarInformacoesDeConsumidorFinal();
                    this.GerarLogDadosPessoa();
                    this.GerarOrigemDePrecos();
                    this.GerarCabecalhoDaNota();
                    this.GerarComplementoDaNota();
                    this.AtualizaVendaFrenteLojaPorEmbalagem();
                    this.GerarInformacoesDeTributacao();
                    this.AtualizarComissaoParcelas();
                    this.GravarDataDeUltimaCompraDoCliente();
                    this.ProduzirCestaBasica();
                    this.GerarTransferenciaFilialRetira();
                    this.EfetuarBaixaDeEstoque();

                    logFat.Adicionar($"FIM -  TRANSACAO ESTA ABERTA ? {this.Persistencia.TransacaoAberta}");
                }               

            }
            catch (Exception e)
            {
                // Written to both the billing and the stock log, then rethrown, so the base
                // finalization below is skipped on failure.
                logFat.GravarExcecao(e);
                logFatEstoque.GravarExcecao(e);
                throw e;
            }
            // Reached only when every step succeeded.
            base.ExecutarProcessosAdicionaisEFinalizar();
        }

        
    }
}
