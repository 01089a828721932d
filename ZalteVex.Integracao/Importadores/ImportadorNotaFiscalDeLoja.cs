/*
 * Imports one store invoice, held as a DefinicaoNotaFiscal, into the database through
 * IPersistencia. Importar first takes an order number from the salesperson's sequence. Then, in
 * one transaction, it stamps that order number and the order's transaction number onto each
 * movement, tax base, installment, item, basket item and ECF record, clears each record's
 * identification and inserts it. It ends with the order, the optional final consumer and the
 * invoice itself. Any failure rolls the transaction back. ObservadorExecucaoPersistencia collects
 * executed command text and log messages in a StringBuilder supplied by the caller.
 */
using ZalteVex.Entidades;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalteVex.Integracao.Importadores
{
    public class ImportadorNotaFiscalDeLoja
    {
        DefinicaoNotaFiscal _nota;
        IPersistencia _persistencia;
        /// <summary>
        /// Replaced in the constructor by the parameters read through the persistence layer, so
        /// building an importer already needs a working IPersistencia.
        /// </summary>
        PCCONSUM _pcconsum = new PCCONSUM();

        public ImportadorNotaFiscalDeLoja(DefinicaoNotaFiscal nota, IPersistencia persistencia)
        {
            _nota = nota;
            _persistencia = persistencia;
            _pcconsum = ParametrosDoSistema.ObterParametros(_persistencia);
        }

        public void Importar()
        {
            // Runs before the transaction opens, so a missing RCA stops the import before any
            // transaction is started or any row inserted.
            GerarNumeradores();

            _persistencia.IniciarTransacao();

            try
            {
                ReplicarNumeradoresEImportar();
                _persistencia.FinalizarTransacao();
            }
            catch (Exception e)
            {
                _persistencia.CancelarTransacao();
                // The rollback happens first; the exception thrown afterwards carries only the
                // original message.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Must run after GerarNumeradores, because every record copies _nota.Pedido.Numped;
        /// Numtransvenda is not generated here and is copied as it is already set on the order.
        /// Inserts follow a fixed order: movements, tax bases, installments, items, basket items,
        /// the ECF order and its children, then the order, the final consumer and the invoice.
        /// </summary>
        public void ReplicarNumeradoresEImportar()
        {
            foreach (PCMOV movimentacao in _nota.Movimentacao)
            {
                movimentacao.Numtransvenda = _nota.Pedido.Numtransvenda;
                movimentacao.Numped = _nota.Pedido.Numped;
                movimentacao.IdentificacaoDoRegistro = string.Empty;

                _persistencia.Persistir(TipoPersistencia.Inserir, movimentacao);
            }

            foreach (PCNFBASE aliquota in _nota.Aliquotas)
            {
                aliquota.Numtransvenda = _nota.Pedido.Numtransvenda;
                aliquota.IdentificacaoDoRegistro = string.Empty;

                _persistencia.Persistir(TipoPersistencia.Inserir, aliquota);
            }

            foreach (PCPREST parcela in _nota.Parcelas)
            {
                // These targets receive GetValueOrDefault, so a null order transaction number is
                // stored as 0, while movements and tax bases above receive the nullable value
                // unchanged.
                parcela.Numtransvenda = _nota.Pedido.Numtransvenda.GetValueOrDefault();
                parcela.Numped = _nota.Pedido.Numped;
                parcela.IdentificacaoDoRegistro = string.Empty;

                _persistencia.Persistir(TipoPersistencia.Inserir, parcela);
            }

            foreach (PCPEDI item in _nota.Itens)
            {
                item.Numped = _nota.Pedido.Numped;
                item.IdentificacaoDoRegistro = string.Empty;

                _persistencia.Persistir(TipoPersistencia.Inserir, item);
            }

            foreach (PCPEDICESTA itemCesta in _nota.ItensCesta)
            {
                itemCesta.Numped = _nota.Pedido.Numped;
                itemCesta.IdentificacaoDoRegistro = string.Empty;

                _persistencia.Persistir(TipoPersistencia.Inserir, itemCesta);
            }

            _nota.DefinicaoPedidoECF.Pedido.Numtransvenda = _nota.Pedido.Numtransvenda.GetValueOrDefault();
            _nota.DefinicaoPedidoECF.Pedido.Numped = _nota.Pedido.Numped;

            _persistencia.Persistir(TipoPersistencia.Inserir, _nota.DefinicaoPedidoECF.Pedido);

            foreach (PCVENDACONSUMECF consumidorFinal in _nota.DefinicaoPedidoECF.ConsumidorFinal)
            {
                consumidorFinal.Numped = _nota.Pedido.Numped;
                consumidorFinal.IdentificacaoDoRegistro = string.Empty;
                _persistencia.Persistir(TipoPersistencia.Inserir, consumidorFinal);
            }

            foreach (PCPRESTECF prest in _nota.DefinicaoPedidoECF.Parcelas)
            {
                prest.Numtransvenda = _nota.Pedido.Numtransvenda.GetValueOrDefault();
                prest.Numped = _nota.Pedido.Numped;
                prest.IdentificacaoDoRegistro = string.Empty;

                _persistencia.Persistir(TipoPersistencia.Inserir, prest);
            }

            foreach (PCPEDIECF itemPedido in _nota.DefinicaoPedidoECF.Itens)
            {
                itemPedido.Numped = _nota.Pedido.Numped;
                itemPedido.IdentificacaoDoRegistro = string.Empty;
                _persistencia.Persistir(TipoPersistencia.Inserir, itemPedido);
            }

            foreach (PCPEDIECFCESTA itemCesta in _nota.DefinicaoPedidoECF.ItensCesta)
            {
                itemCesta.Numped = _nota.Pedido.Numped;
                itemCesta.IdentificacaoDoRegistro = string.Empty;

                _persistencia.Persistir(TipoPersistencia.Inserir, itemCesta);
            }

            _nota.Pedido.IdentificacaoDoRegistro = string.Empty;
            _persistencia.Persistir(TipoPersistencia.Inserir, _nota.Pedido);

            // The final consumer is optional and is inserted only when present.
            if (_nota.ConsumidorFinal != null)
            {
                _nota.ConsumidorFinal.Numped = _nota.Pedido.Numped;
                _nota.ConsumidorFinal.IdentificacaoDoRegistro = string.Empty;
                _persistencia.Persistir(TipoPersistencia.Inserir, _nota.ConsumidorFinal);
            }

            _nota.Nota.Numtransvenda = _nota.Pedido.Numtransvenda.GetValueOrDefault();
            _nota.Nota.Numped = _nota.Pedido.Numped;

            // The import mark reads the invoice's IdentificacaoDoRegistro, so it must stay before
            // the next line clears that value; it is stamped with the database's current time.
            MarcarRegistroComoImportado(_persistencia.DataHoraAtual(), _nota.Nota);
            _nota.Nota.IdentificacaoDoRegistro = string.Empty;
            _persistencia.Persistir(TipoPersistencia.Inserir, _nota.Nota);
        }

        public void GerarNumeradores()
        {
            // Looks up the RCA by the order's Codusur; with several matches the first is used, and
            // with none the import fails below.
            PCUSUARI rca = _persistencia.CarregarLista(new PCUSUARI(), usu => usu.Codusur == _nota.Pedido.Codusur).FirstOrDefault();

            if (rca != null)
            {
                // The order number comes from the RCA row's Proxnumped column through the
                // persistence layer's sequence helper.
                _nota.Pedido.Numped = _persistencia.ObterNumeroSequencialDeTabela(rca, usu => usu.Proxnumped);
            }
            else
            {
                throw new Exception("Não foi encontrado o RCA para geração do numero de pedido");
            }
        }

        /// <summary>
        /// Inserts a PCTRAFEGOREGISTROS row tagged IMP, holding the given time, the record's
        /// identification value and the name of the compile-time type argument rather than the
        /// runtime type. Called from ReplicarNumeradoresEImportar, it joins the importer's open
        /// transaction.
        /// </summary>
        private void MarcarRegistroComoImportado<T>(DateTime data, T item) where T : IEntidade
        {
            PCTRAFEGOREGISTROS rowidPersistir = new PCTRAFEGOREGISTROS();
            rowidPersistir.Data = data;
            rowidPersistir.Tabela = typeof(T).Name;
            rowidPersistir.Valorrowid = item.IdentificacaoDoRegistro;
            rowidPersistir.Tag = "IMP";

            _persistencia.Persistir(TipoPersistencia.Inserir, rowidPersistir);
        }
    }

    /// <summary>
    /// Persistence observer that appends each executed command's text, without parameters or
    /// adapter data, and any free-form entry to the shared StringBuilder, each followed by a line
    /// break.
    /// </summary>
    public class ObservadorExecucaoPersistencia : IObservadorDeExecucao
    {
        StringBuilder _log;

        public ObservadorExecucaoPersistencia(StringBuilder log)
        {
            _log = log;
        }

        public void RegistrarComando(System.Data.IDbCommand comando, System.Data.IDataAdapter adaptador)
        {
            _log.AppendLine(comando.CommandText);
        }

        public void Registrar(StringBuilder registro)
        {
            _log.AppendLine(registro.ToString());
        }

        public void Registrar(string registro)
        {
            _log.AppendLine(registro);
        }
    }
}
