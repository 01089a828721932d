using System.Collections.Generic;
using System.Windows.Forms;
using ZalteVex.CentralGerenciamento.Controles;

namespace ZalteVex.CentralGerenciamento
{
    /// <summary>
    /// Edits the list of custom actions offered on every checkout tile: one row per action, its
    /// argument may hold {ip} for the checkout's address.
    /// </summary>
    public partial class frmAcoesCustomizadas : Form
    {
        public frmAcoesCustomizadas()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the list for editing; only OK replaces it.
        /// </summary>
        public static void EditarAcoesCustomizadas(ref AcaoCustomizada[] acoes)
        {
            using (var f = new frmAcoesCustomizadas())
            {
                foreach (var acao in acoes ?? new AcaoCustomizada[0])
                    f.dgvAcoes.Rows.Add(acao.Apelido, acao.Comando, acao.Argumento, acao.AguardarFinalizacao);

                if (f.ShowDialog() == DialogResult.OK)
                {
                    var lista = new List<AcaoCustomizada>();
                    foreach (DataGridViewRow linha in f.dgvAcoes.Rows)
                    {
                        if (!linha.IsNewRow)
                            lista.Add(new AcaoCustomizada((string)linha.Cells[0].Value, (string)linha.Cells[1].Value, (string)linha.Cells[2].Value, true.Equals(linha.Cells[3].Value)));
                    }
                    acoes = lista.ToArray();
                }
            }
        }
    }
}
