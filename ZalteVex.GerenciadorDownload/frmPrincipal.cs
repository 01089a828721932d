/*
 * Builds update and install packages from files listed in a local XML catalog and served over
 * HTTP. On load it opens the Oracle persistence, fills trvDiretorios from arquivosdownload.xml and
 * fills lstFiliais from a PCCAIXA query. Clicking a tree node fetches that node's page, or every
 * page under a directory, and lists the file links found there in lstArquivosDownload. Update
 * generation downloads the chosen zip, or takes a local one, into ATUALIZACAO, unpacks it, writes
 * each unpacked file's MD5 to ATUALIZACAO.txt and stages the zip in INSTALLCAIXA. Install
 * generation only downloads every listed link into INSTALLCAIXA. All work runs on the UI thread,
 * and AtualizaStatus pumps messages between steps.
 */
using ZalteVex.Definicoes.Servidor;
using ZalteVex.Entidades.Winthor;
using ZalteVex.GerenciadorDownload.Entidades;
using ZalteVex.GerenciadorDownload.Util;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.Utilidades;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ZalteVex.GerenciadorDownload
{
    public partial class frmPrincipal : Form
    {
        /// <summary>
        /// Set by DefinirPersistencia; ObterNomePastaDestino and the INI path in
        /// ExtrairArquivosGerarAtualizacao read DiretorioRecebimentoArquivos from it.
        /// </summary>
        private Registro _registro;

         /// <summary>
         /// Read only by the double-click handler, which returns at once while this is true.
         /// </summary>
         private bool DownloadEmAndamento = false;

        public frmPrincipal()
        {
            InitializeComponent();
        }

        private void frmPrincipal_Load(object sender, EventArgs e)
        {
            Application.DoEvents();
            // Index 0 of this list is the folder image that AdicionarNo gives to directory nodes.
            trvDiretorios.ImageList = imageList1;

            // Must run before CarregarFiliais and before any path is built from _registro. A
            // failure shows a warning and closes the window.
            DefinirPersistencia();
            if (PersistenciaDefinida.Persistencia == null)
            {
                Close();
                return;
            }

            var document = new System.Xml.XmlDocument();
            // A relative name, so the catalog is looked up in the process's current working
            // directory.
            document.Load("arquivosdownload.xml");

            var xmlReader = new System.Xml.XmlNodeReader(document);

            XmlSerializer serializer = new XmlSerializer(typeof(Entidades.Listagem));
            var lista = (Entidades.Listagem)serializer.Deserialize(xmlReader);

            if (lista != null)
            {
                // The tree is built before the branch list, so the catalog is shown even if
                // CarregarFiliais fails afterwards.
                PreencherTreeView(lista.Arquivos);
            }

            CarregarFiliais();

            lblStatus.Text = "";
        }

        private void CarregarFiliais()
        {
            IPersistencia contexto = PersistenciaDefinida.Persistencia;
            var lista = contexto.CarregarLista<PCCAIXA>(new PCCAIXA(),
                                                        f => f.Codfilial,
                                                        f => f.Dtfim == null,
                                                        f => f.Codfilial != (object)null);

            // Distinct removes repeated codes, since several PCCAIXA rows can share one Codfilial.
            var filiais = lista.Select(f => { return f.Codfilial; }).Distinct().ToArray();

            foreach (var item in filiais)
	        {
                // Null codes and the code "99" are not offered for selection.
                if (item != null && item != "99")
	            {
                 lstFiliais.Items.Add(item);   
	            }
	        }
        }
        /// <summary>
        /// The top-level catalog entries are built as children of a holder node named Arquivos,
        /// then added to trvDiretorios one by one, so the holder itself is not shown.
        /// </summary>
        private void PreencherTreeView(List<Arquivo> arquivos)
        {
            TreeNode node = new TreeNode("Arquivos");

            AdicionarNo(arquivos, node);

            foreach (TreeNode n in node.Nodes)
            {
                trvDiretorios.Nodes.Add(n);
            }
        }

        /// <summary>
        /// Depth-first: each entry's children are added under its node before the next sibling is
        /// handled.
        /// </summary>
        private void AdicionarNo(List<Arquivo> arquivos, TreeNode NoPai)
        {
            foreach (var arquivo in arquivos)
            {
                TreeNode node = new TreeNode(arquivo.Nome);
                // The trvDiretorios_NodeMouseClick handler reads the Arquivo back from Tag, so
                // every node must keep it.
                node.Tag = arquivo; 
                NoPai.Nodes.Add(node);

                if (arquivo.Tipo == TipoInformacao.Diretorio)
                {
                    node.ImageIndex = 0;
                }
             
                if (arquivo.Arquivos.Count > 0)
                {
                    AdicionarNo(arquivo.Arquivos, node);
                }
            }
        }

        private void DefinirPersistencia()
        {
            try
            {
                _registro = Registro.GetInstance();
                // PersistenciaDefinida.Persistencia is shared state; every later query, such as
                // CarregarFiliais, goes through it.
                PersistenciaDefinida.Persistencia = PersistenciaOracle.NovaInstancia(String.Format(_registro.BancoDeDados.ObterStringDeConexao()));
            }
            catch (Exception ex)
            {
                // Only a warning is shown here; frmPrincipal_Load then finds the persistence unset
                // and closes the form.
                MessageBox.Show(String.Format("Erro ao conectar no banco de dados: {0}", ex.Message), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void trvDiretorios_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {

                var arquivo = (Arquivo)e.Node.Tag;

                if (arquivo != null)
                {
                    if (arquivo.Tipo == TipoInformacao.Arquivo)
                    {
                        // DataSource is cleared first, so a failed fetch leaves the list empty
                        // rather than showing the previous node's links.
                        lstArquivosDownload.DataSource = null;
                        MostrarArquivoNaTela(arquivo);
                    }
                    else //diretorio
                    {
                        // For a directory, the file links of every file under it, at any depth,
                        // are gathered into one list.
                        List<LinkHREF> links = new List<LinkHREF>();

                        ObterTodosSubLinks(arquivo, links);

                        MostrarLinksNoListBox(links);
                    }
                }
            }
            catch (Exception)
            {
                ExibirMensagemSemconexao();
            }
        }
        /// <summary>
        /// Recurses through subdirectories and appends into the caller's list. An exception ends
        /// the walk, and the links gathered so far stay in the list.
        /// </summary>
        private void ObterTodosSubLinks(Arquivo arquivo, List<LinkHREF> links)
        {
            try
            {
                foreach (var item in arquivo.Arquivos)
                {
                    if (item.Tipo == TipoInformacao.Arquivo)
                    {
                        var resultado = ObterLinkParaDownload(item);
                        links.AddRange(resultado);
                    }
                    else if (item.Tipo == TipoInformacao.Diretorio)
                    {
                        ObterTodosSubLinks(item, links);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private void MostrarArquivoNaTela(Arquivo arquivo)
        {
            try
            {
                var links = ObterLinkParaDownload(arquivo);
                // DisplayMember is set before DataSource so each LinkHREF is shown by its Nome.
                lstArquivosDownload.DisplayMember = "Nome";
                // Only links of type Arquivo are kept, minus those whose names contain any of the
                // three listed strings.
                lstArquivosDownload.DataSource = links.Where(l => l.Tipo == TipoLink.Arquivo && !l.Nome.Contains("2097") && !l.Nome.Contains("Faturamento") && !l.Nome.Contains("2092")).ToList();
            }
            catch (UriFormatException)
            {
                // A bad URL ends with an empty list; any other exception leaves the list as it
                // was.
                lstArquivosDownload.DataSource = null;
            }
            catch (Exception)
            {
            }
        }

        private void MostrarLinksNoListBox(List<LinkHREF> links)
        {
            lstArquivosDownload.DisplayMember = "Nome";
            // For a directory, only Arquivo links whose names contain "2075" are listed.
            lstArquivosDownload.DataSource = links.Where(l => l.Tipo == TipoLink.Arquivo && l.Nome.Contains("2075")).ToList();
        }

        /// <summary>
        /// Sends a GET to arquivo.Link, reads the whole body as text and lets MapeadorLinksURL turn
        /// it into links, passing the page URL along with the body. On any failure the status shows
        /// the error and an empty list is returned, never null.
        /// </summary>
        private List<LinkHREF> ObterLinkParaDownload(Arquivo arquivo)
        {
            var result = new List<LinkHREF>();

            try
            {
                AtualizaStatus("Obtendo links para download..");

                var mapeador = new MapeadorLinksURL();

                string url = arquivo.Link;
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        var data = reader.ReadToEnd();

                        result = mapeador.Mapear(data, arquivo.Link);
                    }
                }
            }
            catch (Exception ex)
            {
                AtualizaStatus("Erro ao obter links: " + ex.Message);
                return result;
            }

            // The status is cleared only on success, so an error message stays visible.
            AtualizaStatus("");
            return result;
        }

        private void lstArquivosDownload_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (DownloadEmAndamento)
            {
                return;
            }

            if (lstArquivosDownload.SelectedItem == null)
            {
                return;
            }
            var atualizacoes = new List<LinkHREF>();
            // Downloads only the selected link, then unpacks it and writes the INI through
            // EfetuarDownloadeExtrairArquivos.
            atualizacoes.Add((LinkHREF)lstArquivosDownload.SelectedItem);
            if (!EfetuarDownloadeExtrairArquivos(atualizacoes))
            {
                AtualizaStatus("Erro ao gerar atualização..");
                return;
            }

            Application.DoEvents();
            AtualizaStatus("Concluido..");
        }

        /// <summary>
        /// observacao is shown by the Download form as progress text, such as "2 / 5" for the
        /// second of five links.
        /// </summary>
        private bool EfetuarDownload(LinkHREF link, string pastaDestino, string observacao = "")
        {
            Application.DoEvents();
            try
            {
                if(!Directory.Exists(pastaDestino))
                {
                    // Creates the whole path, including missing parent folders.
                    Directory.CreateDirectory(pastaDestino);
                }
                AtualizaStatus("Efetuando download..");

                var frm = new Download();
                frm.StartPosition = FormStartPosition.CenterParent;
                frm.LinkParaDownload = link;
                frm.Observacao = observacao;
                // ArquivoDestino receives the full target file path, the same path that is added to
                // listaArquivos in EfetuarDownloadeExtrairArquivos.
                frm.ArquivoDestino = Path.Combine(pastaDestino, link.Nome);
                // True only when the file arrived; a failed download has already shown its warning.
                return frm.ShowDialog() == DialogResult.OK;
            }
            catch(Exception ex)
            {
                AtualizaStatus("Erro ao efetuar download: " + ex.Message);
                MessageBox.Show(String.Format("Não foi possivel realizar o download. {0} {1}", Environment.NewLine, ex.Message), "Atenção!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
          
        }

        /// <summary>
        /// With DiretorioRecebimentoArquivos "D:\REC" this returns "D:\REC\ATUALIZACAO", or
        /// "D:\REC\ATUALIZACAO\INSTALLCAIXA" when isInstalacao is true. CreateDirectory does
        /// nothing if the folder already exists.
        /// </summary>
        private String ObterNomePastaDestino(bool isInstalacao)
        {
            AtualizaStatus("Obtendo nome dos diretórios destinos..");

            var pastaRecebimento = _registro.DiretorioRecebimentoArquivos;
            var caminho = Path.Combine(pastaRecebimento, "ATUALIZACAO");
            if (isInstalacao)
            {
                caminho = Path.Combine(caminho, "INSTALLCAIXA");
            }

            Directory.CreateDirectory(caminho);

            return caminho;
        }

        private void btnTodos_Click(object sender, EventArgs e)
        {
            try
            {
                // The finally block turns the button back on, even after the early returns below.
                btnTodos.Enabled = false;

                if (lstFiliaisSelecionadas.Items.Count == 0)
                {
                    MessageBox.Show(String.Format("É necessário selecionar uma filial para atualização."), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                
                Application.DoEvents();
                try
                {
                    // When lstArquivosDownload is empty, no download runs and the success message
                    // below still appears.
                    if (lstArquivosDownload.Items.Count > 0)
                    {
                        if (lstArquivosDownload.SelectedItems.Count > 0)
                        {
                            
                            var atualizacoes = new List<LinkHREF>();
                            // No ValueMember is set, so SelectedValue is the selected LinkHREF
                            // itself.
                            atualizacoes.Add((LinkHREF)lstArquivosDownload.SelectedValue);
                            if (!EfetuarDownloadeExtrairArquivos(atualizacoes))
                            {
                                AtualizaStatus("Erro ao gerar atualização..");
                                return;
                            }
                        }
                        else
                        {
                            MessageBox.Show("É necessário selecionar um item para download!", "Atenção!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                    }
                }
                catch (IOException ex)
                {
                    MessageBox.Show(ex.Message, "Atenção!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    AtualizaStatus("Erro ao gerar atualização..");
                    return;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Atenção!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    AtualizaStatus("Erro ao gerar atualização..");
                    return;
                }
               
                AtualizaStatus("Concluido..");
                MessageBox.Show("Pacote de atualização gerado com sucesso!", "Concluido", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                btnTodos.Enabled = true;
            }
        }

        private void ExibirMensagemSemconexao()
        {
            MessageBox.Show("Não foi possível realizar o download. Verifique sua conexão com a internet!", "Atenção!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Writes nomeArquivo=hash under section GERAL and again under one section per selected
        /// code; with codes "1" and "3", the same key goes to sections GERAL, 1 and 3.
        /// </summary>
        private void IncluirNoArquivoINI(string nomeArquivoIni, string nomeArquivo, string hash)
        {
            INIFile objConfig = new INIFile(nomeArquivoIni);

            objConfig.IniWriteValue("GERAL", nomeArquivo, hash);

            // Items are strings, because CarregarFiliais adds only Codfilial strings and the move
            // buttons only move items between the two lists.
            foreach (string item in lstFiliaisSelecionadas.Items)
            {
                objConfig.IniWriteValue(item, nomeArquivo, hash);
            }
        }
        /// <summary>
        /// Returns the MD5 as 32 lowercase hex digits: BitConverter gives "9E-10-...", which
        /// becomes "9e10..." once the dashes are removed and the text is lowercased.
        /// </summary>
        private string ObterHashMD5Arquivo(string nomeArquivo)
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(nomeArquivo))
                {
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLower();
                }
            }
        }

        /// <summary>
        /// Downloads each link in order into ATUALIZACAO and then unpacks them all. Returns true
        /// only if every download succeeded.
        /// </summary>
        private bool EfetuarDownloadeExtrairArquivos(List<LinkHREF> links)
        {
            int posicao = 1;
            var baixados = true;

            var caminho = ObterNomePastaDestino(false);
            var listaArquivos = new List<string>();
            foreach (var item in links)
            {
                Application.DoEvents();
                // &= does not short-circuit, so every link is tried even after a failure. With
                // three links and the second failing, all three are attempted and false is
                // returned.
                baixados &= EfetuarDownload(item, caminho, String.Format("{0} / {1}", posicao, links.Count)); 
                posicao++;
                listaArquivos.Add(Path.Combine(caminho, item.Nome));
            }

            // Extraction runs even when a download failed; ExtrairArquivosGerarAtualizacao skips
            // paths that do not exist.
            ExtrairArquivosGerarAtualizacao(listaArquivos,false);
            return baixados;
        }

        /// <summary>
        /// Runs in three stages: it unpacks each existing zip in the ATUALIZACAO folder, records an
        /// MD5 for each unpacked file in ATUALIZACAO.txt, and then moves the zips into
        /// INSTALLCAIXA. A path that does not exist is skipped without a message.
        /// </summary>
        private void ExtrairArquivosGerarAtualizacao(List<string> listaArquivos ,bool AtualizacaoPorArquivo)
        {
            var pastaDestino = ObterNomePastaDestino(false);

            List<string> listaArquivosDescompactados = new List<string>();

            string[] arquivosDescompactados;
            foreach (var item in listaArquivos)
            {


                if (File.Exists(item))
                {
                    try
                    {

                        if (AtualizacaoPorArquivo == true)
                        {


                            // A local zip is first moved into ATUALIZACAO, so the user's original
                            // file no longer stays where it was chosen. File.Move throws if a file
                            // with the same name is already there, and the catch below reports
                            // that.
                            File.Move(item, pastaDestino + "\\" + Path.GetFileName(item));
                            AtualizaStatus("Descompactando arquivos..");                          
                            FuncoesCompactacaoZip.Descompactar(pastaDestino + "\\" + Path.GetFileName(item), out arquivosDescompactados);
                            listaArquivosDescompactados.AddRange(arquivosDescompactados);
                        }
                        if (AtualizacaoPorArquivo == false)
                        {
                            AtualizaStatus("Descompactando arquivos..");
                            // A downloaded zip already sits in ATUALIZACAO, so it is unpacked
                            // where it is.
                            FuncoesCompactacaoZip.Descompactar(item, out arquivosDescompactados);
                            listaArquivosDescompactados.AddRange(arquivosDescompactados);
                        }                                               
                    }
                    catch (Exception ex)
                    {
                        // A failure is reported per zip and the loop goes on to the next one;
                        // whatever that zip did add is still hashed below.
                        MessageBox.Show(String.Format("Não foi possivel descompactar o arquivo {0} {1} {2} ", item, Environment.NewLine, ex.Message), "Atenção!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        AtualizaStatus("Erro ao descompactar arquivos..");
                    }
                }
            }

            AtualizaStatus("Gerando HASH dos arquivos..");

            var hashes = new Dictionary<string, string>();

            foreach (var item in listaArquivosDescompactados)
            {
                // Keys are bare file names, so two unpacked files with the same name make Add
                // throw, and that exception is not caught in this method.
                hashes.Add(Path.GetFileName(item), ObterHashMD5Arquivo(item));
            }

            // This is the same folder that ObterNomePastaDestino(false) returns, so the INI sits
            // beside the zips.
            var nomeArquivoIni = Path.Combine(Path.Combine(_registro.DiretorioRecebimentoArquivos, "ATUALIZACAO"), "ATUALIZACAO.txt");

            AtualizaStatus("Incluido arquivos no INI..");
            foreach (string key in hashes.Keys)
            {
                IncluirNoArquivoINI(nomeArquivoIni, key, hashes[key]);
            }

            AtualizaStatus("Movendo arquivos temporários..");
            // Every zip in listaArquivos sits by now directly in pastaDestino: downloads were
            // saved there by EfetuarDownloadeExtrairArquivos, and a chosen local zip was moved
            // there above; only a failed download is not there, and it is skipped. Only the zips
            // are staged in INSTALLCAIXA, and the unpacked files are not touched here.
            foreach (var item in listaArquivos)
            {
                var nomeArquivo = Path.GetFileName(item);
                var caminhoOrigem = Path.Combine(pastaDestino, nomeArquivo);
                if (!File.Exists(caminhoOrigem))
                {
                    continue;
                }
                var pastaDestinoInstall = Path.Combine(pastaDestino, "INSTALLCAIXA");
                var caminhoDestinoInstall = Path.Combine(pastaDestinoInstall, nomeArquivo);
                if (!Directory.Exists(pastaDestinoInstall))
                {
                    Directory.CreateDirectory(pastaDestinoInstall);
                }

                if (File.Exists(caminhoDestinoInstall))
                {
                    File.Delete(caminhoDestinoInstall);
                }

                File.Move(caminhoOrigem, caminhoDestinoInstall);
            }
        }

        private void btnSelUm_Click(object sender, EventArgs e)
        {
            if (lstFiliais.SelectedItem != null)
            {
                lstFiliaisSelecionadas.Items.Add(lstFiliais.SelectedItem);
                // The item is added before it is removed. SelectedItem still refers to it, because
                // lstFiliais has not changed in between.
                lstFiliais.Items.Remove(lstFiliais.SelectedItem);
            }

            AtualizaOrdenaListas();
        }

        private void btnRemUm_Click(object sender, EventArgs e)
        {
            if (lstFiliaisSelecionadas.SelectedItem != null)
            {
                lstFiliais.Items.Add(lstFiliaisSelecionadas.SelectedItem);
                lstFiliaisSelecionadas.Items.Remove(lstFiliaisSelecionadas.SelectedItem);
            }

            AtualizaOrdenaListas();
        }

        private void btnSelTodos_Click(object sender, EventArgs e)
        {
            foreach (string item in lstFiliais.Items)
            {
                lstFiliaisSelecionadas.Items.Add(item);
            }
            // Clearing happens after the loop, because the Items collection being enumerated
            // cannot be changed inside it.
            lstFiliais.Items.Clear();

            AtualizaOrdenaListas();

        }

        private void btnRemTodos_Click(object sender, EventArgs e)
        {

            foreach (string item in lstFiliaisSelecionadas.Items)
            {
                lstFiliais.Items.Add(item);
            }
            lstFiliaisSelecionadas.Items.Clear();

            AtualizaOrdenaListas();
        }

        /// <summary>
        /// Once Sorted is true, the existing items are sorted and later Items.Add calls insert in
        /// sorted order.
        /// </summary>
        private void AtualizaOrdenaListas()
        {
            lstFiliaisSelecionadas.Refresh();
            lstFiliais.Refresh();
            lstFiliais.Sorted = true;
            lstFiliaisSelecionadas.Sorted = true;
        }

        private void AtualizaStatus(string texto)
        {
            lblStatus.Text = texto;
            // Lets the label repaint during long work on the UI thread. Other queued events, such
            // as button clicks, can also run during this call.
            Application.DoEvents();
        }

        private void btnInstalacao_Click(object sender, EventArgs e)
        {
            try
            {
                int posicao = 1;
                var baixados = true;
                // The folder is resolved before the buttons are disabled; if this throws, the
                // finally below still runs.
                var caminho = ObterNomePastaDestino(true);

                btnTodos.Enabled = false;
                btnInstalacao.Enabled = false;
                Application.DoEvents();
                try
                {
                    if (lstArquivosDownload.Items.Count > 0)
                    {
                        // Both MostrarArquivoNaTela and MostrarLinksNoListBox set the DataSource
                        // from ToList, so it is a List<LinkHREF>.
                        var dados = (List<LinkHREF>)lstArquivosDownload.DataSource;

                        // Every listed link is downloaded, whether or not it is selected. Nothing
                        // is unpacked and no INI is written, and no branch selection is required.
                        foreach (var item in dados)
                        {
                            Application.DoEvents();
                            baixados &= EfetuarDownload(item, caminho, String.Format("{0} / {1}", posicao, dados.Count));
                            posicao++;
                        }
                    }
                }
                catch (IOException ex)
                {
                    MessageBox.Show(ex.Message, "Atenção!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    AtualizaStatus("Erro ao gerar atualização..");
                    return;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Atenção!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    AtualizaStatus("Erro ao gerar atualização..");
                    return;
                }

                // True only if every download succeeded; a single failure shows the error status
                // instead of the success message.
                if (!baixados)
                {
                    AtualizaStatus("Erro ao gerar atualização..");
                    return;
                }

                AtualizaStatus("Concluido..");
                MessageBox.Show("Pacote de instalação gerado com sucesso!", "Concluido", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                btnTodos.Enabled = true;
                btnInstalacao.Enabled = true;
            }
        }

        private void btnSelectArquivo_Click(object sender, EventArgs e)
        {
            var openFileDialog1 = new OpenFileDialog();

            openFileDialog1.InitialDirectory = @"C:\";
            openFileDialog1.Filter = @"Arquivo ZIP (*.zip)|*.zip";
            openFileDialog1.FilterIndex = 1;
            openFileDialog1.RestoreDirectory = true;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // txtCaminhoArquivoZIP is read-only, so this dialog is the only way to set the
                // path.
                txtCaminhoArquivoZIP.Text = openFileDialog1.FileName;
            }
        }

        private void btnGerarAtualizacaoArquivo_Click(object sender, EventArgs e)
        {


            if(lstFiliaisSelecionadas.Items.Count == 0)
            {
                MessageBox.Show(String.Format("É necessário selecionar uma filial para atualização."), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            List<string> listaArquivo = new List<string>();
     
            // With an empty path, the click does nothing and shows no message.
            if(!String.IsNullOrEmpty(txtCaminhoArquivoZIP.Text))
            {
                listaArquivo.Add(txtCaminhoArquivoZIP.Text);
                // The success message that follows is shown even when extraction reported errors,
                // since this method returns nothing.
                ExtrairArquivosGerarAtualizacao(listaArquivo,true);
                MessageBox.Show("Pacote de atualização gerado com sucesso!", "Concluido", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

    }
}
