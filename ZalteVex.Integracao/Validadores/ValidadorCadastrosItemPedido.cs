/*
 * Checks the items of an exported order against the database through Persistencia, and collects
 * every problem as a line in a shared StringBuilder instead of stopping at the first one. Either
 * or both of the order and the order inside the order-note are checked, depending on the export
 * flags. For every regular and basket item, it checks that the product and the tax code exist,
 * ensures a stock row exists, and checks that price, quantity and tax fields are within range.
 * Validar reports success only when the builder is still empty afterwards.
 */
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using System;
using System.Text;

namespace ZalteVex.Integracao.Validadores
{
    public class ValidadorCadastrosItemPedido : IValidadorPedido
    {
        /// <summary>
        /// Must be set before Validar runs; the product, tax and stock checks all query or write
        /// through it.
        /// </summary>
        public IPersistencia Persistencia { get; set; }

        public bool Validar(EsquemaExportacao informacoes, StringBuilder mensagem)
        {
            // The two flags are checked independently, so when both are set, both orders write
            // their messages into the same builder.
            if (informacoes.PedidoExportado)
            {
                ValidarPedidoDeCupom(informacoes.Pedido, mensagem);
            }

            if (informacoes.PedidoNotaExportado)
            {
                ValidarPedidoDeCupom(informacoes.PedidoNota.DefinicaoPedidoECF, mensagem);
            }

            // The length test also counts any text the caller had already put into the builder, so
            // a non-empty builder passed in makes the result false.
            return mensagem.Length == 0;
        }

        private void ValidarPedidoDeCupom(DefinicaoPedidoECF pedido, StringBuilder mensagem)
        {
            // Regular items and basket items go through the same four checks; the type of the item
            // selects which ValidarCamposObrigatorios overload runs.
            foreach (var item in pedido.Itens)
            {
                ValidarProduto(item.Codprod, item.Numpedecf, item.Numseq, mensagem);
                // A null tax code is checked as 0, so it is reported as tributação 0 unless a
                // PCTRIBUT row with Codst 0 exists.
                ValidarTributacao(item.Codst ?? 0, item.Numpedecf, item.Numseq, mensagem);
                ValidarEstoque(item.Codprod, item.Codfilial, item.Numpedecf, item.Numseq, mensagem);
                ValidarCamposObrigatorios(item, mensagem);
            }

            foreach (var item in pedido.ItensCesta)
            {
                ValidarProduto(item.Codprod, item.Numpedecf, item.Numseq, mensagem);
                ValidarTributacao(item.Codst ?? 0, item.Numpedecf, item.Numseq, mensagem);
                ValidarEstoque(item.Codprod, item.Codfilial, item.Numpedecf, item.Numseq, mensagem);
                ValidarCamposObrigatorios(item, mensagem);
            }
        }

        public void ValidarProduto(decimal codprod, decimal numpedecf, decimal numseq, StringBuilder mensagens)
        {
            // Counts PCPRODUT rows with this product code; zero rows adds one message naming the
            // product, order and sequence.
            if (Persistencia.ContarRegistros<PCPRODUT>(item => item.Codprod == codprod) == 0)
            {
                mensagens.AppendLine(string.Format("O produto {0} não existe no sistema. Pedido: {1}; Sequencia: {2} ", codprod, numpedecf, numseq));
            }
        }

        public void ValidarTributacao(decimal codst, decimal numpedecf, decimal numseq, StringBuilder mensagens)
        {
            if (Persistencia.ContarRegistros<PCTRIBUT>(trib => trib.Codst == codst) == 0)
            {
                mensagens.AppendLine(string.Format("A tributação {0} não existe no sistema. Pedido: {1}; Sequencia: {2} ", codst, numpedecf, numseq));
            }
        }

        public void ValidarEstoque(decimal codprod, string codfilial, decimal numpedecf, decimal numseq, StringBuilder mensagens)
        {
            // A missing stock row is not reported as an error: a PCEST row with only product and
            // branch filled in is inserted, and a message is added only if that insert throws.
            if (Persistencia.ContarRegistros<PCEST>(estoque => estoque.Codprod == codprod && estoque.Codfilial == codfilial) == 0)
            {
                var estoque = new PCEST();
                estoque.Codprod = codprod;
                estoque.Codfilial = codfilial;

                try
                {
                    Persistencia.Persistir(TipoPersistencia.Inserir, estoque);
                }
                catch (Exception ex)
                {
                    // The exception text goes on its own line after the product, order and
                    // sequence.
                    mensagens.AppendLine(string.Format("Erro ao tentar gerar estoque para o produto {0}, Pedido: {1} e Sequencia: {2}{3}{4}", codprod, numpedecf, numseq, Environment.NewLine, ex.Message));
                }
            }
        }

