using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Text;
namespace ZalteVex.Definicoes.Controlador
{
    /// <summary>
    /// Singleton trace listener that shows Debug output in its own window on a dedicated STA
    /// thread; writers on any thread only queue text, and the window thread alone touches the
    /// controls.
    /// </summary>
    internal class AcompanhamentoTrace : TraceListener
    {
        /// <summary>
        /// Set from another thread and polled by the timer on the window thread, which then closes
        /// the form from its own thread.
        /// </summary>
        private Boolean _finalizacaoSolicitada;
        private CheckBox traceAtivado;
        private Form formulario;
        private RichTextBox editor;
        /// <summary>
        /// Queue of pending messages shared between writer threads and the timer; every access is
        /// under lock on this list.
        /// </summary>
        private List<String> _conteudo = new List<string>();

        /// <summary>
        /// Construtor da classe de controle do trace da aplicacao. Realiza a inicializacao da thread de monitoramento que exibira o formulario de log de texto.
        /// </summary>
        private AcompanhamentoTrace()
        {
            //Adiciona o monitor para captar os textos que forem executados pelo Debug.Write ou Debug.WriteLine
            Debug.Listeners.Add(this);

            // The form needs its own message loop, so it runs on a new thread; STA is required for
            // Windows Forms controls and dialogs such as SaveFileDialog.
            Thread t = new Thread(Monitoramento);
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            
        }

        #region Funcoes de Controle do formulario exibido

        /// <summary>
        /// Função que monitora e exibe os dados do trace em um formulário.
        /// </summary>
        private void Monitoramento()
        {
            //Timer responsável por realizar a exibição dos textos que foram tracados recebidos pelo Debug.Write\Debug.WriteLine
            System.Windows.Forms.Timer monitora = new System.Windows.Forms.Timer();
            // A Windows Forms timer ticks on the thread that created it, here the window thread,
            // so the tick handler may update the editor directly.
            monitora.Interval = 5;
            monitora.Tick += monitora_Tick;

            //Inicial o formulário de trace
            using (formulario = new Form())
            {
                formulario.StartPosition = FormStartPosition.Manual;
                formulario.Location = new Point(0, 0);
                formulario.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                // Fixed 550 pixels wide and as tall as the primary screen's working area, anchored
                // at the top-left corner.
                formulario.Size = new Size(550, Screen.PrimaryScreen.WorkingArea.Height);
                editor = new RichTextBox();
                editor.WordWrap = true;
                editor.Multiline = true;
                editor.Dock = DockStyle.Fill;
                editor.ReadOnly = true;
                editor.BorderStyle = BorderStyle.None;
                editor.BackColor = Color.Black;
                editor.ForeColor = Color.White;
                DefinirTextoInicialDoEditor();
                editor.Font = new Font("Courier New", 10);
                formulario.Controls.Add(editor);

                //inicializa os campos de opção dentro do formulario
                Panel panel = new Panel();
                panel.BorderStyle = BorderStyle.None;
                panel.Dock = DockStyle.Bottom;
                panel.Height = 30;

                formulario.Controls.Add(panel);

                CheckBox sempreAcima = new CheckBox();
                sempreAcima.Text = "Sempre visivel";
                sempreAcima.Dock = DockStyle.Left;
                sempreAcima.Checked = false;
                sempreAcima.CheckedChanged += sempreAcima_CheckedChanged;
                panel.Controls.Add(sempreAcima);

                var salvar = new Button();
                salvar.Text = "Salvar";
                salvar.Dock = DockStyle.Right;
                salvar.Click += botaoSalvar_Click;
                panel.Controls.Add(salvar);

                var limpar = new Button();
                limpar.Text = "Limpar Trace";
                limpar.Dock = DockStyle.Right;
                limpar.Click += botaoLimpar_Click;
                panel.Controls.Add(limpar);

                traceAtivado = new CheckBox();
                traceAtivado.Text = "Trace ativo";
                traceAtivado.Dock = DockStyle.Fill;
                traceAtivado.Checked = true;
                // With Fill docking this box takes the panel space left over by the Left and Right
                // docked controls.
                traceAtivado.BringToFront();
                panel.Controls.Add(traceAtivado);

                monitora.Enabled = true;
                // Blocks until the form closes; the lines after it are the teardown on the window
                // thread.
                System.Windows.Forms.Application.Run(formulario);
            }
            monitora.Enabled = false;

            // Removed only after the window is gone, so Debug output stops queuing into a list
            // nobody drains.
            Debug.Listeners.Remove(this);

            // Clearing the singleton lets a later AtivarAcompanhamento open a new window.
            lock (Instancia)
            {
                Instancia = null;
            }
        }

        private void DefinirTextoInicialDoEditor()
        {
            StringBuilder str = new StringBuilder();
            str.AppendLine();
            str.AppendLine(Environment.OSVersion.ToString());
            str.AppendLine();
            str.AppendLine("Trace ativado");
            str.AppendLine();
            editor.Text = str.ToString();
            // Moves the caret to the end so the following appended text stays in view.
            PosicionarCursor();
        }

