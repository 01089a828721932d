/*
 * Lets the user pick a branch, move cash registers between an available list and a selection list,
 * and then sync each selected register on a separate thread. On Load, the form builds the register
 * structures first, then one updater per unblocked register, then the branch combo. Choosing a
 * branch fires the index-change handler, which rebuilds the available list. The list of selected
 * register numbers is shared by every move operation and keeps already-chosen registers out of the
 * rebuilt available list. Both sync buttons copy the selected items, start a worker thread with
 * them and clear the selection right away, without waiting for the worker.
 */
using ZalteVex.EstruturaDeCaixas;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Threading;

namespace ZalteVex.CentralGerenciamento
{
	public partial class frmSincronizarCaixas : Form
	{
		/// <summary>
		/// Created in Load; every list of register definitions is read from its
		/// DefinicaoCaixasFaturamento.
		/// </summary>
		private EstruturaCaixas _estruturas;
		/// <summary>
		/// Filled once in Load with one updater per unblocked definition; the worker threads look
		/// registers up here by their DefinicaoCaixa key.
		/// </summary>
		private Dictionary<DefinicaoCaixa, AtualizadorDeDados> _atualizadores = new Dictionary<DefinicaoCaixa, AtualizadorDeDados>();
		/// <summary>
		/// Numbers of registers currently in the selection list; PreencherInformacoesDosCaixa hides
		/// any definition whose number appears here.
		/// </summary>
		private List<int> _numcaixaselecionados = new List<int>();

		public frmSincronizarCaixas(DateTime DataSincronizar)
		{
			InitializeComponent();
			// Both pickers start on the same date, so by default the sync covers a single day.
			this.dtpDataInicial.Value = DataSincronizar;
			this.dtpDataFinal.Value = DataSincronizar;
		}

		private void frmSincronizarCaixas_Load(object sender, EventArgs e)
		{
			// Must run before the next two calls, which both read _estruturas.
			_estruturas = new EstruturaCaixas(PersistenciaDefinida.Persistencia);
			BuscarAtualizadoresDosCaixa();
			CarregarFiliais();
			FocoListaCaixas();
		}

		private void CarregarFiliais()
		{
			// Distinct branch codes among the faturamento register definitions, used to filter the
			// branch table.
			var codFiliais = this._estruturas.DefinicaoCaixasFaturamento.Select(c => c.CodigoFilial).Distinct().ToArray();

			cmbFilial.DisplayMember = "Text";
			cmbFilial.ValueMember = "Tag";

			// Branch code "99" is loaded as well; when it is chosen, unblocked registers from
			// every branch are listed.
			var filiaisConsultadas = PersistenciaDefinida.Persistencia.CarregarLista(new PCFILIAL(), f => codFiliais.Contains(f.Codigo) || (f.Codigo.Equals("99")));
			filiaisConsultadas.OrderBy(f => f.Codigo)
				.ToList()
				.ForEach(f =>
				{
					// ListViewItem only holds the display text and, in Tag, the branch code string
					// that PreencherInformacoesDosCaixa reads back.
					cmbFilial.Items.Add(new ListViewItem()
					{
						Text = string.Format("{0} - {1}", f.Codigo, f.Razaosocial),
						Tag = f.Codigo
					});
				});

			//Seleciona a posição 0 da combobox por padrão.
			if (filiaisConsultadas.Count > 0)
			{
				// Setting the index fires cmbFilial_SelectedIndexChanged, which fills the
				// available register list for the first branch.
				cmbFilial.SelectedIndex = 0;
			}
		}

		private void LimparSelecao()
		{
			lstCaixas.Items.Clear();
			lstCaixas.Refresh();
			lstCaixasSelecionados.Items.Clear();
			lstCaixasSelecionados.Refresh();
			// Replaced with a new list so the selection starts empty; the worker threads receive
			// their own copied item lists.
			_numcaixaselecionados = new List<int>();
		}

