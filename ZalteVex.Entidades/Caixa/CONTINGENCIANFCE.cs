namespace ZalteVex.Entidades.Caixa
{
    /// <summary>
    /// NFC-e sales issued in contingency. The rows are the checkout's PCPEDCECF with Tipoemissao
    /// "9"; this class only names the group so its counts are kept apart. It is no table of its
    /// own (abstract), so PropagadorDeEntidade leaves it out.
    /// </summary>
    public abstract class CONTINGENCIANFCE : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }
    }
}