        /// <summary>
        /// Search dialog: a fixed-size modal form; Find only runs when the user confirms with
        /// Pesquisar (OK).
        /// </summary>
        private void botaoPesquisar_Click(object sender, EventArgs e)
        {
            using (var form = new Form())
            {
                form.Height = 100;
                form.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                form.StartPosition = FormStartPosition.CenterParent;


                Label label = new Label();
                label.Text = "Digite um texto para pesquisar:";
                label.Dock = DockStyle.Top;
                form.Controls.Add(label);
                TextBox texto = new TextBox();
                texto.Top = label.Top + label.Height + 3;
                texto.Left = 3;
                texto.Width = form.Width - 6;
                form.Controls.Add(texto);

                Button pesquisar = new Button();
                pesquisar.Text = "Pesquisar";
                pesquisar.Top = texto.Top + texto.Height + 3;
                pesquisar.Left = texto.Left;
                pesquisar.DialogResult = DialogResult.OK;
                form.Controls.Add(pesquisar);

                Button cancelar = new Button();
                cancelar.Text = "Cancelar";
                cancelar.Top = pesquisar.Top;
                cancelar.Left = pesquisar.Left + pesquisar.Width + 3;
                cancelar.DialogResult = DialogResult.Cancel;
                form.Controls.Add(cancelar);

                form.ClientSize = new Size(form.Width, pesquisar.Top + pesquisar.Height + 3);

                if (form.ShowDialog() == DialogResult.OK)
                {
                    editor.Find(texto.Text);
                }
            }
        }

        private void sempreAcima_CheckedChanged(object sender, EventArgs e)
        {
            var opcao = (CheckBox)sender;
            formulario.TopMost = opcao.Checked;
            formulario.Dock = DockStyle.Left;
        }

        private void botaoLimpar_Click(object sender, EventArgs e)
        {
            // Taken so a clear does not run at the same moment as a tick that is appending queued
            // text.
            lock(_conteudo)
                DefinirTextoInicialDoEditor();
        }

        private void botaoSalvar_Click(object sender, EventArgs e)
        {
            using(var save = new SaveFileDialog())
            {
                save.DefaultExt = ".log";
                save.Filter = ".log|*.log";
                if(save.ShowDialog() == DialogResult.OK)
                {
                    // The existing file is deleted before writing; the save dialog has already
                    // asked about overwriting.
                    if (System.IO.File.Exists(save.FileName))
                        System.IO.File.Delete(save.FileName);
                    lock (_conteudo)
                        System.IO.File.WriteAllLines(save.FileName, editor.Lines);
                }
            }
        }

        void monitora_Tick(object sender, EventArgs e)
        {
            // Once Finalizar is called, the next tick closes the form instead of appending, so
            // closing happens on the window thread.
            if (!_finalizacaoSolicitada)
            {
                //Processa as mensagens acumuladas que foram passadas para a classe pelos comandos Debug.Write. Para isso utilizamos a variavel que armazena o conteudo dentro do lock para que seja seguro que não estamos lendo o conteúdo da variavel e esteja sendo atualizado por outra thread ao msmo tempo que fazemos uma leitura realizando uma cópia do conteudo. Logo após exibimos este conteudo e fechamos o lock para que outras threads possa inserir suas mensagens.
                lock (_conteudo)
                {
                    try
                    {
                        // With the Trace ativo box unchecked, queued messages are still thrown
                        // away by the finally block rather than kept for later.
                        if (traceAtivado.Checked && _conteudo.Count > 0)
                        {
                            foreach (var item in _conteudo)
                                editor.AppendText(item);
                            PosicionarCursor();
                        }
                    }
                    finally
                    {
                        // Always emptied, even if appending throws, so one bad message cannot be
                        // shown again on every tick.
                        _conteudo.Clear();
                    }
                }
            }
            else
            {
                formulario.Close();
            }

        }

        private void PosicionarCursor()
        {
            editor.Focus();
            editor.SelectionStart = editor.Text.Length;
            editor.SelectionLength = 0;
        }
        #endregion


        /// <summary>
        /// Método chamado pelo Debug.Write que envia a mensagem sem caracter de retorno de linha.
        /// </summary>
        /// <param name="message">Mensagem que será escrita no trace</param>
        public override void Write(string message)
        {
            lock (_conteudo)
            {
                _conteudo.Add(message);
            }
        }

        /// <summary>
        /// Método chamado pelo Debug.Write que envia a mensagem com caracter de retorno de linha.
        /// </summary>
        /// <param name="message">Mensagem que será escrita no trace</param>
        /// <remarks>É incluido no início a hora\minutos\segundos\milissegundos e no fim o caracter indicador de retorno de linha.</remarks>
        public override void WriteLine(string message)
        {
            lock (_conteudo)
            {
                // Each line becomes a dashed separator, a timestamp such as 14:03:07:125, then the
                // message, each followed by a newline.
                _conteudo.Add(String.Format("-----------------------------------------------------------{2}{0}{2}{1}{2}", DateTime.Now.ToString("HH:mm:ss:fff"), message, Environment.NewLine));
            }
        }

        /// <summary>
        /// Propriedade que indentifica a instancia singleton do objeto que captura o trace
        /// </summary>
        public static AcompanhamentoTrace Instancia { get; private set; }

        /// <summary>
        /// Método que inicializa o objeto da captura do trace caso não esteja criado.
        /// </summary>
        public static void AtivarAcompanhamento()
        {
            // Not synchronized; two threads calling at the same time could each create a window.
            if (Instancia == null)
                Instancia = new AcompanhamentoTrace();
        }

        /// <summary>
        /// Only raises the flag; the window closes on the next timer tick.
        /// </summary>
        public void Finalizar()
        {
            _finalizacaoSolicitada = true;
        }
    }
}
