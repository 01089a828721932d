using System;
using System.ComponentModel;
using System.Globalization;

namespace ZalteVex.Utilidades.Conversores
{
    /// <summary>
    /// Shows a bool in the property grid as "Sim" / "Não" and reads back any text starting with
    /// S (true) or N (false).
    /// </summary>
    public class ConversorBool : BooleanConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is bool)
                return (bool)value ? "Sim" : "Não";

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string texto = value as string;
            if (texto != null && texto.Trim().Length > 0)
                return texto.Trim().StartsWith("S", StringComparison.OrdinalIgnoreCase);

            return base.ConvertFrom(context, culture, value);
        }
    }
}
