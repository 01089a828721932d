/*
 * Wraps two persisted records, a cash register and a branch server, as editable objects whose
 * properties read and write straight through to the underlying entity. Flag fields stored as
 * "S"/"N" text are exposed as booleans, and passwords are kept Base64-encoded in the entity. Each
 * setter raises PropertyChanged with its own property name. DefinicaoCaixa holds a reference to
 * its DefinicaoFilial. ObterConexaoDoCaixa uses both objects to build an Oracle connection string
 * and open persistence through PersistenciaOracle.
 */
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.Utilidades.Conversores;
using System;
using System.ComponentModel;
using System.Data;
using System.Text;

namespace ZalteVex.EstruturaDeCaixas
{
    /// <summary>
    /// Every property reads and writes the wrapped PCCAIXASFATURAMENTOAUTOSERV, so edits go
    /// straight to the entity exposed by Entidade. The numeric prefixes in the display names set
    /// the order the properties are listed in.
    /// </summary>
    public class DefinicaoCaixa : INotifyPropertyChanged
    {
        private PCCAIXASFATURAMENTOAUTOSERV _caixa;

        public PCCAIXASFATURAMENTOAUTOSERV Entidade { get { return _caixa; } }

        /// <summary>
        /// Neither argument is checked for null. ObterConexaoDoCaixa dereferences Filial, so a
        /// register that will open a connection needs a non-null branch.
        /// </summary>
        public DefinicaoCaixa(DefinicaoFilial filial, PCCAIXASFATURAMENTOAUTOSERV definicao)
        {
            _caixa = definicao;
            Filial = filial;
        }

        [Browsable(false)]
        public DefinicaoFilial Filial { get; internal set; }

        [ReadOnly(true), DisplayName("01 - Número do caixa")]
        public int NumeroDoCaixa
        {
            // The stored number is converted on every read, and the setter writes it back as a
            // decimal.
            get { return Convert.ToInt32(_caixa.Numcaixa); }
            set { _caixa.Numcaixa = Convert.ToDecimal(value); DoPropertyChanged("NumeroDoCaixa"); }
        }

        [DisplayName("02 - Descricao")]
        public string Descricao
        {
            get { return _caixa.Descricao; }
            set { _caixa.Descricao = value; DoPropertyChanged("Descricao"); }
        }

        [DisplayName("03 - IP")]
        public string Ip
        {
            get { return _caixa.Endereco; }
            set { _caixa.Endereco = value; DoPropertyChanged("Ip"); }
        }

        [TypeConverter(typeof(ConversorBool)), DisplayName("04 - Bloqueado")]
        public bool Bloqueado
        {
            // A null Ativo counts as "N", so a register with no flag reads as blocked. "S" reads
            // as not blocked. The setter inverts the value: true stores "N" and false stores "S".
            get { return (_caixa.Ativo ?? "N") == "N"; }
            set { _caixa.Ativo = value ? "N": "S"; DoPropertyChanged("Bloqueado"); }
        }

        [DisplayName("01 - Nome do serviço do banco")]
        public string NomeServicoDoBanco
        {
            get { return _caixa.Nomeservicobanco; }
            set { _caixa.Nomeservicobanco = value; DoPropertyChanged("NomeServicoDoBanco"); }
        }

        [DisplayName("02 - Usuário do banco")]
        public string UsuarioBanco
        {
            get { return _caixa.Usuariobanco; }
            set { _caixa.Usuariobanco = value; DoPropertyChanged("UsuarioBanco"); }
        }

        [DisplayName("03 - Senha do banco")]
        public string SenhaBanco
        {
            get 
            {
                // With no stored password the getter returns "CAIXA", so callers never see an
                // empty value. A stored value that is not valid Base64 makes
                // Convert.FromBase64String throw.
                if (_caixa.Senhabanco != null && _caixa.Senhabanco.Length > 0)
                    return Encoding.UTF8.GetString(Convert.FromBase64String(_caixa.Senhabanco ?? String.Empty));
                else
                    return "CAIXA";
            }
            // A null value is encoded as empty text. That stores an empty string, so the next read
            // falls back to "CAIXA".
            set { _caixa.Senhabanco = Convert.ToBase64String(Encoding.UTF8.GetBytes(value ?? String.Empty)); DoPropertyChanged("SenhaBanco"); }
        }

