/*
 * Names two kinds of entry, a file (Arquivo) or a directory (Diretorio).
 */
namespace ZalteVex.GerenciadorDownload.Entidades
{

    public enum TipoInformacao
    {
        Arquivo,
        Diretorio

    }
}
