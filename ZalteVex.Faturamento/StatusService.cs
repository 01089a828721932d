/*
 * Acts as a status sink that throws an exception whenever the runtime reports false and does
 * nothing when it reports true.
 */
using System;

namespace ZalteVex.Faturamento
{
    class StatusService : IServiceRuntimeStatus
    {
        public void onChangeStatus(bool newValue)
        {
            if (!newValue)
            {
                throw new Exception("Erro ao subir serviço");
            }
        }
    }
}
