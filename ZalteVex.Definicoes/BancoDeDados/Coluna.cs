/*
 * Reads the column metadata of one table from the Oracle data dictionary and maps each result row
 * to a Coluna. ObterColunas first has MontarConsulta set the command text: a USER_TAB_COLS query
 * for plain tables, or an ALL_TAB_COLUMNS query joined with USER_SYNONYMS for synonyms. It then
 * runs the query on the caller's command. Both queries return NULLABLE and CHAVE already
 * translated to 'Sim' or 'Não', and EhChavePrimaria and AceitaNulo compare against those words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

namespace ZalteVex.Definicoes.BancoDeDados
{
    /// <summary>
    /// Classe que representa uma coluna em uma tabela.
    /// </summary>
    public class Coluna
    {
        /// <summary>
        /// Property names match the result columns read in ObterColunas.
        /// </summary>
        public string TABLE_NAME { get; set; }
        public string COLUMN_NAME { get; set; }
        public string DATA_TYPE { get; set; }
        /// <summary>
        /// DATA_LENGTH, DATA_PRECISION and DATA_SCALE hold 0 when the dictionary returns NULL for
        /// them.
        /// </summary>
        public decimal DATA_LENGTH { get; set; }
        public decimal DATA_PRECISION { get; set; }
        public decimal DATA_SCALE { get; set; }
        public string NULLABLE { get; set; }
        /// <summary>
        /// Holds 'Sim' when the column belongs to the table's primary key index and 'Não'
        /// otherwise, as produced by the DECODE in both queries.
        /// </summary>
        public string CHAVE { get; set; }

        /// <summary>
        /// Overwrites the CommandText of the given command, so any earlier text on it is lost.
        /// Returns an empty list when no column matches the name.
        /// </summary>
        public static List<Coluna> ObterColunas(IDbCommand sql, Tabela tabela)
        {
            List<Coluna> colunas = new List<Coluna>();            
            MontarConsulta(sql,tabela);
            // The reader is disposed when the loop ends, even if a conversion inside it throws.
            using (IDataReader dados = sql.ExecuteReader())
            while (dados.Read())
            {
                Coluna coluna = new Coluna();
                coluna.TABLE_NAME = dados["TABLE_NAME"].ToString();
                coluna.COLUMN_NAME = dados["COLUMN_NAME"].ToString();
                coluna.DATA_TYPE = dados["DATA_TYPE"].ToString();
                // A NULL here becomes 0, so a NUMBER column with no declared precision reads as
                // precision 0.
                coluna.DATA_LENGTH = ConverterParaDecimal(dados["DATA_LENGTH"]);
                coluna.DATA_PRECISION = ConverterParaDecimal(dados["DATA_PRECISION"]);
                coluna.DATA_SCALE = ConverterParaDecimal(dados["DATA_SCALE"]);
                coluna.NULLABLE = dados["NULLABLE"].ToString();
                coluna.CHAVE = dados["CHAVE"].ToString();
                colunas.Add(coluna);
            }
            return colunas;
        }

        /// <summary>
        /// The table query has no WHERE yet, so its filter starts with WHERE. The synonym query
        /// already joins with a WHERE, so its filter starts with AND and matches on Origem, the
        /// target table, rather than the synonym name. Single quotes are doubled, so a name like
        /// O'X is sent as 'O''X'.
        /// </summary>
        private static void MontarConsulta(IDbCommand sql, Tabela tabela)
        {
            if (tabela.TipoDaTabela == TipoDaTabela.Tabela)
            {
                sql.CommandText = SQLConsultaPorTabela();
                sql.CommandText += " WHERE TABLE_NAME = '" + (tabela.Nome ?? string.Empty).Replace("'", "''") + "' AND COLUMN_NAME NOT LIKE 'SYS_%' AND COLUMN_NAME NOT LIKE '%$%' ";
            }
            else
            {
                sql.CommandText = SQLConsultaPorSinonimo();
                sql.CommandText += "   AND ALL_TAB_COLUMNS.TABLE_NAME = '" + (tabela.Origem ?? string.Empty).Replace("'", "''") + "' AND ALL_TAB_COLUMNS.COLUMN_NAME NOT LIKE 'SYS_%' AND ALL_TAB_COLUMNS.COLUMN_NAME NOT LIKE '%$%' ";
            }
        }

        /// <summary>
        /// DBNull maps to 0. Any other value goes through Convert.ToDecimal, which throws for
        /// non-numeric input.
        /// </summary>
        private static decimal ConverterParaDecimal(Object valor)
        {
            decimal retorno = 0;
            if (!(valor is DBNull))
            {
                retorno = Convert.ToDecimal(valor);
            }
            return retorno;
        }

        /// <summary>
        /// The scalar subquery returns the column name only when the column is in an index tied to
        /// a 'P' (primary key) constraint of the same table. DECODE then turns NULL into 'Não' and
        /// any name into 'Sim'. Each line ends with a line break, so the filter appended by
        /// MontarConsulta starts on a new line.
        /// </summary>
        private static string SQLConsultaPorTabela()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT TABLE_NAME,");
            sb.AppendLine("       COLUMN_NAME,");
            sb.AppendLine("       DATA_TYPE,");
            sb.AppendLine("       DATA_LENGTH,");
            sb.AppendLine("       DATA_PRECISION,");
            sb.AppendLine("       DATA_SCALE,");
            sb.AppendLine("       DECODE(NULLABLE,");
            sb.AppendLine("              'Y',");
            sb.AppendLine("              'Sim',");
            sb.AppendLine("              'Não') NULLABLE,");
            sb.AppendLine("       DECODE((SELECT USER_IND_COLUMNS.COLUMN_NAME");
            sb.AppendLine("                FROM USER_IND_COLUMNS,");
            sb.AppendLine("                     USER_CONSTRAINTS");
            sb.AppendLine("               WHERE USER_IND_COLUMNS.TABLE_NAME =");
            sb.AppendLine("                     USER_CONSTRAINTS.TABLE_NAME");
            sb.AppendLine("                 AND USER_IND_COLUMNS.INDEX_NAME =");
            sb.AppendLine("                     USER_CONSTRAINTS.INDEX_NAME");
            sb.AppendLine("                 AND USER_IND_COLUMNS.TABLE_NAME = USER_TAB_COLS.TABLE_NAME");
            sb.AppendLine("                 AND USER_IND_COLUMNS.COLUMN_NAME =");
            sb.AppendLine("                     USER_TAB_COLS.COLUMN_NAME");
            sb.AppendLine("                 AND USER_CONSTRAINTS.CONSTRAINT_TYPE = 'P'),");
            sb.AppendLine("              NULL,");
            sb.AppendLine("              'Não',");
            sb.AppendLine("              'Sim') CHAVE");
            sb.AppendLine("  FROM USER_TAB_COLS");
            return sb.ToString();
        }

        /// <summary>
        /// Columns come from the synonym's target table in its owning schema, because the join
        /// matches both table name and owner. The key subquery is restricted to that same owner.
        /// </summary>
        private static string SQLConsultaPorSinonimo()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT ALL_TAB_COLUMNS.TABLE_NAME,");
            sb.AppendLine("       ALL_TAB_COLUMNS.COLUMN_NAME,");
            sb.AppendLine("       ALL_TAB_COLUMNS.DATA_TYPE,");
            sb.AppendLine("       ALL_TAB_COLUMNS.DATA_LENGTH,");
            sb.AppendLine("       ALL_TAB_COLUMNS.DATA_PRECISION,");
            sb.AppendLine("       ALL_TAB_COLUMNS.DATA_SCALE,");
            sb.AppendLine("       DECODE(ALL_TAB_COLUMNS.NULLABLE,");
            sb.AppendLine("              'Y',");
            sb.AppendLine("              'Sim',");
            sb.AppendLine("              'Não') NULLABLE,");
            sb.AppendLine("       DECODE((SELECT ALL_IND_COLUMNS.COLUMN_NAME");
            sb.AppendLine("                FROM ALL_IND_COLUMNS ALL_IND_COLUMNS,");
            sb.AppendLine("                     ALL_CONSTRAINTS ALL_CONSTRAINTS");
            sb.AppendLine("               WHERE ALL_IND_COLUMNS.INDEX_OWNER = ALL_TAB_COLUMNS.OWNER");
            sb.AppendLine("                 AND ALL_CONSTRAINTS.OWNER = ALL_TAB_COLUMNS.OWNER");
            sb.AppendLine("                 AND ALL_IND_COLUMNS.TABLE_NAME =");
            sb.AppendLine("                     ALL_CONSTRAINTS.TABLE_NAME");
            sb.AppendLine("                 AND ALL_IND_COLUMNS.INDEX_NAME =");
            sb.AppendLine("                     ALL_CONSTRAINTS.INDEX_NAME");
            sb.AppendLine("                 AND ALL_IND_COLUMNS.TABLE_NAME =");
            sb.AppendLine("                     ALL_TAB_COLUMNS.TABLE_NAME");
            sb.AppendLine("                 AND ALL_IND_COLUMNS.COLUMN_NAME =");
            sb.AppendLine("                     ALL_TAB_COLUMNS.COLUMN_NAME");
            sb.AppendLine("                 AND ALL_CONSTRAINTS.CONSTRAINT_TYPE = 'P'),");
            sb.AppendLine("              NULL,");
            sb.AppendLine("              'Não',");
            sb.AppendLine("              'Sim') CHAVE");
            sb.AppendLine("  FROM ALL_TAB_COLUMNS,");
            sb.AppendLine("       USER_SYNONYMS");
            sb.AppendLine(" WHERE ALL_TAB_COLUMNS.TABLE_NAME = USER_SYNONYMS.TABLE_NAME");
            sb.AppendLine("   AND ALL_TAB_COLUMNS.OWNER = USER_SYNONYMS.TABLE_OWNER");
            return sb.ToString();
        }

        /// <summary>
        /// For example, a NUMBER column VALOR with precision 10 and scale 2 gives "VALOR NUMBER
        /// (10,2)", and a VARCHAR2 column NOME with length 40 gives "NOME VARCHAR2 (40)". Other
        /// types get no size. Every result ends with a line break, so several can be concatenated
        /// into a list.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.COLUMN_NAME);
            sb.Append(" ");
            sb.Append(this.DATA_TYPE);
            if (this.DATA_TYPE == "NUMBER")
            {
                sb.Append(string.Format(" ({0},{1})", this.DATA_PRECISION, this.DATA_SCALE));
            }
            else if (this.DATA_TYPE == "VARCHAR" || this.DATA_TYPE == "VARCHAR2" || this.DATA_TYPE == "CHAR" || this.DATA_TYPE == "NVARCHAR2")
            {
                sb.Append(string.Format(" ({0})",this.DATA_LENGTH));
            }
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// ConstrutorDeScript uses this to build the merge ON clause and to keep key columns out of
        /// the update. Tabela uses it to add key columns to CamposCaixa.
        /// </summary>
        public bool EhChavePrimaria
        {
            get { return CHAVE == "Sim"; }
        }

        /// <summary>
        /// True only for the exact text 'Sim'. An empty or unexpected value reads as false.
        /// </summary>
        public bool AceitaNulo
        {
            get { return NULLABLE == "Sim"; }
        }
    }
}
