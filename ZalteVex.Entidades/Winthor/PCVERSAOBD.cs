namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Installed version of each ERP routine and option, read by the billing's dependency check.
    /// </summary>
    public class PCVERSAOBD : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public string Rotina { get; set; }
        public decimal Opcao { get; set; }
        public string Versao { get; set; }
    }
}
