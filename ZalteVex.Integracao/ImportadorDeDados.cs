using System;
using System.Collections.Generic;
using System.Text;
using ZalteVex.Integracao.Importadores;
using ZalteVex.Persistencia;

namespace ZalteVex.Integracao
{
    /// <summary>
    /// Writes one package into the ERP database: the registered validators first, then an
    /// importer for each part the package holds. Refusals and failures go into the
    /// inconsistencies; in trace mode the import steps are written there too.
    /// </summary>
    public class ImportadorDeDados
    {
        private readonly IPersistencia _persistencia;
        private readonly bool _trace;
        private readonly StringBuilder _inconsistencias;
        private readonly List<IValidadorPedido> _validadores = new List<IValidadorPedido>();

        public ImportadorDeDados(IPersistencia persistencia, bool trace, StringBuilder inconsistencias)
        {
            _persistencia = persistencia;
            _trace = trace;
            _inconsistencias = inconsistencias;
        }

        public void RegistrarValidador(IValidadorPedido validador)
        {
            validador.Persistencia = _persistencia;
            _validadores.Add(validador);
        }

        /// <summary>
        /// A package refused by any validator is not written at all.
        /// </summary>
        public void Importar(EsquemaExportacao esquema)
        {
            var mensagens = new StringBuilder();
            foreach (var validador in _validadores)
            {
                validador.Validar(esquema, mensagens);
            }
            if (mensagens.Length > 0)
            {
                _inconsistencias.Append(mensagens);
                return;
            }

            if (esquema.PedidoExportado)
            {
                ImportarPedido(esquema.Pedido);
            }

            if (esquema.PedidoNotaExportado)
            {
                try
                {
                    new ImportadorNotaFiscalDeLoja(esquema.PedidoNota, _persistencia).Importar();
                }
                catch (Exception ex)
                {
                    _inconsistencias.AppendLine(ex.Message);
                }
            }

            var giftCards = new ImportadorGiftCards(esquema.GiftCards, _persistencia);
            giftCards.Importar();
            _inconsistencias.Append(giftCards.Logs);

            var recargas = new ImportadorRecargas(esquema.Recargas, _persistencia);
            recargas.Importar();
            _inconsistencias.Append(recargas.Logs);

            var recebimentos = new ImportadorRecebimentosDeFatura(esquema.RecebimentosDeFatura, _persistencia);
            recebimentos.Importar();
            _inconsistencias.Append(recebimentos.Logs);
        }

        /// <summary>
        /// The sale is written in one transaction: any failure rolls it all back.
        /// </summary>
        private void ImportarPedido(DefinicaoPedidoECF pedido)
        {
            _persistencia.IniciarTransacao();
            try
            {
                new ImportadorNota().Processar(pedido, _persistencia, _trace ? _inconsistencias : null);
                _persistencia.FinalizarTransacao();
            }
            catch (Exception ex)
            {
                _persistencia.CancelarTransacao();
                _inconsistencias.AppendLine(string.Format("Erro ao importar o pedido {0} do caixa {1}: {2}", pedido.Pedido.Numpedecf, pedido.Pedido.Numcaixa, ex.Message));
            }
        }
    }
}
