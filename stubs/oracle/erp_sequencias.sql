-- Stand-in for sequences of the ERP's database that the billing import (ZalteVex.Integracao) draws numbers from
-- and does not create itself, loaded by oracle.sh into each schema of the stand-in server. The
-- DFSEQ_<table>_<counter> sequences of GerenciadorDeNumeradores are made by that code.
CREATE SEQUENCE IF NOT EXISTS DFSEQ_PCLOGFATVAREJO START WITH 1 INCREMENT BY 1;
CREATE SEQUENCE IF NOT EXISTS DFSEQ_PCMOVCOMPLE START WITH 1 INCREMENT BY 1;
CREATE SEQUENCE IF NOT EXISTS DFSEQ_PCCONTROLEVASILHAMEEMB START WITH 1 INCREMENT BY 1;
CREATE SEQUENCE IF NOT EXISTS PCAUTORI_SEQ START WITH 1 INCREMENT BY 1;
