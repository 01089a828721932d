namespace ZalteVex.ServidorCarga
{
    partial class frmCaixas
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCaixas));
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.executarCargaTotalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolbtnEnviarGrupoDeCarga = new System.Windows.Forms.ToolStripMenuItem();
            this.testeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.atualizarEstruturaDoBancoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ltvCaixas = new System.Windows.Forms.ListView();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolbtnExecutarCargaServidor = new System.Windows.Forms.ToolStripButton();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripMenuItem();
            this.btnEnviarGrupoDeCarga = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButton2 = new System.Windows.Forms.ToolStripDropDownButton();
            this.btnSelecionarTodos = new System.Windows.Forms.ToolStripMenuItem();
            this.geralToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.btnDesmarcarTodos = new System.Windows.Forms.ToolStripMenuItem();
            this.geralToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.gpbGruposCarga = new System.Windows.Forms.GroupBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.trvGruposCarga = new System.Windows.Forms.TreeView();
            this.toolStrip3 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolbtnRemoverGrupoCarga = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolbtnRenomearGrupoCarga = new System.Windows.Forms.ToolStripButton();
            this.btnAgendarHorario = new System.Windows.Forms.ToolStripButton();
            this.ltvTabelasCargaParcial = new System.Windows.Forms.ListView();
            this.gpbCarga = new System.Windows.Forms.GroupBox();
            this.gpbHorariosCargaAutomatica = new System.Windows.Forms.GroupBox();
            this.txtHora = new System.Windows.Forms.MaskedTextBox();
            this.button2 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.ltbHorarios = new System.Windows.Forms.ListBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.ckbAtualizarServidorAntesDaCarga = new System.Windows.Forms.CheckBox();
            this.ckbAtivarCargaAutomatica = new System.Windows.Forms.CheckBox();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.toolbtnEditar = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolbtnSalvar = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolbtnCancelar = new System.Windows.Forms.ToolStripButton();
            this.tabCaixas = new System.Windows.Forms.TabPage();
            this.tmrAtualizacaoAutomatica = new System.Windows.Forms.Timer(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.gpbProgressoCarga = new System.Windows.Forms.GroupBox();
            this.pgbAndamentoCarga = new System.Windows.Forms.ProgressBar();
            this.lblAndamentoCarga = new System.Windows.Forms.Label();
            this.contextMenuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.gpbGruposCarga.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.toolStrip3.SuspendLayout();
            this.gpbCarga.SuspendLayout();
            this.gpbHorariosCargaAutomatica.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.tabCaixas.SuspendLayout();
            this.gpbProgressoCarga.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.executarCargaTotalToolStripMenuItem,
            this.toolbtnEnviarGrupoDeCarga,
            this.toolStripMenuItem1,
            this.atualizarEstruturaDoBancoToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(229, 76);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // executarCargaTotalToolStripMenuItem
            // 
            this.executarCargaTotalToolStripMenuItem.Name = "executarCargaTotalToolStripMenuItem";
            this.executarCargaTotalToolStripMenuItem.Size = new System.Drawing.Size(228, 22);
            this.executarCargaTotalToolStripMenuItem.Text = "Enviar Carga Total";
            this.executarCargaTotalToolStripMenuItem.Click += new System.EventHandler(this.executarCargaTotalToolStripMenuItem_Click);
            // 
            // toolbtnEnviarGrupoDeCarga
            // 
            this.toolbtnEnviarGrupoDeCarga.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.testeToolStripMenuItem});
            this.toolbtnEnviarGrupoDeCarga.Name = "toolbtnEnviarGrupoDeCarga";
            this.toolbtnEnviarGrupoDeCarga.Size = new System.Drawing.Size(228, 22);
            this.toolbtnEnviarGrupoDeCarga.Text = "Enviar Grupo de Carga";
            // 
            // testeToolStripMenuItem
            // 
            this.testeToolStripMenuItem.Name = "testeToolStripMenuItem";
            this.testeToolStripMenuItem.Size = new System.Drawing.Size(99, 22);
            this.testeToolStripMenuItem.Text = "teste";
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(225, 6);
            // 
            // atualizarEstruturaDoBancoToolStripMenuItem
            // 
            this.atualizarEstruturaDoBancoToolStripMenuItem.Name = "atualizarEstruturaDoBancoToolStripMenuItem";
            this.atualizarEstruturaDoBancoToolStripMenuItem.Size = new System.Drawing.Size(228, 22);
            this.atualizarEstruturaDoBancoToolStripMenuItem.Text = "Atualizar Estruturas do Banco";
            this.atualizarEstruturaDoBancoToolStripMenuItem.Click += new System.EventHandler(this.atualizarEstruturaDoBancoToolStripMenuItem_Click);
            // 
            // ltvCaixas
            // 
            this.ltvCaixas.CheckBoxes = true;
            this.ltvCaixas.ContextMenuStrip = this.contextMenuStrip1;
            this.ltvCaixas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ltvCaixas.Location = new System.Drawing.Point(3, 28);
            this.ltvCaixas.MultiSelect = false;
            this.ltvCaixas.Name = "ltvCaixas";
            this.ltvCaixas.Size = new System.Drawing.Size(808, 521);
            this.ltvCaixas.TabIndex = 4;
            this.ltvCaixas.UseCompatibleStateImageBehavior = false;
            this.ltvCaixas.SelectedIndexChanged += new System.EventHandler(this.ltvCaixas_SelectedIndexChanged);
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton2,
            this.toolStripSeparator3,
            this.toolbtnExecutarCargaServidor,
            this.toolStripDropDownButton1,
            this.toolStripDropDownButton2});
            this.toolStrip1.Location = new System.Drawing.Point(3, 3);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(808, 25);
            this.toolStrip1.TabIndex = 5;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(165, 22);
            this.toolStripButton2.Text = "Atualizar Estruturas do Banco";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // toolbtnExecutarCargaServidor
            // 
            this.toolbtnExecutarCargaServidor.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolbtnExecutarCargaServidor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolbtnExecutarCargaServidor.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnExecutarCargaServidor.Name = "toolbtnExecutarCargaServidor";
            this.toolbtnExecutarCargaServidor.Size = new System.Drawing.Size(152, 22);
            this.toolbtnExecutarCargaServidor.Text = "Executar Carga do Servidor";
            this.toolbtnExecutarCargaServidor.Click += new System.EventHandler(this.toolbtnExecutarCargaServidor_Click);
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.btnEnviarGrupoDeCarga,
            this.toolStripSeparator7,
            this.toolStripButton4});
            this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            this.toolStripDropDownButton1.Size = new System.Drawing.Size(125, 22);
            this.toolStripDropDownButton1.Text = "Caixas Selecionados";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(228, 22);
            this.toolStripButton1.Text = "Enviar Carga Total";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // btnEnviarGrupoDeCarga
            // 
            this.btnEnviarGrupoDeCarga.Name = "btnEnviarGrupoDeCarga";
            this.btnEnviarGrupoDeCarga.Size = new System.Drawing.Size(228, 22);
            this.btnEnviarGrupoDeCarga.Text = "Enviar Grupo de Carga";
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(225, 6);
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton4.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton4.Image")));
            this.toolStripButton4.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Size = new System.Drawing.Size(228, 22);
            this.toolStripButton4.Text = "Atualizar Estruturas do Banco";
            this.toolStripButton4.Click += new System.EventHandler(this.toolStripButton4_Click);
            // 
            // toolStripDropDownButton2
            // 
            this.toolStripDropDownButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButton2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSelecionarTodos,
            this.btnDesmarcarTodos});
            this.toolStripDropDownButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton2.Name = "toolStripDropDownButton2";
            this.toolStripDropDownButton2.Size = new System.Drawing.Size(60, 22);
            this.toolStripDropDownButton2.Text = "Seleção";
            // 
            // btnSelecionarTodos
            // 
            this.btnSelecionarTodos.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.geralToolStripMenuItem,
            this.toolStripSeparator8});
            this.btnSelecionarTodos.Name = "btnSelecionarTodos";
            this.btnSelecionarTodos.Size = new System.Drawing.Size(165, 22);
            this.btnSelecionarTodos.Text = "Selecionar Todos";
            // 
            // geralToolStripMenuItem
            // 
            this.geralToolStripMenuItem.Name = "geralToolStripMenuItem";
            this.geralToolStripMenuItem.Size = new System.Drawing.Size(101, 22);
            this.geralToolStripMenuItem.Text = "Geral";
            this.geralToolStripMenuItem.Click += new System.EventHandler(this.geralToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(98, 6);
            // 
            // btnDesmarcarTodos
            // 
            this.btnDesmarcarTodos.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.geralToolStripMenuItem1,
            this.toolStripSeparator6});
            this.btnDesmarcarTodos.Name = "btnDesmarcarTodos";
            this.btnDesmarcarTodos.Size = new System.Drawing.Size(165, 22);
            this.btnDesmarcarTodos.Text = "Desmarcar Todos";
            // 
            // geralToolStripMenuItem1
            // 
            this.geralToolStripMenuItem1.Name = "geralToolStripMenuItem1";
            this.geralToolStripMenuItem1.Size = new System.Drawing.Size(101, 22);
            this.geralToolStripMenuItem1.Text = "Geral";
            this.geralToolStripMenuItem1.Click += new System.EventHandler(this.geralToolStripMenuItem1_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(98, 6);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabCaixas);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(822, 577);
            this.tabControl1.TabIndex = 6;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.gpbGruposCarga);
            this.tabPage1.Controls.Add(this.gpbCarga);
            this.tabPage1.Controls.Add(this.toolStrip2);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.tabPage1.Size = new System.Drawing.Size(814, 551);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Configurações";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // gpbGruposCarga
            // 
            this.gpbGruposCarga.Controls.Add(this.splitContainer1);
            this.gpbGruposCarga.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gpbGruposCarga.Enabled = false;
            this.gpbGruposCarga.Location = new System.Drawing.Point(3, 185);
            this.gpbGruposCarga.Name = "gpbGruposCarga";
            this.gpbGruposCarga.Size = new System.Drawing.Size(808, 363);
            this.gpbGruposCarga.TabIndex = 2;
            this.gpbGruposCarga.TabStop = false;
            this.gpbGruposCarga.Text = "Grupos de Carga";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(3, 16);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.trvGruposCarga);
            this.splitContainer1.Panel1.Controls.Add(this.toolStrip3);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.ltvTabelasCargaParcial);
            this.splitContainer1.Size = new System.Drawing.Size(802, 344);
            this.splitContainer1.SplitterDistance = 259;
            this.splitContainer1.TabIndex = 1;
            // 
            // trvGruposCarga
            // 
            this.trvGruposCarga.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trvGruposCarga.LabelEdit = true;
            this.trvGruposCarga.Location = new System.Drawing.Point(0, 25);
            this.trvGruposCarga.Name = "trvGruposCarga";
            this.trvGruposCarga.ShowLines = false;
            this.trvGruposCarga.ShowRootLines = false;
            this.trvGruposCarga.Size = new System.Drawing.Size(259, 319);
            this.trvGruposCarga.TabIndex = 1;
            this.trvGruposCarga.TabStop = false;
            this.trvGruposCarga.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.trvGruposCarga_AfterLabelEdit);
            this.trvGruposCarga.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView1_BeforeSelect);
            this.trvGruposCarga.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // toolStrip3
            // 
            this.toolStrip3.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton3,
            this.toolStripSeparator4,
            this.toolbtnRemoverGrupoCarga,
            this.toolStripSeparator5,
            this.toolbtnRenomearGrupoCarga,
            this.btnAgendarHorario});
            this.toolStrip3.Location = new System.Drawing.Point(0, 0);
            this.toolStrip3.Name = "toolStrip3";
            this.toolStrip3.Size = new System.Drawing.Size(259, 25);
            this.toolStrip3.TabIndex = 0;
            this.toolStrip3.Text = "toolStrip3";
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton3.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Size = new System.Drawing.Size(40, 22);
            this.toolStripButton3.Text = "Novo";
            this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // toolbtnRemoverGrupoCarga
            // 
            this.toolbtnRemoverGrupoCarga.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolbtnRemoverGrupoCarga.Enabled = false;
            this.toolbtnRemoverGrupoCarga.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnRemoverGrupoCarga.Name = "toolbtnRemoverGrupoCarga";
            this.toolbtnRemoverGrupoCarga.Size = new System.Drawing.Size(58, 22);
            this.toolbtnRemoverGrupoCarga.Text = "Remover";
            this.toolbtnRemoverGrupoCarga.Click += new System.EventHandler(this.toolbtnRemoverGrupoCarga_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
            // 
            // toolbtnRenomearGrupoCarga
            // 
            this.toolbtnRenomearGrupoCarga.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolbtnRenomearGrupoCarga.Enabled = false;
            this.toolbtnRenomearGrupoCarga.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnRenomearGrupoCarga.Name = "toolbtnRenomearGrupoCarga";
            this.toolbtnRenomearGrupoCarga.Size = new System.Drawing.Size(65, 22);
            this.toolbtnRenomearGrupoCarga.Text = "Renomear";
            this.toolbtnRenomearGrupoCarga.Click += new System.EventHandler(this.toolStripButton5_Click);
            // 
            // btnAgendarHorario
            // 
            this.btnAgendarHorario.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnAgendarHorario.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnAgendarHorario.Enabled = false;
            this.btnAgendarHorario.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAgendarHorario.Name = "btnAgendarHorario";
            this.btnAgendarHorario.Size = new System.Drawing.Size(56, 22);
            this.btnAgendarHorario.Text = "Agendar";
            this.btnAgendarHorario.Click += new System.EventHandler(this.toolStripButton5_Click_1);
            // 
            // ltvTabelasCargaParcial
            // 
            this.ltvTabelasCargaParcial.CheckBoxes = true;
            this.ltvTabelasCargaParcial.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ltvTabelasCargaParcial.Location = new System.Drawing.Point(0, 0);
            this.ltvTabelasCargaParcial.Name = "ltvTabelasCargaParcial";
            this.ltvTabelasCargaParcial.Size = new System.Drawing.Size(539, 344);
            this.ltvTabelasCargaParcial.TabIndex = 2;
            this.ltvTabelasCargaParcial.UseCompatibleStateImageBehavior = false;
            this.ltvTabelasCargaParcial.View = System.Windows.Forms.View.List;
            this.ltvTabelasCargaParcial.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.ltvTabelasCargaParcial_ItemChecked);
            // 
            // gpbCarga
            // 
            this.gpbCarga.Controls.Add(this.gpbHorariosCargaAutomatica);
            this.gpbCarga.Controls.Add(this.groupBox2);
            this.gpbCarga.Dock = System.Windows.Forms.DockStyle.Top;
            this.gpbCarga.Enabled = false;
            this.gpbCarga.Location = new System.Drawing.Point(3, 28);
            this.gpbCarga.Name = "gpbCarga";
            this.gpbCarga.Size = new System.Drawing.Size(808, 157);
            this.gpbCarga.TabIndex = 0;
            this.gpbCarga.TabStop = false;
            this.gpbCarga.Text = "Carga";
            // 
            // gpbHorariosCargaAutomatica
            // 
            this.gpbHorariosCargaAutomatica.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.gpbHorariosCargaAutomatica.Controls.Add(this.txtHora);
            this.gpbHorariosCargaAutomatica.Controls.Add(this.button2);
            this.gpbHorariosCargaAutomatica.Controls.Add(this.label1);
            this.gpbHorariosCargaAutomatica.Controls.Add(this.button1);
            this.gpbHorariosCargaAutomatica.Controls.Add(this.ltbHorarios);
            this.gpbHorariosCargaAutomatica.Enabled = false;
            this.gpbHorariosCargaAutomatica.Location = new System.Drawing.Point(372, 19);
            this.gpbHorariosCargaAutomatica.Name = "gpbHorariosCargaAutomatica";
            this.gpbHorariosCargaAutomatica.Size = new System.Drawing.Size(325, 132);
            this.gpbHorariosCargaAutomatica.TabIndex = 1;
            this.gpbHorariosCargaAutomatica.TabStop = false;
            this.gpbHorariosCargaAutomatica.Text = "Carga automática dos caixas";
            // 
            // txtHora
            // 
            this.txtHora.Location = new System.Drawing.Point(6, 33);
            this.txtHora.Mask = "90:00";
            this.txtHora.Name = "txtHora";
            this.txtHora.Size = new System.Drawing.Size(100, 20);
            this.txtHora.TabIndex = 5;
            this.txtHora.ValidatingType = typeof(System.DateTime);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(163, 30);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 4;
            this.button2.Text = "Incluir";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Horário";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(244, 30);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "Remover";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // ltbHorarios
            // 
            this.ltbHorarios.FormattingEnabled = true;
            this.ltbHorarios.Location = new System.Drawing.Point(6, 57);
            this.ltbHorarios.Name = "ltbHorarios";
            this.ltbHorarios.Size = new System.Drawing.Size(313, 69);
            this.ltbHorarios.TabIndex = 0;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox2.Controls.Add(this.ckbAtualizarServidorAntesDaCarga);
            this.groupBox2.Controls.Add(this.ckbAtivarCargaAutomatica);
            this.groupBox2.Location = new System.Drawing.Point(6, 19);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(360, 132);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Servidor de Loja";
            // 
            // ckbAtualizarServidorAntesDaCarga
            // 
            this.ckbAtualizarServidorAntesDaCarga.AutoSize = true;
            this.ckbAtualizarServidorAntesDaCarga.Enabled = false;
            this.ckbAtualizarServidorAntesDaCarga.Location = new System.Drawing.Point(24, 42);
            this.ckbAtualizarServidorAntesDaCarga.Name = "ckbAtualizarServidorAntesDaCarga";
            this.ckbAtualizarServidorAntesDaCarga.Size = new System.Drawing.Size(280, 17);
            this.ckbAtualizarServidorAntesDaCarga.TabIndex = 1;
            this.ckbAtualizarServidorAntesDaCarga.Text = "Executar carga do servidor antes da carga dos caixas";
            this.ckbAtualizarServidorAntesDaCarga.UseVisualStyleBackColor = true;
            // 
            // ckbAtivarCargaAutomatica
            // 
            this.ckbAtivarCargaAutomatica.AutoSize = true;
            this.ckbAtivarCargaAutomatica.Location = new System.Drawing.Point(6, 19);
            this.ckbAtivarCargaAutomatica.Name = "ckbAtivarCargaAutomatica";
            this.ckbAtivarCargaAutomatica.Size = new System.Drawing.Size(191, 17);
            this.ckbAtivarCargaAutomatica.TabIndex = 0;
            this.ckbAtivarCargaAutomatica.Text = "Ativar carga automática dos caixas";
            this.ckbAtivarCargaAutomatica.UseVisualStyleBackColor = true;
            this.ckbAtivarCargaAutomatica.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // toolStrip2
            // 
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolbtnEditar,
            this.toolStripSeparator1,
            this.toolbtnSalvar,
            this.toolStripSeparator2,
            this.toolbtnCancelar});
            this.toolStrip2.Location = new System.Drawing.Point(3, 3);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(808, 25);
            this.toolStrip2.TabIndex = 2;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // toolbtnEditar
            // 
            this.toolbtnEditar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolbtnEditar.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnEditar.Name = "toolbtnEditar";
            this.toolbtnEditar.Size = new System.Drawing.Size(41, 22);
            this.toolbtnEditar.Text = "Editar";
            this.toolbtnEditar.Click += new System.EventHandler(this.toolbtnEditar_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolbtnSalvar
            // 
            this.toolbtnSalvar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolbtnSalvar.Enabled = false;
            this.toolbtnSalvar.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnSalvar.Name = "toolbtnSalvar";
            this.toolbtnSalvar.Size = new System.Drawing.Size(42, 22);
            this.toolbtnSalvar.Text = "Salvar";
            this.toolbtnSalvar.Click += new System.EventHandler(this.toolbtnSalvar_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolbtnCancelar
            // 
            this.toolbtnCancelar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolbtnCancelar.Enabled = false;
            this.toolbtnCancelar.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnCancelar.Name = "toolbtnCancelar";
            this.toolbtnCancelar.Size = new System.Drawing.Size(57, 22);
            this.toolbtnCancelar.Text = "Cancelar";
            this.toolbtnCancelar.Click += new System.EventHandler(this.toolbtnCancelar_Click);
            // 
            // tabCaixas
            // 
            this.tabCaixas.Controls.Add(this.ltvCaixas);
            this.tabCaixas.Controls.Add(this.toolStrip1);
            this.tabCaixas.Location = new System.Drawing.Point(4, 22);
            this.tabCaixas.Name = "tabCaixas";
            this.tabCaixas.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.tabCaixas.Size = new System.Drawing.Size(814, 552);
            this.tabCaixas.TabIndex = 1;
            this.tabCaixas.Text = "Caixas";
            this.tabCaixas.UseVisualStyleBackColor = true;
            // 
            // tmrAtualizacaoAutomatica
            // 
            this.tmrAtualizacaoAutomatica.Interval = 50000;
            this.tmrAtualizacaoAutomatica.Tick += new System.EventHandler(this.tmrAtualizacaoAutomatica_Tick);
            // 
            // gpbProgressoCarga
            // 
            this.gpbProgressoCarga.Controls.Add(this.pgbAndamentoCarga);
            this.gpbProgressoCarga.Controls.Add(this.lblAndamentoCarga);
            this.gpbProgressoCarga.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gpbProgressoCarga.Location = new System.Drawing.Point(0, 577);
            this.gpbProgressoCarga.Name = "gpbProgressoCarga";
            this.gpbProgressoCarga.Size = new System.Drawing.Size(822, 67);
            this.gpbProgressoCarga.TabIndex = 7;
            this.gpbProgressoCarga.TabStop = false;
            this.gpbProgressoCarga.Visible = false;
            // 
            // pgbAndamentoCarga
            // 
            this.pgbAndamentoCarga.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pgbAndamentoCarga.Location = new System.Drawing.Point(7, 36);
            this.pgbAndamentoCarga.Name = "pgbAndamentoCarga";
            this.pgbAndamentoCarga.Size = new System.Drawing.Size(803, 23);
            this.pgbAndamentoCarga.TabIndex = 1;
            // 
            // lblAndamentoCarga
            // 
            this.lblAndamentoCarga.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblAndamentoCarga.Location = new System.Drawing.Point(4, 16);
            this.lblAndamentoCarga.Name = "lblAndamentoCarga";
            this.lblAndamentoCarga.Size = new System.Drawing.Size(806, 23);
            this.lblAndamentoCarga.TabIndex = 0;
            this.lblAndamentoCarga.Text = "label2";
            // 
            // frmCaixas
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(822, 644);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.gpbProgressoCarga);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmCaixas";
            this.Text = "Gerenciamento de Carga";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.contextMenuStrip1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.gpbGruposCarga.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.toolStrip3.ResumeLayout(false);
            this.toolStrip3.PerformLayout();
            this.gpbCarga.ResumeLayout(false);
            this.gpbHorariosCargaAutomatica.ResumeLayout(false);
            this.gpbHorariosCargaAutomatica.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.tabCaixas.ResumeLayout(false);
            this.tabCaixas.PerformLayout();
            this.gpbProgressoCarga.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem executarCargaTotalToolStripMenuItem;
        private System.Windows.Forms.ListView ltvCaixas;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripButton1;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem atualizarEstruturaDoBancoToolStripMenuItem;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabCaixas;
        private System.Windows.Forms.GroupBox gpbCarga;
        private System.Windows.Forms.GroupBox gpbHorariosCargaAutomatica;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ListBox ltbHorarios;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.MaskedTextBox txtHora;
        private System.Windows.Forms.CheckBox ckbAtivarCargaAutomatica;
        private System.Windows.Forms.CheckBox ckbAtualizarServidorAntesDaCarga;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton toolbtnEditar;
        private System.Windows.Forms.ToolStripButton toolbtnSalvar;
        private System.Windows.Forms.ToolStripButton toolbtnCancelar;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton toolbtnExecutarCargaServidor;
        private System.Windows.Forms.ToolStripMenuItem toolbtnEnviarGrupoDeCarga;
        private System.Windows.Forms.Timer tmrAtualizacaoAutomatica;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.GroupBox gpbGruposCarga;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView trvGruposCarga;
        private System.Windows.Forms.ToolStrip toolStrip3;
        private System.Windows.Forms.ToolStripButton toolStripButton3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton toolbtnRemoverGrupoCarga;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton toolbtnRenomearGrupoCarga;
        private System.Windows.Forms.ListView ltvTabelasCargaParcial;
        private System.Windows.Forms.ToolStripMenuItem testeToolStripMenuItem;
        private System.Windows.Forms.GroupBox gpbProgressoCarga;
        private System.Windows.Forms.ProgressBar pgbAndamentoCarga;
        private System.Windows.Forms.Label lblAndamentoCarga;
        private System.Windows.Forms.ToolStripMenuItem toolStripButton4;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
        private System.Windows.Forms.ToolStripMenuItem btnEnviarGrupoDeCarga;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton2;
        private System.Windows.Forms.ToolStripMenuItem btnSelecionarTodos;
        private System.Windows.Forms.ToolStripMenuItem btnDesmarcarTodos;
        private System.Windows.Forms.ToolStripMenuItem geralToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem geralToolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripButton btnAgendarHorario;
    }
}
