/*
 * Checks an exported cupom order, and the order inside an exported nota, against the stored
 * cadastros, adding one text line to a shared StringBuilder for each problem found. Validar runs
 * the checks for each exported part. Each lookup check counts rows in Persistencia by code and
 * appends a Portuguese message when none match. A final step checks required fields. Persistencia
 * must be assigned before Validar is called, since every check dereferences it.
 */
using System.Linq;
using System.Text;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;

namespace ZalteVex.Integracao.Validadores
{
    public class ValidadorCadastrosPedido : IValidadorPedido
    {
        public IPersistencia Persistencia { get; set; }

        /// <summary>
        /// Both branches can run, so messages from the cupom order and the nota order pile up in
        /// the same builder. The result is true only if the builder is still empty at the end, so a
        /// builder that already holds text on entry always yields false.
        /// </summary>
        public bool Validar(EsquemaExportacao informacoes, StringBuilder mensagem)
        {
            if (informacoes.PedidoExportado)
            {
                ValidarPedidoDeCupom(informacoes.Pedido, mensagem);
            }

            if (informacoes.PedidoNotaExportado)
            {
                ValidarPedidoDeCupom(informacoes.PedidoNota.DefinicaoPedidoECF, mensagem);
            }

            return mensagem.Length == 0;
        }

        /// <summary>
        /// Runs every check in a fixed order and never stops early, so each failing check
        /// contributes its own line. ValidarPedido316 runs first and only changes the order,
        /// without adding a message.
        /// </summary>
        private void ValidarPedidoDeCupom(DefinicaoPedidoECF pedido, StringBuilder mensagem)
        {
            ValidarPedido316(pedido, mensagem);
            ValidarPraca(pedido, mensagem);
            ValidarRegiao(pedido, mensagem);
            ValidarPlanoPagamento(pedido, mensagem);
            ValidarCobranca(pedido, mensagem);
            ValidarSupervisor(pedido, mensagem);
            ValidarRCA(pedido, mensagem);
            ValidarFilial(pedido, mensagem);
            ValidarCliente(pedido, mensagem);
            ValidarCamposObrigatorios(pedido, mensagem);
        }

        /// <summary>
        /// Keeps Numped only when a PCPEDC row with the same number exists. Otherwise Numped is set
        /// to null on the order itself, so the caller sees the change. The message builder is never
        /// written here.
        /// </summary>
        public void ValidarPedido316(DefinicaoPedidoECF pedido, StringBuilder mensagens)
        {
            if (pedido.Pedido.Numped != null)
            {
                var existePedidoNumped = Persistencia.CarregarLista<PCPEDC>(pcped => pcped.Numped == pedido.Pedido.Numped).FirstOrDefault();

                if (existePedidoNumped == null)
                {
                    pedido.Pedido.Numped = null;
                }
            }
        }

        public void ValidarPraca(DefinicaoPedidoECF pedido, StringBuilder mensagens)
        {
            // Every lookup check follows this pattern: a count of zero means the code is missing.
            // For example, Codpraca 5 with no matching PCPRACA row appends "A praca 5 não existe
            // no sistema".
            if (Persistencia.ContarRegistros<PCPRACA>(praca => praca.Codpraca == pedido.Pedido.Codpraca) == 0)
            {
                mensagens.AppendLine($"A praca {pedido.Pedido.Codpraca} não existe no sistema");
            }
        }

        public void ValidarRegiao(DefinicaoPedidoECF pedido, StringBuilder mensagens)
        {
            if (Persistencia.ContarRegistros<PCREGIAO>(regiao => regiao.Numregiao == pedido.Pedido.Numregiao) == 0)
            {
                mensagens.AppendLine($"A região {pedido.Pedido.Numregiao} não existe no sistema");
            }
        }

        public void ValidarPlanoPagamento(DefinicaoPedidoECF pedido, StringBuilder mensagens)
        {
            if (Persistencia.ContarRegistros<PCPLPAG>(plano => plano.Codplpag == pedido.Pedido.Codplpag) == 0)
            {
                mensagens.AppendLine($"O plano de pagamento {pedido.Pedido.Codplpag} não existe no sistema");
            }
        }

        public void ValidarCobranca(DefinicaoPedidoECF pedido, StringBuilder mensagens)
        {
            if (Persistencia.ContarRegistros<PCCOB>(cobranca => cobranca.Codcob == pedido.Pedido.Codcob) == 0)
            {
                mensagens.AppendLine($"A cobrança {pedido.Pedido.Codcob} não existe no sistema");
            }
        }

        public void ValidarSupervisor(DefinicaoPedidoECF pedido, StringBuilder mensagens)
        {
            if (Persistencia.ContarRegistros<PCSUPERV>(supervisor => supervisor.Codsupervisor == pedido.Pedido.Codsupervisor) == 0)
            {
                mensagens.AppendLine($"O supervidor {pedido.Pedido.Codsupervisor} não existe no sistema");
            }
        }

        public void ValidarRCA(DefinicaoPedidoECF pedido, StringBuilder mensagens)
        {
            if (Persistencia.ContarRegistros<PCUSUARI>(usuario => usuario.Codusur == pedido.Pedido.Codusur) == 0)
            {
                mensagens.AppendLine($"O RCA {pedido.Pedido.Codusur} não existe no sistema");
            }
        }

        public void ValidarFilial(DefinicaoPedidoECF pedido, StringBuilder mensagens)
        {
            // Filial matches on PCFILIAL.Codigo rather than a column named after the order field.
            if (Persistencia.ContarRegistros<PCFILIAL>(filial => filial.Codigo == pedido.Pedido.Codfilial) == 0)
            {
                mensagens.AppendLine($"A filial {pedido.Pedido.Codfilial} não existe no sistema");
            }
        }

        public void ValidarCliente(DefinicaoPedidoECF pedido, StringBuilder mensagens)
        {
            if (Persistencia.ContarRegistros<PCCLIENT>(cliente => cliente.Codcli == pedido.Pedido.Codcli) == 0)
            {
                mensagens.AppendLine($"O cliente {pedido.Pedido.Codcli} não existe no sistema");
            }
        }

        public void ValidarCamposObrigatorios(DefinicaoPedidoECF pedido, StringBuilder mensagens)
        {
            // The placeholders take the field name, the order's Numpedecf and the requirement
            // text.
            var mensagemCampoObrigatorio = "O campo {0} do pedido {1} deve {2}.";

            // DateTime.MinValue is treated as an unfilled date.
            if (pedido.Pedido.Data == System.DateTime.MinValue)
                mensagens.AppendLine(string.Format(mensagemCampoObrigatorio, "DATA", pedido.Pedido.Numpedecf, "estar preenchido"));

            // Only the exact value 1 passes. A value such as 0 or 2 appends the message.
            if (pedido.Pedido.Condvenda != 1)
                mensagens.AppendLine(string.Format(mensagemCampoObrigatorio, "CONDVENDA", pedido.Pedido.Numpedecf, "ser igual a 1"));

            // The negated comparison fails on zero and on negatives. For example, a Vlatend of 0
            // adds the VLATEND line.
            if (!(pedido.Pedido.Vlatend > 0))
                mensagens.AppendLine(string.Format(mensagemCampoObrigatorio, "VLATEND", pedido.Pedido.Numpedecf, "estar preenchido e maior que zero"));

            if (!(pedido.Pedido.Vltotal > 0))
                mensagens.AppendLine(string.Format(mensagemCampoObrigatorio, "VLTOTAL", pedido.Pedido.Numpedecf, "estar preenchido e maior que zero"));

        }
    }
}
