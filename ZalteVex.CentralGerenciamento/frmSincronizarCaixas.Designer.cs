namespace ZalteVex.CentralGerenciamento
{
	partial class frmSincronizarCaixas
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

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSincronizarCaixas));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnSincronizarContingencias = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.cmbFilial = new System.Windows.Forms.ComboBox();
			this.btnSincronizar = new System.Windows.Forms.Button();
			this.btnRemTodos = new System.Windows.Forms.Button();
			this.btnSelTodos = new System.Windows.Forms.Button();
			this.btnRemUm = new System.Windows.Forms.Button();
			this.btnSelUm = new System.Windows.Forms.Button();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.lstCaixasSelecionados = new System.Windows.Forms.ListBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.lstCaixas = new System.Windows.Forms.ListBox();
			this.dtpDataInicial = new System.Windows.Forms.DateTimePicker();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.dtpDataFinal = new System.Windows.Forms.DateTimePicker();
			this.groupBox1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.dtpDataFinal);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.dtpDataInicial);
			this.groupBox1.Controls.Add(this.btnSincronizarContingencias);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.cmbFilial);
			this.groupBox1.Controls.Add(this.btnSincronizar);
			this.groupBox1.Controls.Add(this.btnRemTodos);
			this.groupBox1.Controls.Add(this.btnSelTodos);
			this.groupBox1.Controls.Add(this.btnRemUm);
			this.groupBox1.Controls.Add(this.btnSelUm);
			this.groupBox1.Controls.Add(this.groupBox3);
			this.groupBox1.Controls.Add(this.groupBox2);
			this.groupBox1.Location = new System.Drawing.Point(2, -3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(459, 659);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// 
			// btnSincronizarContingencias
			// 
			this.btnSincronizarContingencias.Location = new System.Drawing.Point(186, 293);
			this.btnSincronizarContingencias.Name = "btnSincronizarContingencias";
			this.btnSincronizarContingencias.Size = new System.Drawing.Size(94, 44);
			this.btnSincronizarContingencias.TabIndex = 9;
			this.btnSincronizarContingencias.Text = "Sincronizar Contingências";
			this.btnSincronizarContingencias.UseVisualStyleBackColor = true;
			this.btnSincronizarContingencias.Click += new System.EventHandler(this.btnSincronizarContingencias_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(10, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(27, 13);
			this.label1.TabIndex = 8;
			this.label1.Text = "Filial";
			// 
			// cmbFilial
			// 
			this.cmbFilial.DisplayMember = "Text";
			this.cmbFilial.FormattingEnabled = true;
			this.cmbFilial.Location = new System.Drawing.Point(9, 32);
			this.cmbFilial.Name = "cmbFilial";
			this.cmbFilial.Size = new System.Drawing.Size(182, 21);
			this.cmbFilial.TabIndex = 7;
			this.cmbFilial.ValueMember = "Tag";
			this.cmbFilial.SelectedIndexChanged += new System.EventHandler(this.cmbFilial_SelectedIndexChanged);
			// 
			// btnSincronizar
			// 
			this.btnSincronizar.Location = new System.Drawing.Point(186, 264);
			this.btnSincronizar.Name = "btnSincronizar";
			this.btnSincronizar.Size = new System.Drawing.Size(94, 23);
			this.btnSincronizar.TabIndex = 6;
			this.btnSincronizar.Text = "Sincronizar";
			this.btnSincronizar.UseVisualStyleBackColor = true;
			this.btnSincronizar.Click += new System.EventHandler(this.btnSincronizar_Click);
			// 
			// btnRemTodos
			// 
			this.btnRemTodos.Location = new System.Drawing.Point(209, 221);
			this.btnRemTodos.Name = "btnRemTodos";
			this.btnRemTodos.Size = new System.Drawing.Size(42, 23);
			this.btnRemTodos.TabIndex = 5;
			this.btnRemTodos.Text = "<<";
			this.btnRemTodos.UseVisualStyleBackColor = true;
			this.btnRemTodos.Click += new System.EventHandler(this.btnRemTodos_Click);
			// 
			// btnSelTodos
			// 
			this.btnSelTodos.Location = new System.Drawing.Point(209, 192);
			this.btnSelTodos.Name = "btnSelTodos";
			this.btnSelTodos.Size = new System.Drawing.Size(42, 23);
			this.btnSelTodos.TabIndex = 4;
			this.btnSelTodos.Text = ">>";
			this.btnSelTodos.UseVisualStyleBackColor = true;
			this.btnSelTodos.Click += new System.EventHandler(this.btnSelTodos_Click);
			// 
			// btnRemUm
			// 
			this.btnRemUm.Location = new System.Drawing.Point(209, 163);
			this.btnRemUm.Name = "btnRemUm";
			this.btnRemUm.Size = new System.Drawing.Size(42, 23);
			this.btnRemUm.TabIndex = 3;
			this.btnRemUm.Text = "<";
			this.btnRemUm.UseVisualStyleBackColor = true;
			this.btnRemUm.Click += new System.EventHandler(this.btnRemUm_Click);
			// 
			// btnSelUm
			// 
			this.btnSelUm.Location = new System.Drawing.Point(209, 134);
			this.btnSelUm.Name = "btnSelUm";
			this.btnSelUm.Size = new System.Drawing.Size(42, 23);
			this.btnSelUm.TabIndex = 2;
			this.btnSelUm.Text = ">";
			this.btnSelUm.UseVisualStyleBackColor = true;
			this.btnSelUm.Click += new System.EventHandler(this.btnSelUm_Click);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.lstCaixasSelecionados);
			this.groupBox3.Location = new System.Drawing.Point(286, 114);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(166, 539);
			this.groupBox3.TabIndex = 1;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Caixas para sincronizar";
			// 
			// lstCaixasSelecionados
			// 
			this.lstCaixasSelecionados.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstCaixasSelecionados.FormattingEnabled = true;
			this.lstCaixasSelecionados.Location = new System.Drawing.Point(3, 16);
			this.lstCaixasSelecionados.Name = "lstCaixasSelecionados";
			this.lstCaixasSelecionados.Size = new System.Drawing.Size(160, 520);
			this.lstCaixasSelecionados.TabIndex = 0;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.lstCaixas);
			this.groupBox2.Location = new System.Drawing.Point(6, 114);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(174, 539);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Caixas";
			// 
			// lstCaixas
			// 
			this.lstCaixas.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstCaixas.FormattingEnabled = true;
			this.lstCaixas.Location = new System.Drawing.Point(3, 16);
			this.lstCaixas.Name = "lstCaixas";
			this.lstCaixas.Size = new System.Drawing.Size(168, 520);
			this.lstCaixas.TabIndex = 0;
			// 
			// dtpDataInicial
			// 
			this.dtpDataInicial.Location = new System.Drawing.Point(10, 83);
			this.dtpDataInicial.Name = "dtpDataInicial";
			this.dtpDataInicial.Size = new System.Drawing.Size(211, 20);
			this.dtpDataInicial.TabIndex = 10;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(10, 67);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(60, 13);
			this.label2.TabIndex = 11;
			this.label2.Text = "Data Inicial";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(225, 67);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(55, 13);
			this.label3.TabIndex = 12;
			this.label3.Text = "Data Final";
			// 
			// dtpDataFinal
			// 
			this.dtpDataFinal.Location = new System.Drawing.Point(226, 83);
			this.dtpDataFinal.Name = "dtpDataFinal";
			this.dtpDataFinal.Size = new System.Drawing.Size(223, 20);
			this.dtpDataFinal.TabIndex = 13;
			// 
			// frmSincronizarCaixas
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(466, 658);
			this.Controls.Add(this.groupBox1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "frmSincronizarCaixas";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Sincronizar Caixas";
			this.Load += new System.EventHandler(this.frmSincronizarCaixas_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnRemTodos;
		private System.Windows.Forms.Button btnSelTodos;
		private System.Windows.Forms.Button btnRemUm;
		private System.Windows.Forms.Button btnSelUm;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button btnSincronizar;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cmbFilial;
		private System.Windows.Forms.ListBox lstCaixasSelecionados;
		private System.Windows.Forms.ListBox lstCaixas;
		private System.Windows.Forms.Button btnSincronizarContingencias;
		private System.Windows.Forms.DateTimePicker dtpDataFinal;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.DateTimePicker dtpDataInicial;
	}
}
