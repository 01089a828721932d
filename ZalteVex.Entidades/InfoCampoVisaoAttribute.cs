using System;

namespace ZalteVex.Entidades
{
    /// <summary>
    /// Marks a property of an IVisao that is read from the column of the same name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class InfoCampoVisaoAttribute : Attribute
    {
    }
}
