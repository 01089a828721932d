using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalteVex.Definicoes.BancoDeDados
{
    /// <summary>
    /// Classe responsável pela criação dos scripts necessário para a criação das tabelas no banco local a partir da 
    /// tabela que tem no servidor.
    /// </summary>
    public class ConstrutorDeScript
    {

        /// <summary>
        /// Aliases for the local table and the server select in the merge script. Every column
        /// reference in that script is prefixed with one of them.
        /// </summary>
        private const string TABELA_DESTINO = "tabela_destino";
        private const string TABELA_ORIGEM = "tabela_origem";
        private string _codigoFilial;
        private int _numeroRegiao;
        private bool _cargaDeLoja;
        private Tabela _tabela;
        public Tabela Tabela
        {
            get { return _tabela; }
        }

        public ConstrutorDeScript(Tabela tabela, bool cargaDeLoja, string codigoFilial, int numeroRegiao)
        {
            _cargaDeLoja = cargaDeLoja;
            _codigoFilial = codigoFilial;
            _numeroRegiao = numeroRegiao;
            _tabela = tabela;
        }

        /// <summary>
        /// Obtém o script de criação da tabela local baseado na tabela fornecida no construtor.
        /// </summary>
        /// <returns>O script de criação.</returns>
        public string ObterScriptDeCriacao()
        {
            // Copies structure and rows from the _TEMP table, whose name must match what
            // ObterNomeTemporario returns.
            StringBuilder sb = new StringBuilder("create table ");
            sb.AppendLine(_tabela.Nome);
            sb.AppendLine(" as ");
            sb.AppendLine("select * from ");
            sb.AppendLine(_tabela.ObterNomeTemporario());
            return sb.ToString();
        }

        public string ObterScriptDeExclusao()
        {
            StringBuilder sb = new StringBuilder("drop table ");
            sb.AppendLine(_tabela.Nome);
            return sb.ToString();
        }

        /// <summary>
        /// Builds one merge statement. Server rows are matched on the primary key columns; matched
        /// rows get the CamposCaixa columns other than the keys updated, and the rest are
        /// inserted with all the CamposCaixa columns. Column lists follow the order of Campos, and
        /// listed names with no column in Campos are left out.
        /// </summary>
        public string ObterScriptAtualizacaoParcial()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("merge into");
            script.Append(_tabela.Nome);
            script.AppendLine(" " + TABELA_DESTINO + " ");
            script.AppendLine();
            script.AppendLine("using (");
            script.AppendLine("select");
            InserirCamposListados(script);
            script.Append(" from ");
            // The source select reads through the server link, so rows come from the server copy
            // of the table.
            script.AppendLine(_tabela.ObterNomeTabelaRemota());
            script.AppendLine(") " + TABELA_ORIGEM);
            script.AppendLine();
            script.AppendLine("on (");
            // Keys come from Campos, so Campos must already be loaded.
            // AtualizarListaDeCamposSelecionados puts these keys into CamposCaixa so the source
            // select returns them.
            List<Coluna> camposChavePrimaria = _tabela.Campos.Where(valor => valor.EhChavePrimaria).ToList();
            for (int contador = 0; contador < camposChavePrimaria.Count; contador++)
            {
                Coluna coluna = camposChavePrimaria[contador];
                if (contador != 0) script.AppendLine(" and ");
                script.Append(string.Format("{0}.{1} = {2}.{1}", TABELA_DESTINO, coluna.COLUMN_NAME, TABELA_ORIGEM));
            }
            script.AppendLine(")");
            script.AppendLine();
            script.AppendLine("when matched then update set ");
            // The key columns matched in the ON clause cannot be updated, so they are left out.
            List<Coluna> colunasSelecionadas = _tabela.Campos.Where(coluna => _tabela.CamposCaixa.Contains(coluna.COLUMN_NAME) && !coluna.EhChavePrimaria).ToList();
            for (int contador = 0; contador < colunasSelecionadas.Count; contador++)
            {
                Coluna coluna = colunasSelecionadas[contador];
                if (contador != 0) script.AppendLine(",");
                script.Append(string.Format("{0}.{1} = {2}.{1}", TABELA_DESTINO, coluna.COLUMN_NAME, TABELA_ORIGEM));
            }
            script.AppendLine();
            script.AppendLine("when not matched then insert (");
            List<Coluna> camposInserir = _tabela.Campos.Where(coluna => _tabela.CamposCaixa.Contains(coluna.COLUMN_NAME)).ToList();
            // Column names and source values are built side by side so the nth value fills the nth
            // column. Columns A and B give "insert (A, B) values (tabela_origem.A,
            // tabela_origem.B)".
            StringBuilder inserirValores = new StringBuilder();
            for (int contador = 0; contador < camposInserir.Count; contador++)
            {
                Coluna coluna = camposInserir[contador];
                if (contador != 0)
                {
                    script.AppendLine(",");
                    inserirValores.AppendLine(",");
                }
                script.Append(coluna.COLUMN_NAME);
                inserirValores.Append(string.Format("{0}.{1}", TABELA_ORIGEM, coluna.COLUMN_NAME));
            }
            script.AppendLine(")");
            script.AppendLine("values");
            script.AppendLine("(");
            script.Append(inserirValores.ToString());
            script.AppendLine(")");
            return script.ToString();
        }

        public string ObterScriptDeCriacaoDeTabelaTemporaria()
        {
            // Clears both load dates on this table's pccarga row, matched by TABELAORIGEM. No
            // table is created here.
            StringBuilder sb = new StringBuilder("UPDATE PCCARGA SET DATACARGADEFINITIVA = NULL, DATACARGATEMPORARIA = NULL WHERE TABELAORIGEM = ");
            sb.AppendLine(string.Format("'{0}'", (_tabela.Nome ?? string.Empty).Replace("'", "''")));
            return sb.ToString();
        }

        private void InserirCamposListados(StringBuilder script)
        {
            List<Coluna> campos = null;
            // A store load selects CamposServidorDeLoja; any other load selects CamposCaixa.
            if (!_cargaDeLoja) campos = _tabela.Campos.Where(coluna => _tabela.CamposCaixa.Contains(coluna.COLUMN_NAME)).ToList();
            else campos = _tabela.Campos.Where(coluna => _tabela.CamposServidorDeLoja.Contains(coluna.COLUMN_NAME)).ToList();
            for (int contador = 0; contador < campos.Count; contador++)
            {
                Coluna coluna = campos[contador];
                if (contador != 0)
                {
                    script.AppendLine(",");
                }
                script.Append(coluna.COLUMN_NAME);
            }
            script.AppendLine();
        }

        public string ObterScriptDeExclusaoTabelaTemporaria()
        {
            StringBuilder sb = new StringBuilder("drop table ");
            // Uses the same shortened name that the creation script reads from.
            sb.AppendLine(_tabela.ObterNomeTemporario());
            return sb.ToString();
        }
    }
}
