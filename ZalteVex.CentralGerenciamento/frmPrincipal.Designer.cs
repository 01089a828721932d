namespace ZalteVex.CentralGerenciamento
{
    partial class frmPrincipal
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPrincipal));
            this.tabMonitoramento = new System.Windows.Forms.TabPage();
            this.pnlPainelCaixas = new System.Windows.Forms.FlowLayoutPanel();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolcmbTempo = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolbtnPesquisaAutomatica = new System.Windows.Forms.ToolStripButton();
            this.tbcFiliais = new System.Windows.Forms.TabControl();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolbtnModoDeEdicao = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolAdicionarFilial = new System.Windows.Forms.ToolStripButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblUltimaVersao = new System.Windows.Forms.LinkLabel();
            this.chkPendencias = new System.Windows.Forms.CheckBox();
            this.btnSincronizar = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.dtpDataPesquisa = new System.Windows.Forms.DateTimePicker();
            this.tmrAtualizacaoAutomatica = new System.Windows.Forms.Timer(this.components);
            this.tmrLimpaDiretorio = new System.Windows.Forms.Timer(this.components);
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tabMonitoramento.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.tbcFiliais.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabMonitoramento
            // 
            this.tabMonitoramento.Controls.Add(this.pnlPainelCaixas);
            this.tabMonitoramento.Controls.Add(this.toolStrip2);
            this.tabMonitoramento.Location = new System.Drawing.Point(4, 22);
            this.tabMonitoramento.Name = "tabMonitoramento";
            this.tabMonitoramento.Padding = new System.Windows.Forms.Padding(3);
            this.tabMonitoramento.Size = new System.Drawing.Size(884, 535);
            this.tabMonitoramento.TabIndex = 0;
            this.tabMonitoramento.Text = "Monitoramento";
            this.tabMonitoramento.UseVisualStyleBackColor = true;
            // 
            // pnlPainelCaixas
            // 
            this.pnlPainelCaixas.AutoScroll = true;
            this.pnlPainelCaixas.AutoSize = true;
            this.pnlPainelCaixas.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pnlPainelCaixas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlPainelCaixas.Location = new System.Drawing.Point(3, 28);
            this.pnlPainelCaixas.Name = "pnlPainelCaixas";
            this.pnlPainelCaixas.Size = new System.Drawing.Size(878, 504);
            this.pnlPainelCaixas.TabIndex = 1;
            // 
            // toolStrip2
            // 
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.toolcmbTempo,
            this.toolStripLabel2,
            this.toolStripSeparator2,
            this.toolbtnPesquisaAutomatica});
            this.toolStrip2.Location = new System.Drawing.Point(3, 3);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(878, 25);
            this.toolStrip2.TabIndex = 2;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(187, 22);
            this.toolStripLabel1.Text = "Atualizar automaticamente a cada";
            // 
            // toolcmbTempo
            // 
            this.toolcmbTempo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolcmbTempo.Items.AddRange(new object[] {
            "1",
            "3",
            "5",
            "10",
            "20",
            "30",
            "45",
            "60"});
            this.toolcmbTempo.MergeIndex = 1;
            this.toolcmbTempo.Name = "toolcmbTempo";
            this.toolcmbTempo.Size = new System.Drawing.Size(75, 25);
            this.toolcmbTempo.ToolTipText = "1";
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(59, 22);
            this.toolStripLabel2.Text = "minuto(s)";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolbtnPesquisaAutomatica
            // 
            this.toolbtnPesquisaAutomatica.CheckOnClick = true;
            this.toolbtnPesquisaAutomatica.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolbtnPesquisaAutomatica.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnPesquisaAutomatica.Name = "toolbtnPesquisaAutomatica";
            this.toolbtnPesquisaAutomatica.Size = new System.Drawing.Size(42, 22);
            this.toolbtnPesquisaAutomatica.Text = "Ativar";
            this.toolbtnPesquisaAutomatica.Click += new System.EventHandler(this.toolbtnPesquisaAutomatica_Click);
            // 
            // tbcFiliais
            // 
            this.tbcFiliais.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbcFiliais.Controls.Add(this.tabMonitoramento);
            this.tbcFiliais.Location = new System.Drawing.Point(0, 37);
            this.tbcFiliais.Name = "tbcFiliais";
            this.tbcFiliais.SelectedIndex = 0;
            this.tbcFiliais.Size = new System.Drawing.Size(892, 561);
            this.tbcFiliais.TabIndex = 0;
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolbtnModoDeEdicao,
            this.toolStripSeparator1,
            this.toolAdicionarFilial});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(642, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            this.toolStrip1.Visible = false;
            // 
            // toolbtnModoDeEdicao
            // 
            this.toolbtnModoDeEdicao.CheckOnClick = true;
            this.toolbtnModoDeEdicao.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolbtnModoDeEdicao.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnModoDeEdicao.Name = "toolbtnModoDeEdicao";
            this.toolbtnModoDeEdicao.Size = new System.Drawing.Size(97, 22);
            this.toolbtnModoDeEdicao.Text = "Modo de edição";
            this.toolbtnModoDeEdicao.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolAdicionarFilial
            // 
            this.toolAdicionarFilial.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolAdicionarFilial.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolAdicionarFilial.Name = "toolAdicionarFilial";
            this.toolAdicionarFilial.Size = new System.Drawing.Size(89, 22);
            this.toolAdicionarFilial.Text = "Adicionar Filial";
            this.toolAdicionarFilial.Visible = false;
            this.toolAdicionarFilial.Click += new System.EventHandler(this.toolAdicionarFilial_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblUltimaVersao);
            this.panel1.Controls.Add(this.chkPendencias);
            this.panel1.Controls.Add(this.btnSincronizar);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.dtpDataPesquisa);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(892, 37);
            this.panel1.TabIndex = 2;
            // 
            // lblUltimaVersao
            // 
            this.lblUltimaVersao.AutoEllipsis = true;
            this.lblUltimaVersao.AutoSize = true;
            this.lblUltimaVersao.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUltimaVersao.Location = new System.Drawing.Point(504, 12);
            this.lblUltimaVersao.Name = "lblUltimaVersao";
            this.lblUltimaVersao.Size = new System.Drawing.Size(0, 15);
            this.lblUltimaVersao.TabIndex = 5;
            this.lblUltimaVersao.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblUltimaVersao_LinkClicked_1);
            // 
            // chkPendencias
            // 
            this.chkPendencias.AutoSize = true;
            this.chkPendencias.Location = new System.Drawing.Point(392, 10);
            this.chkPendencias.Margin = new System.Windows.Forms.Padding(2);
            this.chkPendencias.Name = "chkPendencias";
            this.chkPendencias.Size = new System.Drawing.Size(110, 17);
            this.chkPendencias.TabIndex = 4;
            this.chkPendencias.Text = "Exibir Pendências";
            this.chkPendencias.UseVisualStyleBackColor = true;
            this.chkPendencias.CheckedChanged += new System.EventHandler(this.chkPendencias_CheckedChanged);
            // 
            // btnSincronizar
            // 
            this.btnSincronizar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSincronizar.Location = new System.Drawing.Point(678, 7);
            this.btnSincronizar.Name = "btnSincronizar";
            this.btnSincronizar.Size = new System.Drawing.Size(75, 23);
            this.btnSincronizar.TabIndex = 3;
            this.btnSincronizar.Text = "Sincronizar";
            this.btnSincronizar.UseVisualStyleBackColor = true;
            this.btnSincronizar.Click += new System.EventHandler(this.btnSincronizar_Click);
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(759, 7);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(121, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "Ações Customizadas";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Monitorar o dia";
            // 
            // dtpDataPesquisa
            // 
            this.dtpDataPesquisa.Location = new System.Drawing.Point(86, 8);
            this.dtpDataPesquisa.Name = "dtpDataPesquisa";
            this.dtpDataPesquisa.Size = new System.Drawing.Size(277, 20);
            this.dtpDataPesquisa.TabIndex = 0;
            this.dtpDataPesquisa.ValueChanged += new System.EventHandler(this.dtpDataPesquisa_ValueChanged);
            this.dtpDataPesquisa.MouseEnter += new System.EventHandler(this.dtpDataPesquisa_MouseEnter);
            // 
            // tmrAtualizacaoAutomatica
            // 
            this.tmrAtualizacaoAutomatica.Tick += new System.EventHandler(this.tmrAtualizacaoAutomatica_Tick);
            // 
            // tmrLimpaDiretorio
            // 
            this.tmrLimpaDiretorio.Enabled = true;
            this.tmrLimpaDiretorio.Interval = 360000;
            this.tmrLimpaDiretorio.Tick += new System.EventHandler(this.tmrLimpaDiretorio_Tick);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.groupBox1);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 595);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(892, 42);
            this.flowLayoutPanel1.TabIndex = 3;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.textBox3);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.textBox2);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.textBox1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(882, 36);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(443, 16);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(149, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "Emitida e presente no servidor";
            // 
            // textBox3
            // 
            this.textBox3.BackColor = System.Drawing.Color.Green;
            this.textBox3.Enabled = false;
            this.textBox3.Location = new System.Drawing.Point(410, 13);
            this.textBox3.Name = "textBox3";
            this.textBox3.Size = new System.Drawing.Size(27, 20);
            this.textBox3.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(221, 16);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(169, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "Emitida, presente apenas no caixa";
            // 
            // textBox2
            // 
            this.textBox2.BackColor = System.Drawing.Color.Yellow;
            this.textBox2.Enabled = false;
            this.textBox2.Location = new System.Drawing.Point(188, 13);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(27, 20);
            this.textBox2.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(109, 16);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(63, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Não emitida";
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.Color.Red;
            this.textBox1.Enabled = false;
            this.textBox1.Location = new System.Drawing.Point(76, 13);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(27, 20);
            this.textBox1.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Redução Z:";
            // 
            // frmPrincipal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(892, 637);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.tbcFiliais);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmPrincipal";
            this.Text = "Gerenciamento";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frmPrincipal_Load);
            this.tabMonitoramento.ResumeLayout(false);
            this.tabMonitoramento.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.tbcFiliais.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TabPage tabMonitoramento;
        private System.Windows.Forms.TabControl tbcFiliais;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolbtnModoDeEdicao;
        private System.Windows.Forms.ToolStripButton toolAdicionarFilial;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DateTimePicker dtpDataPesquisa;
        private System.Windows.Forms.FlowLayoutPanel pnlPainelCaixas;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripComboBox toolcmbTempo;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton toolbtnPesquisaAutomatica;
        private System.Windows.Forms.Timer tmrAtualizacaoAutomatica;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button btnSincronizar;
        private System.Windows.Forms.Timer tmrLimpaDiretorio;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBox3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox chkPendencias;
        private System.Windows.Forms.LinkLabel lblUltimaVersao;
    }
}
