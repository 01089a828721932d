/*
 * Contract for a component told whenever its active flag changes value.
 */
namespace ZalteVex.Integracao
{
    public interface IProcessadorDeFila
    {
        void onChangeAtivo(bool newValue);
    }
}
