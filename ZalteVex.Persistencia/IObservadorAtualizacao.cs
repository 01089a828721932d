namespace ZalteVex.Persistencia
{
    /// <summary>
    /// Receives the progress of ValidarObjetoNoBanco.
    /// </summary>
    public interface IObservadorAtualizacao
    {
        void Registrar(string texto);

        void RegistrarPercentualAndamento(int parcial, int total);
    }
}
