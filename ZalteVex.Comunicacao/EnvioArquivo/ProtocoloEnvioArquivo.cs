namespace ZalteVex.Comunicacao.EnvioArquivo
{
    /// <summary>
    /// Message kinds exchanged while sending a file in fragments, including resends, hash
    /// failure and a failure on either side.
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
        SolicitarEnvioDeArquivo,
        ErroEnvio
    }
}
