/*
 * Describes a named module that maps command names to thread entry points and descriptions, links
 * to a parent module and child modules, and can be finalized.
 */
using System.Collections.Generic;
using System.Threading;

namespace ZalteVex.Definicoes.Controlador
{
    public interface IModulo
    {
        Dictionary<string, ThreadStart> Comandos { get; }
        Dictionary<string, string> DescricaoComando { get; }
        Dictionary<string, ParameterizedThreadStart> ComandoParametrizado { get; }
        IModulo ModuloPai { get; set; }
        IModulo[] Modulos { get; }
        string Nome { get; }
        string Descricao { get; }
        void Finalizar();
    }
}
