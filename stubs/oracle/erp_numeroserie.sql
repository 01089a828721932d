-- Stand-in for the ERP's package CONTROLANUMEROSERIE (loaded by oracle.sh into each schema of the
-- stand-in server): PRC_NUMERO_SERIE_FATURAMENTO takes the invoiced movement by its ROWID and
-- answers 'OK' when that PCMOV row exists, otherwise why not. No serial-number register is kept
-- here, so nothing else is written.
DELIMITER $$

CREATE OR REPLACE PACKAGE CONTROLANUMEROSERIE AS
  PROCEDURE PRC_NUMERO_SERIE_FATURAMENTO(P_ROWID VARCHAR2, P_MENSAGEM OUT VARCHAR2);
END;
$$

CREATE OR REPLACE PACKAGE BODY CONTROLANUMEROSERIE AS
  PROCEDURE PRC_NUMERO_SERIE_FATURAMENTO(P_ROWID VARCHAR2, P_MENSAGEM OUT VARCHAR2) AS
    existe NUMBER;
  BEGIN
    SELECT COUNT(*) INTO existe FROM PCMOV WHERE ROWID = P_ROWID;
    IF existe = 0 THEN
      P_MENSAGEM := 'MOVIMENTACAO ' || P_ROWID || ' NAO ENCONTRADA';
    ELSE
      P_MENSAGEM := 'OK';
    END IF;
  END;
END;
$$

DELIMITER ;
