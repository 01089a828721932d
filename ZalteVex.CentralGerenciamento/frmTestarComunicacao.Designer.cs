namespace ZalteVex.CentralGerenciamento
{
    partial class frmTestarComunicacao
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTestarComunicacao));
            this.ckbConectando = new System.Windows.Forms.CheckBox();
            this.ckbEnviandoMensagem = new System.Windows.Forms.CheckBox();
            this.ckbAguardandoResposta = new System.Windows.Forms.CheckBox();
            this.ckbTesteFinalizado = new System.Windows.Forms.CheckBox();
            this.btnFechar = new System.Windows.Forms.Button();
            this.btnDetalhes = new System.Windows.Forms.Button();
            this.ckbEnvioArquivo = new System.Windows.Forms.CheckBox();
            this.ckbTestarConexao = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ckbConectando
            // 
            this.ckbConectando.AutoSize = true;
            this.ckbConectando.Checked = true;
            this.ckbConectando.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.ckbConectando.Enabled = false;
            this.ckbConectando.Location = new System.Drawing.Point(15, 19);
            this.ckbConectando.Name = "ckbConectando";
            this.ckbConectando.Size = new System.Drawing.Size(127, 17);
            this.ckbConectando.TabIndex = 0;
            this.ckbConectando.Text = "Conectando no caixa";
            this.ckbConectando.UseVisualStyleBackColor = true;
            // 
            // ckbEnviandoMensagem
            // 
            this.ckbEnviandoMensagem.AutoSize = true;
            this.ckbEnviandoMensagem.Checked = true;
            this.ckbEnviandoMensagem.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.ckbEnviandoMensagem.Enabled = false;
            this.ckbEnviandoMensagem.Location = new System.Drawing.Point(15, 42);
            this.ckbEnviandoMensagem.Name = "ckbEnviandoMensagem";
            this.ckbEnviandoMensagem.Size = new System.Drawing.Size(195, 17);
            this.ckbEnviandoMensagem.TabIndex = 1;
            this.ckbEnviandoMensagem.Text = "Enviando mensagem de verificação";
            this.ckbEnviandoMensagem.UseVisualStyleBackColor = true;
            // 
            // ckbAguardandoResposta
            // 
            this.ckbAguardandoResposta.AutoSize = true;
            this.ckbAguardandoResposta.Checked = true;
            this.ckbAguardandoResposta.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.ckbAguardandoResposta.Enabled = false;
            this.ckbAguardandoResposta.Location = new System.Drawing.Point(15, 65);
            this.ckbAguardandoResposta.Name = "ckbAguardandoResposta";
            this.ckbAguardandoResposta.Size = new System.Drawing.Size(127, 17);
            this.ckbAguardandoResposta.TabIndex = 2;
            this.ckbAguardandoResposta.Text = "Aguardando resposta";
            this.ckbAguardandoResposta.UseVisualStyleBackColor = true;
            // 
            // ckbTesteFinalizado
            // 
            this.ckbTesteFinalizado.AutoSize = true;
            this.ckbTesteFinalizado.Checked = true;
            this.ckbTesteFinalizado.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.ckbTesteFinalizado.Enabled = false;
            this.ckbTesteFinalizado.Location = new System.Drawing.Point(15, 134);
            this.ckbTesteFinalizado.Name = "ckbTesteFinalizado";
            this.ckbTesteFinalizado.Size = new System.Drawing.Size(165, 17);
            this.ckbTesteFinalizado.TabIndex = 3;
            this.ckbTesteFinalizado.Text = "Teste finalizado com sucesso";
            this.ckbTesteFinalizado.UseVisualStyleBackColor = true;
            // 
            // btnFechar
            // 
            this.btnFechar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFechar.Enabled = false;
            this.btnFechar.Location = new System.Drawing.Point(305, 186);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new System.Drawing.Size(75, 23);
            this.btnFechar.TabIndex = 4;
            this.btnFechar.Text = "Fechar";
            this.btnFechar.UseVisualStyleBackColor = true;
            this.btnFechar.Click += new System.EventHandler(this.button1_Click);
            // 
            // btnDetalhes
            // 
            this.btnDetalhes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDetalhes.Location = new System.Drawing.Point(12, 186);
            this.btnDetalhes.Name = "btnDetalhes";
            this.btnDetalhes.Size = new System.Drawing.Size(75, 23);
            this.btnDetalhes.TabIndex = 5;
            this.btnDetalhes.Text = "Detalhes";
            this.btnDetalhes.UseVisualStyleBackColor = true;
            this.btnDetalhes.Visible = false;
            this.btnDetalhes.Click += new System.EventHandler(this.btnDetalhes_Click);
            // 
            // ckbEnvioArquivo
            // 
            this.ckbEnvioArquivo.AutoSize = true;
            this.ckbEnvioArquivo.Checked = true;
            this.ckbEnvioArquivo.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.ckbEnvioArquivo.Enabled = false;
            this.ckbEnvioArquivo.Location = new System.Drawing.Point(15, 88);
            this.ckbEnvioArquivo.Name = "ckbEnvioArquivo";
            this.ckbEnvioArquivo.Size = new System.Drawing.Size(161, 17);
            this.ckbEnvioArquivo.TabIndex = 6;
            this.ckbEnvioArquivo.Text = "Verificando envio de arquivo";
            this.ckbEnvioArquivo.UseVisualStyleBackColor = true;
            // 
            // ckbTestarConexao
            // 
            this.ckbTestarConexao.AutoSize = true;
            this.ckbTestarConexao.Checked = true;
            this.ckbTestarConexao.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.ckbTestarConexao.Enabled = false;
            this.ckbTestarConexao.Location = new System.Drawing.Point(15, 111);
            this.ckbTestarConexao.Name = "ckbTestarConexao";
            this.ckbTestarConexao.Size = new System.Drawing.Size(218, 17);
            this.ckbTestarConexao.TabIndex = 7;
            this.ckbTestarConexao.Text = "Testando conexão com banco de dados";
            this.ckbTestarConexao.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.ckbConectando);
            this.groupBox1.Controls.Add(this.ckbTestarConexao);
            this.groupBox1.Controls.Add(this.ckbEnviandoMensagem);
            this.groupBox1.Controls.Add(this.ckbEnvioArquivo);
            this.groupBox1.Controls.Add(this.ckbAguardandoResposta);
            this.groupBox1.Controls.Add(this.ckbTesteFinalizado);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(369, 162);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            // 
            // frmTestarComunicacao
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(392, 221);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnDetalhes);
            this.Controls.Add(this.btnFechar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmTestarComunicacao";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Testar Comunicação";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.CheckBox ckbConectando;
        private System.Windows.Forms.CheckBox ckbEnviandoMensagem;
        private System.Windows.Forms.CheckBox ckbAguardandoResposta;
        private System.Windows.Forms.CheckBox ckbTesteFinalizado;
        private System.Windows.Forms.Button btnFechar;
        private System.Windows.Forms.Button btnDetalhes;
        private System.Windows.Forms.CheckBox ckbEnvioArquivo;
        private System.Windows.Forms.CheckBox ckbTestarConexao;
        private System.Windows.Forms.GroupBox groupBox1;
    }
}
