/*
 * Declares an enumeration with three members: Tabela, Sinonimo and View.
 */
namespace ZalteVex.Definicoes.BancoDeDados
{
    public enum TipoDaTabela
    {
        Tabela, Sinonimo, View
    }
}
