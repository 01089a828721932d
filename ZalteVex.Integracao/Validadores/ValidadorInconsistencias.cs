/*
 * Checks an export schema's ECF orders against the running billing version and a blocking
 * notification, collecting readable messages that stop processing. Validar runs the per-order
 * checks on the plain order and on the note's order, each only when its exported flag is set.
 * Every check writes into the same builder, and success means that builder is still empty
 * afterward. Persistencia must be set before Validar is called, because the notification check
 * loads and may update a record through it.
 */
using ZalteVex.Definicoes;
using ZalteVex.Entidades;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using ZalteVex.Utilidades;
using System;
using System.Linq;
using System.Text;

namespace ZalteVex.Integracao.Validadores
{
    public class ValidadorInconsistencias : IValidadorPedido
    {
        public IPersistencia Persistencia { get; set; }

        public bool Validar(EsquemaExportacao informacoes, StringBuilder mensagem)
        {
            if (informacoes.PedidoExportado)
                ValidarPedido(informacoes.Pedido, mensagem);

            if (informacoes.PedidoNotaExportado)
                ValidarPedido(informacoes.PedidoNota.DefinicaoPedidoECF, mensagem);

            // Any text in the builder fails validation, including text the caller wrote before
            // this call; with both flags false and an empty builder the result is true.
            return mensagem.Length == 0;
        }

        /// <summary>
        /// Both checks always run in sequence for the order, so one order can contribute two
        /// separate message blocks.
        /// </summary>
        private void ValidarPedido(DefinicaoPedidoECF pedido, StringBuilder mensagem)
        {
            ValidarVersaoMinFaturamento(pedido.Pedido, mensagem);
            ValidarVersaoRecall(pedido.Pedido, mensagem);
        }

        private void ValidarVersaoMinFaturamento(PCPEDCECF pedido, StringBuilder mensagem)
        {
            // A null or empty minimum means the order sets no requirement, so the comparison is
            // skipped.
            if (!string.IsNullOrEmpty(pedido.Versaominfaturamento))
            {
                // The Version constructor throws on text that is not a dotted numeric version, so
                // a malformed value ends validation with an exception instead of a message.
                var VersaoMinima  = new Version(pedido.Versaominfaturamento);
                var VersaoAtual   = new Version(VersaoFaturamento.VersaoAtual);

                int resultado     = VersaoMinima.CompareTo(VersaoAtual);
                // CompareTo is positive only when the minimum is newer; for example, minimum 2.1
                // against current 2.0.5 gives a positive result and the warning is added, while
                // equal versions pass.
                if (resultado > 0)
                {
                    mensagem.AppendLine("**** ATENÇÃO - ATUALIZAÇÃO NECESSÁRIA*****");
                    mensagem.AppendLine($"Para realizar o processamento da venda {pedido.Numpedecf} para o caixa {pedido.Numcaixa}");
                    mensagem.AppendLine($"é necessário a versão do Servidor de Faturamento Varejo {pedido.Versaominfaturamento} ou superior.");
                    mensagem.AppendLine(" ");
                    mensagem.AppendLine($"VERSÂO ATUAL: {VersaoFaturamento.VersaoAtual}");
                    mensagem.AppendLine($"VERSÂO NECESSÁRIA: {pedido.Versaominfaturamento}");
                    mensagem.AppendLine(" ");
                    mensagem.AppendLine("A equipe de TI deverá ser acionada para realizar a atualização ou entre em contato com o suporte Contoso Software.");
                }
            }
        }

        private void ValidarVersaoRecall(PCPEDCECF pedido, StringBuilder mensagem)
        {
            // Takes the first notification with routine code 2099 whose error version equals the
            // current version string exactly.
            PCNOTIFICACOES Notificacao = Persistencia.CarregarLista<PCNOTIFICACOES>(new PCNOTIFICACOES(), p => p.Codigorotina == 2099m && p.Versaoerro == VersaoFaturamento.VersaoAtual).FirstOrDefault();
            if (Notificacao != null)
            {
                if (Notificacao != null && Notificacao.Bloqueiaaberturarotina == "S")
                {
                    // The first time a blocking notification is seen, the current moment is stored
                    // and persisted, starting the day count used on later runs.
                    if (Notificacao.Datahoraprimeiraexecucao == null)
                    {
                        Notificacao.Datahoraprimeiraexecucao = DateTime.Now;
                        Persistencia.Persistir(TipoPersistencia.Alterar, Notificacao);
                    }

                    // Counts whole days from the stored moment to today's midnight; a first run
                    // stamped three days ago at 15:00 gives 2, and a first run earlier today gives
                    // 0.
                    decimal DiasCorridos = (DateTime.Now.Date - Notificacao.Datahoraprimeiraexecucao.GetValueOrDefault(DateTime.Now)).Days;
                    // A threshold of 0 blocks from the very first run; otherwise the message
                    // appears once the elapsed days reach the configured count.
                    if (DiasCorridos >= Notificacao.Bloquearexecucaoemdias)
                    {
                        mensagem.AppendLine("**** ATENÇÃO - ATUALIZAÇÃO NECESSÁRIA*****");
                        mensagem.AppendLine($"É necessário atualizar o Faturamento Autosserviço para versão {Notificacao.Versaosolucao} ou superior para utiliza-lo, por gentileza efetue a atualização ou contacte a equipe de TI.");
                        mensagem.AppendLine(" ");
                        mensagem.AppendLine($"VERSÂO ATUAL: {VersaoFaturamento.VersaoAtual}");
                        mensagem.AppendLine($"VERSÂO NECESSÁRIA OU SUPERIOR: {Notificacao.Versaosolucao}");
                        mensagem.AppendLine(" ");
                        mensagem.AppendLine("A equipe de TI deverá ser acionada para realizar a atualização ou entre em contato com o suporte Contoso Software.");
                    }
                }
            }
        }
    }
}
