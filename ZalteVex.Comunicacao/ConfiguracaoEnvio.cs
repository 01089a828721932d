/*
 * Holds send settings: a fragment size that defaults to 100 × 1024 = 102400 bytes and a directory
 * that defaults to the system temp path.
 */
using System.IO;

namespace ZalteVex.Comunicacao
{
    public class ConfiguracaoEnvio
    {
        public ConfiguracaoEnvio()
        {
            this.TamanhoDoPacote = 100 * 1024;
            this.DiretorioTemporario = Path.GetTempPath();
        }

        public int TamanhoDoPacote { get; set; }
        
        public string DiretorioTemporario { get; set; }

        private static ConfiguracaoEnvio _configuracaoPadrao;

        /// <summary>
        /// Created lazily on first read and then shared by every caller.
        /// </summary>
        public static ConfiguracaoEnvio ConfiguracaoPadrao 
        {
            get 
            { 
                if (_configuracaoPadrao == null)
                {
                    _configuracaoPadrao = new ConfiguracaoEnvio();
                }

                return ConfiguracaoEnvio._configuracaoPadrao; 
            }
        }
    }
}
