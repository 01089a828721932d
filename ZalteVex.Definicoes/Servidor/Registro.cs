/*
 * Holds the server's configuration as one object that is persisted in two ways: as XML in a file
 * beside the running assembly, and as a tree of values under a current-user registry key.
 * GetInstance loads the XML through CarregarConfiguracoes, or falls back to the private
 * constructor, which fills in defaults and immediately writes them back to the XML file. Salvar
 * writes the object's sections into the registry, and the Obter* readers rebuild the same sections
 * from it. Each reader goes through ObterValorDaChave, which also writes a default for any value
 * it finds missing. Per-table numbering ranges are kept in registry subkeys and guarded by a
 * stored hash. Smaller helpers check registry keys and values, installed services and write
 * permission on a path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Data.SqlClient;
using System.Text;
using ZalteVex.Utilidades;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.Security.Cryptography;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Reflection;

namespace ZalteVex.Definicoes.Servidor
{
	/// <summary>
	/// Configuration root: the XML serializer stores its public properties, and the registry
	/// readers and writers map each nested section to a subkey of the same name.
	/// </summary>
	public class Registro
	{
		public const Int32 WM_ATIVAR = 1029;
		public const Int32 WM_DESATIVAR = 1030;
		public const Int32 WM_FECHAR = 1031;

		/// <summary>
		/// Key into ExecutavelDoServico; it is also the only entry in ServicosDisponiveis.
		/// </summary>
		public const string SERVICO_CARGA = "ServidorCarga";

		#region Campos

		/// <summary>
		/// Cached result of the first GetInstance call, shared by the whole process.
		/// </summary>
		private static Registro instance;
		private string[] _servicosDisponiveis;
		[XmlIgnore]
		private Dictionary<string, string> _executavelDoServico;

		#endregion

		#region Propriedades

		/// <summary>
		/// Built lazily on first read and then reused; it has no setter, so callers can only get
		/// this one array.
		/// </summary>
		public string[] ServicosDisponiveis
		{
			get
			{
				if (_servicosDisponiveis == null)
				{
					_servicosDisponiveis = new string[] { SERVICO_CARGA };
				}

				return _servicosDisponiveis;
			}
		}

		/// <summary>
		/// Maps a service name to the full path of its executable.
		/// </summary>
		[XmlIgnore]
		public Dictionary<string, string> ExecutavelDoServico
		{
			// The path is combined from DiretorioDeInstalacao on the first read and then cached,
			// so a later change to DiretorioDeInstalacao does not show up here. With an empty
			// installation directory, Path.Combine returns just the file name.
			get
			{
				if (_executavelDoServico == null)
				{
					_executavelDoServico = new Dictionary<string, string>() 
					{ 
						{ SERVICO_CARGA, Path.Combine(DiretorioDeInstalacao, "ZalteVex.ServidorCarga.Servico.exe") } //ServidorCarga
					};
				}

				return _executavelDoServico;
			}
		}

		#endregion

		/// <summary>
		/// Adds an Allow rule giving the current Windows user's SID FullControl over the path. The
		/// rule uses container and object inheritance with NoPropagateInherit, so it reaches only
		/// direct children. The change is applied by writing the modified security descriptor back.
		/// </summary>
		private void GrantAccess(string fullPath)
		{
			DirectoryInfo dInfo = new DirectoryInfo(fullPath);

			DirectorySecurity dSecurity = dInfo.GetAccessControl();

			dSecurity.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));

			dInfo.SetAccessControl(dSecurity);
		}

		/// <summary>
		/// Serializes this instance to the configuration XML in the assembly's folder, then grants
		/// the current user rights on that file.
		/// </summary>
		public void SalvarConfiguracoes()
		{
			// The same folder is used by CarregarConfiguracoes, so a save here is what the next
			// load reads.
			var caminho = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

			try
			{
				Serializador.SerializarParaArquivo(this, caminho + @"\ZalteVex.Configuracao.xml");

				GrantAccess(caminho + @"\ZalteVex.Configuracao.xml");
			}
			catch (PlatformNotSupportedException)
			{
				// File rights are Windows only; elsewhere (Mono) the saved file keeps its folder's rights.
			}
			catch (Exception ex)
			{
				// Wraps any other failure, from serialization or from setting rights, with the
				// target folder in the message; {0} inserts a line break before the folder name.
				// The original exception is kept as the inner exception.
				throw new Exception(string.Format("Falha ao salvar arquivo de configuração {0} no diretório {1}", Environment.NewLine, caminho), ex);
			}
		}

        /// <summary>
        /// Returns true only when at least one Allow rule that grants some write right applies to
        /// the current user, and no matching Deny rule comes first. A file path is checked with the
        /// file's ACL and anything else as a directory. Any exception, including a missing path or
        /// denied access, yields false.
        /// </summary>
        public static bool PermissaoEscrita(string diretorio)
        {
            try
            {
				FileSystemSecurity fileSecurity;
				if (File.Exists(diretorio))
				{
					fileSecurity = File.GetAccessControl(diretorio);
				}
				else
				{
					fileSecurity = Directory.GetAccessControl(diretorio);
				}

                // Includes both explicit and inherited rules, with identities given as account
                // names where the call can express them.
                AuthorizationRuleCollection accessRules = fileSecurity.GetAccessRules(true, true, typeof(NTAccount));


                WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                bool retorno = false;
                // Rules are checked in the order the collection gives them. The first matching
                // Deny ends the loop with false, even if an earlier Allow already set retorno.
                foreach (FileSystemAccessRule fsar in accessRules)
                {
                    // FileSystemRights.Write combines several bits, so a rule that grants any one
                    // of them is counted.
                    if ((fsar.FileSystemRights & FileSystemRights.Write) != 0)
                    {
                        // Identities still in SID form are checked by SID; all others are checked
                        // by account or group name through IsInRole.
                        if (fsar.IdentityReference.Value.StartsWith("S-1-"))
                        {
                            var sid = new SecurityIdentifier(fsar.IdentityReference.Value);
                            if (!principal.IsInRole(sid))
                            {
                                continue; // this rule does not match
                            }
                        }
                        else if (!principal.IsInRole(fsar.IdentityReference.Value))
                        {
                            continue; // this rule does not match
                        }

                        if (fsar.AccessControlType == AccessControlType.Deny)
                        {
                            return false;
                        }
                        else if (fsar.AccessControlType == AccessControlType.Allow)
                        {
                            retorno = true;
                        }
                    }
                }

                return retorno;
            }
            catch // could also be an UnauthorizedAccessException
            {
                return false;
            }
        }

		/// <summary>
		/// Returns a fresh instance deserialized from the XML beside the assembly if that file
		/// exists. Otherwise it uses the private constructor, which also writes a default file.
		/// </summary>
		public static Registro CarregarConfiguracoes()
		{
			var caminho = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			if (File.Exists(caminho + @"\ZalteVex.Configuracao.xml"))
				return Serializador.DeserializarDeArquivo<Registro>(caminho + @"\ZalteVex.Configuracao.xml");

			return new Registro();	
		}

        /// <summary>
        /// Lazy, cached access: only the first call loads from disk, and every later call returns
        /// that same object even if the file changes.
        /// </summary>
        public static Registro GetInstance()
        {
            if (instance == null)
            {
                instance = CarregarConfiguracoes();
            }
            return instance;
        }

		/// <summary>
		/// Private, so outside this class instances come only from GetInstance,
		/// CarregarConfiguracoes or deserialization. It sets every section to its default and then
		/// saves the XML. Any exception, including one from SalvarConfiguracoes, is swallowed, so
		/// construction itself never throws.
		/// </summary>
		private Registro()
		{
			try
			{
				// These are the defaults for a new configuration. The registry reader
				// ObterInformacoesFaturamento uses the same values for keys it finds missing.
				Faturamento = new Faturamento()
				{
					FaturamentoLimitado = true,
					ExibirPendencias = "N",
					ProcessamentoServico = false,
					RecepcaoJson = false,
					FaturamentosSimultaneos = 10,
					TipoDeProcessamento = TipoDeProcessamento.Thread,
					DllIntegracao = String.Empty,
					ClasseDoProcessador = String.Empty,
					MarcoZero = "7,0",
					MonitorarLog = false,
					IgnorarPrecisaoDosCampos = false,
					EnderecoFila = String.Empty,
					UsuarioFila = String.Empty,
					SenhaFila = String.Empty,
					PortaFila = "5672",
					QtdDiaslog = String.Empty
				};

				DiretorioRecebimentoArquivos = @"C:\WINTHOR\PROD\MOD-020\SERVIDOR\";
				DiretorioArquivosRejeitados = @"C:\WINTHOR\PROD\MOD-020\SERVIDOR\NAO PROCESSADOS\";
				DiretorioDeInstalacao = @"";
				ConfiguracaoEfetuada = false;
				TipoDeServidor = TipoDeServidor.ServidorUnico;
				// Entries are separated by semicolons, and each entry has four pipe-separated
				// fields. The third field holds the arguments, with an {ip} placeholder.
				AcoesCustomizadas = @"PING|ping|{ip} -t|0;Conectar via Ultra VNC|%PROGRAMFILES%\UltraVnc\vncviewer.exe|/connect {ip}|0;Conectar via TS|mstsc|/v:{ip}|0";
				// A new GUID is generated for every newly constructed configuration. A saved
				// configuration keeps its own value.
				Identificacao = Guid.NewGuid().ToString();
				ServidorParalelo = false;
				MonitorarNFCe = false;

				ServidorDeLoja = new ServidorDeLoja()
				{
					CodigoDaFilial = "",
					NumeroDaRegiao = 0,
					EnderecoServidor = "",
					NomeServicoServidor = "",
					UsuarioServidor = "",
					StringDeConexao = "",
					TipoServico = "SID"
				};

				ServidorDeCarga = new ServidorDeCarga()
				{
					CargaAutomaticaAtiva = false,
					AtualizarServidorAntesDaCarga = false,
					HorariosCargaAutomatica = String.Empty,
					TabelasCargaParcial = String.Empty,
					HorariosCargaAutomaticaDeGrupo = String.Empty
				};

				// The eight per-type defaults add up to TotalThreads: 8+8+2+1+1+1+2+2 = 25.
				FaturamentosSimultaneos = new FaturamentosSimultaneos()
				{
					VendaNF = 8,
					Venda = 8,
					Complemento_cancelamento = 2,
					Recarga = 1,
					Giftcard = 1,
					RecebimentoFatura = 1,
					Complemento = 2,
					Orcamentos = 2,
					TotalThreads = 25

				};

				BancoDeDados = new BancoDeDados()
				{
					Servidor = String.Empty,
					Usuario = String.Empty,
					Endereco = String.Empty,
					NomeDoServico = String.Empty,
					StringDeConexao = String.Empty,
					DefinicaoSimples = true,
					Porta = "1521",
					TipoServico = "SID",
				};

				Auditoria = new Auditoria
				{
					AuditoriaAtiva = false,
					HorarioAuditoria = "09:00",
					DestinatariosEmail = String.Empty,
					UsuarioSO = String.Empty,
					SenhaUsuarioSO = String.Empty,
					TimeOutParaValidarConexao = 3000,
					ExibirLogCaixa = false
				};

				SincronizacaoAutomatica = new SincronizacaoAutomatica
				{
					MinutosEntreSincronizacao = 60,
					GerarLog = false
				};

				WinthorAnyWhere = new WinthorAnyWhere
				{
					UsuarioWinthor = String.Empty
				};

				// Persisting here means a first run with no XML file leaves a default file behind
				// for the next load.
				SalvarConfiguracoes();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Moves settings from a FATURAMENTO subkey of the given key into the XML file. It reads
        /// every section, which also fills missing values with defaults, saves the XML, then
        /// deletes the whole FATURAMENTO subtree and closes the parent key. Nothing happens if the
        /// key is null or has no FATURAMENTO subkey.
        /// </summary>
        private void CopiarRegistros(RegistryKey registro)
        {
            if (registro != null)
            {
                if (registro.OpenSubKey("FATURAMENTO") != null)
                {
                    // CreateSubKey opens the existing subkey with write access. The readers below
                    // need that, because ObterValorDaChave writes defaults for missing values.
                    RegistryKey registroCopia = registro.CreateSubKey("FATURAMENTO");

                    if (registroCopia != null)
                    {
                        // ObterInformacoesGerais must run before ObterInformacoesDeBancoDeDados,
                        // because that reader uses TipoDeServidor to decide DefinicaoSimples.
                        ObterInformacoesGerais(registroCopia);
                        ObterInformacoesDeBancoDeDados(registroCopia);
                        ObterInformacoesAuditoria(registroCopia);
                        ObterInformacoesWinthorAnyWhere(registroCopia);
                        ObterInformacoesServidorDeCarga(registroCopia);
                        ObterInformacoesServidorDeLoja(registroCopia);
                        ObterInformacoesFaturamento(registroCopia);
                        ObterFaturamentosSimultaneos(registroCopia);
                        ObterInformacoesSincronizacaoAutomatica(registroCopia);

                        // The subtree is deleted only after the XML has been saved. If saving
                        // throws, the registry copy stays in place.
                        SalvarConfiguracoes();

                        if (registroCopia != null)
                            registro.DeleteSubKeyTree("FATURAMENTO");

                        registro.Close();                      
                    }
                }
            }
        }

		/// <summary>
		/// Reads the top-level values straight from the given key, using the same defaults as the
		/// constructor. TipoDeServidor falls back to the enum value 1 when the DWord is missing.
		/// </summary>
		private void ObterInformacoesGerais(RegistryKey registro)
		{
			DiretorioRecebimentoArquivos = ObterValorDaChave<String>(registro, "DiretorioRecebimentoArquivos", @"C:\WINTHOR\PROD\MOD-020\SERVIDOR\", RegistryValueKind.String);
			DiretorioArquivosRejeitados = ObterValorDaChave<String>(registro, "DiretorioArquivosRejeitados", @"C:\WINTHOR\PROD\MOD-020\SERVIDOR\NAO PROCESSADOS\", RegistryValueKind.String);
			DiretorioDeInstalacao = ObterValorDaChave<String>(registro, "DiretorioInstalacao", string.Empty, RegistryValueKind.String);
			ConfiguracaoEfetuada = ObterValorDaChave<bool>(registro, "ConfiguracaoEfetuada", default(Boolean), RegistryValueKind.DWord);
			TipoDeServidor = (TipoDeServidor)ObterValorDaChave<int>(registro, "TipoDeServidor", 1, RegistryValueKind.DWord);
			AcoesCustomizadas = ObterValorDaChave<String>(registro, "AcoesCustomizadas", @"PING|ping|{ip} -t|0;Conectar via Ultra VNC|%PROGRAMFILES%\UltraVnc\vncviewer.exe|/connect {ip}|0;Conectar via TS|mstsc|/v:{ip}|0", RegistryValueKind.String);
			// The lazy overload is used so that a new GUID is made, and written, only when no
			// Identificacao value exists yet.
			Identificacao = ObterValorDaChave<String>(registro, "Identificacao", () => { return Guid.NewGuid().ToString(); }, RegistryValueKind.String);
			ServidorParalelo = ObterValorDaChave<Boolean>(registro, "ServidorParalelo", false, RegistryValueKind.DWord);
			MonitorarNFCe = ObterValorDaChave<Boolean>(registro, "MonitorarNFCe", false, RegistryValueKind.DWord);
		}

		/// <summary>
		/// Reads a value, or seeds it. When the name is missing, it produces the default, writes it
		/// with the given kind and returns it. Otherwise the stored object is converted with
		/// Convert.ChangeType. For example, a DWord 1 read as bool becomes true, and any nonzero
		/// value does too. The name match uses LINQ Contains over GetValueNames, which is ordinal
		/// and case-sensitive. The key must have been opened writable for the seeding path to work.
		/// </summary>
		public T ObterValorDaChave<T>(RegistryKey registro, string chave, Func<T> obterValorPadrao, RegistryValueKind tipoDoValor)
		{
			if (!registro.GetValueNames().Contains(chave))
			{
				var valorPadrao = obterValorPadrao();

				registro.SetValue(chave, valorPadrao, tipoDoValor);

				return valorPadrao;
			}

			return (T)Convert.ChangeType(registro.GetValue(chave), typeof(T));
		}

		/// <summary>
		/// Convenience overload for a fixed default; it wraps the value in a lambda for the Func
		/// overload.
		/// </summary>
		public T ObterValorDaChave<T>(RegistryKey registro, string chave, T valorPadrao, RegistryValueKind tipoDoValor)
		{
			return ObterValorDaChave<T>(registro, chave, () => { return valorPadrao; }, tipoDoValor);
		}

		/// <summary>
		/// Replaces ServidorDeLoja with values from the ServidorDeLoja subkey, creating the subkey
		/// if needed. The local parameter is reassigned, so the Close below closes the subkey and
		/// not the caller's key.
		/// </summary>
		private void ObterInformacoesServidorDeLoja(RegistryKey registro)
		{
			registro = registro.CreateSubKey(@"ServidorDeLoja", RegistryKeyPermissionCheck.ReadWriteSubTree);

			ServidorDeLoja = new ServidorDeLoja
			(
				codigoDaFilial: ObterValorDaChave<string>(registro, "CodigoDaFilial", string.Empty, RegistryValueKind.String),
				numeroDaRegiao: ObterValorDaChave<int>(registro, "NumeroDaRegiao", default(int), RegistryValueKind.DWord),
				enderecoServidor: ObterValorDaChave<string>(registro, "EnderecoServidor", string.Empty, RegistryValueKind.String),
				nomeServicoServidor: ObterValorDaChave<string>(registro, "NomeServicoServidor", string.Empty, RegistryValueKind.String),
				usuarioServidor: ObterValorDaChave<string>(registro, "UsuarioServidor", string.Empty, RegistryValueKind.String),
				stringDeConexao: ObterValorDaChave<string>(registro, "StringDeConexao", string.Empty, RegistryValueKind.String) ?? string.Empty,
				senhaServidor: Encoding.ASCII.GetString(Convert.FromBase64String(ObterValorDaChave<string>(registro, "SenhaServidor", string.Empty, RegistryValueKind.String))),
				tipoServico : ObterValorDaChave<string>(registro, "TipoServico", "SID", RegistryValueKind.String)
			);

			registro.Close();
		}

		/// <summary>
		/// Same pattern as the store-server reader: the subkey is created if absent, every value is
		/// read or seeded, and then the subkey is closed.
		/// </summary>
		private void ObterInformacoesServidorDeCarga(RegistryKey registro)
		{
			registro = registro.CreateSubKey(@"ServidorDeCarga", RegistryKeyPermissionCheck.ReadWriteSubTree);
			ServidorDeCarga = new ServidorDeCarga
			(
				cargaAutomaticaAtiva: ObterValorDaChave<bool>(registro, "CargaAutomaticaAtiva", default(bool), RegistryValueKind.DWord),
				atualizarServidorAntesDaCarga: ObterValorDaChave<bool>(registro, "AtualizarServidorAntesDaCarga", false, RegistryValueKind.DWord),
				horariosCargaAutomatica: ObterValorDaChave<string>(registro, "HorariosCargaAutomatica", string.Empty, RegistryValueKind.String),
				tabelasCargaParcial: ObterValorDaChave<string>(registro, "TabelasCargaParcial", string.Empty, RegistryValueKind.String),
				horariosCargaAutomaticaDeGrupo: ObterValorDaChave<string>(registro, "HorariosCargaAutomaticaDeGrupo", string.Empty, RegistryValueKind.String)
			);

			registro.Close();
		}

		/// <summary>
		/// Reads the eight per-type counts, with zero as the default for each. TotalThreads is not
		/// read from the registry. Value names must match those used by
		/// SalvarInformacoesFaturamentosSimultaneos, such as "VendaNf" and "Recebimentofatura".
		/// </summary>
		private void ObterFaturamentosSimultaneos(RegistryKey registro)
		{
			registro = registro.CreateSubKey(@"FaturamentosSimultaneos", RegistryKeyPermissionCheck.ReadWriteSubTree);
			FaturamentosSimultaneos = new FaturamentosSimultaneos
			(
				vendaNf: ObterValorDaChave<int>(registro, "VendaNf", default(int), RegistryValueKind.DWord),
				venda: ObterValorDaChave<int>(registro, "Venda", default(int), RegistryValueKind.DWord),
				complemento_cancelamento: ObterValorDaChave<int>(registro, "Complemento_cancelamento", default(int), RegistryValueKind.DWord),
				recarga: ObterValorDaChave<int>(registro, "Recarga", default(int), RegistryValueKind.DWord),
				giftcard: ObterValorDaChave<int>(registro, "Giftcard", default(int), RegistryValueKind.DWord),
				recebimentofatura: ObterValorDaChave<int>(registro, "Recebimentofatura", default(int), RegistryValueKind.DWord),
				complemento: ObterValorDaChave<int>(registro, "Complemento", default(int), RegistryValueKind.DWord),
				orcamentos: ObterValorDaChave<int>(registro, "Orcamentos", default(int), RegistryValueKind.DWord)
			);
		}

		/// <summary>
		/// Rebuilds Faturamento from its subkey. FaturamentosSimultaneos falls back to 10,
		/// MarcoZero to "7,0", PortaFila to "5672", and FaturamentoLimitado to true, matching the
		/// constructor. TipoDeProcessamento is read as a plain int.
		/// </summary>
		private void ObterInformacoesFaturamento(RegistryKey registro)
		{
			registro = registro.CreateSubKey(@"Faturamento", RegistryKeyPermissionCheck.ReadWriteSubTree);
			Faturamento = new Faturamento
			(
				faturamentosSimultaneos: ObterValorDaChave<int>(registro, "FaturamentosSimultaneos", 10, RegistryValueKind.DWord),
				tipoDeProcessamento: ObterValorDaChave<int>(registro, "TipoDeProcessamento", default(int), RegistryValueKind.DWord),
				dllIntegracao: ObterValorDaChave<string>(registro, "DllIntegracao", string.Empty, RegistryValueKind.String),
				classeDoProcessador: ObterValorDaChave<string>(registro, "ClasseDoProcessador", string.Empty, RegistryValueKind.String),
				marcoZero: ObterValorDaChave<string>(registro, "MarcoZero", "7,0", RegistryValueKind.String),
				exibirPendencias: ObterValorDaChave<string>(registro, "ExibirPendencias", "N", RegistryValueKind.String),
				monitorarLog: ObterValorDaChave<bool>(registro, "MonitorarLog", default(bool), RegistryValueKind.DWord),
				ignorarPrecisaoDosCampos: ObterValorDaChave<bool>(registro, "IgnorarPrecisaoDosCampos", default(bool), RegistryValueKind.DWord),
				faturamentoLimitado: ObterValorDaChave<bool>(registro, "FaturamentoLimitado", true, RegistryValueKind.DWord),
				ipFila: ObterValorDaChave<string>(registro, "EnderecoFila", string.Empty, RegistryValueKind.String),
				usuario: ObterValorDaChave<string>(registro, "UsuarioFila", string.Empty, RegistryValueKind.String),
				senha: ObterValorDaChave<string>(registro, "SenhaFila", string.Empty, RegistryValueKind.String),
				porta: ObterValorDaChave<string>(registro, "PortaFila", "5672", RegistryValueKind.String),
				qtdDiasLog: ObterValorDaChave<string>(registro, "QtdDiasLog", string.Empty, RegistryValueKind.String),
				recepcaoJson: ObterValorDaChave<bool>(registro, "RecepcaoJson", default(bool), RegistryValueKind.DWord),
				processamentoServico: ObterValorDaChave<bool>(registro, "ProcessamentoServico", default(bool), RegistryValueKind.DWord)
			);
		}

		/// <summary>
		/// A missing MinutosEntreSincronizacao is seeded as 60, as in the constructor.
		/// </summary>
		private void ObterInformacoesSincronizacaoAutomatica(RegistryKey registro)
		{
			registro = registro.CreateSubKey(@"SincronizacaoAutomatica", RegistryKeyPermissionCheck.ReadWriteSubTree);
			SincronizacaoAutomatica = new SincronizacaoAutomatica
			(
				minutosEntreSincronizacao: ObterValorDaChave<int>(registro, "MinutosEntreSincronizacao", 60, RegistryValueKind.DWord),
				gerarLog: ObterValorDaChave<bool>(registro, "GerarLog", default(bool), RegistryValueKind.DWord)
			);
		}

		/// <summary>
		/// Reads the audit section. SenhaUsuarioSO is decoded from Base64 of ASCII, and
		/// TimeOutParaValidarConexao defaults to 3000.
		/// </summary>
		private void ObterInformacoesAuditoria(RegistryKey registro)
		{
			registro = registro.CreateSubKey(@"Auditoria", RegistryKeyPermissionCheck.ReadWriteSubTree);

			Auditoria = new Auditoria
			 (
				auditoriaAtiva: ObterValorDaChave<bool>(registro, "AuditoriaAtiva", default(bool), RegistryValueKind.DWord),
				horarioAuditoria: ObterValorDaChave<string>(registro, "HorarioAuditoria", "09:00", RegistryValueKind.String),
				destinatariosEmail: ObterValorDaChave<string>(registro, "DestinatariosEmail", string.Empty, RegistryValueKind.String),
				usuarioSO: ObterValorDaChave<string>(registro, "UsuarioSO", string.Empty, RegistryValueKind.String),
				senhaUsuarioSO: Encoding.ASCII.GetString(Convert.FromBase64String(ObterValorDaChave<string>(registro, "SenhaUsuarioSO", string.Empty, RegistryValueKind.String))),
				timeOutParaValidarConexao: ObterValorDaChave<int>(registro, "TimeOutParaValidarConexao", 3000, RegistryValueKind.DWord),
				ExibirLogCaixa: ObterValorDaChave<bool>(registro, "ExibirLogCaixa", false, RegistryValueKind.DWord)
			 );
			registro.Close();
		}

		/// <summary>
		/// Reads the single UsuarioWinthor value from its own subkey.
		/// </summary>
		private void ObterInformacoesWinthorAnyWhere(RegistryKey registro)
		{
			registro = registro.CreateSubKey(@"WinthorAnyWhere", RegistryKeyPermissionCheck.ReadWriteSubTree);

			WinthorAnyWhere = new WinthorAnyWhere
			(
				usuarioWinthor: ObterValorDaChave<string>(registro, "UsuarioWinthor", string.Empty, RegistryValueKind.String)
			);
			registro.Close();
		}

		/// <summary>
		/// Reads the database section and decodes Senha from Base64 of ASCII. Porta defaults to
		/// "1521" and TipoServico to "SID".
		/// </summary>
		private void ObterInformacoesDeBancoDeDados(RegistryKey registro)
		{
			registro = registro.CreateSubKey(@"BancoDeDados", RegistryKeyPermissionCheck.ReadWriteSubTree);
			BancoDeDados = new BancoDeDados
			(
				Servidor: ObterValorDaChave<string>(registro, "Servidor", string.Empty, RegistryValueKind.String),
				Usuario: ObterValorDaChave<string>(registro, "Usuario", string.Empty, RegistryValueKind.String),
				Endereco: ObterValorDaChave<string>(registro, "Endereco", string.Empty, RegistryValueKind.String),
				NomeDoServico: ObterValorDaChave<string>(registro, "NomeDoServico", string.Empty, RegistryValueKind.String),
				Senha: Encoding.ASCII.GetString(Convert.FromBase64String(ObterValorDaChave<string>(registro, "Senha", string.Empty, RegistryValueKind.String))),
				StringDeConexao: ObterValorDaChave<string>(registro, "StringDeConexao", string.Empty, RegistryValueKind.String),
				DefinicaoSimples: ObterValorDaChave<bool>(registro, "DefinicaoSimples", true, RegistryValueKind.DWord) && TipoDeServidor != TipoDeServidor.ServidorDeLoja,
				Porta: ObterValorDaChave<string>(registro, "Porta", "1521", RegistryValueKind.String),
				TipoServico: ObterValorDaChave<string>(registro, "TipoServico", "SID", RegistryValueKind.String)
			);
			registro.Close();
		}

		/// <summary>
		/// Checks for a subkey under HKEY_CURRENT_USER. Any exception while opening, such as denied
		/// access, is reported as false.
		/// </summary>
		public bool ChaveExiste(string nomeDaChave)
		{
			bool existe = false;

			try
			{
				using (RegistryKey chave = Registry.CurrentUser.OpenSubKey(nomeDaChave))
					existe = (chave != null);
			}
			catch
			{
			}

			return existe;
		}

		/// <summary>
		/// Case-insensitive search for a value name under an HKEY_CURRENT_USER subkey. It compares
		/// both names upper-cased, and errors count as not found.
		/// </summary>
		public bool ValorExiste(string nomeDaChave, string nomeValor)
		{
			bool existe = false;

			try
			{
				using (RegistryKey chave = Registry.CurrentUser.OpenSubKey(nomeDaChave))
					if (chave != null)
					{
						foreach (String nome in chave.GetValueNames())
							if (nome.ToUpper() == nomeValor.ToUpper())
							{
								existe = true;
								break;
							}
					}
			}
			catch
			{
			}

			return existe;
		}

		/// <summary>
		/// Writes only when the subkey already exists and opens writable; a missing subkey is
		/// silently skipped.
		/// </summary>
		public void GravarValor(string nomeDaChave, string nomeValor, object valor, RegistryValueKind tipo)
		{
			using (RegistryKey chave = Registry.CurrentUser.OpenSubKey(nomeDaChave, true))
				if (chave != null)
					chave.SetValue(nomeValor, valor, tipo);
		}

		/// <summary>
		/// Passing false to DeleteValue means a value that does not exist is not treated as an
		/// error.
		/// </summary>
		public void ExcluirValor(string nomeDaChave, string nomeValor)
		{
			using (RegistryKey chave = Registry.CurrentUser.OpenSubKey(nomeDaChave, true))
				if (chave != null)
					chave.DeleteValue(nomeValor, false);
		}

		/// <summary>
		/// Writes the whole configuration into the registry tree that the Obter* readers use: the
		/// top-level values first, then one subkey per section. CreateSubKey creates the path if
		/// needed.
		/// </summary>
		public void Salvar()
		{
			using (RegistryKey registroFilial = Registry.CurrentUser.CreateSubKey(@"Software\VALRELIN\WinThor\MOD-020\FATURAMENTO\"))
			{
				registroFilial.SetValue("DiretorioRecebimentoArquivos", DiretorioRecebimentoArquivos, RegistryValueKind.String);
				registroFilial.SetValue("DiretorioInstalacao", DiretorioDeInstalacao, RegistryValueKind.String);
				registroFilial.SetValue("DiretorioArquivosRejeitados", DiretorioArquivosRejeitados, RegistryValueKind.String);
				// Booleans are passed with the DWord kind and read back through ChangeType, where
				// nonzero means true.
				registroFilial.SetValue("ConfiguracaoEfetuada", ConfiguracaoEfetuada, RegistryValueKind.DWord);
				registroFilial.SetValue("AcoesCustomizadas", AcoesCustomizadas, RegistryValueKind.String);
				registroFilial.SetValue("Identificacao", Identificacao, RegistryValueKind.String);
				registroFilial.SetValue("ServidorParalelo", ServidorParalelo, RegistryValueKind.DWord);
				registroFilial.SetValue("MonitorarNFCe", MonitorarNFCe, RegistryValueKind.DWord);

				SalvarInformacoesDeBancoDeDados(registroFilial);
				SalvarInformacoesAuditoria(registroFilial);
				SalvarInformacoesWinthorAnyWhere(registroFilial);
				SalvarInformacoesServidorDeCarga(registroFilial);
				SalvarInformacoesServidorDeLoja(registroFilial);
				SalvarInformacoesFaturamento(registroFilial);
				SalvarInformacoesFaturamentosSimultaneos(registroFilial);
				SalvarInformacoesSincronizacaoAutomatica(registroFilial);

				registroFilial.Close();
			}
		}

		/// <summary>
		/// Each Salvar* helper reassigns its parameter to the section subkey inside using, so only
		/// the subkey is closed and disposed. The caller's key stays open for the next section.
		/// </summary>
		private void SalvarInformacoesSincronizacaoAutomatica(RegistryKey registro)
		{
			using (registro = registro.CreateSubKey(@"SincronizacaoAutomatica"))
			{
				registro.SetValue("MinutosEntreSincronizacao", SincronizacaoAutomatica.MinutosEntreSincronizacao, RegistryValueKind.DWord);
				registro.SetValue("GerarLog", SincronizacaoAutomatica.GerarLog ? 1 : 0, RegistryValueKind.DWord);
				registro.Close();
			}
		}

		/// <summary>
		/// Writes every Faturamento field under the value names that ObterInformacoesFaturamento
		/// reads, including "QtdDiasLog" from the property QtdDiaslog.
		/// </summary>
		private void SalvarInformacoesFaturamento(RegistryKey registro)
		{
			using (registro = registro.CreateSubKey(@"Faturamento"))
			{
				registro.SetValue("FaturamentosSimultaneos", Faturamento.FaturamentosSimultaneos, RegistryValueKind.DWord);
				registro.SetValue("TipoDeProcessamento", Faturamento.TipoDeProcessamento, RegistryValueKind.DWord);
				registro.SetValue("DllIntegracao", Faturamento.DllIntegracao, RegistryValueKind.String);
				registro.SetValue("ClasseDoProcessador", Faturamento.ClasseDoProcessador, RegistryValueKind.String);
				registro.SetValue("ExibirPendencias", Faturamento.ExibirPendencias, RegistryValueKind.String);
				registro.SetValue("MonitorarLog", Faturamento.MonitorarLog, RegistryValueKind.DWord);
				registro.SetValue("IgnorarPrecisaoDosCampos", Faturamento.IgnorarPrecisaoDosCampos, RegistryValueKind.DWord);
				registro.SetValue("FaturamentoLimitado", Faturamento.FaturamentoLimitado, RegistryValueKind.DWord);
				registro.SetValue("EnderecoFila", Faturamento.EnderecoFila, RegistryValueKind.String);
				registro.SetValue("UsuarioFila", Faturamento.UsuarioFila, RegistryValueKind.String);
				registro.SetValue("SenhaFila", Faturamento.SenhaFila, RegistryValueKind.String);
				registro.SetValue("PortaFila", Faturamento.PortaFila, RegistryValueKind.String);
				registro.SetValue("QtdDiasLog", Faturamento.QtdDiaslog, RegistryValueKind.String);
				registro.SetValue("RecepcaoJson", Faturamento.RecepcaoJson, RegistryValueKind.DWord);
				registro.SetValue("ProcessamentoServico", Faturamento.ProcessamentoServico, RegistryValueKind.DWord);
				registro.Close();
			}
		}

		/// <summary>
		/// Writes the eight per-type counts; TotalThreads has no registry value.
		/// </summary>
		private void SalvarInformacoesFaturamentosSimultaneos(RegistryKey registro)
		{
			using (registro = registro.CreateSubKey(@"FaturamentosSimultaneos"))
			{
				registro.SetValue("Venda", FaturamentosSimultaneos.Venda, RegistryValueKind.DWord);
				registro.SetValue("VendaNf", FaturamentosSimultaneos.VendaNF, RegistryValueKind.DWord);
				registro.SetValue("Recebimentofatura", FaturamentosSimultaneos.RecebimentoFatura, RegistryValueKind.DWord);
				registro.SetValue("Recarga", FaturamentosSimultaneos.Recarga, RegistryValueKind.DWord);
				registro.SetValue("Orcamentos", FaturamentosSimultaneos.Orcamentos, RegistryValueKind.DWord);
				registro.SetValue("Giftcard", FaturamentosSimultaneos.Giftcard, RegistryValueKind.DWord);
				registro.SetValue("Complemento_cancelamento", FaturamentosSimultaneos.Complemento_cancelamento, RegistryValueKind.DWord);
				registro.SetValue("Complemento", FaturamentosSimultaneos.Complemento, RegistryValueKind.DWord);
				registro.Close();
			}
		}

		/// <summary>
		/// The password is written as Base64 of its ASCII bytes, and ObterInformacoesServidorDeLoja
		/// reverses that. Characters outside ASCII do not survive the ASCII encoding.
		/// </summary>
		private void SalvarInformacoesServidorDeLoja(RegistryKey registro)
		{
			using (registro = registro.CreateSubKey(@"ServidorDeLoja"))
			{
				registro.SetValue("CodigoDaFilial", ServidorDeLoja.CodigoDaFilial, RegistryValueKind.String);
				registro.SetValue("NumeroDaRegiao", ServidorDeLoja.NumeroDaRegiao, RegistryValueKind.DWord);
				registro.SetValue("EnderecoServidor", ServidorDeLoja.EnderecoServidor, RegistryValueKind.String);
				registro.SetValue("NomeServicoServidor", ServidorDeLoja.NomeServicoServidor, RegistryValueKind.String);
				registro.SetValue("UsuarioServidor", ServidorDeLoja.UsuarioServidor, RegistryValueKind.String);
				registro.SetValue("TipoServico", ServidorDeLoja.TipoServico, RegistryValueKind.String);
				registro.SetValue("SenhaServidor", Convert.ToBase64String(Encoding.ASCII.GetBytes(ServidorDeLoja.SenhaServidor)), RegistryValueKind.String);
				registro.Close();
			}
		}

		/// <summary>
		/// Writes the load-server schedule and table lists as strings, and its two flags as DWords.
		/// </summary>
		private void SalvarInformacoesServidorDeCarga(RegistryKey registro)
		{
			using (registro = registro.CreateSubKey(@"ServidorDeCarga"))
			{
				registro.SetValue("CargaAutomaticaAtiva", ServidorDeCarga.CargaAutomaticaAtiva, RegistryValueKind.DWord);
				registro.SetValue("AtualizarServidorAntesDaCarga", ServidorDeCarga.AtualizarServidorAntesDaCarga, RegistryValueKind.DWord);
				registro.SetValue("HorariosCargaAutomatica", ServidorDeCarga.HorariosCargaAutomatica, RegistryValueKind.String);
				registro.SetValue("HorariosCargaAutomaticaDeGrupo", ServidorDeCarga.HorariosCargaAutomaticaDeGrupo, RegistryValueKind.String);
				registro.SetValue("TabelasCargaParcial", ServidorDeCarga.TabelasCargaParcial, RegistryValueKind.String);
				registro.Close();
			}
		}

		/// <summary>
		/// Writes the audit section; SenhaUsuarioSO gets the same Base64-of-ASCII encoding its
		/// reader expects.
		/// </summary>
		private void SalvarInformacoesAuditoria(RegistryKey registro)
		{
			using (registro = registro.CreateSubKey(@"Auditoria"))
			{
				registro.SetValue("HorarioAuditoria", Auditoria.HorarioAuditoria, RegistryValueKind.String);
				registro.SetValue("DestinatariosEmail", Auditoria.DestinatariosEmail, RegistryValueKind.String);
				registro.SetValue("AuditoriaAtiva", Auditoria.AuditoriaAtiva, RegistryValueKind.DWord);
				registro.SetValue("UsuarioSO", Auditoria.UsuarioSO, RegistryValueKind.String);
				registro.SetValue("SenhaUsuarioSO", Convert.ToBase64String(Encoding.ASCII.GetBytes(Auditoria.SenhaUsuarioSO)), RegistryValueKind.String);
				registro.SetValue("TimeOutParaValidarConexao", Auditoria.TimeOutParaValidarConexao, RegistryValueKind.DWord);
				registro.SetValue("ExibirLogCaixa", Auditoria.ExibirLogCaixa, RegistryValueKind.DWord);
				registro.Close();
			}
		}

		private void SalvarInformacoesWinthorAnyWhere(RegistryKey registro)
		{
			using (registro = registro.CreateSubKey(@"WinthorAnyWhere"))
			{
				registro.SetValue("UsuarioWinthor", WinthorAnyWhere.UsuarioWinthor, RegistryValueKind.String);
			}
		}

		/// <summary>
		/// Writes the database section. Senha is Base64-encoded, and DefinicaoSimples is written as
		/// it stands, whatever the server type.
		/// </summary>
		private void SalvarInformacoesDeBancoDeDados(RegistryKey registro)
		{
			using (registro = registro.CreateSubKey(@"BancoDeDados"))
			{
				registro.SetValue("Servidor", BancoDeDados.Servidor, RegistryValueKind.String);
				registro.SetValue("Porta", BancoDeDados.Porta, RegistryValueKind.String);
				registro.SetValue("Usuario", BancoDeDados.Usuario, RegistryValueKind.String);
				registro.SetValue("Endereco", BancoDeDados.Endereco, RegistryValueKind.String);
				registro.SetValue("NomeDoServico", BancoDeDados.NomeDoServico, RegistryValueKind.String);
				registro.SetValue("DefinicaoSimples", BancoDeDados.DefinicaoSimples, RegistryValueKind.DWord);
				registro.SetValue("TipoServico", BancoDeDados.TipoServico, RegistryValueKind.String);
				registro.SetValue("Senha", Convert.ToBase64String(Encoding.ASCII.GetBytes(BancoDeDados.Senha)), RegistryValueKind.String);
				registro.Close();
			}
		}

		/// <summary>
		/// A service counts as installed when a subkey with its name exists under the local
		/// machine's Services key. Path.Combine supplies the backslash between the two parts.
		/// </summary>
		public bool ServicoEstaInstalado(string nomeServico)
		{
			bool existe = false;

			using (RegistryKey registro = Registry.LocalMachine.OpenSubKey(Path.Combine(@"SYSTEM\CurrentControlSet\Services", nomeServico)))
				existe = (registro != null);

			return existe;
		}


		public TipoDeServidor TipoDeServidor { get; set; }
		public bool ServidorParalelo { get; set; }
		public bool MonitorarNFCe { get; set; }
		public string Identificacao { get; set; }
		public string DiretorioArquivosRejeitados { get; set; }
		public string DiretorioRecebimentoArquivos { get; set; }
		/// <summary>
		/// The processing folder is the receiving folder with "PROCESSAR\" appended by plain
		/// concatenation, so it depends on DiretorioRecebimentoArquivos ending in a backslash, as
		/// both defaults do. Every read creates the folder if it is missing.
		/// </summary>
		public string DiretorioProcessar
		{
			get
			{
				var caminho = DiretorioRecebimentoArquivos + @"PROCESSAR\";
				if (!Directory.Exists(caminho))
				{
					Directory.CreateDirectory(caminho);
				}

				return caminho;
			}
		}
		public string DiretorioDeInstalacao { get; set; }
		public string AcoesCustomizadas { get; set; }
		public bool ConfiguracaoEfetuada { get; set; }
		public BancoDeDados BancoDeDados { get; set; }
		public Auditoria Auditoria { get; set; }
		public ServidorDeCarga ServidorDeCarga { get; set; }
		public ServidorDeLoja ServidorDeLoja { get; set; }
		public Faturamento Faturamento { get; set; }
		public FaturamentosSimultaneos FaturamentosSimultaneos { get; set; }
		public SincronizacaoAutomatica SincronizacaoAutomatica { get; set; }
		public WinthorAnyWhere WinthorAnyWhere { get; set; }

		/// <summary>
		/// Loads the numbering range for a table from its own subkey under Numeradores, creating
		/// the subkey and seeding zeros if absent. The three values are stored as DWords and
		/// converted to decimal on read.
		/// </summary>
		public Numerador ObterGrupoDeNumeracao(string tabela)
		{
			Numerador numerador = null;

			using (RegistryKey registro = Registry.CurrentUser.CreateSubKey(@"Software\VALRELIN\WinThor\MOD-020\FATURAMENTO\Numeradores\" + tabela, RegistryKeyPermissionCheck.ReadWriteSubTree))
			{
				numerador = new Numerador
				(
					tabela: tabela,
					valorInicial: ObterValorDaChave<decimal>(registro, "ValorInicial", 0, RegistryValueKind.DWord),
					valorAtual: ObterValorDaChave<decimal>(registro, "ValorAtual", 0, RegistryValueKind.DWord),
					valorFinal: ObterValorDaChave<decimal>(registro, "ValorFinal", 0, RegistryValueKind.DWord)
				);

				// If the hash computed from the loaded values differs from the stored Hash, all
				// three values are reset to zero. A range edited in the registry without updating
				// its hash therefore comes back empty.
				if (numerador.ObterHash() != ObterValorDaChave<string>(registro, "Hash", string.Empty, RegistryValueKind.String))
				{
					numerador.ValorInicial = 0;
					numerador.ValorAtual = 0;
					numerador.ValorFinal = 0;
				}
			}

			return numerador;
		}

		/// <summary>
		/// Writes the three range values together with a hash computed from them, which
		/// ObterGrupoDeNumeracao checks on the next read. The subkey is named after
		/// numerador.Tabela.
		/// </summary>
		public void SalvarGrupoDeNumeracao(Numerador numerador)
		{
			using (RegistryKey registro = Registry.CurrentUser.CreateSubKey(@"Software\VALRELIN\WinThor\MOD-020\FATURAMENTO\Numeradores\" + numerador.Tabela, RegistryKeyPermissionCheck.ReadWriteSubTree))
			{
				registro.SetValue("ValorInicial", numerador.ValorInicial, RegistryValueKind.DWord);
				registro.SetValue("ValorAtual", numerador.ValorAtual, RegistryValueKind.DWord);
				registro.SetValue("ValorFinal", numerador.ValorFinal, RegistryValueKind.DWord);
				registro.SetValue("Hash", numerador.ObterHash(), RegistryValueKind.String);
			}
		}

		/// <summary>
		/// Looks for the configuration XML in a fixed folder under Program Files. If the file
		/// exists, it returns a new deserialized instance that is not cached as the shared
		/// instance; otherwise it returns GetInstance().
		/// </summary>
		public Registro ObterRegistroDeArquivo()
		{
			var arquivo = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "EvnoLix"), "Faturamento Auto-Serviço"), "ZalteVex.Configuracao.xml");
			if (File.Exists(arquivo))
			{
				return Serializador.DeserializarDeArquivo<Registro>(arquivo);
			}

			return GetInstance();            
		}
		
	}
}
