namespace ZalteVex.CentralGerenciamento
{
    partial class frmEncontrarVendas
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
            this.pnlPesquisa = new System.Windows.Forms.Panel();
            this.lblData = new System.Windows.Forms.Label();
            this.dtpData = new System.Windows.Forms.DateTimePicker();
            this.btnPesquisar = new System.Windows.Forms.Button();
            this.filial = new ZalteVex.CentralGerenciamento.Controles.ucFilial();
            this.pnlPesquisa.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlPesquisa
            // 
            this.pnlPesquisa.Controls.Add(this.lblData);
            this.pnlPesquisa.Controls.Add(this.dtpData);
            this.pnlPesquisa.Controls.Add(this.btnPesquisar);
            this.pnlPesquisa.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlPesquisa.Name = "pnlPesquisa";
            this.pnlPesquisa.Size = new System.Drawing.Size(784, 37);
            this.pnlPesquisa.TabIndex = 0;
            // 
            // lblData
            // 
            this.lblData.AutoSize = true;
            this.lblData.Location = new System.Drawing.Point(3, 11);
            this.lblData.Name = "lblData";
            this.lblData.Text = "Vendas do dia";
            // 
            // dtpData
            // 
            this.dtpData.Location = new System.Drawing.Point(86, 8);
            this.dtpData.Name = "dtpData";
            this.dtpData.Size = new System.Drawing.Size(277, 20);
            this.dtpData.TabIndex = 0;
            // 
            // btnPesquisar
            // 
            this.btnPesquisar.Location = new System.Drawing.Point(372, 7);
            this.btnPesquisar.Name = "btnPesquisar";
            this.btnPesquisar.Size = new System.Drawing.Size(75, 23);
            this.btnPesquisar.TabIndex = 1;
            this.btnPesquisar.Text = "Pesquisar";
            this.btnPesquisar.Click += new System.EventHandler(this.btnPesquisar_Click);
            // 
            // filial
            // 
            this.filial.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filial.Name = "filial";
            this.filial.TabIndex = 1;
            // 
            // frmEncontrarVendas
            // 
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.filial);
            this.Controls.Add(this.pnlPesquisa);
            this.Name = "frmEncontrarVendas";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Encontrar vendas";
            this.pnlPesquisa.ResumeLayout(false);
            this.pnlPesquisa.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel pnlPesquisa;
        private System.Windows.Forms.Label lblData;
        private System.Windows.Forms.DateTimePicker dtpData;
        private System.Windows.Forms.Button btnPesquisar;
        private ZalteVex.CentralGerenciamento.Controles.ucFilial filial;
    }
}
