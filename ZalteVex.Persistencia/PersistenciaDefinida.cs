namespace ZalteVex.Persistencia
{
    /// <summary>
    /// The connection a program opened at start, shared by its windows.
    /// </summary>
    public static class PersistenciaDefinida
    {
        public static IPersistencia Persistencia { get; set; }
    }
}