		/// <summary>
		/// Rebuilds the available list for the chosen branch from _estruturas and leaves the
		/// selection list untouched. Any exception is swallowed, so the list may be left partly
		/// filled.
		/// </summary>
		private void PreencherInformacoesDosCaixa()
		{
			lstCaixas.Items.Clear();
			lstCaixas.Refresh();

			lstCaixas.DisplayMember = "Text";
			lstCaixas.ValueMember = "Tag";

			if (cmbFilial.SelectedItem == null)
			{
				return;
			}

			var definicoesCaixas = new List<DefinicaoCaixa>();
			// The combo item's Tag holds the branch code set in CarregarFiliais.
			var codFilialSelecionado = (string)((ListViewItem)cmbFilial.SelectedItem).Tag;

			try
			{
				if (codFilialSelecionado.Equals("99"))
				{
					definicoesCaixas = this._estruturas
					 .DefinicaoCaixasFaturamento
					 .Where(cx => !cx.Bloqueado)
					 .ToList();
				}
				else
				{
					definicoesCaixas = this._estruturas
					   .DefinicaoCaixasFaturamento
					   .Where(cx => !cx.Bloqueado && cx.CodigoFilial.Equals(codFilialSelecionado))
					   .ToList();
				}

				//remove da lista os caixas que já foram selecionados
				definicoesCaixas = definicoesCaixas.Where(c => !_numcaixaselecionados.Contains(c.NumeroDoCaixa)).ToList();

				// Items are sorted by register number, e.g. 12, 3, 7 shows as 3, 7, 12. Exclusion
				// is by number alone, so a definition from another branch with a selected number
				// is also hidden.
				definicoesCaixas.OrderBy(c => c.NumeroDoCaixa).ToList().ForEach(c =>
				{
					lstCaixas.Items.Add(new ListViewItem()
					{
						Text = c.NumeroDoCaixa.ToString(),
						Tag = c
					});
				});
			}
			catch
			{
			}
		}

		private void cmbFilial_SelectedIndexChanged(object sender, EventArgs e)
		{
			lstCaixas.Items.Clear();
			// The list is filled through Items, so any DataSource is dropped before the rebuild.
			lstCaixas.DataSource = null;
			PreencherInformacoesDosCaixa();
		}

		private void btnSelUm_Click(object sender, EventArgs e)
		{
			AdicionarCaixaSelecaoIndividual();
			FocoListaCaixas();
		}

		/// <summary>
		/// Preselects the first item of each list so the single-move buttons have a target right
		/// after a move.
		/// </summary>
		private void FocoListaCaixas()
		{
			lstCaixas.Focus();
			if (lstCaixas.Items.Count > 0)
			{
				lstCaixas.SelectedIndex = 0;
			}
			if (lstCaixasSelecionados.Items.Count > 0)
			{
				lstCaixasSelecionados.SelectedIndex = 0;
			}
		}

		private void AdicionarCaixaSelecaoIndividual()
		{
			DefinicaoCaixa caixaSelecionado = null;

			var itens = new List<ListViewItem>();
			// SelectedItems is copied first, because removing items while enumerating it would
			// change the collection during the loop.
			foreach (ListViewItem item in lstCaixas.SelectedItems)
			{
				itens.Add(item);
			}

			foreach(var item in itens)
			{
				caixaSelecionado = (DefinicaoCaixa)item.Tag;
				IncluirCaixaNaListaSelecionados(caixaSelecionado);
				RemoverCaixaSelecionado(item, lstCaixas);
			}
		}

