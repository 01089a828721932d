using System;
using System.IO;
using System.Windows.Forms;

namespace ZalteVex.Utilidades
{
    /// <summary>
    /// Start of the WinForms programs.
    /// </summary>
    public static class Aplicacao
    {
        /// <summary>
        /// Runs the form unless another process already runs under the same mutex name; then it
        /// returns at once. Named mutexes are not shared between processes under Mono, so the name
        /// locks a file in the temp folder, released when the process ends.
        /// </summary>
        public static void IniciarComMutex(Type form, string mutex)
        {
            using (var trava = new FileStream(Path.Combine(Path.GetTempPath(), mutex + ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                try
                {
                    trava.Lock(0, 1);
                }
                catch (IOException)
                {
                    return;
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run((Form)Activator.CreateInstance(form));
            }
        }
    }
}
