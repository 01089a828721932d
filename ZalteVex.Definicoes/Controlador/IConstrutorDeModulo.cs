/*
 * Declares a contract with one entry point that takes string parameters and returns an int.
 */
namespace ZalteVex.Definicoes.Controlador
{
    public interface IConstrutorDeModulo
    {
        int Iniciar(string[] parametros);
    }
}
