/*
 * Two-value choice between Inserir and Alterar for a persistence operation.
 */
namespace ZalteVex.Persistencia
{
    public enum TipoPersistencia
    {
        Inserir,
        Alterar
    }
}
