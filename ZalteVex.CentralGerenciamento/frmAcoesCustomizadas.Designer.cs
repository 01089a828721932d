namespace ZalteVex.CentralGerenciamento
{
    partial class frmAcoesCustomizadas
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
            this.dgvAcoes = new System.Windows.Forms.DataGridView();
            this.colApelido = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colComando = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colArgumento = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAguardarFinalizacao = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.pnlBotoes = new System.Windows.Forms.Panel();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancelar = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvAcoes)).BeginInit();
            this.pnlBotoes.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvAcoes
            // 
            this.dgvAcoes.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvAcoes.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colApelido,
            this.colComando,
            this.colArgumento,
            this.colAguardarFinalizacao});
            this.dgvAcoes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvAcoes.Name = "dgvAcoes";
            this.dgvAcoes.TabIndex = 0;
            // 
            // colApelido
            // 
            this.colApelido.HeaderText = "Apelido";
            this.colApelido.Name = "colApelido";
            // 
            // colComando
            // 
            this.colComando.HeaderText = "Comando";
            this.colComando.Name = "colComando";
            // 
            // colArgumento
            // 
            this.colArgumento.HeaderText = "Argumento ({ip} = IP do caixa)";
            this.colArgumento.Name = "colArgumento";
            // 
            // colAguardarFinalizacao
            // 
            this.colAguardarFinalizacao.HeaderText = "Aguardar finalização";
            this.colAguardarFinalizacao.Name = "colAguardarFinalizacao";
            // 
            // pnlBotoes
            // 
            this.pnlBotoes.Controls.Add(this.btnOk);
            this.pnlBotoes.Controls.Add(this.btnCancelar);
            this.pnlBotoes.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBotoes.Name = "pnlBotoes";
            this.pnlBotoes.Size = new System.Drawing.Size(584, 36);
            this.pnlBotoes.TabIndex = 1;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(416, 6);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "OK";
            // 
            // btnCancelar
            // 
            this.btnCancelar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancelar.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancelar.Location = new System.Drawing.Point(497, 6);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new System.Drawing.Size(75, 23);
            this.btnCancelar.TabIndex = 1;
            this.btnCancelar.Text = "Cancelar";
            // 
            // frmAcoesCustomizadas
            // 
            this.CancelButton = this.btnCancelar;
            this.ClientSize = new System.Drawing.Size(584, 261);
            this.Controls.Add(this.dgvAcoes);
            this.Controls.Add(this.pnlBotoes);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.Name = "frmAcoesCustomizadas";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Ações Customizadas";
            ((System.ComponentModel.ISupportInitialize)(this.dgvAcoes)).EndInit();
            this.pnlBotoes.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView dgvAcoes;
        private System.Windows.Forms.DataGridViewTextBoxColumn colApelido;
        private System.Windows.Forms.DataGridViewTextBoxColumn colComando;
        private System.Windows.Forms.DataGridViewTextBoxColumn colArgumento;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colAguardarFinalizacao;
        private System.Windows.Forms.Panel pnlBotoes;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancelar;
    }
}
