/*
 * Declares a callback signature taking a status text and an integer percentage.
 */
namespace ZalteVex.Definicoes.BancoDeDados
{
    public delegate void AtualizarStatusEventHandler(string texto, int percentual);
}
