/*
 * Command codes for the PacoteCaixa header, numbered from zero in order; ProcessadorCaixa acts
 * only on InformacoesDeBinarios and ErroSerializacao.
 */
namespace ZalteVex.Comunicacao.Caixa
{
    public enum ProtocoloCaixa
    {
        InformacoesDeBinarios = 0,
        EnviarVendas,
        AtualizarBancoDeDados,
        AtualizarBancoDeDadosParcialmente,
        SincronizarVendas,
        SincronizarComplementos,
        ErroSerializacao,
        ReenviarUltimoPacote
    }
}