		/// <summary>
		/// The number is recorded before the item is shown, so later rebuilds of the available list
		/// leave this register out.
		/// </summary>
		private void IncluirCaixaNaListaSelecionados(DefinicaoCaixa caixaselecionado)
		{
			_numcaixaselecionados.Add(caixaselecionado.NumeroDoCaixa);
			lstCaixasSelecionados.DisplayMember = "Text";
			lstCaixasSelecionados.ValueMember = "Tag";

			//Adiciona o caixa selecionado na listbox
			lstCaixasSelecionados.Items.Add(new ListViewItem()
			{
				Text = caixaselecionado.NumeroDoCaixa.ToString(),
				Tag = caixaselecionado
			});
		}

		/// <summary>
		/// Removes the item from the given list. With the flag set, the register number is also
		/// dropped from the selection, so the register reappears on the next rebuild.
		/// </summary>
		private void RemoverCaixaSelecionado(ListViewItem item, ListBox lista, bool removerDaListaDeSelecao = false)
		{
			//Remove o caixa selecionado
			lista.Items.Remove(item);
			lista.Refresh();

			if (removerDaListaDeSelecao)
			{
				if (_numcaixaselecionados.Contains(((DefinicaoCaixa)item.Tag).NumeroDoCaixa))
				{
					_numcaixaselecionados.Remove(((DefinicaoCaixa)item.Tag).NumeroDoCaixa);
				}
			}
		}

		private void btnRemUm_Click(object sender, EventArgs e)
		{
			RemoverSelecaoCaixaIndividual();
			FocoListaCaixas();
		}

		private void RemoverSelecaoCaixaIndividual()
		{
			var itens = new List<ListViewItem>();
			foreach (ListViewItem item in lstCaixasSelecionados.SelectedItems)
			{
				itens.Add(item);
			}

			foreach (var item in itens)
			{
				RemoverCaixaSelecionado(item, lstCaixasSelecionados, removerDaListaDeSelecao: true);
				// The available list is rebuilt after each removed item, so returned registers
				// come back in number order.
				PreencherInformacoesDosCaixa();
			}
		}

		private void btnSelTodos_Click(object sender, EventArgs e)
		{
			AdicionarTodosOsCaixas();
			FocoListaCaixas();
		}

		private void AdicionarTodosOsCaixas()
		{
			DefinicaoCaixa caixaSelecionado = null;

			var itens = new List<ListViewItem>();
			// Copies every item, not just the selected ones, before moving them.
			foreach (ListViewItem item in lstCaixas.Items)
			{
				itens.Add(item);
			}

			foreach(var item in itens)
			{
				caixaSelecionado = (DefinicaoCaixa)item.Tag;
				IncluirCaixaNaListaSelecionados(caixaSelecionado);
				RemoverCaixaSelecionado(item, lstCaixas);
			}
		}

		private void RemoverSelecaoTodosCaixas()
		{
			var itens = new List<ListViewItem>();
			foreach (ListViewItem item in lstCaixasSelecionados.Items)
			{
				itens.Add(item);
			}

			foreach (var item in itens)
			{
				RemoverCaixaSelecionado(item, lstCaixasSelecionados, removerDaListaDeSelecao: true);
			}

			// After the per-item removal, the lists and numbers are reset and the available list
			// is refilled with all unblocked registers of the branch.
			LimparSelecao();
			PreencherInformacoesDosCaixa();
		}

		private void btnRemTodos_Click(object sender, EventArgs e)
		{
			RemoverSelecaoTodosCaixas();
			FocoListaCaixas();
		}

