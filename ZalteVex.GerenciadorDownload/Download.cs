/*
 * Windows Forms dialog that downloads one file to a local path and shows its progress. On Load it
 * shows the target file name and an optional note, then calls DownloadFile with
 * LinkParaDownload.LinkDownload and ArquivoDestino, which starts a WebClient async download from a
 * new thread. Progress and completion events post their UI work to the form's thread with
 * BeginInvoke. Completion closes the form with DialogResult OK on success; on error it deletes the
 * target file and shows a warning first. LinkParaDownload and ArquivoDestino must be set before
 * the form is shown.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace ZalteVex.GerenciadorDownload
{
    public class Download : Form
    {

        /// <summary>
        /// Shared by the worker thread, both event handlers, Load and FormClosing; each
        /// DownloadFile call replaces it.
        /// </summary>
        private WebClient webClient;
        private Thread thread;
        private IContainer components;
        private ProgressBar progressBar;
        private Label labelfilename;
        private Label lblObservacao;

        public Download()
        {
            InitializeComponent();
        }

        public LinkHREF LinkParaDownload { get; set; }
        public String ArquivoDestino { get; set; } 
        public String Observacao { get; set; }

        public void DownloadFile(string urlAddress, string location)
        {
            Application.DoEvents();
            try
            {
                thread = new Thread(() =>
                {
                    using (webClient = new WebClient())
                    {
                        webClient.DownloadFileCompleted += Completed;
                        webClient.DownloadProgressChanged += ProgressChanged;

                        Uri uri = !urlAddress.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !urlAddress.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ? new Uri("http://" + urlAddress) : new Uri(urlAddress);

                        webClient.DownloadFileAsync(uri, location);
                    }
                });
                thread.Start();
            }
            catch (Exception)
            {
                webClient.Dispose();
            }
        }

        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                // BeginInvoke queues the update onto the thread that owns the form, so the
                // progress bar is only touched there.
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    // ProgressPercentage runs 0 to 100, which fits the bar's default range;
                    // InitializeComponent does not change Minimum or Maximum.
                    progressBar.Value = e.ProgressPercentage;
                }));
            }
            catch (Exception)
            {
                //Necessario se nao ocorre erro no download quando o windows fecha
            }
        }

        private void Completed(object sender, AsyncCompletedEventArgs  e)
        {
            try
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    // Error is checked before Cancelled, so a failed download always takes the
                    // delete-and-warn path.
                    if (e.Error != null)
                    {
                        // A failed download can leave an empty file behind; it must not be unpacked or staged.
                        File.Delete(ArquivoDestino);
                        // The server or IO error text goes on its own line below the fixed
                        // message.
                        MessageBox.Show(String.Format("Não foi possivel realizar o download. {0} {1}", Environment.NewLine, e.Error.Message), "Atenção!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        this.Close();
                    }

                    else if (e.Cancelled)
                    {
                        // DialogResult is left unset here, so a cancelled download is reported to
                        // the caller the same as an error.
                        this.Close();
                    }

                    else
                    {
                        // Only a finished download answers OK to ShowDialog; an error or a cancel closes with Cancel.
                        this.DialogResult = DialogResult.OK;
                        this.Close();
                    }
                }));
            }
            catch (Exception ex)
            {
                //Necessario se nao ocorre erro no download quando o windows fecha
            }
            finally
            {
                webClient.Dispose();
            }
        }

        private void Download_Load(object sender, EventArgs e)
        {
            try
            {
                // Only the last path segment is shown: "C:\dados\pacote.zip" displays as
                // "pacote.zip".
                labelfilename.Text = String.Format("Realizando download do arquivo : {0}. ", Path.GetFileName(ArquivoDestino));

                // The note label is hidden by default and appears only for a non-empty Observacao.
                if (!String.IsNullOrEmpty(Observacao))
                {
                    lblObservacao.Text = Observacao;
                    lblObservacao.Visible = true;
                }

                // A null LinkParaDownload throws here and lands in the catch below, so no download
                // starts.
                DownloadFile(LinkParaDownload.LinkDownload, ArquivoDestino);
            }
            catch (Exception ex)
            {
                if (webClient != null)
                {
                    webClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Disposes the client whichever path closes the form, including the Completed handler's
        /// Close calls.
        /// </summary>
        private void Download_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (webClient != null)
            {
                webClient.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ControlBox is off, so the title bar has no close button; the form is closed from the
        /// Completed handler.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Download));
            this.progressBar = new ProgressBar();
            this.labelfilename = new Label();
            this.lblObservacao = new Label();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(9, 50);
            this.progressBar.Margin = new Padding(2, 2, 2, 2);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(534, 50);
            this.progressBar.TabIndex = 0;
            // 
            // labelfilename
            // 
            this.labelfilename.AutoSize = true;
            this.labelfilename.Font = new System.Drawing.Font("Roboto", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelfilename.Location = new System.Drawing.Point(9, 9);
            this.labelfilename.Margin = new Padding(2, 0, 2, 0);
            this.labelfilename.Name = "labelfilename";
            this.labelfilename.Size = new System.Drawing.Size(53, 14);
            this.labelfilename.TabIndex = 4;
            this.labelfilename.Text = "filename";
            // 
            // lblObservacao
            // 
            this.lblObservacao.AutoSize = true;
            this.lblObservacao.Location = new System.Drawing.Point(9, 30);
            this.lblObservacao.Margin = new Padding(2, 0, 2, 0);
            this.lblObservacao.Name = "lblObservacao";
            this.lblObservacao.Size = new System.Drawing.Size(56, 13);
            this.lblObservacao.TabIndex = 5;
            this.lblObservacao.Text = "Aguarde...";
            this.lblObservacao.Visible = false;
            // 
            // Download
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(552, 115);
            this.ControlBox = false;
            this.Controls.Add(this.lblObservacao);
            this.Controls.Add(this.labelfilename);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(2, 2, 2, 2);
            this.Name = "Download";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Download";
            this.FormClosing += new FormClosingEventHandler(this.Download_FormClosing);
            this.Load += new EventHandler(this.Download_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
