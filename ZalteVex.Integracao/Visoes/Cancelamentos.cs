/*
 * View row pairing each Numtransvenda with the Codfunccancelecf of a type 'T' cancellation on the
 * ECF order behind it. Rows are described by SQLConsulta, and NovaInstancia supplies blank copies.
 */
using ZalteVex.Entidades;

namespace ZalteVex.Integracao.Visoes
{
    public class Cancelamentos : IVisao
    {
        [InfoCampoVisao]
        public decimal Numtransvenda
        {
            get; set;
        }

        [InfoCampoVisao]
        public decimal Codfunccancelecf
        {
            get; set;
        }

        public string SQLConsulta()
        {
            // Joins cancellations to orders by ECF number and orders to exits by order number,
            // excluding orders in position 'C'; GROUP BY removes duplicate pairs, and the outer
            // WHERE 1 = 1 keeps any appended AND condition valid.
            return @"SELECT * FROM (SELECT   pcnfsaid.numtransvenda Numtransvenda, pcpedccancecf.codfunccancelecf Codfunccancelecf
                        FROM pcnfsaid, pcpedc, pcpedccancecf
                       WHERE pcpedccancecf.numpedecf = pcpedc.numpedecf
                         AND pcpedc.numped = pcnfsaid.numped
                         AND pcpedccancecf.tipocancel = 'T'
                         AND pcpedc.posicao <> 'C'
                    GROUP BY pcnfsaid.numtransvenda,pcpedccancecf.codfunccancelecf) WHERE 1 = 1";
        }

        public IVisao NovaInstancia()
        {
            // Returns a new row with both values at zero.
            return new Cancelamentos();
        }
    }
}