		private void btnSincronizar_Click(object sender, EventArgs e)
		{
			// Compares full date-time values, time of day included, while the worker loop compares
			// dates only.
			if (this.dtpDataInicial.Value > this.dtpDataFinal.Value)
			{
				MessageBox.Show("Data informada inválida.", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			//verifica se existe caixas na lista para sincronizar.
			if (lstCaixasSelecionados.Items.Count > 0)
			{
				// The thread's IsBackground stays at its default false, so an unfinished sync
				// keeps the process running after the window closes.
				var tipoProcesso = new Thread(ExecutarSincronizacao);

				//lista de itens que serão enviados na thread;
				var itens = new List<ListViewItem>();
				// The items are copied into a new list, so the worker does not depend on
				// lstCaixasSelecionados, which is cleared just below.
				foreach (ListViewItem item in lstCaixasSelecionados.Items)
				{
					itens.Add(item);
				}

				tipoProcesso.Start(itens);

				// Shown right after the thread starts, not when the sync finishes.
				MessageBox.Show("Comando de sincronização enviado. Este processo pode demorar alguns minutos.", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Information);

				//Após o tipoProcesso iniciar a atualização limpa a listbox.
				LimparSelecao();
				PreencherInformacoesDosCaixa();
				FocoListaCaixas();
			}
			else
			{
				MessageBox.Show("Comando de sincronização não foi enviado. Nenhum caixa selecionado para sincronizar.", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}


		private void ExecutarSincronizacao(object lstBoxItems)
		{
			try
			{
				//converte a lista de itens da listbox para lista de itens do tipo ListViewItem
				var listaCaixaItens = (List<ListViewItem>)lstBoxItems;

				DefinicaoCaixa definicaoCaixa = null;

				// Walks one day at a time and keeps the start's time of day. For example, a start
				// of the 10th at 14:00 and an end of the 12th gives three passes: 10th, 11th and
				// 12th, each at 14:00.
				for (DateTime dt = this.dtpDataInicial.Value; dt.Date <= this.dtpDataFinal.Value.Date; dt = dt.AddDays(1))
				{
					foreach (var item in listaCaixaItens)
					{
						//Cast da Tag para a definição do caixa
						try
						{
							definicaoCaixa = (DefinicaoCaixa)item.Tag;


							//Buscar informações dos caixas
							var atualizador = this._atualizadores[definicaoCaixa];
							// Refreshes the register's table information for this date before the
							// tables below are read and synced.
							atualizador.AtualizarTabelas(dt);

							//Verifica se existe pedidos para importar
							var infoPedidos = atualizador.ObterInformacoesDeTabela<PCPEDCECF>();
							VerificarInformacaoDaTabela(atualizador, infoPedidos, dt);


							//Verifica se existe cupons fiscais para importar
							VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<PCCUPOMFISCALZ>(), dt);

							VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<PCPEDCCANCECF>(), dt);


							//Verifica se existe recargas de celular para importar
							VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<PCRECARGACEL>(), dt);

							
							//Verifica se existe vales para importar
							VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<PCVALECXECF>(), dt);

							
							//Verifica se existe recebimentos para importar
							VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<PCRECFATURAECF>(), dt);


							//Verifica se existe orçamentos para importar
							VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<PCORCAVENDAC>(), dt);


							//Verifica se existe dados para importar
							VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<PCCOMPLEMENTONFCE>(), dt);

							//Verifica se existe inutilizacoes NFC-e para importar
							VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<PCINUTILIZACAONFCE>(), dt);

							//Verifica se existe logs para importar
							VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<PCLOGCAIXA>(), dt);

