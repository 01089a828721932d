using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace ZalteVex.Definicoes.BancoDeDados
{
    /// <summary>
    /// Classe que representa uma tabela de origem ou destino de uma carga.
    /// </summary>
    public class Tabela
    {
        public Tabela(TipoDaTabela tipo)
        {
            TipoDaTabela = tipo;
            IniciarCampos();
        }

        public Tabela()
        {
            TipoDaTabela = TipoDaTabela.Tabela;
            IniciarCampos();
        }

        /// <summary>
        /// Both constructors call this, so the lists and Campos are never null after construction.
        /// Nome, Origem and Condicao stay null.
        /// </summary>
        private void IniciarCampos()
        {            
            this.Consulta = string.Empty;
            this.Tipo = TipoDeCriacao.Campos;
            this.CamposCaixa = new List<string>();
            this.CamposServidorDeLoja = new List<string>();
            this.Campos = new Coluna[0];
        }

        public string Nome { get; set; }
        public string Origem { get; set; }

        public Coluna[] Campos
        {
            get;
            set;
        }

        public List<string> CamposCaixa { get; set; }
        public List<string> CamposServidorDeLoja { get; set; }

        public string Consulta { get; set; }
        public string Condicao { get; set; }
        public bool Selecionada { get; set; }
        public TipoDeCriacao Tipo { get; set; }
        public TipoDaTabela TipoDaTabela { get; set; }

        public string ObterNomeTemporario()
        {
            string retorno = string.Empty;
            if (!string.IsNullOrEmpty(this.Nome))
            {
                // Keeps the result within 30 characters by cutting the name, not the suffix. An
                // 8-character name becomes 13 characters with _TEMP; a 28-character name keeps its
                // first 25 characters plus _TEMP, 30 in all. A null or empty name gives an empty
                // string.
                if (this.Nome.Length + "_TEMP".Length <= 30)
                    retorno = this.Nome + "_TEMP";
                else
                    retorno = this.Nome.Substring(0, 30 - "_TEMP".Length) + "_TEMP";
            }
            return retorno;
        }

        public override string ToString()
        {
            return this.Nome;
        }

        /// <summary>
        /// Obtém a representação da tabela em termos de nome e servidor, a tabela atual é chamada no servidor através
        /// do dblservidor.
        /// </summary>
        /// <returns>O nome completo da tabela.</returns>
        public string ObterNomeTabelaRemota()
        {
            string retorno = string.Empty;
            if (!string.IsNullOrEmpty(this.Nome))
            {
                // dblservidor is the link to the server. An empty name gives an empty string
                // rather than a bare suffix.
                retorno = this.Nome + "@dblservidor";
            }
            return retorno;
        }

        /// <summary>
        /// Obtém todas as tabelas do sistema atraves de um comando de bancos de dados passado como argumento.
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static List<Tabela> ObterTabelas(IDbCommand sql)
        {
            List<Tabela> tabelas = new List<Tabela>();
            // Skips names with the MLOG$_ prefix and any name containing $. Tables come back with
            // Nome only, and Campos stays empty until filled.
            sql.CommandText = "SELECT DISTINCT TABLE_NAME FROM USER_TABLES WHERE TABLE_NAME NOT LIKE 'MLOG$_%' AND TABLE_NAME NOT LIKE '%$%' ";
            using (IDataReader dados = sql.ExecuteReader())
            while (dados.Read())
            {
                Tabela tabela = new Tabela();
                tabela.Nome = dados["TABLE_NAME"].ToString();
                tabelas.Add(tabela);
            }
            return tabelas;
        }

        /// <summary>
        /// Obtém os sinonimos do sistema através de um comando de bancos de dados passado como argumento.
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static List<Tabela> ObterSinonimos(IDbCommand sql)
        {
            List<Tabela> tabelas = new List<Tabela>();
            sql.CommandText = "SELECT DISTINCT SYNONYM_NAME, TABLE_NAME FROM USER_SYNONYMS WHERE TABLE_NAME NOT LIKE 'MLOG$_%' AND TABLE_NAME NOT LIKE '%$%' ";
            using (IDataReader dados = sql.ExecuteReader())
            while (dados.Read())
            {
                // Nome holds the synonym and Origem the table it points to. Coluna reads columns
                // by Origem for synonyms.
                Tabela tabela = new Tabela(TipoDaTabela.Sinonimo);
                tabela.Nome = dados["SYNONYM_NAME"].ToString();
                tabela.Origem = dados["TABLE_NAME"].ToString();
                tabelas.Add(tabela);
            }
            return tabelas;
        }

        /// <summary>
        /// Adds each primary key column to CamposCaixa once, so the merge source and insert carry
        /// the keys its ON clause matches on. Keys are not added to CamposServidorDeLoja.
        /// </summary>
        public void AtualizarListaDeCamposSelecionados()
        {
            foreach (Coluna coluna in Campos.Where(coluna => coluna.EhChavePrimaria))
            {
                if (!CamposCaixa.Contains(coluna.COLUMN_NAME)) CamposCaixa.Add(coluna.COLUMN_NAME);
            }
        }

        /// <summary>
        /// Enumerar de como se deve criar, ou pelos colunas, ou por consulta SQL.
        /// </summary>
        public enum TipoDeCriacao
        {
            Campos,
            Consulta
        }

    }
}
