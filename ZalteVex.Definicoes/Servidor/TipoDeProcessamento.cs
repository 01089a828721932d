/*
 * Declares three processing modes: Thread, AppDomain and Aplicacao.
 */
namespace ZalteVex.Definicoes.Servidor
{
    public enum TipoDeProcessamento { Thread, AppDomain, Aplicacao }
}
