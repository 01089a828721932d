using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ZalteVex.GerenciadorDownload;
using ZalteVex.Persistencia;

namespace ZalteVex.Tests.GerenciadorDownload
{
    /// <summary>
    /// frmPrincipal shown as the program shows it, worked through its own controls and handlers.
    /// Every message box is read and closed with OK, as a user would.
    /// </summary>
    internal sealed class TelaDeDownload : IDisposable
    {
        private const BindingFlags Privado = BindingFlags.NonPublic | BindingFlags.Instance;
        // Creating a window installs the WinForms context on the test thread; later tests get theirs back.
        private readonly SynchronizationContext _contextoOriginal = SynchronizationContext.Current;
        private readonly frmPrincipal _tela = new frmPrincipal();
        private readonly System.Windows.Forms.Timer _leitorDeMensagens = new System.Windows.Forms.Timer { Interval = 100 };

        public readonly List<string> Mensagens = new List<string>();

        public TelaDeDownload()
        {
            _leitorDeMensagens.Tick += (s, e) => FecharMensagens();
            _leitorDeMensagens.Start();
            _tela.Show();
            Application.DoEvents();
        }

        public T Controle<T>(string nome)
        {
            return (T)typeof(frmPrincipal).GetField(nome, Privado).GetValue(_tela);
        }

        public void Clicar(string botao)
        {
            Controle<Button>(botao).PerformClick();
            Application.DoEvents();
        }

        /// <summary>Clicks the tree node found by its path of names.</summary>
        public void ClicarNo(params string[] caminho)
        {
            var nos = Controle<TreeView>("trvDiretorios").Nodes;
            TreeNode no = null;
            foreach (var nome in caminho)
            {
                no = nos.Cast<TreeNode>().Single(n => n.Text == nome);
                nos = no.Nodes;
            }
            typeof(frmPrincipal).GetMethod("trvDiretorios_NodeMouseClick", Privado)
                .Invoke(_tela, new object[] { null, new TreeNodeMouseClickEventArgs(no, MouseButtons.Left, 1, 0, 0) });
        }

        public string[] Itens(string lista)
        {
            return Controle<ListBox>(lista).Items.Cast<object>().Select(i => i is LinkHREF ? ((LinkHREF)i).Nome : i.ToString()).ToArray();
        }

        /// <summary>Selects the item shown as texto; null clears the selection.</summary>
        public void Selecionar(string lista, string texto)
        {
            Controle<ListBox>(lista).SelectedIndex = texto == null ? -1 : Array.IndexOf(Itens(lista), texto);
        }

        private void FecharMensagens()
        {
            foreach (var janela in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
            {
                Mensagens.Add((string)janela.GetType().GetField("msgbox_text", Privado).GetValue(janela));
                janela.Close();
            }
        }

        public void Dispose()
        {
            _leitorDeMensagens.Dispose();
            _tela.Close();
            Application.DoEvents();
            // The connection the window opened in DefinirPersistencia.
            PersistenciaDefinida.Persistencia.Dispose();
            SynchronizationContext.SetSynchronizationContext(_contextoOriginal);
        }
    }
}