        public string CodigoFilial
        {
            get
            {
                // Returns an empty string instead of throwing when no branch is attached.
                if (Filial == null) return String.Empty;
                return Filial.CodigoFilial;
            }
        }

        /// <summary>
        /// The name passed in must match the property name exactly, because binding listeners match
        /// on it.
        /// </summary>
        private void DoPropertyChanged(string propriedade)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propriedade));
        }
        public IPersistencia ObterConexaoDoCaixa()
        {
            return ObterConexaoDoCaixa(this);
        }
        /// <summary>
        /// The branch type chooses the target. For a Loja branch it connects with the branch's
        /// address, SID, user and decoded password. For any other type it uses the register's own
        /// IP, service name and credentials, with "XE" and "CAIXA" as fallbacks for empty values.
        /// The port is fixed in both forms.
        /// </summary>
        public static IPersistencia ObterConexaoDoCaixa(DefinicaoCaixa definicao)
        {
            string stringDeConexao = String.Empty;
            if (definicao.Filial.Tipo == TipoDeFilial.Loja)
                stringDeConexao = String.Format(@"Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT=1521)))(CONNECT_DATA=(SID={1})));User ID={2};Password={3}",
                    definicao.Filial.Endereco, definicao.Filial.NomeDoServico, definicao.Filial.Usuario, definicao.Filial.ObterSenhaInformada());
            else
                stringDeConexao = String.Format(@"Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT=1521))(CONNECT_DATA=(SERVICE_NAME={1})));User ID={2};Password={3}",
                definicao.Ip, (definicao.NomeServicoDoBanco ?? String.Empty) == String.Empty ? "XE" : definicao.NomeServicoDoBanco, (definicao.UsuarioBanco ?? String.Empty) == String.Empty ? "CAIXA" : definicao.UsuarioBanco, (definicao.SenhaBanco ?? String.Empty) == String.Empty ? "CAIXA" : definicao.SenhaBanco);

            // Only the connection string is built here. Opening the connection and handling
            // failures are left to the instance PersistenciaOracle returns.
            return PersistenciaOracle.NovaInstancia(stringDeConexao);

        }
        public event PropertyChangedEventHandler PropertyChanged;
        public override string ToString()
        {
            // Shows the register number, or empty text when no entity is wrapped.
            if (_caixa == null) return String.Empty;
            return _caixa.Numcaixa.ToString();
        }
    }

    /// <summary>
    /// Wraps a PCSERVIDORDELOJA. It supplies the branch connection settings that DefinicaoCaixa
    /// uses for Loja-type branches.
    /// </summary>
    public class DefinicaoFilial : INotifyPropertyChanged
    {
        private PCSERVIDORDELOJA _filial;

        public PCSERVIDORDELOJA Entidade { get { return _filial; } }

        public DefinicaoFilial(PCSERVIDORDELOJA filial)
        {
            _filial = filial;
        }

        [Category("Informações da filial"), DisplayName("01 - Código da Filial"), ReadOnly(true)]
        public string CodigoFilial
        {
            get { return _filial.Codfilial; }
            set { _filial.Codfilial = value; DoPropertyChanged("CodigoFilial"); }
        }

        [Category("Informações da filial"), DisplayName("02 - Exibir caixas no monitoramento"), System.ComponentModel.TypeConverter(typeof(ConversorBool))]
        public bool ExibirCaixasNoMonitoramento
        {
            // Only the exact text "S" reads as true. Null or any other value reads as false.
            get { return _filial.Exibircaixasmonitoramento == "S"; }
            set { _filial.Exibircaixasmonitoramento = value ? "S" : "N"; DoPropertyChanged("ExibirCaixasNoMonitoramento"); }
        }

        [Category("Informações da filial"), DisplayName("02.1 - Quando percentual menor que")]
        public int MenorPercentualPermitido
        {
            // A null Percentualcritico reads as 0. Convert.ToInt32 rounds a decimal to the nearest
            // even integer, so 12.5 reads as 12 and 13.5 reads as 14.
            get { return Convert.ToInt32(_filial.Percentualcritico ?? 0); }
            set { _filial.Percentualcritico = Convert.ToDecimal(value); DoPropertyChanged("MenorPercentualPermitido"); }
        }

        [Category("Informações da filial"), DisplayName("03 - Tipo de servidor")]
        public TipoDeFilial Tipo
        {
            get
            {
                // Only "LJ" maps to Loja. Every other stored code, including null, reads as
                // Nenhum.
                return _filial.Tipodeservidor == "LJ" ? TipoDeFilial.Loja : TipoDeFilial.Nenhum;
            }
            set
            {
                switch (value)
                {
                    case TipoDeFilial.Nenhum:
                        _filial.Tipodeservidor = "N";
                        break;
                    case TipoDeFilial.Loja:
                        _filial.Tipodeservidor = "LJ";
                        break;
                    // Values outside the enum are stored as "N", the same as Nenhum.
                    default:
                        _filial.Tipodeservidor = "N";
                        break;
                }
                DoPropertyChanged("Tipo");
            }
        }

        [Category("Informações da filial"), DisplayName("03.1 - Endereço de IP")]
        public string Endereco
        {
            get { return _filial.Endereco; }
            set { _filial.Endereco = value; DoPropertyChanged("Endereco"); }
        }

        [Category("Informações da filial"), DisplayName("03.2 - Nome do serviço")]
        public string NomeDoServico
        {
            get { return _filial.Nomedoservico; }
            set { _filial.Nomedoservico = value; DoPropertyChanged("NomeDoServico"); }
        }

        [Category("Informações da filial"), DisplayName("03.3 - Usuário do banco")]
        public string Usuario
        {
            get { return _filial.Usuariobanco; }
            set { _filial.Usuariobanco = value; DoPropertyChanged("Usuario"); }
        }

        [Category("Informações da filial"), DisplayName("03.4 - Senha do banco")]
        public string Senha
        {
            get
            {
                // Returns asterisks as long as the stored Base64 text, not the plain password. For
                // example, "abc" is stored as "YWJj" and shown as "****". Use ObterSenhaInformada
                // to get the real password.
                if (_filial.Senhabanco != null && _filial.Senhabanco.Length > 0)
                    return new String('*', _filial.Senhabanco.Length);
                else
                    return String.Empty;
            }
            // Whatever is assigned is encoded as a new password. If the masked text is written
            // back, the asterisks themselves become the stored password.
            set { _filial.Senhabanco = Convert.ToBase64String(Encoding.UTF8.GetBytes(value ?? "")); DoPropertyChanged("Senha"); }
        }

        [Category("Informações da filial"), DisplayName("04 - Exibir caixas bloqueados"), System.ComponentModel.TypeConverter(typeof(ConversorBool))]
        public bool ExibirCaixasBloqueados
        {
            get { return _filial.Exibircaixasbloqueados == "S"; }
            set { _filial.Exibircaixasbloqueados = value ? "S" : "N"; DoPropertyChanged("ExibirCaixasBloqueados"); }
        }

        /// <summary>
        /// Decodes the stored Base64 back to UTF-8 text. It returns empty when nothing is stored,
        /// and ObterConexaoDoCaixa places the result straight into the connection string.
        /// </summary>
        public string ObterSenhaInformada()
        {
            if (_filial.Senhabanco != null && _filial.Senhabanco.Length > 0)
                return Encoding.UTF8.GetString(Convert.FromBase64String(_filial.Senhabanco));
            else
                return String.Empty;
        }
        private void DoPropertyChanged(string propriedade)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propriedade));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public override string ToString()
        {
            // Shows the branch code, or empty text when no entity is wrapped.
            if (_filial == null)
                return String.Empty;
            return _filial.Codfilial;
        }
    }
}
