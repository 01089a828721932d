/*
 * Keeps packages awaiting processing in static in-memory tables keyed by a generated identifier,
 * and publishes them over .NET Remoting on a loopback HTTP channel so another process on the same
 * machine can work on them. IniciarEnfileirador opens the server channel on port 9250 and
 * publishes the type as a singleton under "ProcessadorRemoto". ObterProcessadorRemoto returns a
 * proxy to that same URL. A package is included to get its identifier, its schema is read by that
 * identifier, its inconsistencies are reported through FinalizarProcessamento, and
 * RemoverPacoteProcessado then clears it from both tables.
 */
using ZalteVex.Definicoes;
using ZalteVex.Entidades;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.Utilidades;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Text;

namespace ZalteVex.Integracao
{
    public class ProcessadorRemoto : MarshalByRefObject
    {
        /// <summary>
        /// Both tables are static, so the remoting singleton, Instancia and any other instance all
        /// share the same data.
        /// </summary>
        private static Dictionary<string, PacoteParaProcessamento> _pacotesEmProcessamento = new Dictionary<string, PacoteParaProcessamento>();
        private static Dictionary<string, StringBuilder> _inconsistencias = new Dictionary<string, StringBuilder>();

        /// <summary>
        /// Created on first access and kept for the process; it is a different object from the one
        /// the remoting runtime creates for the published singleton.
        /// </summary>
        private static ProcessadorRemoto _instancia;
        private static HttpServerChannel _canal;
        public static ProcessadorRemoto Instancia
        {
            get
            {
                if (_instancia == null)
                {
                    _instancia = new ProcessadorRemoto();
                }

                return _instancia;
            }
        }

        public ProcessadorRemoto()
        {

        }

        #region Enfileirador

        public string IncluirPacoteParaProcessamentoRemoto(PacoteParaProcessamento pacote)
        {
            lock (_pacotesEmProcessamento)
            {
                // Guid.ToString() gives the hyphenated form without braces, so only the hyphens
                // are actually removed, leaving 32 hex characters, for example
                // "3f2504e0-4f89-11d3-9a0c-0305e82c3301" becomes
                // "3f2504e04f8911d39a0c0305e82c3301".
                var guid = Guid.NewGuid().ToString().Replace("{", string.Empty).Replace("}", string.Empty).Replace("-", string.Empty);
                // Dictionary.Add throws on a duplicate key; a freshly generated GUID makes that
                // practically impossible.
                _pacotesEmProcessamento.Add(guid, pacote);

                return guid;
            }
        }

        /// <summary>
        /// Returns the serialized schema of the package, or null when the identifier is unknown or
        /// already removed.
        /// </summary>
        public string ObterPacoteRemoto(string identificador)
        {
            if(_pacotesEmProcessamento.Keys.Contains(identificador))
                return Serializador.Serializar(_pacotesEmProcessamento[identificador].Esquema);

            return null;
        }

        /// <summary>
        /// Only the first report for an identifier is stored; later calls with the same identifier
        /// are ignored.
        /// </summary>
        public void FinalizarProcessamento(string identificador, StringBuilder inconsistencias)
        {
            if (!_inconsistencias.Keys.Contains(identificador))
            {
                lock (_inconsistencias)
                {
                    _inconsistencias.Add(identificador, inconsistencias);
                }
            }
        }

        /// <summary>
        /// An unknown identifier yields an empty builder, so callers see the same result for "not
        /// reported yet" and "no inconsistencies".
        /// </summary>
        public StringBuilder ObterInconsistencias(string identificador)
        {
            if (_inconsistencias.Keys.Contains(identificador))
            {
                return _inconsistencias[identificador];
            }

            return new StringBuilder(); 
        }

        /// <summary>
        /// Clears the identifier from both tables; a missing key in either table is simply skipped.
        /// </summary>
        public void RemoverPacoteProcessado(string identificador)
        {
            if (_inconsistencias.Keys.Contains(identificador))
            {
                lock(_inconsistencias)
                {
                    _inconsistencias.Remove(identificador);
                }
            }
            
            if (_pacotesEmProcessamento.Keys.Contains(identificador))
            {
                lock (_pacotesEmProcessamento)
                {
                    _pacotesEmProcessamento.Remove(identificador);
                }
            }
        }

        public static void IniciarEnfileirador()
        {
            var provedorServidor = new System.Runtime.Remoting.Channels.SoapServerFormatterSinkProvider();
            // The SOAP formatter is set to the Low deserialization level, which limits the types
            // it will accept from remote calls.
            provedorServidor.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;

            var propriedadesCanal = new Hashtable();
            propriedadesCanal["name"] = "ProcessamentoRemoto";
            // This port must match the one hard-coded in the client URL in ObterProcessadorRemoto.
            propriedadesCanal["port"] = 9250;
            propriedadesCanal["bindTo"] = IPAddress.Loopback.ToString();

            _canal = new HttpServerChannel(propriedadesCanal, provedorServidor);
            // ChannelServices rejects a second registration under the same channel name, so this
            // method is meant to run once per process.
            ChannelServices.RegisterChannel(_canal, false);

            WellKnownServiceTypeEntry remoteObjectEntry = new WellKnownServiceTypeEntry(typeof (ProcessadorRemoto), "ProcessadorRemoto", WellKnownObjectMode.Singleton);
            RemotingConfiguration.RegisterWellKnownServiceType(remoteObjectEntry);
        }

        public static ProcessadorRemoto ObterProcessadorRemoto()
        {
            var clientChannel = new HttpClientChannel();
            // The client channel is registered only if none with that name exists yet, so repeated
            // calls do not fail on registration.
            if (ChannelServices.GetChannel(clientChannel.ChannelName) == null)
                ChannelServices.RegisterChannel(clientChannel, false);

            // Activator.GetObject builds a proxy without contacting the server; calls on it reach
            // the singleton only once IniciarEnfileirador has run in the hosting process.
            return (ProcessadorRemoto)Activator.GetObject(typeof (ProcessadorRemoto),
                        string.Format("http://{0}:9250/ProcessadorRemoto", IPAddress.Loopback.ToString()));
        }

        #endregion
    }
}
