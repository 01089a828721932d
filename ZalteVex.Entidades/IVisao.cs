namespace ZalteVex.Entidades
{
    /// <summary>
    /// A read-only query as a class: its SQL ends in a WHERE clause that the filter is added to
    /// with AND, and each [InfoCampoVisao] property takes the column of the same name.
    /// </summary>
    public interface IVisao
    {
        string SQLConsulta();

        IVisao NovaInstancia();
    }
}
