/*
 * Declares a callback type that receives a text and an integer percentual.
 */
namespace ZalteVex.ServidorCarga.Definicoes
{
    public delegate void RegistrarMensagem(string texto, int percentual);
}