							//Verifica se existe logs de contingência NFC-e para receber
							VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<CONTINGENCIANFCE>(), dt);
						}
						catch
						{
							// An error on one register, such as a missing updater, skips the rest
							// of its tables and moves on to the next register for the same date.
							continue;
						}
					}
				}
			}
			catch(Exception)
			{

			}
		}

		/// <summary>
		/// Syncs a table only when the remote side has rows and less than 100 percent has been
		/// received. Errors are swallowed so the caller moves on to the next table.
		/// </summary>
		private void VerificarInformacaoDaTabela(AtualizadorDeDados atualizador, InformacoesDeTabela informacoesDeTabela, DateTime data)
		{
			if (informacoesDeTabela.QuantidadeRemota > 0 && informacoesDeTabela.PercentualRecebido != 100)
			{
				try
				{
					atualizador.SincronizarTabela(informacoesDeTabela, data);
				}
				catch
				{
				}
			}
		}

		private void VerificarInformacaoDaTabelaNFCe(AtualizadorDeDados atualizador, InformacoesDeTabela informacoesDeTabela, DateTime data)
		{
			// Same as VerificarInformacaoDaTabela, but tests QuantidadeGerada instead of
			// QuantidadeRemota.
			if (informacoesDeTabela.QuantidadeGerada > 0 && informacoesDeTabela.PercentualRecebido != 100)
			{
				try
				{
					atualizador.SincronizarTabela(informacoesDeTabela, data);
				}
				catch
				{
				}
			}
		}

		private void BuscarAtualizadoresDosCaixa()
		{
			// Uses the same unblocked filter as the available list, so every listed register
			// normally has an updater.
			var definicoesCaixas = this._estruturas
						.DefinicaoCaixasFaturamento
						.Where(cx => !cx.Bloqueado)
						.ToList();

			try
			{
				// Dictionary.Add throws on a duplicate key; the catch then stops the loop, and
				// later definitions get no updater, so their sync is skipped by the workers'
				// catch.
				foreach (var definicaoCaixa in definicoesCaixas)
				{
					//Preenche as informações de caixa logado
					_atualizadores.Add(definicaoCaixa, new AtualizadorDeDados(definicaoCaixa));
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Same validation and thread hand-off as btnSincronizar_Click, but it runs the contingency
		/// worker, which ignores the chosen dates.
		/// </summary>
		private void btnSincronizarContingencias_Click(object sender, EventArgs e)
		{
			if (this.dtpDataInicial.Value > this.dtpDataFinal.Value)
			{
				MessageBox.Show("Data informada inválida.", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			if (lstCaixasSelecionados.Items.Count > 0)
			{
				var tipoProcesso = new Thread(ExecutarSincronizacaoContingencia);

				//lista de itens que serão enviados na thread;
				var itens = new List<ListViewItem>();
				foreach (ListViewItem item in lstCaixasSelecionados.Items)
				{
					itens.Add(item);
				}

				tipoProcesso.Start(itens);

				MessageBox.Show("Comando de sincronização enviado. Este processo pode demorar alguns minutos.", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Information);

				//Após o tipoProcesso iniciar a atualização limpa a listbox.
				LimparSelecao();
				PreencherInformacoesDosCaixa();
				FocoListaCaixas();
			}
			else
			{ 
				MessageBox.Show("Comando de sincronização não foi enviado. Nenhum caixa selecionado para sincronizar.", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void ExecutarSincronizacaoContingencia(object listBoxItems)
		{
			try
			{
				//converte a lista de itens da listbox para lista de itens do tipo ListViewItem
				var listaCaixaItens = (List<ListViewItem>)listBoxItems;

				DefinicaoCaixa definicaoCaixa = null;
				// Always uses today's date, whatever the pickers hold, and syncs only orders and
				// NFC-e contingency rows.
				var dataUpdate = DateTime.Now.Date;

				foreach (var item in listaCaixaItens)
				{
					//Cast da Tag para a definição do caixa
					try
					{
						definicaoCaixa = (DefinicaoCaixa)item.Tag;

						//Buscar informações dos caixas
						var atualizador = this._atualizadores[definicaoCaixa];
						atualizador.AtualizarTabelas(dataUpdate);

						//Verifica se existe pedidos para importar
						var infoPedidos = atualizador.ObterInformacoesDeTabela<PCPEDCECF>();
						VerificarInformacaoDaTabela(atualizador, infoPedidos, dataUpdate);

						//Verifica se existe NFC-e de contingência, possíveis em contingência off-line, para receber
						VerificarInformacaoDaTabela(atualizador, atualizador.ObterInformacoesDeTabela<CONTINGENCIANFCE>(), dataUpdate);
					}
					catch
					{
						continue;
					}
				}

			}
			catch (Exception)
			{

			}
		}
	}
}
