using System.IO;
using System.Xml.Serialization;

namespace ZalteVex.Utilidades
{
    /// <summary>
    /// XML serialization of objects to text and to files.
    /// </summary>
    public static class Serializador
    {
        /// <summary>
        /// The file is emptied only once it is open: Mono empties a file opened for creation even
        /// when another reader's sharing refuses the open.
        /// </summary>
        public static void SerializarParaArquivo<T>(T objeto, string arquivo)
        {
            using (var fluxo = new FileStream(arquivo, FileMode.OpenOrCreate, FileAccess.Write))
            {
                fluxo.SetLength(0);
                using (var escritor = new StreamWriter(fluxo))
                    new XmlSerializer(typeof(T)).Serialize(escritor, objeto);
            }
        }

        /// <summary>
        /// The file stays open while the object is read, so a constructor that saves the same file
        /// cannot overwrite it meanwhile.
        /// </summary>
        public static T DeserializarDeArquivo<T>(string arquivo)
        {
            using (var leitor = new StreamReader(arquivo))
                return (T)new XmlSerializer(typeof(T)).Deserialize(leitor);
        }

        public static string Serializar<T>(T objeto)
        {
            using (var escritor = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(escritor, objeto);
                return escritor.ToString();
            }
        }

        public static T Deserializar<T>(string texto)
        {
            using (var leitor = new StringReader(texto))
                return (T)new XmlSerializer(typeof(T)).Deserialize(leitor);
        }
    }
}
