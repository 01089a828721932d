/*
 * Builds the invoice header (`PCNFSAIDPREFAT`) for the current order and inserts it through
 * `Persistencia`. It reads fields of the partial class that are already loaded: the order
 * (`_pedido` and `DefinicaoPedido.Pedido`), branch, client, consumer settings (`_pcconsum`), the
 * existing order when the sale already exists, and the item movements. Most header values are
 * copied from the order, while tax, IPI, ISS and commission totals are summed from the movements.
 * The insert runs after the invoice number is chosen, and the own-check settlement step runs only
 * after the insert.
 */
namespace ZalteVex.Integracao.Importadores
{
    using ZalteVex.Entidades;
    using ZalteVex.Entidades.Caixa;
    using ZalteVex.Entidades.Winthor;
    using ZalteVex.Persistencia;
    using ZalteVex.Utilidades;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Winthor = ZalteVex.Entidades.Winthor;
    public partial class ImportadorNota : ImportadorBase
    {
        /// <summary>
        /// Replaces `_nota` with a fresh record, fills it field by field and persists it; later
        /// steps of the import read `_nota` from the field.
        /// </summary>
        private void GerarCabecalhoDaNota()
        {
            logFat.Adicionar("INICIO - GerarCabecalhoDaNota");
            _nota = new Winthor.PCNFSAIDPREFAT();

            _nota.Rotinalanc = "ZalteVex.Faturamento.exe";
            _nota.Coddoc = "512";
            // The series check ignores case, so an order `Serieecf` of "d1x" also gives series D1
            // with species NF.
            if (DefinicaoPedido.Pedido.Serieecf.ToUpper().Contains("D1"))
            {
                _nota.Serie = "D1";
                _nota.Especie = "NF";
            }
            else
            {
                // `Utilizanfe` is upper-cased but not trimmed before the "S" comparison, so "s"
                // gives NE while " S" gives NF; the series then comes from the branch's
                // `Serienfe`.
                if (_filial != null && _filial.Utilizanfe.Trim().Length > 0 && _filial.Utilizanfe.ToUpper().Equals("S"))
                    _nota.Especie = "NE";
                else
                    _nota.Especie = "NF";
                _nota.Serie = _filial.Serienfe;
            }

            // When neither branch above produced a series, the code takes the series of the first
            // `PCDOCC` row with fiscal code "512" and document type "NF".
            if (string.IsNullOrEmpty(_nota.Serie))
            {
                _nota.Serie = Persistencia.CarregarLista<Winthor.PCDOCC>(new Winthor.PCDOCC(), x => x.Codfiscal == "512" && x.Tipodoc == "NF").FirstOrDefault().Serie;
            }

            _nota.Docemissao = _pedido.Docemissao;
            // `Gerarnsu` values such as "s" or "YS" take the next number from the branch's
            // `Proxnsu` sequence; otherwise `Nsu` is left unset, but `Dtnsu` is still filled.
            if (_filial.Gerarnsu != null && _filial.Gerarnsu.ToUpper().Contains("S"))
                _nota.Nsu = Persistencia.ObterNumeroSequencialDeTabela<Winthor.PCFILIAL, decimal?>(_filial, fil => fil.Proxnsu);

            _nota.Dtnsu = _dataProcessamento.Date;
            _nota.Codfilial = _filial.Codigo;
            _nota.Dtsaida = _pedido.Data;
            _nota.Vltotal = _pedido.Vltotal;
            _nota.Codcont = _pcconsum.Codcontcli.ToString();
            // Same state for branch and client delivery address gives 512 and any other pair gives
            // 612; for example "SP"/"SP" gives 512. `Coddoc` stays "512" in both cases.
            _nota.Codfiscal = _filial.Uf == _cliente.Estent ? 512 : 612;
            _nota.Codcli = _pedido.Codcli;
            _nota.Codusur = _pedido.Codusur;
            _nota.Vltabela = _pedido.Vltabela;
            _nota.Tipovenda = _pedido.Tipovenda;
            _nota.Codplpag = _pedido.Codplpag;
            _nota.Vlcustoreal = _pedido.Vlcustoreal;
            _nota.Vlcustofin = _pedido.Vlcustofin;
            _nota.Numcar = _pedido.Numcar;
            _nota.Codemitentepedido = _pedido.Codemitente;
            // `ZeraNumCar` takes priority and forces 0. For an existing sale, `_numcar` replaces
            // the order's value when the consumer setting is "S" (null counts as "N") or when the
            // existing order's origin is "T". The emitter is taken from the existing order.
            if (this.ZeraNumCar())
            {
                _nota.Numcar = 0;
            }
            else if (_vendaJaExistente)
            {
                string usanumcar = _pcconsum.Usanumcarvendabalcao == null ? "N" : _pcconsum.Usanumcarvendabalcao;
                if (usanumcar.ToUpper().Equals("S"))
                    _nota.Numcar = _numcar;
                if (_pedidoExistente != null && _pedidoExistente.Origemped != null &&
                    _pedidoExistente.Origemped.Equals("T"))
                    _nota.Numcar = _numcar;
                _nota.Codemitentepedido = _pedidoExistente.Codemitente;
            }
            _nota.Totpeso = _pedido.Totpeso;
            _nota.Totvolume = _pedido.Totvolume;
            _nota.Numvolume = _pedido.Numvolume;
            _nota.Codpraca = _pedido.Codpraca;
            _nota.Numitens = _pedido.Numitens;
            _nota.Codemitente = _pedido.Codemitente;
            _nota.Codcob = _pedido.Codcob;
            _nota.Numped = _pedido.Numped;
            _nota.Dtentrega = _pedido.Dtentrega;
            // Movement bases are per unit, so each is multiplied by `Qtcont`; for example, a total
            // of 100 and movements (2 × 20) and (1 × 30) give 100 − 70 = 30.
            _nota.Stribut = _nota.Vltotal - _movimentacoes.Select(mov => mov.Qtcont * mov.Baseicms).Sum();
            _nota.Icmsretido = _movimentacoes.Select(mov => mov.Qtcont * mov.St).Sum();
            _nota.Bcst = _movimentacoes.Select(mov => mov.Qtcont * mov.Baseicst).Sum();
            // Commission uses `Qt` rather than `Qtcont`, and the percentage is divided by 100:
            // `Qt` 3, `Percom` 5 and `Punit` 10 give 1.5.
            _nota.Comissao = _movimentacoes.Select(mov => mov.Qt * mov.Percom * mov.Punit / 100).Sum();
            _nota.Numtransvenda = _pedido.Numtransvenda ?? 0;
            _nota.Vldesconto = _pedido.Vldesconto;
            _nota.Vlfrete = _pedido.Vlfrete;
            
            // A positive boleto fee is added to other expenses, to the total and to `Vltotger`
            // (built from `Vlatend`); for example, a total of 200 and a fee of 3.5 give 203.5.
            // Without a fee, the order's values are used unchanged.
            if(_valorTotalTxBoleto > 0 && _valorTotalTxBoleto != null)
            {
                logFat.Adicionar("Possui Taxa de boleto");
                _nota.Vloutrasdesp = _pedido.Vloutrasdesp+ _valorTotalTxBoleto;
                _nota.Vltotal = _pedido.Vltotal + _valorTotalTxBoleto;
                _nota.Vltotger = _pedido.Vlatend + _valorTotalTxBoleto;
                logFat.Adicionar("Valor Total NF: " + _nota.Vltotal);
                logFat.Adicionar("Valor Totger: " + _nota.Vltotger);
                logFat.Adicionar("Valor Total outras Despesas: " + _nota.Vloutrasdesp);
                logFat.Adicionar("Valor Taxa: " + _valorTotalTxBoleto);
            }
            else
            {
            _nota.Vltotal = _pedido.Vltotal;
            _nota.Vloutrasdesp = _pedido.Vloutrasdesp;
            _nota.Vltotger = _pedido.Vlatend;
            }

            _nota.Condvenda = _pedido.Condvenda;
            _nota.Codsupervisor = _pedido.Codsupervisor;
            _nota.Vlbaseipi = _movimentacoes.Select(mov => mov.Qtcont * mov.Vlbaseipi).Sum();
            _nota.Vlipi = _movimentacoes.Select(mov => mov.Qtcont * mov.Vlipi).Sum();
            _nota.Codepto = _pedido.Codepto;
            _nota.Obs = _pedido.Obs;
            _nota.Codfilialnf = _pedido.Codfilialnf;
            _nota.Vlcustocont = _pedido.Vlcustocont;
            _nota.Vlcustorep = _pedido.Vlcustorep;
            _nota.Numseqmontagem = _pedido.Numseqmontagem;
            _nota.Codcontrato = _pedido.Codcontrato;
            _nota.Fretedespacho = _pedido.Fretedespacho;
            _nota.Freteredespacho = _pedido.Freteredespacho;
            _nota.Codfornecfrete = _pedido.Codfornecfrete;
            _nota.Vlfretenf = _pedido.Vlfretenf;
            _nota.Prazoadicional = 0;
            _nota.Prazomedio = _pedido.Prazomedio;
            _nota.Vliss = _movimentacoes.Select(mov => mov.Qtcont * mov.Vliss).Sum();
            _nota.Serieecf = _pedido.Serieecf;
            _nota.Numcupom = _pedido.Numcupom;
            _nota.Numserieequip = _pedido.Numserieequip;
            _nota.Icmsretidognre = 0;
            _nota.Codclinf = _pedido.Codclinf;
            _nota.Bcstgnre = 0;
            _nota.Numcaixafiscal = _pedido.Numcaixafiscal;
            _nota.Numecf = _pedido.Numecf;
            _nota.Numvias = 0;
            // A null cash register number becomes 0, in the same way a null `Numtransvenda`
            // becomes 0 above.
            _nota.Caixa = _pedido.Numcaixa ?? 0;
            _nota.Numseq = _pedido.Numseqentrega;
            _nota.Entrega = DefinicaoPedido.Pedido.Entrega;
            _nota.Taxaentrega = DefinicaoPedido.Pedido.Taxaentrega;
            _nota.Vltributos = DefinicaoPedido.Pedido.Vltributos;
            _nota.Numregiao = DefinicaoPedido.Pedido.Numregiao;
            _nota.Dtmovimentocx = DefinicaoPedido.Pedido.Dtmovimentocx;
            _nota.Numfechamentomovcx = DefinicaoPedido.Pedido.Numfechamentomovcx;
            _nota.Md5listaarq = DefinicaoPedido.Pedido.Md5listaarq;
            _nota.Vendanfseried = DefinicaoPedido.Pedido.Vendanfseried;
            _nota.Descintermediador = DefinicaoPedido.Pedido.Descintermediador;
            _nota.Cnpjintermediador = DefinicaoPedido.Pedido.Cnpjintermediador;
            _nota.Emaildest = DefinicaoPedido.Pedido.Emaildest;
            _nota.Indicadordesconto = DefinicaoPedido.Pedido.Indicadordesconto;
            _nota.Indicadoracrescimo = DefinicaoPedido.Pedido.Indicadoracrescimo;
            _nota.Numorca = DefinicaoPedido.Pedido.Numorca;
            
            // An empty or null presence type becomes "0", and the same value goes into both
            // presence fields; the purpose is "1", a normal sale.
            string idtipopresenca = !string.IsNullOrEmpty(DefinicaoPedido.Pedido.Idtipopresenca) ? DefinicaoPedido.Pedido.Idtipopresenca : "0";
            _nota.Idtipopresenca = idtipopresenca;
            _nota.Tipopresencaadquirinte = idtipopresenca;
            _nota.Finalidadenfe = "1";

            // An existing sale keeps the signature, record id, partner and sellers 2–4 of the
            // existing order. Its commissions 2–4 treat null percentages as 0, so 3 × null × 10 /
            // 100 gives 0. A new sale leaves those commissions unset and puts `Codprofissional`
            // into `Codusur2`.
            if (_vendaJaExistente)
            {
                _nota.Assinatura = _pedidoExistente.Assinatura;
                _nota.Uidregistro = _pedidoExistente.Uidregistro;
                _nota.Idparceiro = _pedidoExistente.Idparceiro;
                _nota.Codusur2 = _pedidoExistente.Codusur2;
                logFat.Adicionar($"CODUSUR2: {_pedidoExistente.Codusur2}");
                _nota.Codusur3 = _pedidoExistente.Codusur3;
                logFat.Adicionar($"CODUSUR3: {_pedidoExistente.Codusur3}");
                _nota.Codusur4 = _pedidoExistente.Codusur4;
                logFat.Adicionar($"CODUSUR4: {_pedidoExistente.Codusur4}");
                _nota.Comissao2 = _movimentacoes.Select(mov => mov.Qt * (mov.Percom2 ?? 0) * mov.Punit / 100).Sum();
                _nota.Comissao3 = _movimentacoes.Select(mov => mov.Qt * (mov.Percom3 ?? 0) * mov.Punit / 100).Sum();
                _nota.Comissao4 = _movimentacoes.Select(mov => mov.Qt * (mov.Percom4 ?? 0) * mov.Punit / 100).Sum();
            }
            else
            {
                _nota.Assinatura = _pedido.Assinatura;
                _nota.Uidregistro = _pedido.Uidregistro;
                _nota.Idparceiro = _pedido.Idparceiro;
                _nota.Codusur2 = _pedido.Codprofissional;
            }

            decimal? cidade = _cliente.Codcidade;
            // For client codes 1, 2 and 3, a non-empty `ConsumidorFinal` list supplies the
            // consumer flags and overrides the client's city. `SingleOrDefault` throws if the list
            // holds more than one entry.
            if (DefinicaoPedido.Pedido.Codcli == 1 || DefinicaoPedido.Pedido.Codcli == 2 || DefinicaoPedido.Pedido.Codcli == 3)
            {
                if (DefinicaoPedido.ConsumidorFinal != null && DefinicaoPedido.ConsumidorFinal.Count > 0)
                {
                    var info = DefinicaoPedido.ConsumidorFinal.SingleOrDefault();
                    _nota.Consumidorfinal = info.Consumidorfinal;
                    _nota.Contribuinte = info.Contribuinte;
                    cidade = info.Codcidade;
                }
            }
            logFat.Adicionar("INICIO - Pesquisa PCCIDADE");
            // Only `Codibge` is loaded for the chosen city. When no city row matches, `Codibge`
            // stays unset.
            var cid = Persistencia.CarregarLista<PCCIDADE>(new PCCIDADE(), c => new { c.Codibge }, x => x.Codcidade == cidade).FirstOrDefault();
            if (cid != null)
            {
                _nota.Codibge = cid.Codibge;
            }
            logFat.Adicionar("FIM    - Pesquisa PCCIDADE");

            // The coupon number wins when it is positive. Otherwise `_numnota` is used if it has a
            // value; for example, a coupon of 0 and `_numnota` 450 give 450. If neither applies,
            // `Numnota` is left unset.
            if (DefinicaoPedido.Pedido.Numcupom.GetValueOrDefault() > 0)
                _nota.Numnota = DefinicaoPedido.Pedido.Numcupom.GetValueOrDefault();
            else if (_numnota.HasValue)
                _nota.Numnota = _numnota.GetValueOrDefault();

            logFat.Adicionar("INICIO - INSERIR PCNFSAID");
            // Insertion happens only after every header field, including the number, is set; a
            // failure here stops the method before the own-check step.
            Persistencia.Persistir(TipoPersistencia.Inserir, _nota);
            logFat.Adicionar("FIM    - INSERIR PCNFSAID");

            // Own checks are settled only when `EhParaBaixarChequeProprio` allows it, and only
            // after the header row exists.
            if(EhParaBaixarChequeProprio())
            {
                BaixarChequeProprio();
            }

            logFat.Adicionar("FIM    - GerarCabecalhoDaNota");
        }
    }
}
