using System;

namespace ZalteVex.CentralGerenciamento.Controles.Editor
{
    /// <summary>
    /// An object the property editor can show: only the properties listed in PropriedadesPublicas
    /// appear, under their categories, and the list may change while it is edited.
    /// </summary>
    public interface IClasseParaEdicao
    {
        ListaDePropriedades PropriedadesPublicas { get; }

        event EventHandler ListaDePropriedadesModificada;
    }
}
