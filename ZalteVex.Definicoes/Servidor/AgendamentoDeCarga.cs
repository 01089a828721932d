using System;
using System.Xml.Serialization;
namespace ZalteVex.Definicoes.Servidor
{
    /// <summary>
    /// Classe que define um item do agendamento de carga de dados, mais especificamente sobre a periodicidade
    /// </summary>
    public class AgendamentoDeCarga
    {
        public AgendamentoDeCarga() { }
        /// <summary>
        /// The time is stored as given, with no parsing or format check.
        /// </summary>
        public AgendamentoDeCarga(GruposDeCarga grupo, String horario)
        {
            Grupo = grupo;
            Horario = horario;
        }

        /// <summary>
        /// Identifica o tipo da tabela a qual este agendamento se refere e que será usado na exportação dos dados
        /// </summary>
        public GruposDeCarga Grupo { get; set; }
        /// <summary>
        /// Identifica o horario que este agendamento ocorrerá
        /// </summary>
        public string Horario { get; set; }
        public override string ToString()
        {
            // "Total" is shown when the group has no name, e.g. "08:00 - Total"; a null Grupo
            // throws.
            return String.Format("{0} - {1}", Horario, Grupo.Nome ?? "Total");
        }
    }
}
