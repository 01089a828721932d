using ZalteVex.Entidades;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace ZalteVex.EstruturaDeCaixas
{
    public partial class AtualizadorDeDados
    {
        /// <summary>
        /// The name a table is shown by, after the update step that counts it; a table without one
        /// is shown by its own name.
        /// </summary>
        private string ObterDescricaoDaTabela<T>() where T : IEntidade
        {
            if (_tabelasDescricaoTabelas == null)
            {
                _tabelasDescricaoTabelas = new Dictionary<Type, string>()
                {
                    {typeof(PCPEDCECF), "Vendas"},
                    {typeof(PCPEDCCANCECF), "Cancelamentos"},
                    {typeof(PCCUPOMFISCALZ), "Redução Z"},
                    {typeof(PCORCAVENDAC), "Orçamentos"},
                    {typeof(PCVALECXECF), "Sangrias"},
                    {typeof(PCRECFATURAECF), "Recebimentos"},
                    {typeof(PCRECARGACEL), "Recargas"},
                    {typeof(PCVENDAGIFTCARDECF), "Gift Card"},
                    {typeof(PCCOMPLEMENTONFCE), "Complemento NFC-e"},
                    {typeof(PCINUTILIZACAONFCE), "Inutilização NFC-e"},
                    {typeof(PCLOGCAIXA), "Log do caixa"},
                    {typeof(CONTINGENCIANFCE), "Contingência NFC-e"},
                };
            }

            string descricao;
            return _tabelasDescricaoTabelas.TryGetValue(typeof(T), out descricao) ? descricao : typeof(T).Name;
        }

        /// <summary>
        /// Counts the rows the filter selects on the central database (local) and on the checkout
        /// (remote).
        /// </summary>
        private void AtualizaInformacoes<T>(InformacoesDeTabela<T> informacoes, Expression<Func<T, bool>> where) where T : IEntidade
        {
            informacoes.QuantidadeLocal = _persistenciaLocal.ContarRegistros(where);
            informacoes.QuantidadeRemota = PersistenciaRemota.ContarRegistros(where);
        }

        public void AtualizarOrcamento(DateTime data)
        {
            // Quotes are counted by day only, as SincronizarPCORCAVENDAC selects them.
            AtualizaInformacoes(ObterInformacoesDeTabela<PCORCAVENDAC>(), orc => orc.Data.Date == data.Date);
        }

        public void AtualizarCancelamento(DateTime data)
        {
            AtualizaInformacoes(ObterInformacoesDeTabela<PCPEDCCANCECF>(), canc => canc.Numcaixa == Convert.ToDecimal(_definicao.NumeroDoCaixa) && canc.Data.Date == data.Date);
        }

        public void AtualizarSangria(DateTime data)
        {
            AtualizaInformacoes(ObterInformacoesDeTabela<PCVALECXECF>(), vale => vale.Numcaixa == Convert.ToDecimal(_definicao.NumeroDoCaixa) && vale.Dtlanc.Date == data.Date);
        }

        public void AtualizarRecarga(DateTime data)
        {
            AtualizaInformacoes(ObterInformacoesDeTabela<PCRECARGACEL>(), rec => rec.Numcaixa == Convert.ToDecimal(_definicao.NumeroDoCaixa) && rec.Data.Value.Date == data.Date);
        }

        public void AtualizarRecebimento(DateTime data)
        {
            AtualizaInformacoes(ObterInformacoesDeTabela<PCRECFATURAECF>(), rec => rec.Numcaixa == Convert.ToDecimal(_definicao.NumeroDoCaixa) && rec.Data.Date == data.Date);
        }

        public void AtualizarGiftCard(DateTime data)
        {
            AtualizaInformacoes(ObterInformacoesDeTabela<PCVENDAGIFTCARDECF>(), gift => gift.Numcaixa == Convert.ToDecimal(_definicao.NumeroDoCaixa) && gift.Data.Date == data.Date);
        }

        public void AtualizarComplementoNFCE(DateTime data)
        {
            AtualizaInformacoes(ObterInformacoesDeTabela<PCCOMPLEMENTONFCE>(), comp => comp.Numcaixa == Convert.ToDecimal(_definicao.NumeroDoCaixa) && comp.Data.Date == data.Date);
        }

        public void AtualizarInutilizacaoNFCE(DateTime data)
        {
            // Rows with Posicao "P" are left out, as SincronizarPCINUTILIZACAONFCE never resends them.
            AtualizaInformacoes(ObterInformacoesDeTabela<PCINUTILIZACAONFCE>(), inut => inut.Numcaixa == Convert.ToDecimal(_definicao.NumeroDoCaixa) && inut.Data.Date == data.Date && (inut.Posicao ?? "0") != "P");
        }

        public void AtualizarPCLOGCAIXA(DateTime data)
        {
            AtualizaInformacoes(ObterInformacoesDeTabela<PCLOGCAIXA>(), log => log.Numcaixa == Convert.ToDecimal(_definicao.NumeroDoCaixa) && log.Data.Date == data.Date);
        }

        /// <summary>
        /// Contingency sales are the checkout's PCPEDCECF rows with Tipoemissao "9" that
        /// SincronizarContingenciaNFCe looks at; those with an NFC-e protocol (not null, not "0")
        /// are approved. Both counts come from the checkout: generated ones count as remote and
        /// approved ones as local, so the percent received is the approved share.
        /// </summary>
        public void AtualizarContingenciaNFCe(InformacoesDeTabela<CONTINGENCIANFCE> informacoes, DateTime data)
        {
            informacoes.QuantidadeGerada = PersistenciaRemota.ContarRegistros<PCPEDCECF>(ped => ped.Numcaixa == Convert.ToDecimal(_definicao.NumeroDoCaixa)
                && ped.Data.Date == data.Date && ped.Tipoemissao == "9" && ped.Posicao != "P" && ped.Posicao != "A");
            informacoes.QuantidadeAprovada = PersistenciaRemota.ContarRegistros<PCPEDCECF>(ped => ped.Numcaixa == Convert.ToDecimal(_definicao.NumeroDoCaixa)
                && ped.Data.Date == data.Date && ped.Tipoemissao == "9" && ped.Posicao != "P" && ped.Posicao != "A"
                && ped.Protocolonfce != null && ped.Protocolonfce != "0");
            informacoes.QuantidadeRemota = informacoes.QuantidadeGerada;
            informacoes.QuantidadeLocal = informacoes.QuantidadeAprovada;
        }

        /// <summary>
        /// Same rule as SincronizarPCPEDCECF for the day's cancellations of this checkout: those the
        /// server already holds (same Numpedecf, Codfunccx and Numserieequip) are left alone, the
        /// rest are set to not exported so they are sent again.
        /// </summary>
        private void SincronizarPCPEDCCANCECF(object obj)
        {
            var data = (DateTime)obj;

            var cancelamentosCaixa = PersistenciaRemota.CarregarLista(new PCPEDCCANCECF(),
                canc => new { canc.Numpedecf, canc.Codfunccx, canc.Numcaixa, canc.Numserieequip, canc.Dtexportacao, canc.Exportado },
                canc => canc.Data == data && canc.Numcaixa == _definicao.NumeroDoCaixa);
            var cancelamentosServidor = _persistenciaLocal.CarregarLista(new PCPEDCCANCECF(),
                canc => new { canc.Numpedecf, canc.Codfunccx, canc.Numcaixa, canc.Numserieequip },
                canc => canc.Data == data && canc.Numcaixa == _definicao.NumeroDoCaixa);

            cancelamentosCaixa.RemoveAll(caixa => cancelamentosServidor.Any(servidor => caixa.Numpedecf == servidor.Numpedecf
                && caixa.Codfunccx == servidor.Codfunccx && caixa.Numserieequip == servidor.Numserieequip));

            foreach (var cancelamento in cancelamentosCaixa)
            {
                cancelamento.Exportado = "N";
                cancelamento.Dtexportacao = null;
                PersistenciaRemota.Persistir(TipoPersistencia.Alterar, cancelamento);
            }
        }
    }
}