        public void ValidarCamposObrigatorios(PCPEDIECF item, StringBuilder mensagens)
        {
            // Builds a two-stage template: this Format fills product, sequence and order, and
            // turns the {0} and {4} slots back into {0} and {1}. For product 123, sequence 2 and
            // order 77 it gives "O campo {0} do item com produto 123 e sequencia 2 no pedido 77
            // deve {1}.", and a check such as QT then fills in the field name and the rule.
            var msg = string.Format("O campo {0} do item com produto {1} e sequencia {2} no pedido {3} deve {4}.", "{0}", item.Codprod, item.Numseq, item.Numpedecf, "{1}");

            // PTABELA, PVENDA and QT must be greater than zero, while ST and the tax fields below
            // only need to be zero or more.
            if (item.Ptabela <= 0)
            {
                mensagens.AppendLine(string.Format(msg, "PTABELA", "estar preenchido e ser maior que zero"));
            }

            if (item.Pvenda <= 0)
            {
                mensagens.AppendLine(string.Format(msg, "PVENDA", "estar preenchido e ser maior que zero"));
            }

            if (item.Qt <= 0)
            {
                mensagens.AppendLine(string.Format(msg, "QT", "estar preenchido e ser maior que zero"));
            }

            if (item.St < 0)
            {
                mensagens.AppendLine(string.Format(msg, "ST", "estar preenchido e ser maior que ou igual a zero"));
            }

            // For these nullable fields, a null value passes; only a present negative value adds a
            // message.
            if (item.Baseicst < 0 && item.Baseicst.HasValue)
            {
                mensagens.AppendLine(string.Format(msg, "BASEICST", "estar preenchido e ser maior que ou igual a zero"));
            }

            if (item.Iva < 0 && item.Iva.HasValue)
            {
                mensagens.AppendLine(string.Format(msg, "IVA", "estar preenchido e ser maior que ou igual a zero"));
            }

            if (item.Pauta < 0 && item.Pauta.HasValue)
            {
                mensagens.AppendLine(string.Format(msg, "PAUTA", "estar preenchido e ser maior que ou igual a zero"));
            }

            if (item.Aliqicms1 < 0 && item.Aliqicms1.HasValue)
            {
                mensagens.AppendLine(string.Format(msg, "ALIQICMS1", "estar preenchido e ser maior que ou igual a zero"));
            }

            if (item.Aliqicms2 < 0 && item.Aliqicms2.HasValue)
            {
                mensagens.AppendLine(string.Format(msg, "ALIQICMS2", "estar preenchido e ser maior que ou igual a zero"));
            }

            if (item.Percipi < 0 && item.Percipi.HasValue)
            {
                mensagens.AppendLine(string.Format(msg, "PERCIPI", "estar preenchido e ser maior que ou igual a zero"));
            }

            if (item.Vlipi < 0 && item.Vlipi.HasValue)
            {
                mensagens.AppendLine(string.Format(msg, "VLIPI", "estar preenchido e ser maior que ou igual a zero"));
            }

            if (item.Percicm < 0 && item.Percicm.HasValue)
            {
                mensagens.AppendLine(string.Format(msg, "PERCICM", "estar preenchido e ser maior que ou igual a zero"));
            }
        }

        /// <summary>
        /// Same checks as the regular-item overload, except that the quantity comes from Qtmp and
        /// there is no PERCICM check.
        /// </summary>
        public void ValidarCamposObrigatorios(PCPEDIECFCESTA item, StringBuilder mensagens)
        {
            var msg = string.Format("O campo {0} do item com produto {1} e sequencia {2} no pedido {3} deve {4}.", "{0}", item.Codprod, item.Numseq, item.Numpedecf, "{1}");

            if (item.Ptabela <= 0)
            {
                mensagens.AppendLine(string.Format(msg, "PTABELA", "estar preenchido e ser maior que zero"));
            }

            if (item.Pvenda <= 0)
            {
                mensagens.AppendLine(string.Format(msg, "PVENDA", "estar preenchido e ser maior que zero"));
            }

            // A null Qtmp passes; a present value of zero or less is reported under the field name
            // QT.
            if (item.Qtmp <= 0 && item.Qtmp.HasValue)
            {
                mensagens.AppendLine(string.Format(msg, "QT", "estar preenchido e ser maior que zero"));
            }

            if (item.St < 0)
            {
                mensagens.AppendLine(string.Format(msg, "ST", "estar preenchido e ser maior que ou igual a zero"));
            }

            if (item.Baseicst < 0 && item.Baseicst.HasValue)
            {
                mensagens.AppendLine(string.Format(msg, "BASEICST", "estar preenchido e ser maior que ou igual a zero"));
            }

            if (item.Iva < 0 && item.Iva.HasValue)
            {
                mensagens.AppendLine(string.Format(msg, "IVA", "estar preenchido e ser maior que ou igual a zero"));
            }

            if (item.Pauta < 0 && item.Pauta.HasValue)
            {
                mensagens.AppendLine(string.Format(msg, "PAUTA", "estar preenchido e ser maior que ou igual a zero"));
            }

            if (item.Aliqicms1 < 0 && item.Aliqicms1.HasValue)
            {
                mensagens.AppendLine(string.Format(msg, "ALIQICMS1", "estar preenchido e ser maior que ou igual a zero"));
            }

            if (item.Aliqicms2 < 0 && item.Aliqicms2.HasValue)
            {
                mensagens.AppendLine(string.Format(msg, "ALIQICMS2", "estar preenchido e ser maior que ou igual a zero"));
            }

            if (item.Percipi < 0 && item.Percipi.HasValue)
            {
                mensagens.AppendLine(string.Format(msg, "PERCIPI", "estar preenchido e ser maior que ou igual a zero"));
            }

            if (item.Vlipi < 0 && item.Vlipi.HasValue)
            {
                mensagens.AppendLine(string.Format(msg, "VLIPI", "estar preenchido e ser maior que ou igual a zero"));
            }
        }
    }
}
