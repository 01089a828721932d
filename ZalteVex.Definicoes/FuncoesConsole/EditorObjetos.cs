/*
 * Shows an object's public properties in the console and lets the user type new values for them.
 * EditarObjeto clears the screen and prints each property with its current value through the
 * private ListarObjeto. It then walks the same returned array, prompting through EditarPropriedade
 * for each property that has a setter and no XmlIgnore mark. The console foreground colour is
 * saved first and restored in finally blocks, because listing switches it to yellow for values.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Reflection;
namespace ZalteVex.Definicoes.FuncoesConsole
{
    /// <summary>
    /// Classe que contem funcionalidades para apresentar um objeto em interface de console para que possa ser editado
    /// </summary>
    public static class EditorObjetos
    {

        /// <summary>
        /// Edita um objeto no formato de console
        /// </summary>
        /// <param name="objeto">Objeto a ser editado</param>
        public static void EditarObjeto(object objeto)
        {
            var corLetra = Console.ForegroundColor;
            try
            {
                Console.Clear();
                Console.WriteLine("Editar propriedades de: {0}", objeto.ToString());
                var propriedades = ListarObjeto(objeto, corLetra);
                Console.ForegroundColor = corLetra;
                Console.WriteLine();
                Console.WriteLine();
                Console.WriteLine("================================================================");
                Console.WriteLine("Editar valores");
                Console.WriteLine();
                foreach (var item in propriedades)
                {
                    // Properties marked XmlIgnore or without a setter are listed but never offered
                    // for editing.
                    if (item.CanWrite && item.GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length == 0)
                    {
                        EditarPropriedade(objeto, item);
                    }
                }

            }
            finally
            {
                Console.ForegroundColor = corLetra;
            }
        }

        public static void ListarObjeto(object objeto)
        {
            var corLetra = Console.ForegroundColor;
            try
            {
                ListarObjeto(objeto, corLetra);
            }
            finally
            {
                Console.ForegroundColor = corLetra;
            }
        }

        private static PropertyInfo[] ListarObjeto(object objeto, ConsoleColor corLetra)
        {
            Console.WriteLine();
            Console.WriteLine("================================================================");
            Console.WriteLine("Valores atuais");
            Console.WriteLine();
            // The same array is returned to EditarObjeto, so listing and editing follow one order.
            var propriedades = objeto.GetType().GetProperties();
            foreach (var item in propriedades)
            {
                Console.WriteLine();
                Console.ForegroundColor = corLetra;
                // A DescriptionAttribute, when present, replaces the property name as the label;
                // the first one found is used.
                if (item.IsDefined(typeof(DescriptionAttribute), true))
                {
                    var desc = (DescriptionAttribute)item.GetCustomAttributes(typeof(DescriptionAttribute), true)[0];
                    Console.Write("{0}: ", desc.Description);
                }
                else
                {
                    Console.Write("{0}: ", item.Name);
                }
                Console.ForegroundColor = ConsoleColor.Yellow;
                // Values print through their ToString, so a null value shows as an empty line.
                Console.WriteLine("{0}", item.GetValue(objeto, null));
            }
            Console.WriteLine();
            return propriedades;
        }

        public static void EditarPropriedade(object objeto, PropertyInfo propriedade)
        {
            if (propriedade.IsDefined(typeof(DescriptionAttribute), true))
            {
                var desc = (DescriptionAttribute)propriedade.GetCustomAttributes(typeof(DescriptionAttribute), true)[0];
                Console.Write("{0}: ", desc.Description);
            }
            else
            {
                Console.Write("{0}: ", propriedade.Name);
            }
            // An empty line, or null at end of input, keeps the current value.
            var valor = Console.ReadLine();
            if (!String.IsNullOrEmpty(valor))
            {
                try
                {
                    // Convert.ChangeType turns the typed text into the property type: "42" for an
                    // int property becomes 42, while "abc" throws and is handled by the catch.
                    propriedade.SetValue(objeto, Convert.ChangeType(valor, propriedade.PropertyType), null);
                }
                catch
                {
                    Console.WriteLine("Valor informado é inválido! Tipo da propriedade: {0}", propriedade.PropertyType.Name);
                    // Asks again for the same property after an invalid value; the prompting ends
                    // only on a valid value or an empty line.
                    EditarPropriedade(objeto, propriedade);
                }
            }
        }
    }
}
