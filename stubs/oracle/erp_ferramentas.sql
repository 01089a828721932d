-- Stand-in for the ERP's package FERRAMENTAS (loaded by oracle.sh into each schema of the
-- stand-in server): F_PROX_RECNUM gives the next financial entry number, one above the highest
-- PCLANC.RECNUM.
DELIMITER $$

CREATE OR REPLACE PACKAGE FERRAMENTAS AS
  FUNCTION F_PROX_RECNUM RETURN NUMBER;
END;
$$

CREATE OR REPLACE PACKAGE BODY FERRAMENTAS AS
  FUNCTION F_PROX_RECNUM RETURN NUMBER AS
    proximo NUMBER;
  BEGIN
    SELECT NVL(MAX(RECNUM), 0) + 1 INTO proximo FROM PCLANC;
    RETURN proximo;
  END;
END;
$$

DELIMITER ;
