using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using ZalteVex.Utilidades;

namespace ZalteVex.Integracao.ArquivoXML_PC
{
    /// <summary>
    /// One package zip; its XML entry holds the EsquemaExportacao as Serializador writes it. The
    /// zip's file name identifies the package.
    /// </summary>
    class PacoteArquivoZip : PacoteParaProcessamento
    {
        public string Arquivo { get; private set; }

        public PacoteArquivoZip(IFabricadorDeEsquema fabricador, string arquivo) : base(fabricador)
        {
            Arquivo = arquivo;
        }

        protected override EsquemaExportacao ObterEsquema()
        {
            using (var zip = ZipFile.OpenRead(Arquivo))
            {
                var xml = zip.Entries.First(entrada => entrada.Name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase));
                using (var leitor = new StreamReader(xml.Open()))
                {
                    return Serializador.Deserializar<EsquemaExportacao>(leitor.ReadToEnd());
                }
            }
        }

        protected override string ObterIdentificacao()
        {
            return Path.GetFileName(Arquivo);
        }
    }
}
