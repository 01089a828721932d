using ZalteVex.Entidades;

namespace ZalteVex.Integracao.Winthor
{
    /// <summary>
    /// The ICMS rate for a sale's other expenses: the highest rate among the sale's pre-invoice
    /// movements, per transaction and invoicing branch.
    /// </summary>
    public class ConsultaAliquotaOutrasDespesasVisao : IVisao
    {
        [InfoCampoVisao]
        public decimal Numtransvenda
        {
            get; set;
        }

        [InfoCampoVisao]
        public string Codfilialnf
        {
            get; set;
        }

        [InfoCampoVisao]
        public decimal Aliquota
        {
            get; set;
        }

        public string SQLConsulta()
        {
            return @"SELECT * FROM (SELECT PCMOVPREFAT.NUMTRANSVENDA Numtransvenda, PCMOVPREFAT.CODFILIALNF Codfilialnf, MAX(NVL(PCMOVPREFAT.PERCICM, 0)) Aliquota
                        FROM PCMOVPREFAT
                    GROUP BY PCMOVPREFAT.NUMTRANSVENDA, PCMOVPREFAT.CODFILIALNF) WHERE 1 = 1";
        }

        public IVisao NovaInstancia()
        {
            return new ConsultaAliquotaOutrasDespesasVisao();
        }
    }
}
