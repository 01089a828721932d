namespace ZalteVex.ServidorCarga
{
    partial class frmExibicaoProcessamento
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtAndamento = new System.Windows.Forms.TextBox();
            this.pgbAndamento = new System.Windows.Forms.ProgressBar();
            this.btnFechar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtAndamento
            // 
            this.txtAndamento.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtAndamento.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.txtAndamento.Location = new System.Drawing.Point(12, 12);
            this.txtAndamento.Multiline = true;
            this.txtAndamento.Name = "txtAndamento";
            this.txtAndamento.ReadOnly = true;
            this.txtAndamento.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtAndamento.Size = new System.Drawing.Size(660, 380);
            this.txtAndamento.TabIndex = 0;
            this.txtAndamento.WordWrap = false;
            // 
            // pgbAndamento
            // 
            this.pgbAndamento.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pgbAndamento.Location = new System.Drawing.Point(12, 401);
            this.pgbAndamento.Name = "pgbAndamento";
            this.pgbAndamento.Size = new System.Drawing.Size(579, 23);
            this.pgbAndamento.TabIndex = 1;
            // 
            // btnFechar
            // 
            this.btnFechar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFechar.Enabled = false;
            this.btnFechar.Location = new System.Drawing.Point(597, 401);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new System.Drawing.Size(75, 23);
            this.btnFechar.TabIndex = 2;
            this.btnFechar.Text = "Fechar";
            this.btnFechar.UseVisualStyleBackColor = true;
            this.btnFechar.Click += new System.EventHandler(this.btnFechar_Click);
            // 
            // frmExibicaoProcessamento
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 436);
            this.ControlBox = false;
            this.Controls.Add(this.btnFechar);
            this.Controls.Add(this.pgbAndamento);
            this.Controls.Add(this.txtAndamento);
            this.Name = "frmExibicaoProcessamento";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Processamento";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmExibicaoProcessamento_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtAndamento;
        private System.Windows.Forms.ProgressBar pgbAndamento;
        private System.Windows.Forms.Button btnFechar;
    }
}
