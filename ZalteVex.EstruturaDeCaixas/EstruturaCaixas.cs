/*
 * Loads registers, billing registers and store servers through IPersistencia, then fills in what
 * is missing: an inactive billing entry for each register number that has no billing entry and
 * belongs to a branch, then a store-server row for each branch code that registers use but servers
 * lack. Each insert is persisted and also appended to the in-memory array, so the public arrays
 * match the database after construction. The definition properties are built lazily on first read
 * and then cached. Branch definitions feed the register definitions, which keep only active
 * billing entries for open registers.
 */
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using System.Collections.Generic;
using System.Linq;

namespace ZalteVex.EstruturaDeCaixas
{
    public class EstruturaCaixas
    {
        private PCCAIXA[] _caixasZalteVex = null;
        private PCCAIXASFATURAMENTOAUTOSERV[] _caixasFaturamento = null;
        private PCSERVIDORDELOJA[] _filiaisServidores = null;
        private DefinicaoFilial[] _definicaoFiliaisFaturamento = null;
        private DefinicaoCaixa[] _definicaoCaixasFaturamento = null;

        public PCCAIXA[] CaixasZalteVex
        {
            get
            {
                return this._caixasZalteVex;
            }
        }

        public PCCAIXASFATURAMENTOAUTOSERV[] CaixasFaturamento
        {
            get
            {
                return this._caixasFaturamento;
            }
        }

        public PCSERVIDORDELOJA[] FiliaisServidores
        {
            get
            {
                return this._filiaisServidores;
            }
        }

        public DefinicaoFilial[] DefinicaoFiliaisFaturamento
        {
            get
            {
                if (this._definicaoFiliaisFaturamento == null)
                {
                    // Built once from FiliaisServidores, so it includes servers the constructor
                    // inserted. Each read returns a fresh copy of the cached array, so callers
                    // changing it leave the cache intact.
                    this._definicaoFiliaisFaturamento = (from filial in this.FiliaisServidores
                                                         select new DefinicaoFilial(filial)).ToArray<DefinicaoFilial>();
                }

                return this._definicaoFiliaisFaturamento.ToArray<DefinicaoFilial>();
            }
        }

        public DefinicaoCaixa[] DefinicaoCaixasFaturamento
        {
            get
            {
                if (this._definicaoCaixasFaturamento == null)
                {
                    this.BuscarDefinicaoDeCaixasDoFaturamento();
                }

                // Unlike DefinicaoFiliaisFaturamento, this returns the cached array itself, not a
                // copy.
                return this._definicaoCaixasFaturamento;
            }
        }

        private void BuscarDefinicaoDeCaixasDoFaturamento()
        {
            // Cross join of every register with every billing entry. A pair is kept when the
            // numbers match, the register has no Dtfim, the register has a branch code and the
            // entry has Ativo "S". Entries the constructor inserts have Ativo "N", so they show
            // here only once activated. A register number listed twice in billing yields two
            // definitions.
            this._definicaoCaixasFaturamento = (from item in (from caixa in this.CaixasZalteVex
                                                              from caixaFaturamento in this.CaixasFaturamento
                                                              select new { caixa, caixaFaturamento })
                                                where (item.caixa.Numcaixa == item.caixaFaturamento.Numcaixa && item.caixa.Dtfim.HasValue == false && string.IsNullOrEmpty(item.caixa.Codfilial) == false && item.caixaFaturamento.Ativo == "S")
                                                select new DefinicaoCaixa(
                                                (from filial in this.DefinicaoFiliaisFaturamento
                                                 where filial.CodigoFilial == item.caixa.Codfilial
                                                 select filial).FirstOrDefault<DefinicaoFilial>(), item.caixaFaturamento)).ToArray();
        }

        public EstruturaCaixas(IPersistencia persistencia)
        {
            _caixasZalteVex = persistencia.CarregarLista(new PCCAIXA()).ToArray<PCCAIXA>();
            _caixasFaturamento = persistencia.CarregarLista(new PCCAIXASFATURAMENTOAUTOSERV()).ToArray<PCCAIXASFATURAMENTOAUTOSERV>();
            _filiaisServidores = persistencia.CarregarLista(new PCSERVIDORDELOJA()).ToArray<PCSERVIDORDELOJA>();

            // Both steps work on the arrays just loaded, and each appends its inserts to its own
            // array.
            IncluirCaixasInexistenteNoFaturamento(persistencia);
            InserirRegrasInexistentesDeFiliais(persistencia);            
        }
        
        private void InserirRegrasInexistentesDeFiliais(IPersistencia persistencia)
        {
            List<PCSERVIDORDELOJA> novasFiliais = new List<PCSERVIDORDELOJA>();
            // Gives distinct codes of registers with no matching store server, so a code shared by
            // several registers is inserted once. Null or empty codes are skipped below.
            foreach (string codigoDaFilial in (from item in this._caixasZalteVex
                                               where (from fl in this._filiaisServidores select fl.Codfilial).Contains<string>(item.Codfilial) == false
                                               select item.Codfilial).Distinct<string>())
            {
                if (string.IsNullOrEmpty(codigoDaFilial) == false)
                {
                    var novaFilial = new PCSERVIDORDELOJA();
                    novaFilial.Codfilial = codigoDaFilial;
                    novaFilial.Exibircaixasmonitoramento = "S";
                    novaFilial.Percentualcritico = new decimal?(new decimal(100));
                    novaFilial.Tipodeservidor = "N";
                    persistencia.Persistir(TipoPersistencia.Inserir, novaFilial);
                    novasFiliais.Add(novaFilial);
                }
            }

            // Appended so FiliaisServidores and the lazy branch definitions include the new rows.
            _filiaisServidores = _filiaisServidores.Concat(novasFiliais).ToArray();
        }

        private void IncluirCaixasInexistenteNoFaturamento(IPersistencia persistencia)
        {
            // Finds registers whose number has no billing entry and that have a branch code.
            // Registers with Dtfim set are included too.
            var caixasInexistentes = (from caixa in this._caixasZalteVex
                                      where (from cx in this._caixasFaturamento select cx.Numcaixa).Contains(caixa.Numcaixa) == false && string.IsNullOrEmpty(caixa.Codfilial) == false
                                      select caixa).ToList();
            List<PCCAIXASFATURAMENTOAUTOSERV> novasCaixas = new List<PCCAIXASFATURAMENTOAUTOSERV>();
            foreach (PCCAIXA caixa in caixasInexistentes)
            {
                var item = new PCCAIXASFATURAMENTOAUTOSERV();
                item.Numcaixa = caixa.Numcaixa;
                // For register 12 the description becomes "CAIXA 12". The entry is created
                // inactive.
                item.Descricao = "CAIXA " + caixa.Numcaixa;
                item.Ativo = "N";
                item.Usuario = "caixa";
                item.Senha = "caixa";
                item.Endereco = "127.0.0.1";
                persistencia.Persistir(TipoPersistencia.Inserir, item);
                novasCaixas.Add(item);
            }

            _caixasFaturamento = _caixasFaturamento.Concat(novasCaixas).ToArray();
        }
    }
}
