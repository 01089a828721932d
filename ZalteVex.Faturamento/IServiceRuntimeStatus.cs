/*
 * Callback contract through which the runtime reports its active status as a boolean.
 */
namespace ZalteVex.Faturamento
{
    public interface IServiceRuntimeStatus
    {
        void onChangeStatus(bool newValue);
    }
}
