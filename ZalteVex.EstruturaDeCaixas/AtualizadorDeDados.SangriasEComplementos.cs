/*
 * For one day and this register's number, reads the record numbers held by _persistenciaLocal,
 * then loads the matching records from PersistenciaRemota whose numbers are absent from that list.
 * It sets Exportado to "N" on each of them and saves each one as an alteration. Both methods share
 * this path.
 */
using ZalteVex.Definicoes;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using System;
using System.Linq;

namespace ZalteVex.EstruturaDeCaixas
{
        public partial class AtualizadorDeDados
        {
            private void SincronizarPCVALECXECF(object obj)
            {
                // Unboxing throws InvalidCastException unless obj holds a DateTime.
                DateTime day = (DateTime)obj;

                var valesServidor = _persistenciaLocal.CarregarLista(new PCVALECXECF(),
                    vale => vale.Numvale, vale => vale.Dtlanc == day && vale.Numcaixa == _definicao.NumeroDoCaixa)
                    .Select(ped => ped.Numvale).ToArray();

                // With no local numbers, the list becomes {0}, so Contains still gets one element.
                // A remote record numbered 0 then stays excluded.
                if (valesServidor == null || valesServidor.Length == 0)
                    valesServidor = new decimal[] {0};

                var valesCaixa = PersistenciaRemota.CarregarLista(new PCVALECXECF(),
                    vale => new { vale.Dtexportacao, vale.Exportado }, vale => vale.Dtlanc == day && vale.Numcaixa == _definicao.NumeroDoCaixa
                    && !valesServidor.Contains(vale.Numvale));

                foreach (var item in valesCaixa)
                {
                    item.Exportado = "N";
                    // Vales also lose their export date. Complementos below keep theirs.
                    item.Dtexportacao = null;
                    PersistenciaRemota.Persistir(TipoPersistencia.Alterar, item);
                }
            }

            private void SincronizarPCCOMPLEMENTONFCE(object obj)
            {
                DateTime day = (DateTime)obj;

                // Only local complementos with Codstatus 100 count. A local record with status 101
                // is not in the list, so its remote match is reset.
                var complementosServidor = _persistenciaLocal.CarregarLista(new PCCOMPLEMENTONFCE(),
                    comp => comp.Numpedecf, comp => comp.Data == day && comp.Numcaixa == _definicao.NumeroDoCaixa && comp.Codstatus == 100)
                    .Select(ped => ped.Numpedecf).ToArray();

                // Same single-zero placeholder as above, typed decimal? to match Numpedecf.
                if (complementosServidor == null || complementosServidor.Length == 0)
                    complementosServidor = new decimal?[] { 0 };

                var complementosCaixa = PersistenciaRemota.CarregarLista(new PCCOMPLEMENTONFCE(),
                    comp => new {comp.Data, comp.Exportado}, comp => comp.Data == day && comp.Numcaixa == _definicao.NumeroDoCaixa
                    && !complementosServidor.Contains(comp.Numpedecf));

                foreach (var item in complementosCaixa)
                {
                    item.Exportado = "N";
                    PersistenciaRemota.Persistir(TipoPersistencia.Alterar, item);
                }
            }
        }
    }
