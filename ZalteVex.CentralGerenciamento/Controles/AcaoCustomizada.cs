/*
 * Holds a user-defined external command with its display name, argument template and a wait flag.
 * It converts to and from a pipe-separated string and launches the command for a given IP address.
 */
using System.Diagnostics;
using System.Windows.Forms;
using ZalteVex.CentralGerenciamento.Controles;
using System;

namespace ZalteVex.CentralGerenciamento.Controles
{
    public class AcaoCustomizada
    {
        /// <summary>
        /// Expects at least four '|'-separated fields in the order ToString writes them, e.g.
        /// "Ping|ping.exe|-t {ip}|1" gives a waiting action. Fewer fields throw
        /// IndexOutOfRangeException, and the fourth field must parse as an integer, where any
        /// nonzero value means true.
        /// </summary>
        public static AcaoCustomizada DeString(string valor)
        {

            string[] definicoes = valor.Split('|');
            return new AcaoCustomizada(definicoes[0], definicoes[1], definicoes[2], Convert.ToBoolean(Convert.ToInt32(definicoes[3])));
        }

        public AcaoCustomizada()
        {

        }

        public AcaoCustomizada(string apelido, string comando, string argumento, bool aguardarFinalizacao)
        {
            Apelido = apelido;
            Comando = comando;
            Argumento = argumento;
            AguardarFinalizacao = aguardarFinalizacao;
        }
        public string Apelido { get; set; }
        public string Comando { get; set; }
        public string Argumento { get; set; }
        public bool AguardarFinalizacao { get; set; }

        public void Executar(string ip)
        {
            try
            {
                // The argument is lowercased before "{ip}" is replaced, so "{IP}" also matches,
                // and the whole argument is passed in lowercase. Waiting blocks the calling thread
                // until the process exits.
                Process processo = Process.Start(new ProcessStartInfo(Comando, Argumento.ToLower().Replace("{ip}", ip)));
                if (AguardarFinalizacao)
                {
                    processo.WaitForExit();
                }
            }
            catch(Exception erro)
            {
                // Launch failures are shown to the user instead of being thrown to the caller.
                MessageBox.Show("Não foi possível executar o comando "+Comando + " " + Argumento + ".\nMotivo\n\n" + erro.Message);
            }
        }

        public override string ToString()
        {
            // The flag is written as 1 or 0 so that DeString can read it back with
            // Convert.ToInt32.
            return string.Format("{0}|{1}|{2}|{3}",
                Apelido,
                Comando,
                Argumento,
                AguardarFinalizacao ? 1 : 0);
        }
    }
}
