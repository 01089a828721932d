/*
 * Defines packages that load an export schema lazily, report themselves valid when that schema
 * loads, and hand themselves back to their fabricator after processing. It also adds a package
 * that wraps a schema already in hand.
 */
using System;
using System.Text;
using ZalteVex.Entidades;
using ZalteVex.Entidades.Winthor;
using RabbitMQ.Client;
using System.Runtime.Caching;
using ZalteVex.Utilidades;

namespace ZalteVex.Integracao
{
    /// <summary>
    /// Derives from MarshalByRefObject, so instances passed across application domains are used
    /// through a proxy rather than copied.
    /// </summary>
    public abstract class PacoteParaProcessamento : MarshalByRefObject
    {
        private EsquemaExportacao _esquema;
        
        protected abstract EsquemaExportacao ObterEsquema();

        protected abstract string ObterIdentificacao();

        public IFabricadorDeEsquema Fabricador { get; private set; }

        public PacoteParaProcessamento(IFabricadorDeEsquema fabricador)
        {
            Fabricador = fabricador;
        }

        public bool PacoteValido
        {
            get
            {
                return Esquema == null ? false : true;
                
            }
        }

        public EsquemaExportacao Esquema
        {
            get
            {
                // A failed or null load leaves the cache empty, so the next access calls
                // ObterEsquema again. The error is only written to the console, and the property
                // returns null, which PacoteValido reports as false.
                if (_esquema == null)
                {
                    try
                    {
                        _esquema = ObterEsquema();
                    }
                    catch (Exception e)
                    {
                        Console.Write(e.Message);
                    }
                }

                return _esquema;
            }
        }

        public String Identificador
        {
            get 
            {
                try
                {
                    return ObterIdentificacao();
                }
                catch
                {
                    // Any error from the subclass yields an empty identifier instead of
                    // propagating.
                    return string.Empty;
                }
            }
        }

        public void EsquemaProcessado(StringBuilder log)
        {
            try
            {
                // Any exception here, including one from a null Fabricador, is swallowed.
                Fabricador.FinalizarProcessamentoDePacote(this, log);
            }
            catch
            {
                // Ignora o erro na finalização do pacote
            }
        }
    }

    class PacoteProcessamentoRemoto : PacoteParaProcessamento
    {
        private EsquemaExportacao _esquema;
        private PacoteProcessamentoRemoto(IFabricadorDeEsquema fabricador) : base(fabricador){}

        /// <summary>
        /// Built with no fabricator, so the call in EsquemaProcessado fails and is ignored. The
        /// given schema is kept in this class's own field, apart from the base cache, and returned
        /// by ObterEsquema.
        /// </summary>
        internal PacoteProcessamentoRemoto(EsquemaExportacao esquema) : base(null)
        {
            _esquema = esquema;
        }
        protected override EsquemaExportacao ObterEsquema()
        {
            return _esquema;
        }

        protected override string ObterIdentificacao()
        {
            return "processamento remoto";
        }
    }

    class ProcessadorDeFilas
    {
        public ProcessadorDeFilas()
        {
            
        }
    }
}
