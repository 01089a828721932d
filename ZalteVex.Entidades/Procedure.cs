namespace ZalteVex.Entidades
{
    /// <summary>
    /// A stored procedure or function of the database as a class. The class name is the
    /// procedure's name; when the class's namespace ends in a package name (anything but
    /// "Procedures", e.g. ...Procedures.PKG_ESTOQUE) it is called inside that package. The public
    /// properties, in declaration order, are its parameters; after the call each one holds the
    /// parameter's value as the procedure left it (OUT parameters). A class with a property
    /// named Retorno is a function and Retorno receives its result.
    /// </summary>
    public abstract class Procedure
    {
    }
}
