/*
 * Holds per-table counts of local, remote, generated and approved records plus a PDV-open flag,
 * and derives the percentage received. The generic subclass names the table from its entity type.
 */
using ZalteVex.Entidades;
using System;

namespace ZalteVex.EstruturaDeCaixas
{
    public abstract class InformacoesDeTabela
    {
        public string Descricao { get; set; }

        public int QuantidadeLocal { get; internal set; }
        public int QuantidadeRemota { get; internal set; }
        public int QuantidadeGerada { get; internal set; }
        public int QuantidadeAprovada { get; internal set; }
        public bool PdvAberto { get; internal set; }
        public int PercentualRecebido
        {
            get
            {
                int result = 0;
                if (this.QuantidadeRemota > 0)
                {
                    // Divides local by remote, multiplies by 100, truncates, then clamps to 0–100.
                    // It stays 0 when remote is not positive. For example, 3 local of 7 remote
                    // gives 42, and 15 of 10 gives 100.
                    result = Convert.ToInt32(decimal.Truncate((Convert.ToDecimal(this.QuantidadeLocal) / Convert.ToDecimal(this.QuantidadeRemota)) * new decimal(100)));
                    if (result > 100)
                    {
                        result = 100;
                    }
                    else
                    if (result < 0)
                    {
                        result = 0;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// The generic subclass supplies these from its type argument.
        /// </summary>
        public abstract string Nome { get; }
        public abstract Type Tipo { get; }
    }

    public class InformacoesDeTabela<Tabela> : InformacoesDeTabela where Tabela : IEntidade
    {
        public InformacoesDeTabela() { }

        public InformacoesDeTabela(string descricao)
        {
            this.Descricao = descricao;
        }

        public override string Nome
        {
            get
            {
                // The entity type's simple name, without namespace.
                return typeof(Tabela).Name;
            }
        }

        public override Type Tipo
        {
            get
            {
                return typeof(Tabela);
            }
        }
    }
}
