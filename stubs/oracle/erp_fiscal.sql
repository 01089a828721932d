-- Stand-in for the ERP's tax package FISCAL (loaded by oracle.sh into each schema of the stand-in
-- server):
--   CALCULARPISCOFINS_VENDA(n)   the PIS and COFINS values of the sale transaction's pre-invoice
--                                movements that have none: unit price times the row's percentage
--   GET_DADOS_TRIBUTACAO_IPI     the IPI situation of the product's exit for the client, branch and
--                                day: 50 (taxed exit) when the sale's movement carries an IPI rate,
--                                53 (untaxed exit) otherwise; the framing code is the entry's, or
--                                999 (general taxation) when there is none
DELIMITER $$

CREATE OR REPLACE PACKAGE FISCAL AS
  PROCEDURE CALCULARPISCOFINS_VENDA(NUMTRANSACAO NUMBER);
  PROCEDURE GET_DADOS_TRIBUTACAO_IPI(P_CODCLI NUMBER, P_CODPROD NUMBER, P_CODFILIAL VARCHAR2, P_DATAOPERACAO DATE,
                                     P_CODENQENTRADA VARCHAR2, P_CST_SAIDA OUT NUMBER, P_CODENQSAIDA OUT VARCHAR2);
END;
$$

CREATE OR REPLACE PACKAGE BODY FISCAL AS
  PROCEDURE CALCULARPISCOFINS_VENDA(NUMTRANSACAO NUMBER) AS
  BEGIN
    UPDATE PCMOVPREFAT
       SET VLPIS = NVL(VLPIS, ROUND(NVL(PUNIT, 0) * NVL(PERPIS, 0) / 100, 2)),
           VLCOFINS = NVL(VLCOFINS, ROUND(NVL(PUNIT, 0) * NVL(PERCOFINS, 0) / 100, 2))
     WHERE NUMTRANSVENDA = NUMTRANSACAO;
  END;

  PROCEDURE GET_DADOS_TRIBUTACAO_IPI(P_CODCLI NUMBER, P_CODPROD NUMBER, P_CODFILIAL VARCHAR2, P_DATAOPERACAO DATE,
                                     P_CODENQENTRADA VARCHAR2, P_CST_SAIDA OUT NUMBER, P_CODENQSAIDA OUT VARCHAR2) AS
  BEGIN
    SELECT CASE WHEN NVL(MAX(PERCIPI), 0) > 0 THEN 50 ELSE 53 END INTO P_CST_SAIDA
      FROM PCMOVPREFAT
     WHERE CODPROD = P_CODPROD AND CODFILIAL = P_CODFILIAL AND CODCLI = P_CODCLI AND TRUNC(DTMOV) = TRUNC(P_DATAOPERACAO);
    P_CODENQSAIDA := NVL(NULLIF(P_CODENQENTRADA, ''), '999');
  END;
END;
$$

DELIMITER ;
