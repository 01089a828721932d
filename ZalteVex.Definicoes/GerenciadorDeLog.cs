namespace ZalteVex.Definicoes
{
    /// <summary>
    /// Classe de gerenciamento de log mantida aqui apenas para que a compilação dos projetos que a referenciam não seja quebrada.
    /// </summary>
    public class GerenciadorDeLog
    {
        /// <summary>
        /// Has no behavior; the type exists only so code referring to it still builds.
        /// </summary>
        public GerenciadorDeLog()
        {
        }
        private static GerenciadorDeLog _instancias;
    }
}
