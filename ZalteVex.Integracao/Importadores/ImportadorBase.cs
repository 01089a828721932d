using System.Linq;
using System.Text;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using ZalteVex.Utilidades;

namespace ZalteVex.Integracao.Importadores
{
    /// <summary>
    /// Template of a checkout sale import: TratarRegistros prepares the rows, Importar writes them
    /// and, for a sale to be invoiced, ExecutarProcessosAdicionaisEFinalizar builds the ERP rows
    /// and ends by writing the checkout rows. Runs inside the transaction the caller opened.
    /// </summary>
    public abstract class ImportadorBase
    {
        protected LogFaturamento logFat;
        private StringBuilder _trace;

        protected DefinicaoPedidoECF DefinicaoPedido { get; private set; }

        protected IPersistencia Persistencia { get; private set; }

        /// <summary>
        /// With a trace builder, every RegistrarLog line is also written there.
        /// </summary>
        public void Processar(DefinicaoPedidoECF definicaoPedido, IPersistencia persistencia, StringBuilder trace)
        {
            DefinicaoPedido = definicaoPedido;
            Persistencia = persistencia;
            _trace = trace;
            logFat = new LogFaturamento("FATURAMENTO", TipoLogFaturamento.resumo);
            logFat.Adicionar($"Pedido {definicaoPedido.Pedido.Numpedecf} do caixa {definicaoPedido.Pedido.Numcaixa}");

            TratarRegistros();
            Importar();
        }

        /// <summary>
        /// Carries the order's numbers into its items, installments and consumers.
        /// </summary>
        protected virtual void TratarRegistros()
        {
            var pedido = DefinicaoPedido.Pedido;
            pedido.IdentificacaoDoRegistro = string.Empty;
            foreach (var item in DefinicaoPedido.Itens)
            {
                item.Numped = pedido.Numped;
                item.IdentificacaoDoRegistro = string.Empty;
            }
            foreach (var item in DefinicaoPedido.ItensCesta)
            {
                item.Numped = pedido.Numped;
                item.IdentificacaoDoRegistro = string.Empty;
            }
            foreach (var parcela in DefinicaoPedido.Parcelas)
            {
                parcela.Numped = pedido.Numped;
                parcela.Numtransvenda = pedido.Numtransvenda;
                parcela.IdentificacaoDoRegistro = string.Empty;
            }
            foreach (var consumidor in DefinicaoPedido.ConsumidorFinal)
            {
                consumidor.Numped = pedido.Numped;
                consumidor.IdentificacaoDoRegistro = string.Empty;
            }
        }

        /// <summary>
        /// A sale left pending (Importado "N") only has its checkout rows written.
        /// </summary>
        protected virtual void Importar()
        {
            if (DefinicaoPedido.Pedido.Importado == "S")
            {
                ExecutarProcessosAdicionaisEFinalizar();
            }
            else
            {
                GravarRegistrosDoCaixa();
            }
        }

        protected virtual void ExecutarProcessosAdicionaisEFinalizar()
        {
            GravarRegistrosDoCaixa();
        }

        private void GravarRegistrosDoCaixa()
        {
            RegistrarLog("Gravando o pedido do caixa (PCPEDCECF)");
            Persistencia.Persistir(TipoPersistencia.Inserir, DefinicaoPedido.Pedido);
            foreach (var item in DefinicaoPedido.Itens)
            {
                Persistencia.Persistir(TipoPersistencia.Inserir, item);
            }
            foreach (var item in DefinicaoPedido.ItensCesta)
            {
                Persistencia.Persistir(TipoPersistencia.Inserir, item);
            }
            foreach (var parcela in DefinicaoPedido.Parcelas)
            {
                Persistencia.Persistir(TipoPersistencia.Inserir, parcela);
            }
            foreach (var consumidor in DefinicaoPedido.ConsumidorFinal)
            {
                Persistencia.Persistir(TipoPersistencia.Inserir, consumidor);
            }
        }

        protected void RegistrarLog(string mensagem)
        {
            logFat.Adicionar(mensagem);
            _trace?.AppendLine(mensagem);
        }

        /// <summary>
        /// The parameter's row for the branch; a null branch gives the general row, the one
        /// without branch.
        /// </summary>
        protected PCPARAMFILIAL CarregarPcParamFilial(string nome, string codfilial)
        {
            if (codfilial == null)
            {
                return Persistencia.CarregarLista(new PCPARAMFILIAL(), p => p.Nome == nome && p.Codfilial == null).FirstOrDefault();
            }
            return Persistencia.CarregarLista(new PCPARAMFILIAL(), p => p.Nome == nome && p.Codfilial == codfilial).FirstOrDefault();
        }

        /// <summary>
        /// True when the parameter is "S" for the order's branch.
        /// </summary>
        protected bool ObterParametroPorFilial(string nome)
        {
            return (CarregarPcParamFilial(nome, DefinicaoPedido.Pedido.Codfilial)?.Valor ?? "N").ToUpper() == "S";
        }

        /// <summary>
        /// True when the general parameter is "S".
        /// </summary>
        protected bool ObterParametroBoolean(string nome)
        {
            return (CarregarPcParamFilial(nome, null)?.Valor ?? "N").ToUpper() == "S";
        }

        /// <summary>
        /// The branch's value, or the general one when the branch has none.
        /// </summary>
        protected string ObterParametroString(string nome, string codfilial)
        {
            return (CarregarPcParamFilial(nome, codfilial) ?? CarregarPcParamFilial(nome, null))?.Valor;
        }
    }
}
