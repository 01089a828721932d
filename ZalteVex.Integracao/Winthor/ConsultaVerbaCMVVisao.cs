/*
 * View row giving, for each Numverba and product, the amount applied within the current validity
 * window, the amount already used and a per-unit value. SQLConsulta holds the query whose five
 * columns match the marked properties, keeping only rows with an unused balance. NovaInstancia
 * creates a blank row of the same runtime type.
 */
using ZalteVex.Entidades;
using System;

namespace ZalteVex.Integracao.Winthor
{
    public class ConsultaVerbaCMVVisao : IVisao
    {
        [InfoCampoVisao]
        public decimal Numverba
        {
            get; set;
        }

        [InfoCampoVisao]
        public decimal Codprod
        {
            get; set;
        }

        [InfoCampoVisao]
        public decimal Vlverbautiliz
        {
            get; set;
        }

        [InfoCampoVisao]
        public decimal Vlaplic
        {
            get; set;
        }

        [InfoCampoVisao]
        public decimal Vlverba_item
        {
            get; set;
        }

        /// <summary>
        /// Only verbas whose account equals CODCONTAREBAIXACMV from PCCONSUM and whose application
        /// window contains today are considered, grouped by verba and product.
        /// </summary>
        public string SQLConsulta()
        {
            // Used value sums VLVERBACMV times QT over items tied to this verba and product, from
            // orders dated inside the window that are not cancelled, not CONDVENDA 4 and not in
            // position P, B or C; MAX keeps the largest per group. For example, items 2 x 5 and 1
            // x 10 give 20 used; with VLAPLIC 50 and QTVENDA 25, VLVERBA_ITEM is 2 and the row
            // stays because 50 - 20 = 30 is above zero.
            return $@" SELECT *
                  FROM (SELECT PCVERBA.NUMVERBA,
                               CODPROD,
                               MAX(NVL((SELECT NVL(SUM((NVL(PCPEDI.VLVERBACMV, 0) *
                                                      NVL(PCPEDI.QT, 0))), 0)
                                         FROM PCPEDI,
                                              PCPEDC
                                        WHERE PCPEDC.DATA BETWEEN
                                              PCAPLICVERBAI.DTINICIOVIGENCIA AND
                                              PCAPLICVERBAI.DTFIMVIGENCIA
                                          AND PCPEDC.DTCANCEL IS NULL
                                          AND PCPEDC.CONDVENDA <> 4
                                          AND PCPEDC.POSICAO NOT IN ('P', 'B', 'C')
                                          AND PCPEDI.NUMPED = PCPEDC.NUMPED
                                          AND PCPEDI.NUMVERBAREBCMV = PCVERBA.NUMVERBA
                                          AND PCPEDI.CODPROD = PCAPLICVERBAI.CODPROD), 0)) VLVERBAUTILIZ,
                               SUM(PCAPLICVERBAI.VLAPLIC) VLAPLIC,
                               SUM((PCAPLICVERBAI.VLAPLIC / PCAPLICVERBAI.QTVENDA)) VLVERBA_ITEM
                          FROM PCVERBA,
                               PCAPLICVERBAI
                         WHERE PCVERBA.CODCONTA = (SELECT CODCONTAREBAIXACMV FROM PCCONSUM)
                           AND TRUNC(SYSDATE) BETWEEN PCAPLICVERBAI.DTINICIOVIGENCIA AND
                               PCAPLICVERBAI.DTFIMVIGENCIA
                           AND PCVERBA.NUMVERBA = PCAPLICVERBAI.NUMVERBA
                         GROUP BY PCVERBA.NUMVERBA,
                                  CODPROD)   WHERE (VLAPLIC - VLVERBAUTILIZ) > 0";
        }

        public IVisao NovaInstancia()
        {
            // Activator builds an instance of the runtime type, so a subclass gets a copy of
            // itself; that type needs a public parameterless constructor.
            return (IVisao)Activator.CreateInstance(GetType());
        }
    }
}
