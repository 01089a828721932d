/*
 * Keeps a server's load settings as text and exposes typed views of them. TabelasCargaParcial
 * holds groups as name:table,table;... and HorariosCargaAutomaticaDeGrupo holds schedules as
 * group,schedule;... Reading GruposDeCarga or AgendamentosDeCarga parses the text into cached
 * arrays, and the Definir methods write arrays back to text and drop the matching cache. Schedule
 * parsing resolves group names through GruposDeCarga, so reading schedules also parses the group
 * text if it is not cached yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalteVex.Definicoes.Servidor
{
    public class ServidorDeCarga
    {
        public ServidorDeCarga()
        {
        }

        /// <summary>
        /// Sets the settings directly, and both caches stay null, so each array is parsed on its
        /// first read.
        /// </summary>
        internal ServidorDeCarga(bool cargaAutomaticaAtiva, bool atualizarServidorAntesDaCarga, string horariosCargaAutomatica, string tabelasCargaParcial, string horariosCargaAutomaticaDeGrupo)
        {
            this.CargaAutomaticaAtiva = cargaAutomaticaAtiva;
            this.AtualizarServidorAntesDaCarga = atualizarServidorAntesDaCarga;
            this.HorariosCargaAutomatica = horariosCargaAutomatica;
            this.TabelasCargaParcial = tabelasCargaParcial;
            this.HorariosCargaAutomaticaDeGrupo = horariosCargaAutomaticaDeGrupo;
        }

        /// <summary>
        /// Both arrays are built on first read and cached. Assigning the string properties
        /// afterwards does not rebuild them; the Definir methods clear them.
        /// </summary>
        private GruposDeCarga[] _gruposDeCarga;
        private AgendamentoDeCarga[] _agendamentosDeCarga;

        public bool CargaAutomaticaAtiva { get; set; }
        public bool AtualizarServidorAntesDaCarga { get; set; }
        public string HorariosCargaAutomatica { get; set; }
        public string HorariosCargaAutomaticaDeGrupo { get; set; }
        public string TabelasCargaParcial { get; set; }
        public GruposDeCarga[] GruposDeCarga
        {
            get
            {
                if (_gruposDeCarga == null)
                {
                    MontarGruposDeCarga();
                }
                return _gruposDeCarga;
            }
        }
        public AgendamentoDeCarga[] AgendamentosDeCarga
        {
            get
            {
                if (_agendamentosDeCarga == null)
                {
                    MontarHorariosCargaAutomaticaDeGrupo();
                }
                return _agendamentosDeCarga;
            }
        }

        /// <summary>
        /// Splits the text on ';' into entries, then each entry on ':' into a name and a
        /// ','-separated table list, so "A:T1,T2;B:T3" gives group A with T1 and T2 and group B
        /// with T3. Every entry must contain ':', since grupo[1] is read unconditionally. Null or
        /// empty text yields an empty array rather than null, so the getter does not parse again.
        /// </summary>
        private void MontarGruposDeCarga()
        {
            var listaGrupos = new List<GruposDeCarga>();

            if (!String.IsNullOrEmpty(TabelasCargaParcial))
            {
                string[] tabelas = TabelasCargaParcial.Split(';');
                string[] grupo;

                foreach (string item in tabelas)
                {
                    grupo = item.Split(':');
                    listaGrupos.Add(new GruposDeCarga(grupo[0], grupo[1].Split(',')));
                }
            }

            _gruposDeCarga = listaGrupos.ToArray();
        }

        /// <summary>
        /// Does the reverse of MontarGruposDeCarga: each group with at least one table becomes
        /// name:t1,t2, and groups are joined with ';'. Groups with no tables are left out, so
        /// groups A{T1,T2} and B{} give "A:T1,T2" and B is gone on the next read.
        /// </summary>
        public void DefinirGruposDeCarga(GruposDeCarga[] grupos)
        {
            string grupoDefinicao = string.Empty;
            string grupoDefinicaoItem;
            foreach (var item in grupos)
            {
                if (item.Tabelas.Count > 0)
                {
                    grupoDefinicaoItem = string.Empty;
                    foreach (string tabela in item.Tabelas)
                    {
                        if (string.IsNullOrEmpty(grupoDefinicaoItem))
                        {
                            grupoDefinicaoItem = tabela;
                        }
                        else
                        {
                            grupoDefinicaoItem = grupoDefinicaoItem + "," + tabela;
                        }
                    }
                    grupoDefinicaoItem = item.Nome + ":" + grupoDefinicaoItem;

                    if (string.IsNullOrEmpty(grupoDefinicao))
                    {
                        grupoDefinicao = grupoDefinicaoItem;
                    }
                    else
                    {
                        grupoDefinicao = grupoDefinicao + ";" + grupoDefinicaoItem;
                    }
                }

            }

            // The cached _gruposDeCarga is cleared, so GruposDeCarga parses the new text.
            TabelasCargaParcial = grupoDefinicao;
            _gruposDeCarga = null;
        }

        /// <summary>
        /// Splits the text on ';' into entries and each entry on ',' into a group name and a
        /// schedule. A known name links to that group, an empty name gets a new default group, and
        /// any other name is skipped. With only group A defined, "A,s1;,s2;Z,s3" gives two
        /// schedules: s1 for A and s2 for a default group.
        /// </summary>
        private void MontarHorariosCargaAutomaticaDeGrupo()
        {
            var listaAgendamentos = new List<AgendamentoDeCarga>();

            if (!String.IsNullOrEmpty(HorariosCargaAutomaticaDeGrupo))
            {
                string[] agendamentos = HorariosCargaAutomaticaDeGrupo.Split(';');

                foreach (string item in agendamentos)
                {
                    string[] valores = item.Split(',');

                    // Matching is exact and case-sensitive, and only the first group with that
                    // name is used.
                    GruposDeCarga grupoCarga = this.GruposDeCarga.Where(grp => grp.Nome == valores[0]).FirstOrDefault();

                    if (grupoCarga != null)
                    {
                        listaAgendamentos.Add(new AgendamentoDeCarga(grupoCarga, valores[1]));
                    }
                    else if (String.IsNullOrEmpty(valores[0]))
                    {
                        listaAgendamentos.Add(new AgendamentoDeCarga(new GruposDeCarga(), valores[1]));
                    }
                }
            }

            _agendamentosDeCarga = listaAgendamentos.ToArray();
        }

        /// <summary>
        /// Writes each schedule as group name, ',', schedule, joined with ';', and skips schedules
        /// whose Horario is empty. The cache is cleared, so the next read parses again, and entries
        /// whose name is non-empty but matches no group are dropped at that point.
        /// </summary>
        public void DefinirHorariosCargaAutomaticaDeGrupo(AgendamentoDeCarga[] agendamentos)
        {
            string agenda = string.Empty;
            string agendaItem;
            foreach (var item in agendamentos)
            {
                if (item.Horario.Count() > 0)
                {
                    agendaItem = string.Empty;

                    agendaItem = item.Grupo.Nome + "," + item.Horario;

                    if (string.IsNullOrEmpty(agenda))
                    {
                        agenda = agendaItem;
                    }
                    else
                    {
                        agenda = agenda + ";" + agendaItem;
                    }
                }
            }

            HorariosCargaAutomaticaDeGrupo = agenda;
            _agendamentosDeCarga = null;
        }
    }
}
