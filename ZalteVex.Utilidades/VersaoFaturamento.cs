namespace ZalteVex.Utilidades
{
    /// <summary>
    /// Version of the billing suite now running, as the four-part text of this build
    /// ("major.minor.build.revision"), which the recall notices and the installer check compare.
    /// </summary>
    public static class VersaoFaturamento
    {
        public static string VersaoAtual
        {
            get { return typeof(VersaoFaturamento).Assembly.GetName().Version.ToString(); }
        }
    }
}
