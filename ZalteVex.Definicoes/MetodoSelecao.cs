/*
 * Declares a generic delegate that maps one value to a result of another type.
 */
namespace ZalteVex.Definicoes
{
    public delegate TResultado MetodoSelecao<T, TResultado>(T valor);
}
