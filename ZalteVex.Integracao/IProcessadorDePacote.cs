/*
 * Contract for a component told whenever its active flag changes value.
 */
namespace ZalteVex.Integracao
{
    public interface IProcessadorDePacote
    {
        void onChangeAtivo(bool newValue);
    }
}
