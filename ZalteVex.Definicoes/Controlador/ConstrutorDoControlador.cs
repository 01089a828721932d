namespace ZalteVex.Definicoes.Controlador
{
    /// <summary>
    /// Start type the launcher (ZalteVex.Controlador.exe) finds by its interface: it runs the
    /// console shell and hands back its exit code (0 ends the launcher, -2 restarts it).
    /// </summary>
    public class ConstrutorDoControlador : IConstrutorDeModulo
    {
        public int Iniciar(string[] parametros)
        {
            var gerenciador = new GerenciadorDeModulos("ZalteVex", "Controlador de modulos");
            gerenciador.Iniciar();
            return gerenciador.CodigoDeEncerramento;
        }
    }
}
