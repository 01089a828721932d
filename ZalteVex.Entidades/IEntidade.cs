namespace ZalteVex.Entidades
{
    /// <summary>
    /// A table row as a class: table = class name, column = property name upper-cased.
    /// </summary>
    public interface IEntidade
    {
        /// <summary>
        /// The row's ROWID, filled when the row is loaded; updates and locks find the row by it.
        /// </summary>
        string IdentificacaoDoRegistro { get; set; }
    }
}
