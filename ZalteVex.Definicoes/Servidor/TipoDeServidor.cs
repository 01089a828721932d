/*
 * Declares an enumeration of four server kinds, numbered in declaration order.
 */
namespace ZalteVex.Definicoes.Servidor
{
    public enum TipoDeServidor
    {
        Compatibilidade,
        ServidorUnico,
        ServidorDeLoja,
        Integracao
    }
}
