/*
 * Resets the export flags of a given day's remote gift-card sale records so that they are exported
 * again, and checks whether this register can sync a table type and can be reached on the network.
 * It also counts remote database sessions whose program matches a pattern, and reads the routine
 * version from the newest recent local order. The sync method reads the remote and local databases
 * and writes only to the remote one. The reachability check is skipped when the configured timeout
 * is zero.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using ZalteVex.Definicoes;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Persistencia;

namespace ZalteVex.EstruturaDeCaixas
{
    public partial class AtualizadorDeDados
    {
        /// <summary>
        /// The argument must be a boxed DateTime; any other type makes the cast throw before
        /// anything is loaded.
        /// </summary>
        private void SincronizarPCVENDAGIFTCARDECF(object obj)
        {
            DateTime data = (DateTime)obj;

            // Busca os dados relativos a data da sincronização
            var giftCard = PersistenciaRemota.CarregarLista(new PCVENDAGIFTCARDECF(), gift =>
                new
                {
                    gift.Numpedecf,
                    gift.Codfunccx,
                    gift.Numcaixa,
                    gift.Numserieequip,
                    gift.Dtexportacao,
                    gift.Exportado
                }, gift => gift.Data == data && gift.Numcaixa == _definicao.NumeroDoCaixa);
            
            // Only the key columns are projected from the local copy, because they are used solely
            // for matching against the remote rows.
            var giftCardServidor = _persistenciaLocal.CarregarLista(new PCVENDAGIFTCARDECF(), rec =>
                new
                {
                    rec.Numpedecf,
                    rec.Codfunccx,
                    rec.Numcaixa,
                    rec.Numserieequip
                }, rec => rec.Data == data && rec.Numcaixa == _definicao.NumeroDoCaixa);

            if (giftCardServidor.Count > 0)
            {
                // This cross-joins every remote row with every local row and keeps the pairs equal
                // on order number, cashier code and equipment serial. For example, 3 remote by 2
                // local rows gives 6 pairs before filtering.
                var itensCompativeis = giftCard.SelectMany(
                    itemCaixa => giftCardServidor,
                    (itemCaixa, itemServidor) => new
                    {
                        itemCaixa,
                        itemServidor
                    }).Where(p =>
                    p.itemCaixa.Numpedecf == p.itemServidor.Numpedecf &&
                    p.itemCaixa.Codfunccx == p.itemServidor.Codfunccx &&
                    p.itemCaixa.Numserieequip == p.itemServidor.Numserieequip).Select(p => p.itemCaixa);

                //Havendo existências de registros para este caixa e para esta
                //data, estes deverão ser atualizados para exportação.
                if (itensCompativeis != null && itensCompativeis.Count() > 0)
                {
                    // ToList materializes the deferred query before the rows are mutated and
                    // persisted.
                    itensCompativeis.ToList().ForEach(i =>
                    {
                        i.Dtexportacao = null;
                        i.Exportado = "N";
                        PersistenciaRemota.Persistir(TipoPersistencia.Alterar, i);
                    });
                }
            }
               
            //Actualiza a pedidos que devem ser sincronizados.
            foreach (var gift in giftCard)
            {
                // Every remote row of the day and register gets "N" and a null export date,
                // whether or not it matched a local row above.
                gift.Exportado = "N";
                gift.Dtexportacao = null;
                PersistenciaRemota.Persistir(TipoPersistencia.Alterar, gift);
            }
        }

        public bool PodeSincronizar<T>()
        {
            // This is true only when the type was registered as a key in the sync table map.
            return _tabelasParaSincronizacao.Keys.Contains(typeof(T));
        }

        public bool CaixaRespondeNaRede()
        {
            string mensagem;
            // This overload discards the diagnostic message.
            return CaixaRespondeNaRede(out mensagem);
        }

        public bool CaixaRespondeNaRede(out string mensagem)
        {
            bool result = false;
            mensagem = string.Empty;
            // A timeout of zero turns the check off, and the register is reported as reachable
            // without sending a ping.
            if (_registro.Auditoria.TimeOutParaValidarConexao == 0)
            {
                result = true;
                return result;
            }
            
            // The register's IP is pinged with the configured timeout, which Ping.Send reads as
            // milliseconds.
            if (EnderecoResponde(_definicao.Ip, _registro.Auditoria.TimeOutParaValidarConexao, out mensagem))
                result = true;
            
            return result;
        }

        private static bool EnderecoResponde(string endereco, int timeOut, out string mensagem)
        {
            mensagem = null;
            var pingResult = false;
            using (Ping ping = new Ping())
            {
                // This fixed payload is sent as the echo data, and DontFragment stops it from
                // being split along the route.
                byte[] buffer = Encoding.Default.GetBytes("%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~⌂???%&'()*+,-./0123456789:;<=>?@ABCDEF");

                PingOptions po = new PingOptions
                {
                    DontFragment = true
                };

                try
                {
                    PingReply reply = ping.Send(endereco, timeOut, buffer, po);
                    // Any non-success status, such as a timeout, is returned with its enum name as
                    // the message.
                    pingResult = reply.Status == IPStatus.Success;
                    if (!pingResult)
                        mensagem = reply.Status.ToString();
                }
                catch (Exception e)
                {
                    StringBuilder sb = new StringBuilder();
                    var espaco = string.Empty;
                    var nivel = 0;
                    // This flattens the exception chain into numbered lines indented three more
                    // spaces per level. For example, outer "A" with inner "B" gives "1 - A" then
                    // "2 -    B", and a multi-line message repeats its prefix on each line.
                    Exception exc = e;
                    while (exc != null)
                    {
                        sb.AppendLine($"{++nivel} - {espaco}{exc.Message.Replace(Environment.NewLine,$"{Environment.NewLine}{nivel} - {espaco}")}");
                        exc = exc.InnerException;
                        espaco = espaco + "   ";
                    }

                    mensagem = sb.ToString();
                }
            }

            return pingResult;
        }

        public bool ValidarPdvAberto()
        {
            // The query counts sessions in the remote database's v$session view whose program name
            // contains the pattern.
            string consulta = "select * from v$session where program like '%PCSIS2075.BIN%'";

            dynamic qtdPdvAberto = PersistenciaRemota.ConsultaPorSQL<dynamic>(consulta);
            // The row count from the dynamic result decides the answer, and any session at all
            // means true.
            double qtdSessao = qtdPdvAberto.Count;
            return qtdSessao > 0;
        }

        /*Obtenção da versão da rotina atualmente marcada*/
        public string VersaoRotina()
        {
            // The query takes local orders from the last four days for this register and branch,
            // newest first, and keeps only the first.
            var pedido = _persistenciaLocal.CarregarLista(new PCPEDCECF(), x => new { x.Versaorotina, x.Data }
                    , a => a.Data >= DateTime.Now.AddDays(-4) && a.Numcaixa == _definicao.NumeroDoCaixa && a.Codfilial == _definicao.CodigoFilial)
                .OrderByDescending(p => p.Data).FirstOrDefault();

            // If there is no such order, an empty string is returned instead of null.
            if(pedido == null)
                return String.Empty;

            return pedido.Versaorotina;
        }
    }
}
