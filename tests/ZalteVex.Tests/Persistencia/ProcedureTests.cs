/*
 * Tests calling package routines through Procedure subclasses, whose namespaces carry the same
 * names as the packages. ConexaoComPacote creates or replaces PKG_TESTEPERSISTENCIA on a fresh
 * connection before each test, so the routines exist whatever earlier runs did. One test checks
 * that OUT parameters and a function's return value come back into the object's properties. The
 * other test checks the procedure, function and package existence checks against that package and
 * against PKG_INEXISTENTE.
 */
using Xunit;
using ZalteVex.Persistencia;
using ZalteVex.Tests.Persistencia.PKG_INEXISTENTE;
using ZalteVex.Tests.Persistencia.PKG_TESTEPERSISTENCIA;

namespace ZalteVex.Tests.Persistencia
{
    public class ProcedureTests
    {
        /// <summary>
        /// Returns an open persistence that the caller must dispose. The package spec has to exist
        /// before its body compiles, which is why the two scripts run in this order.
        /// </summary>
        private static IPersistencia ConexaoComPacote()
        {
            var persistencia = BancoDeTeste.NovaConexao();
            persistencia.ExecutarScript(@"CREATE OR REPLACE PACKAGE PKG_TESTEPERSISTENCIA AS
                PROCEDURE DOBRAR(PVALOR NUMBER, PNOME VARCHAR2, PDOBRO OUT NUMBER, PMSG OUT VARCHAR2);
                FUNCTION SOMAR_UM(PVALOR NUMBER) RETURN NUMBER;
            END;");
            persistencia.ExecutarScript(@"CREATE OR REPLACE PACKAGE BODY PKG_TESTEPERSISTENCIA AS
                PROCEDURE DOBRAR(PVALOR NUMBER, PNOME VARCHAR2, PDOBRO OUT NUMBER, PMSG OUT VARCHAR2) AS
                BEGIN
                    PDOBRO := PVALOR * 2;
                    PMSG := 'OK ' || PNOME;
                END;
                FUNCTION SOMAR_UM(PVALOR NUMBER) RETURN NUMBER AS
                BEGIN
                    RETURN PVALOR + 1;
                END;
            END;");
            return persistencia;
        }

        [Fact]
        public void ExecutarProcedureDevolveOsParametrosDeSaidaEORetornoDaFuncao()
        {
            using (var persistencia = ConexaoComPacote())
            {
                var dobrar = new DOBRAR { PVALOR = 21, PNOME = "TESTE" };
                var somar = new SOMAR_UM { PVALOR = 41 };

                persistencia.ExecutarProcedure(dobrar);
                persistencia.ExecutarProcedure(somar);

                // DOBRAR computes PDOBRO as 21 * 2 = 42 and PMSG as 'OK ' joined to the name.
                Assert.Equal(42m, dobrar.PDOBRO);
                Assert.Equal("OK TESTE", dobrar.PMSG);
                // PVALOR is an input only, so it keeps the 21 it was given.
                Assert.Equal(21m, dobrar.PVALOR);
                // SOMAR_UM returns 41 + 1 = 42 into Retorno.
                Assert.Equal(42m, somar.Retorno);
            }
        }

        [Fact]
        public void ValidaExisteDizSimParaOPacoteExistenteENaoParaOInexistente()
        {
            using (var persistencia = ConexaoComPacote())
            {
                Assert.True(persistencia.ProcedureValidaExiste(new DOBRAR()));
                Assert.True(persistencia.FuncaoValidaExiste(new SOMAR_UM()));
                Assert.True(persistencia.PackageValidaExiste(new DOBRAR()));
                // Nothing matching NADA or PKG_INEXISTENTE is ever created, so all three checks
                // must return false.
                Assert.False(persistencia.ProcedureValidaExiste(new NADA()));
                Assert.False(persistencia.FuncaoValidaExiste(new NADA()));
                Assert.False(persistencia.PackageValidaExiste(new NADA()));
            }
        }
    }
}
