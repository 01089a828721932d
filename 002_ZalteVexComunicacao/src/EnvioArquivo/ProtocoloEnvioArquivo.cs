namespace ZalteVex.Comunicacao.EnvioArquivo
{
    /// <summary>
    /// Message kinds exchanged while sending a file in fragments, including resends and hash
    /// failure.
    /// </summary>
    public enum ProtocoloEnvioArquivo
    {
        PrepararRecebimento,
        EnviarFragmento,
        ContinuarRecebimento,
        ErroSerializacao,
        ReceberFragmento,
        FinalizarEnvio,
        ReenviarUltimoPacote,
        FinalizarEnvioHashInvalido,
        SolicitarEnvioDeArquivo
    }
}
