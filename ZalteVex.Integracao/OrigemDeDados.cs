/*
 * Lists four data origins: Integracao, Caixa, ServidorLoja and Api.
 */
namespace ZalteVex.Integracao
{
    public enum OrigemDeDados
    {
        Integracao, Caixa, ServidorLoja, Api
    }
}
