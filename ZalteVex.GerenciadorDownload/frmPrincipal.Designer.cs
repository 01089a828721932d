namespace ZalteVex.GerenciadorDownload
{
    partial class frmPrincipal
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPrincipal));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.lstFiliais = new System.Windows.Forms.ListBox();
            this.btnRemTodos = new System.Windows.Forms.Button();
            this.btnSelTodos = new System.Windows.Forms.Button();
            this.btnRemUm = new System.Windows.Forms.Button();
            this.btnSelUm = new System.Windows.Forms.Button();
            this.lstFiliaisSelecionadas = new System.Windows.Forms.ListBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.label2 = new System.Windows.Forms.Label();
            this.lstArquivosDownload = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.trvDiretorios = new System.Windows.Forms.TreeView();
            this.btnInstalacao = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnTodos = new System.Windows.Forms.Button();
            this.txtCaminhoArquivoZIP = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.btnSelectArquivo = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.btnGerarAtualizacaoArquivo = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "folder-folder.png");
            // 
            // lstFiliais
            // 
            this.lstFiliais.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lstFiliais.FormattingEnabled = true;
            this.lstFiliais.Location = new System.Drawing.Point(9, 33);
            this.lstFiliais.Name = "lstFiliais";
            this.lstFiliais.Size = new System.Drawing.Size(277, 108);
            this.lstFiliais.TabIndex = 13;
            // 
            // btnRemTodos
            // 
            this.btnRemTodos.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnRemTodos.Location = new System.Drawing.Point(291, 119);
            this.btnRemTodos.Name = "btnRemTodos";
            this.btnRemTodos.Size = new System.Drawing.Size(42, 23);
            this.btnRemTodos.TabIndex = 17;
            this.btnRemTodos.Text = "<<";
            this.btnRemTodos.UseVisualStyleBackColor = true;
            this.btnRemTodos.Click += new System.EventHandler(this.btnRemTodos_Click);
            // 
            // btnSelTodos
            // 
            this.btnSelTodos.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnSelTodos.Location = new System.Drawing.Point(291, 89);
            this.btnSelTodos.Name = "btnSelTodos";
            this.btnSelTodos.Size = new System.Drawing.Size(42, 23);
            this.btnSelTodos.TabIndex = 16;
            this.btnSelTodos.Text = ">>";
            this.btnSelTodos.UseVisualStyleBackColor = true;
            this.btnSelTodos.Click += new System.EventHandler(this.btnSelTodos_Click);
            // 
            // btnRemUm
            // 
            this.btnRemUm.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnRemUm.Location = new System.Drawing.Point(291, 61);
            this.btnRemUm.Name = "btnRemUm";
            this.btnRemUm.Size = new System.Drawing.Size(42, 23);
            this.btnRemUm.TabIndex = 15;
            this.btnRemUm.Text = "<";
            this.btnRemUm.UseVisualStyleBackColor = true;
            this.btnRemUm.Click += new System.EventHandler(this.btnRemUm_Click);
            // 
            // btnSelUm
            // 
            this.btnSelUm.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnSelUm.Location = new System.Drawing.Point(291, 32);
            this.btnSelUm.Name = "btnSelUm";
            this.btnSelUm.Size = new System.Drawing.Size(42, 23);
            this.btnSelUm.TabIndex = 14;
            this.btnSelUm.Text = ">";
            this.btnSelUm.UseVisualStyleBackColor = true;
            this.btnSelUm.Click += new System.EventHandler(this.btnSelUm_Click);
            // 
            // lstFiliaisSelecionadas
            // 
            this.lstFiliaisSelecionadas.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lstFiliaisSelecionadas.FormattingEnabled = true;
            this.lstFiliaisSelecionadas.Location = new System.Drawing.Point(341, 33);
            this.lstFiliaisSelecionadas.Name = "lstFiliaisSelecionadas";
            this.lstFiliaisSelecionadas.Size = new System.Drawing.Size(277, 108);
            this.lstFiliaisSelecionadas.TabIndex = 18;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 16);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(32, 13);
            this.label3.TabIndex = 19;
            this.label3.Text = "Filiais";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(339, 16);
            this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(99, 13);
            this.label4.TabIndex = 20;
            this.label4.Text = "Filiais Selecionadas";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(12, 147);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(602, 341);
            this.tabControl1.TabIndex = 23;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.btnInstalacao);
            this.tabPage1.Controls.Add(this.lblStatus);
            this.tabPage1.Controls.Add(this.btnTodos);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.lstArquivosDownload);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.trvDiretorios);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(594, 315);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Atuailzação por Download";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.btnGerarAtualizacaoArquivo);
            this.tabPage2.Controls.Add(this.label6);
            this.tabPage2.Controls.Add(this.txtCaminhoArquivoZIP);
            this.tabPage2.Controls.Add(this.label5);
            this.tabPage2.Controls.Add(this.btnSelectArquivo);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(594, 315);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Atualização Por Arquivo";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(296, 7);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(123, 13);
            this.label2.TabIndex = 16;
            this.label2.Text = "Arquivos para Download";
            // 
            // lstArquivosDownload
            // 
            this.lstArquivosDownload.FormattingEnabled = true;
            this.lstArquivosDownload.Location = new System.Drawing.Point(298, 23);
            this.lstArquivosDownload.Margin = new System.Windows.Forms.Padding(2);
            this.lstArquivosDownload.Name = "lstArquivosDownload";
            this.lstArquivosDownload.Size = new System.Drawing.Size(277, 251);
            this.lstArquivosDownload.TabIndex = 15;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(51, 13);
            this.label1.TabIndex = 14;
            this.label1.Text = "Diretórios";
            // 
            // trvDiretorios
            // 
            this.trvDiretorios.Location = new System.Drawing.Point(14, 25);
            this.trvDiretorios.Margin = new System.Windows.Forms.Padding(2);
            this.trvDiretorios.Name = "trvDiretorios";
            this.trvDiretorios.Size = new System.Drawing.Size(277, 249);
            this.trvDiretorios.TabIndex = 13;
            this.trvDiretorios.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.trvDiretorios_NodeMouseClick);
            // 
            // btnInstalacao
            // 
            this.btnInstalacao.Location = new System.Drawing.Point(337, 283);
            this.btnInstalacao.Margin = new System.Windows.Forms.Padding(2);
            this.btnInstalacao.Name = "btnInstalacao";
            this.btnInstalacao.Size = new System.Drawing.Size(124, 24);
            this.btnInstalacao.TabIndex = 25;
            this.btnInstalacao.Text = "Gerar Instalação";
            this.btnInstalacao.UseVisualStyleBackColor = true;
            this.btnInstalacao.Click += new System.EventHandler(this.btnInstalacao_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(16, 292);
            this.lblStatus.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(47, 13);
            this.lblStatus.TabIndex = 24;
            this.lblStatus.Text = "lblStatus";
            // 
            // btnTodos
            // 
            this.btnTodos.Location = new System.Drawing.Point(465, 283);
            this.btnTodos.Margin = new System.Windows.Forms.Padding(2);
            this.btnTodos.Name = "btnTodos";
            this.btnTodos.Size = new System.Drawing.Size(124, 24);
            this.btnTodos.TabIndex = 23;
            this.btnTodos.Text = "Gerar Atualização";
            this.btnTodos.UseVisualStyleBackColor = true;
            this.btnTodos.Click += new System.EventHandler(this.btnTodos_Click);
            // 
            // txtCaminhoArquivoZIP
            // 
            this.txtCaminhoArquivoZIP.Location = new System.Drawing.Point(71, 31);
            this.txtCaminhoArquivoZIP.Margin = new System.Windows.Forms.Padding(2);
            this.txtCaminhoArquivoZIP.Name = "txtCaminhoArquivoZIP";
            this.txtCaminhoArquivoZIP.ReadOnly = true;
            this.txtCaminhoArquivoZIP.Size = new System.Drawing.Size(419, 20);
            this.txtCaminhoArquivoZIP.TabIndex = 15;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(17, 34);
            this.label5.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(51, 13);
            this.label5.TabIndex = 17;
            this.label5.Text = "Caminho:";
            // 
            // btnSelectArquivo
            // 
            this.btnSelectArquivo.Location = new System.Drawing.Point(494, 30);
            this.btnSelectArquivo.Margin = new System.Windows.Forms.Padding(2);
            this.btnSelectArquivo.Name = "btnSelectArquivo";
            this.btnSelectArquivo.Size = new System.Drawing.Size(82, 21);
            this.btnSelectArquivo.TabIndex = 16;
            this.btnSelectArquivo.Text = "Selecionar";
            this.btnSelectArquivo.UseVisualStyleBackColor = true;
            this.btnSelectArquivo.Click += new System.EventHandler(this.btnSelectArquivo_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(144, 12);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(278, 13);
            this.label6.TabIndex = 18;
            this.label6.Text = "Selecione o arquivo .zip contendo a atualização da rotina";
            // 
            // btnGerarAtualizacaoArquivo
            // 
            this.btnGerarAtualizacaoArquivo.Location = new System.Drawing.Point(465, 286);
            this.btnGerarAtualizacaoArquivo.Margin = new System.Windows.Forms.Padding(2);
            this.btnGerarAtualizacaoArquivo.Name = "btnGerarAtualizacaoArquivo";
            this.btnGerarAtualizacaoArquivo.Size = new System.Drawing.Size(124, 24);
            this.btnGerarAtualizacaoArquivo.TabIndex = 24;
            this.btnGerarAtualizacaoArquivo.Text = "Gerar Atualização";
            this.btnGerarAtualizacaoArquivo.UseVisualStyleBackColor = true;
            this.btnGerarAtualizacaoArquivo.Click += new System.EventHandler(this.btnGerarAtualizacaoArquivo_Click);
            // 
            // frmPrincipal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(626, 500);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lstFiliaisSelecionadas);
            this.Controls.Add(this.btnRemTodos);
            this.Controls.Add(this.btnSelTodos);
            this.Controls.Add(this.btnRemUm);
            this.Controls.Add(this.btnSelUm);
            this.Controls.Add(this.lstFiliais);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.MaximizeBox = false;
            this.Name = "frmPrincipal";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Gerenciamento de Downloads";
            this.Load += new System.EventHandler(this.frmPrincipal_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ListBox lstFiliais;
        private System.Windows.Forms.Button btnRemTodos;
        private System.Windows.Forms.Button btnSelTodos;
        private System.Windows.Forms.Button btnRemUm;
        private System.Windows.Forms.Button btnSelUm;
        private System.Windows.Forms.ListBox lstFiliaisSelecionadas;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListBox lstArquivosDownload;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TreeView trvDiretorios;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Button btnInstalacao;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnTodos;
        private System.Windows.Forms.TextBox txtCaminhoArquivoZIP;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button btnSelectArquivo;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button btnGerarAtualizacaoArquivo;
    }
}
