namespace ZalteVex.CentralGerenciamento.Controles
{
    partial class ucReducao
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
            this.SuspendLayout();
            // 
            // ucReducao
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "ucReducao";
            this.Size = new System.Drawing.Size(151, 41);
            this.Load += new System.EventHandler(this.ucReducao_Load);
            this.ResumeLayout(false);

        }
    }
}
