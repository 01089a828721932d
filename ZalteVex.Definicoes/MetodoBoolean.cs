/*
 * Declares a generic predicate delegate that takes one value and returns a bool.
 */
namespace ZalteVex.Definicoes
{
    public delegate bool MetodoBoolean<T>(T valor);
}
