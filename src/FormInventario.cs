/*
 * Runs a stock-count screen over the ProdutosInventario table in a SQL Server CE database. The
 * Filtros tab holds five selectors whose option lists come from produtosinventariotabelas. Moving
 * to the Produtos tab lists the first letters of product descriptions that pass those filters.
 * Picking a letter lists its two-letter prefixes, and picking a prefix or running a typed search
 * loads the matching rows into the grid. Quantity changes made through the + and - cells or by
 * editing the quantity cell are written to the row's numregisto at once, and a negative result is
 * stored as null. One connection, opened in Load and closed in menuFechar_Click, serves every
 * query, and FiltroBase adds the filter clauses and their parameters to each command.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Data.SqlServerCe;
using C1.Win.C1FlexGrid;

namespace AllaVo
{
    /// <summary>
    /// ControlBox is set to false in InitializeComponent, so menuFechar_Click is the way out, and
    /// the column-width saving and connection cleanup happen there.
    /// </summary>
    public class formInventario : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuFechar;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        /// <summary>
        /// Each esel selector gets its options from CarregaListas through Lista, and FiltroBase
        /// reads the chosen code back through Chave.
        /// </summary>
        private esel eselSubfamilia;
        private System.Windows.Forms.Label label5;
        private esel eselFamilia;
        private System.Windows.Forms.Label label4;
        private esel eselGrupo;
        private System.Windows.Forms.Label label3;
        private esel eselLocalizacao;
        private System.Windows.Forms.Label label2;
        private esel eselArmazem;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabControl tabPesq;
        private System.Windows.Forms.TabPage tabCodigo;
        private System.Windows.Forms.CheckBox checkSoInicio;
        private System.Windows.Forms.RadioButton radioDescricao;
        private System.Windows.Forms.RadioButton radioCodigo;
        private System.Windows.Forms.TextBox txtPesq;
        private System.Windows.Forms.Button butPesquisar_Produtos;
        private System.Windows.Forms.TabPage tabDescricao;
        private System.Windows.Forms.ListView listViewLetras;
        private System.Windows.Forms.TabPage tabAAZZ;
        private System.Windows.Forms.ListView listViewLetras1;
        private C1.Win.C1FlexGrid.C1FlexGrid gridProdutos;
        private System.Windows.Forms.Label labelPorInventariar;
        private System.Windows.Forms.Label labelInventariado;
        private System.Windows.Forms.Label lblProduto;

        /// <summary>
        /// Shared by every query and update in the form. It is created in the constructor, opened
        /// in formInventario_Load and closed and disposed in menuFechar_Click, so no database
        /// method may run before Load or after Fechar.
        /// </summary>
        private SqlCeConnection conn;

        /// <summary>
        /// Wraps gridProdutos; columns are looked up by the field name given as the second
        /// CriaColuna argument, for example "Quantidade", "Mais" or "NumRegisto".
        /// </summary>
        Browse m_gridProdutos;
        /// <summary>
        /// Set when MouseDown starts editing the quantity cell and cleared in AfterEdit, so
        /// LostFocus commits only an edit that is actually open.
        /// </summary>
        bool m_gridprodutosedit;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, this wires the event handlers the form depends on: grid LostFocus,
        /// AfterEdit, MouseDown and RowColChange, the outer tab change, both letter list views, the
        /// search button, Fechar and Load.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formInventario));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuFechar = new System.Windows.Forms.MenuItem();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.labelPorInventariar = new System.Windows.Forms.Label();
            this.labelInventariado = new System.Windows.Forms.Label();
            this.eselSubfamilia = new esel();
            this.label5 = new System.Windows.Forms.Label();
            this.eselFamilia = new esel();
            this.label4 = new System.Windows.Forms.Label();
            this.eselGrupo = new esel();
            this.label3 = new System.Windows.Forms.Label();
            this.eselLocalizacao = new esel();
            this.label2 = new System.Windows.Forms.Label();
            this.eselArmazem = new esel();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.lblProduto = new System.Windows.Forms.Label();
            this.gridProdutos = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.tabPesq = new System.Windows.Forms.TabControl();
            this.tabCodigo = new System.Windows.Forms.TabPage();
            this.checkSoInicio = new System.Windows.Forms.CheckBox();
            this.radioDescricao = new System.Windows.Forms.RadioButton();
            this.radioCodigo = new System.Windows.Forms.RadioButton();
            this.txtPesq = new System.Windows.Forms.TextBox();
            this.butPesquisar_Produtos = new System.Windows.Forms.Button();
            this.tabDescricao = new System.Windows.Forms.TabPage();
            this.listViewLetras = new System.Windows.Forms.ListView();
            this.tabAAZZ = new System.Windows.Forms.TabPage();
            this.listViewLetras1 = new System.Windows.Forms.ListView();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPesq.SuspendLayout();
            this.tabCodigo.SuspendLayout();
            this.tabDescricao.SuspendLayout();
            this.tabAAZZ.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuFechar);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = " ";
            // 
            // menuFechar
            // 
            this.menuFechar.Text = "Fechar";
            this.menuFechar.Click += new System.EventHandler(this.menuFechar_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(240, 268);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.labelPorInventariar);
            this.tabPage1.Controls.Add(this.labelInventariado);
            this.tabPage1.Controls.Add(this.eselSubfamilia);
            this.tabPage1.Controls.Add(this.label5);
            this.tabPage1.Controls.Add(this.eselFamilia);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.eselGrupo);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.eselLocalizacao);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.eselArmazem);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Location = new System.Drawing.Point(0, 0);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(240, 245);
            this.tabPage1.Text = "Filtros";
            // 
            // labelPorInventariar
            // 
            this.labelPorInventariar.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.labelPorInventariar.ForeColor = System.Drawing.Color.Red;
            this.labelPorInventariar.Location = new System.Drawing.Point(6, 138);
            this.labelPorInventariar.Name = "labelPorInventariar";
            this.labelPorInventariar.Size = new System.Drawing.Size(227, 20);
            this.labelPorInventariar.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelInventariado
            // 
            this.labelInventariado.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.labelInventariado.ForeColor = System.Drawing.Color.Green;
            this.labelInventariado.Location = new System.Drawing.Point(6, 118);
            this.labelInventariado.Name = "labelInventariado";
            this.labelInventariado.Size = new System.Drawing.Size(227, 20);
            this.labelInventariado.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // eselSubfamilia
            // 
            this.eselSubfamilia.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.eselSubfamilia.Location = new System.Drawing.Point(79, 95);
            this.eselSubfamilia.Name = "eselSubfamilia";
            this.eselSubfamilia.Size = new System.Drawing.Size(155, 20);
            this.eselSubfamilia.TabIndex = 12;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(6, 95);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(67, 20);
            this.label5.Text = "Subfamília:";
            // 
            // eselFamilia
            // 
            this.eselFamilia.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.eselFamilia.Location = new System.Drawing.Point(79, 73);
            this.eselFamilia.Name = "eselFamilia";
            this.eselFamilia.Size = new System.Drawing.Size(155, 20);
            this.eselFamilia.TabIndex = 9;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(6, 73);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(67, 20);
            this.label4.Text = "Família:";
            // 
            // eselGrupo
            // 
            this.eselGrupo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.eselGrupo.Location = new System.Drawing.Point(79, 51);
            this.eselGrupo.Name = "eselGrupo";
            this.eselGrupo.Size = new System.Drawing.Size(155, 20);
            this.eselGrupo.TabIndex = 6;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(6, 51);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(50, 20);
            this.label3.Text = "Grupo:";
            // 
            // eselLocalizacao
            // 
            this.eselLocalizacao.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.eselLocalizacao.Location = new System.Drawing.Point(79, 29);
            this.eselLocalizacao.Name = "eselLocalizacao";
            this.eselLocalizacao.Size = new System.Drawing.Size(155, 20);
            this.eselLocalizacao.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(6, 29);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(74, 20);
            this.label2.Text = "Localização:";
            // 
            // eselArmazem
            // 
            this.eselArmazem.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.eselArmazem.Location = new System.Drawing.Point(79, 7);
            this.eselArmazem.Name = "eselArmazem";
            this.eselArmazem.Size = new System.Drawing.Size(155, 20);
            this.eselArmazem.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(6, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 20);
            this.label1.Text = "Armazém:";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.lblProduto);
            this.tabPage2.Controls.Add(this.gridProdutos);
            this.tabPage2.Controls.Add(this.tabPesq);
            this.tabPage2.Location = new System.Drawing.Point(0, 0);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(240, 245);
            this.tabPage2.Text = "Produtos";
            // 
            // lblProduto
            // 
            this.lblProduto.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProduto.BackColor = System.Drawing.SystemColors.Info;
            this.lblProduto.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.lblProduto.Location = new System.Drawing.Point(0, 222);
            this.lblProduto.Name = "lblProduto";
            this.lblProduto.Size = new System.Drawing.Size(240, 23);
            // 
            // gridProdutos
            // 
            this.gridProdutos.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gridProdutos.AutoResize = false;
            this.gridProdutos.BorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.None;
            this.gridProdutos.Cols.Count = 1;
            this.gridProdutos.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.gridProdutos.ForeColor = System.Drawing.SystemColors.WindowText;
            this.gridProdutos.Location = new System.Drawing.Point(2, 55);
            this.gridProdutos.Name = "gridProdutos";
            this.gridProdutos.Rows.Count = 1;
            this.gridProdutos.Size = new System.Drawing.Size(237, 166);
            this.gridProdutos.StyleInfo = resources.GetString("gridProdutos.StyleInfo");
            this.gridProdutos.SupportInfo = "NwDsANIAaAHjAHQBRgErAegADQEiAXkAcwCvAP8ARAFpAdYAUQCaAOIAKgGfAF8AjQDkAGYApADfAC0BEgE=";
            this.gridProdutos.TabIndex = 6;
            this.gridProdutos.LostFocus += new System.EventHandler(this.gridProdutos_LostFocus);
            this.gridProdutos.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.gridProdutos_AfterEdit);
            this.gridProdutos.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridProdutos_MouseDown);
            this.gridProdutos.RowColChange += new System.EventHandler(this.gridProdutos_RowColChange);
            // 
            // tabPesq
            // 
            this.tabPesq.Controls.Add(this.tabCodigo);
            this.tabPesq.Controls.Add(this.tabDescricao);
            this.tabPesq.Controls.Add(this.tabAAZZ);
            this.tabPesq.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.tabPesq.Location = new System.Drawing.Point(0, 0);
            this.tabPesq.Name = "tabPesq";
            this.tabPesq.SelectedIndex = 0;
            this.tabPesq.Size = new System.Drawing.Size(240, 54);
            this.tabPesq.TabIndex = 5;
            // 
            // tabCodigo
            // 
            this.tabCodigo.Controls.Add(this.checkSoInicio);
            this.tabCodigo.Controls.Add(this.radioDescricao);
            this.tabCodigo.Controls.Add(this.radioCodigo);
            this.tabCodigo.Controls.Add(this.txtPesq);
            this.tabCodigo.Controls.Add(this.butPesquisar_Produtos);
            this.tabCodigo.Location = new System.Drawing.Point(0, 0);
            this.tabCodigo.Name = "tabCodigo";
            this.tabCodigo.Size = new System.Drawing.Size(240, 32);
            this.tabCodigo.Text = "Diversos";
            // 
            // checkSoInicio
            // 
            this.checkSoInicio.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.checkSoInicio.Location = new System.Drawing.Point(86, 0);
            this.checkSoInicio.Name = "checkSoInicio";
            this.checkSoInicio.Size = new System.Drawing.Size(41, 20);
            this.checkSoInicio.TabIndex = 2;
            this.checkSoInicio.Text = "Ini";
            // 
            // radioDescricao
            // 
            this.radioDescricao.Checked = true;
            this.radioDescricao.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.radioDescricao.Location = new System.Drawing.Point(46, 1);
            this.radioDescricao.Name = "radioDescricao";
            this.radioDescricao.Size = new System.Drawing.Size(40, 19);
            this.radioDescricao.TabIndex = 1;
            this.radioDescricao.Text = "Des";
            // 
            // radioCodigo
            // 
            this.radioCodigo.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.radioCodigo.Location = new System.Drawing.Point(3, 1);
            this.radioCodigo.Name = "radioCodigo";
            this.radioCodigo.Size = new System.Drawing.Size(43, 19);
            this.radioCodigo.TabIndex = 0;
            this.radioCodigo.TabStop = false;
            this.radioCodigo.Text = "Cód";
            // 
            // txtPesq
            // 
            this.txtPesq.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPesq.Location = new System.Drawing.Point(128, 0);
            this.txtPesq.Name = "txtPesq";
            this.txtPesq.Size = new System.Drawing.Size(95, 21);
            this.txtPesq.TabIndex = 3;
            // 
            // butPesquisar_Produtos
            // 
            this.butPesquisar_Produtos.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.butPesquisar_Produtos.Location = new System.Drawing.Point(222, 0);
            this.butPesquisar_Produtos.Name = "butPesquisar_Produtos";
            this.butPesquisar_Produtos.Size = new System.Drawing.Size(25, 21);
            this.butPesquisar_Produtos.TabIndex = 4;
            this.butPesquisar_Produtos.Text = "P";
            this.butPesquisar_Produtos.Click += new System.EventHandler(this.butPesquisar_Produtos_Click);
            // 
            // tabDescricao
            // 
            this.tabDescricao.Controls.Add(this.listViewLetras);
            this.tabDescricao.Location = new System.Drawing.Point(0, 0);
            this.tabDescricao.Name = "tabDescricao";
            this.tabDescricao.Size = new System.Drawing.Size(232, 30);
            this.tabDescricao.Text = "A..Z";
            // 
            // listViewLetras
            // 
            this.listViewLetras.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listViewLetras.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.listViewLetras.Dock = System.Windows.Forms.DockStyle.Top;
            this.listViewLetras.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.listViewLetras.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listViewLetras.Location = new System.Drawing.Point(0, 0);
            this.listViewLetras.Name = "listViewLetras";
            this.listViewLetras.Size = new System.Drawing.Size(232, 33);
            this.listViewLetras.TabIndex = 3;
            this.listViewLetras.View = System.Windows.Forms.View.SmallIcon;
            this.listViewLetras.ItemActivate += new System.EventHandler(this.listViewLetras_ItemActivate);
            // 
            // tabAAZZ
            // 
            this.tabAAZZ.Controls.Add(this.listViewLetras1);
            this.tabAAZZ.Location = new System.Drawing.Point(0, 0);
            this.tabAAZZ.Name = "tabAAZZ";
            this.tabAAZZ.Size = new System.Drawing.Size(232, 30);
            this.tabAAZZ.Text = "Aa..Zz";
            // 
            // listViewLetras1
            // 
            this.listViewLetras1.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listViewLetras1.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.listViewLetras1.Dock = System.Windows.Forms.DockStyle.Top;
            this.listViewLetras1.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.listViewLetras1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listViewLetras1.Location = new System.Drawing.Point(0, 0);
            this.listViewLetras1.Name = "listViewLetras1";
            this.listViewLetras1.Size = new System.Drawing.Size(232, 33);
            this.listViewLetras1.TabIndex = 4;
            this.listViewLetras1.View = System.Windows.Forms.View.SmallIcon;
            this.listViewLetras1.ItemActivate += new System.EventHandler(this.listViewLetras1_ItemActivate);
            // 
            // formInventario
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.tabControl1);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "formInventario";
            this.Text = "Inventário";
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Load += new System.EventHandler(this.formInventario_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPesq.ResumeLayout(false);
            this.tabCodigo.ResumeLayout(false);
            this.tabDescricao.ResumeLayout(false);
            this.tabAAZZ.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public formInventario()
        {
            // The wait cursor set here stays on until the end of formInventario_Load, which covers
            // the list and grid setup.
            Cursor.Current = Cursors.WaitCursor;
            InitializeComponent();
            m_gridProdutos = new Browse(gridProdutos);
            // The connection is only created here; it is opened in Load, before CarregaListas
            // needs it.
            conn = new SqlCeConnection(MainMod.ConnStrDB());
        }

        private void formInventario_Load(object sender, EventArgs e)
        {
            // This must run first, because CarregaListas and contaRegs both query through conn.
            conn.Open();
            CarregaListas();
            // The second argument is the field name that CarregaGridProdutos' result columns bind
            // to, and it becomes the grid column name used in Cols["Mais"] and in the MouseDown
            // name checks. The query returns the literals '+' and '-' as Mais and Menos, so these
            // two columns show clickable signs.
            m_gridProdutos.CriaColuna("+", "Mais", "C", 17, typeof(System.String), "", false, true, false, "", false);
            m_gridProdutos.CriaColuna("-", "Menos", "C", 17, typeof(System.String), "", false, true, false, "", false);
            m_gridProdutos.CriaColuna("Qty", "Quantidade", "R", 40, typeof(System.Double), "", false, true, false, "", true);
            m_gridProdutos.CriaColuna("Código", "Produto", "L", 80, typeof(System.String), "", false, true, false, "", false);
            m_gridProdutos.CriaColuna("Descrição", "ProdutoDescricao", "L", 300, typeof(System.String), "", false, true, false, "", false);
            m_gridProdutos.CriaColuna("Armazém", "Armazem", "L", 80, typeof(System.String), "", false, true, false, "", false);
            m_gridProdutos.CriaColuna("Localização", "Localizacao", "L", 80, typeof(System.String), "", false, true, false, "", false);
            m_gridProdutos.CriaColuna("Lote", "Lote", "L", 80, typeof(System.String), "", false, true, false, "", false);
            m_gridProdutos.CriaColuna("Estação", "Estacao", "L", 80, typeof(System.String), "", false, true, false, "", false);
            m_gridProdutos.CriaColuna("Sexo", "Sexo", "L", 80, typeof(System.String), "", false, true, false, "", false);
            m_gridProdutos.CriaColuna("Referência", "Referencia", "L", 80, typeof(System.String), "", false, true, false, "", false);
            m_gridProdutos.CriaColuna("Modelo", "Modelo", "L", 80, typeof(System.String), "", false, true, false, "", false);
            m_gridProdutos.CriaColuna("Cor", "Cor", "L", 80, typeof(System.String), "", false, true, false, "", false);
            m_gridProdutos.CriaColuna("Tamanho", "Tamanho", "L", 80, typeof(System.String), "", false, true, false, "", false);
            m_gridProdutos.CriaColuna("Comprimento", "Comprimento", "L", 80, typeof(System.String), "", false, true, false, "", false);
            m_gridProdutos.CriaColuna("Fornecedor", "Fornecedor", "L", 100, typeof(System.String), "", false, true, false, "", false);
            // NumRegisto has an empty caption, and it carries the row key that ActualizaRegisto
            // and ActualizaRegistoNull use in their WHERE clause.
            m_gridProdutos.CriaColuna("", "NumRegisto", "L", 100, typeof(System.String), "", false, false, false, "", false);
            // Starts the search tabs on "A..Z", the same tab that tabControl1_SelectedIndexChanged
            // resets to.
            tabPesq.SelectedIndex = 1;
            gridProdutos.Cols["Mais"].Style.BackColor = System.Drawing.Color.Silver;
            gridProdutos.Cols["Mais"].Style.Font = new System.Drawing.Font("Verdana", 10, System.Drawing.FontStyle.Bold);
            gridProdutos.Cols["Menos"].Style.BackColor = System.Drawing.Color.Silver;
            // Saved widths are read only after every column exists. The "gridinventarioprodutos"
            // key must match the one SaveColsWidths uses in menuFechar_Click.
            m_gridProdutos.ReadColsWidths(MainMod.ConnStrDBConfig(), "gridinventarioprodutos");
            contaRegs();
            Cursor.Current = Cursors.Default;
        }

        private void menuFechar_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            // The pending cell edit is committed rather than cancelled, so AfterEdit can still
            // write it through conn before the connection is closed below.
            gridProdutos.FinishEditing(false);
            m_gridProdutos.SaveColsWidths(MainMod.ConnStrDBConfig(), "gridinventarioprodutos");
            conn.Close();
            conn.Dispose();
            m_gridProdutos.Dispose();
            Cursor.Current = Cursors.Default;
            this.Close();
        }

        private void txtPesq_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Turns every apostrophe into a backtick, so "d'ouro" becomes "d`ouro".
            txtPesq.Text = txtPesq.Text.Replace('\'', '`');
        }

        private void butPesquisa_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Refreshes the two status labels on the Filtros tab; it runs on Load and each time that
        /// tab is shown again.
        /// </summary>
        private void contaRegs()
        {
            labelInventariado.Text = string.Format("{0} registos inventariados", MainMod.ContaInventariados(conn));
            labelPorInventariar.Text = string.Format("{0} registos por inventariar", MainMod.ContaPorInventariar(conn));
        }

        private void butPesquisar_Produtos_Click(object sender, EventArgs e)
        {
            // An empty search is refused before any SQL is built, and focus goes back to the text
            // box.
            if (txtPesq.Text.Length == 0)
            {
                MessageBox.Show("Tem que introduzir digitos no campo de pesquisa!", "Atenção", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                txtPesq.Focus();
                return;
            }
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            string valor;
            // All four branches use the same @pesquisa LIKE clause; only the column and the
            // pattern change. With "cam" typed and Ini unchecked the pattern is "%cam%", which
            // matches anywhere in the field. With Ini checked it is "cam%", which matches only at
            // the start.
            if (radioCodigo.Checked)   //pesquisa codigo
            {
                if (!checkSoInicio.Checked)  //em qualquer parte do codigo
                {
                    s.Append(" and produto like @pesquisa");
                    valor = "%" + txtPesq.Text + "%";
                }
                else   //cujo codigo comece por
                {
                    s.Append(" and produto like @pesquisa");
                    valor = txtPesq.Text + "%";
                }
            }
            else     //pesquisa descrição
            {
                if (!checkSoInicio.Checked)  //em qualquer parte da descriçao
                {
                    s.Append(" and Produtodescricao like @pesquisa");
                    valor = "%" + txtPesq.Text + "%";
                }
                else   //cuja descriçao comece por
                {
                    s.Append(" and produtodescricao like @pesquisa");
                    valor = txtPesq.Text + "%";
                }

            }
            // The user text reaches the database only as the @pesquisa parameter value; the SQL
            // fragment itself is fixed text.
            CarregaGridProdutos(s.ToString(), valor);
        }

        private void listViewLetras_ItemActivate(object sender, EventArgs e)
        {
            // With OneClick activation the clicked item is the selected one, so index 0 of
            // SelectedIndices is that item.
            int item = this.listViewLetras.SelectedIndices[0];
            string letra = this.listViewLetras.Items[item].Text;
            // A blank item is the " " placeholder that LimpaListview and CarregaLetras leave when
            // there is nothing to list, and clicking it does nothing.
            if (letra.Trim().Length > 0)
            {
                // Shows the "Aa..Zz" tab holding the prefixes just loaded, and clears the grid so
                // it no longer shows rows from an earlier choice.
                tabPesq.SelectedIndex = 2;
                CarregaLetras1(letra);
                m_gridProdutos.LimpaGrid();
            }
        }

        private void listViewLetras1_ItemActivate(object sender, EventArgs e)
        {

            int item = this.listViewLetras1.SelectedIndices[0];
            string duasletras = this.listViewLetras1.Items[item].Text;
            if (duasletras.Trim().Length > 0)
            {
                // The substring length follows the clicked text. The bare letter that
                // CarregaLetras1 puts first, such as "C", gives substring(...,1,1)='C' and loads
                // every product starting with C, while "Ca" gives substring(...,1,2)='Ca'.
                CarregaGridProdutos(string.Format(" and substring(produtodescricao,1,{0})=@pesquisa ", duasletras.Trim().Length), duasletras);
            }
        }

        private string FiltroBase(SqlCeCommand cmd)
        {
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            string armazem = this.eselArmazem.Chave;
            string localizacao = this.eselLocalizacao.Chave;
            string grupo = this.eselGrupo.Chave;
            string familia = this.eselFamilia.Chave;
            string subfamilia = this.eselSubfamilia.Chave;
            if (armazem.ToLower() != "todos")
            {
                s.Append(" and Armazem=@armazem");
                cmd.Parameters.Add("@armazem", System.Data.SqlDbType.NVarChar).Value = armazem;
            }
            if (localizacao.ToLower() != "todos")
            {
                s.Append(" and Localizacao=@localizacao");
                cmd.Parameters.Add("@localizacao", System.Data.SqlDbType.NVarChar).Value = localizacao;
            }

            if (grupo.ToLower() != "todos")
            {
                s.Append(" and Grupo=@grupo");
                cmd.Parameters.Add("@grupo", System.Data.SqlDbType.NVarChar).Value = grupo;
            }
            if (familia.ToLower() != "todos")
            {
                s.Append(" and familia=@familia");
                cmd.Parameters.Add("@familia", System.Data.SqlDbType.NVarChar).Value = familia;
            }
            if (subfamilia.ToLower() != "todos")
            {
                s.Append(" and subfamilia=@subfamilia");
                cmd.Parameters.Add("@subfamilia", System.Data.SqlDbType.NVarChar).Value = subfamilia;
            }

            return s.ToString();
        }


        private void CarregaLetras()
        {
            Cursor.Current = Cursors.WaitCursor;
            SqlCeCommand cmd = new SqlCeCommand();
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            // Each query in this form starts with "where 1=1" so that every filter fragment can
            // begin with " and" no matter which filters are active.
            s.Append("select  distinct substring(produtodescricao,1,1) as Letra from ProdutosInventario ");
            s.Append(" where 1=1 ");
            s.Append(FiltroBase(cmd));
            s.Append(" order by substring(produtodescricao,1,1) ");
            cmd.CommandText = s.ToString();
            cmd.Connection = conn;
            SqlCeDataReader dr = cmd.ExecuteReader();
            // The code relies on LimpaListview having reduced the list to one blank item when the
            // Filtros tab was shown. The first letter reuses that item and the rest are appended.
            // With no matching rows the item is set to " ", which the click handler ignores.
            if (dr.Read())
            {
                string letra = dr["Letra"].ToString().Trim();
                //Se não tiver nenhum elemento cria, caso contrario altera o primeiro
                if (this.listViewLetras.Items.Count > 0)
                    listViewLetras.Items[0].Text = letra;
                else
                    this.listViewLetras.Items.Add(new ListViewItem(letra));

                while (dr.Read())
                {
                    letra = dr["Letra"].ToString().Trim();
                    this.listViewLetras.Items.Add(new ListViewItem(letra));
                }
            }
            else
            {
                if (this.listViewLetras.Items.Count > 0)
                    listViewLetras.Items[0].Text = " ";
            }
            dr.Close();
            dr.Dispose();
            cmd.Dispose();
            s = null;
            this.listViewLetras.View = View.SmallIcon;
            Cursor.Current = Cursors.Default;
        }

        private void CarregaLetras1(string letra)
        {
            Cursor.Current = Cursors.WaitCursor;
            // Removes every item, counting down from the end so the indices still to be removed
            // stay valid.
            for (int j = this.listViewLetras1.Items.Count; j > 0; j--)
            {
                this.listViewLetras1.Items.RemoveAt(j - 1);
            }
            SqlCeCommand cmd1 = new SqlCeCommand();
            System.Text.StringBuilder s = new StringBuilder();
            s.Append("select Distinct substring(produtodescricao,1,2) as Letra from Produtosinventario ");
            s.Append(" Where substring(produtodescricao,1,1)=@letra ");
            s.Append(FiltroBase(cmd1));
            s.Append(" order by substring(produtodescricao,1,2) ");
            cmd1.CommandText = s.ToString();
            cmd1.Connection = conn;
            // The letter is bound as a one-character NChar, matching the one-character substring
            // it is compared with.
            cmd1.Parameters.Add("@letra", System.Data.SqlDbType.NChar, 1).Value = letra;
            // The bare letter goes first, so clicking it in listViewLetras1 loads every product
            // that starts with that letter. The two-letter prefixes follow in description order.
            this.listViewLetras1.Items.Add(new ListViewItem(letra));
            SqlCeDataReader dr1 = cmd1.ExecuteReader();
            while (dr1.Read())
            {
                string letra1 = dr1["Letra"].ToString().Trim();
                this.listViewLetras1.Items.Add(new ListViewItem(letra1));
            }
            dr1.Close();
            dr1.Dispose();
            cmd1.Dispose();
            s = null;
            Cursor.Current = Cursors.Default;
        }

        private void CarregaGridProdutos(string sqlfiltro, string valor)
        {
            Cursor.Current = Cursors.WaitCursor;
            SqlCeCommand cmd = new SqlCeCommand();
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            // Mais and Menos are constant columns, giving every row its "+" and "-" cells for
            // gridProdutos_MouseDown.
            s.Append("select Quantidade,'+' as Mais,'-' as Menos,* ");
            s.Append("from ProdutosInventario ");
            s.Append("Where 1=1 ");
            s.Append(sqlfiltro);
            cmd.Parameters.Add("@pesquisa", System.Data.SqlDbType.NVarChar).Value = valor;
            s.Append(FiltroBase(cmd));
            s.Append(" order by produtodescricao");
            cmd.CommandText = s.ToString();
            cmd.Connection = conn;
            SqlCeDataAdapter da = new SqlCeDataAdapter(cmd);
            DataTable dt = new DataTable();
            da.Fill(dt);
            m_gridProdutos.Carrega(dt);
            dt.Dispose();
            // Row 0 is the header, so SeleccionaItem(1) targets the first data row.
            if (gridProdutos.Rows.Count > 0)
            {
                m_gridProdutos.SeleccionaItem(1);
            }
            cmd.Dispose();
            da.Dispose();
            s = null;
            Cursor.Current = Cursors.Default;
        }



        /// <summary>
        /// Validates the typed quantity and writes it back by numregisto. The value is first
        /// rounded to MainMod.Config_DecimaisQuantidade places. Anything above int.MaxValue is
        /// capped with a warning and still saved. A negative value such as -3 clears the cell and
        /// stores null, so the row counts as not yet counted.
        /// </summary>
        private void gridProdutos_AfterEdit(object sender, RowColEventArgs e)
        {
            // Clears the flag first, so a later LostFocus does not try to finish this edit again.
            m_gridprodutosedit = false;

            int numRegisto = MainMod.drint(m_gridProdutos.GetValorColuna("numregisto", e.Row));
            double quantidade = MainMod.drdouble(m_gridProdutos.GetValorColuna("quantidade", e.Row));
            quantidade = MainMod.ArredondaVal(quantidade, MainMod.Config_DecimaisQuantidade);
            if (quantidade > int.MaxValue) 
            {
                MessageBox.Show("Quantidade Inválida!", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                quantidade = int.MaxValue;
                m_gridProdutos.SetValorColuna("quantidade", quantidade, e.Row);
            }
            else if (quantidade < 0)
            {
                m_gridProdutos.SetValorColuna("quantidade", DBNull.Value, e.Row);
                ActualizaRegistoNull(numRegisto);
                return;
            }
            ActualizaRegisto(numRegisto, quantidade);
        }


        private void gridProdutos_AfterSort(object sender, SortColEventArgs e)
        {
        }

        private void gridProdutos_BeforeSort(object sender, SortColEventArgs e)
        {
        }

        private void gridProdutos_LostFocus(object sender, EventArgs e)
        {
            if (m_gridprodutosedit)
            {
                gridProdutos.FinishEditing();
            }
        }

        /// <summary>
        /// Only a click on a cell acts, and the action depends on the column's field name.
        /// Quantidade opens the editor, whose result goes through AfterEdit. Mais and Menos change
        /// the quantity by one and save it at once.
        /// </summary>
        private void gridProdutos_MouseDown(object sender, MouseEventArgs e)
        {
            HitTestInfo hti = gridProdutos.HitTest(e.X, e.Y);
            HitTestTypeEnum hitType = hti.Type;
            if (hitType == HitTestTypeEnum.Cell)
            {
                Column coluna = gridProdutos.Cols[hti.Column];
                int numRegisto = MainMod.drint(m_gridProdutos.GetValorColuna("numregisto", hti.Row));
                if (coluna.Name.ToLower() == "quantidade")
                {
                    // Editing starts explicitly on a click, and the flag lets LostFocus commit the
                    // edit if focus leaves the grid.
                    gridProdutos.StartEditing();
                    m_gridprodutosedit = true;
                    return;
                }
                if (coluna.Name.ToLower() == "mais")
                {
                    double q = MainMod.drdouble(m_gridProdutos.GetValorColuna("quantidade", hti.Row));
                    // An uncounted row read as 0 becomes 1, so a first "+" click records one unit.
                    q = 1 + q;
                    m_gridProdutos.SetValorColuna("quantidade", q, hti.Row);
                    ActualizaRegisto(numRegisto, q);
                    return;
                }
                if (coluna.Name.ToLower() == "menos")
                {
                    double q = MainMod.drdouble(m_gridProdutos.GetValorColuna("quantidade", hti.Row));
                    q = q - 1;
                    // Taking one from 1 gives 0, which is stored. Taking one from 0 gives -1, so
                    // the row goes back to null in the grid and the database instead of going
                    // negative.
                    if (q < 0)
                    {
                        m_gridProdutos.SetValorColuna("quantidade", DBNull.Value, hti.Row);
                        ActualizaRegistoNull(numRegisto);
                        return;
                    }
                    m_gridProdutos.SetValorColuna("quantidade", q, hti.Row);
                    ActualizaRegisto(numRegisto, q);
                    return;
                }

            }
        }

        private void CarregaListas()
        {
            Cursor.Current = Cursors.WaitCursor;
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            SqlCeCommand cmd = new SqlCeCommand();
            cmd.Connection = conn;
            cmd.CommandText = "Select codigo,descricao from produtosinventariotabelas where tabela='Armazens' order by tabela,descricao";
            SqlCeDataReader dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                s.Append(dr["codigo"].ToString().Trim());
                s.Append(":");
                s.Append(dr["descricao"].ToString().Trim());
                s.Append(";");
            }
            // Each reader is closed before the shared command runs its next query.
            dr.Close();
            eselArmazem.Lista = s.ToString();
            //
            s = new System.Text.StringBuilder();
            cmd.CommandText = "Select codigo,descricao from produtosinventariotabelas where tabela='Localizacao' order by tabela,descricao";
            dr = cmd.ExecuteReader();
            s.Append("todos:Todas;");
            while (dr.Read())
            {
                s.Append(dr["codigo"].ToString().Trim());
                s.Append(":");
                s.Append(dr["descricao"].ToString().Trim());
                s.Append(";");
            }
            dr.Close();
            eselLocalizacao.Lista = s.ToString();
            //
            s = new System.Text.StringBuilder();
            cmd.CommandText = "Select codigo,descricao from produtosinventariotabelas where tabela='GrupoPro' order by tabela,descricao";
            dr = cmd.ExecuteReader();
            s.Append("todos:Todos;");
            while (dr.Read())
            {
                s.Append(dr["codigo"].ToString().Trim());
                s.Append(":");
                s.Append(dr["descricao"].ToString().Trim());
                s.Append(";");
            }
            dr.Close();
            eselGrupo.Lista = s.ToString();
            //
            s = new System.Text.StringBuilder();
            cmd.CommandText = "Select codigo,descricao from produtosinventariotabelas where tabela='FamPro' order by tabela,descricao";
            dr = cmd.ExecuteReader();
            s.Append("todos:Todas;");
            while (dr.Read())
            {
                s.Append(dr["codigo"].ToString().Trim());
                s.Append(":");
                s.Append(dr["descricao"].ToString().Trim());
                s.Append(";");
            }
            dr.Close();
            eselFamilia.Lista = s.ToString();
            //
            s = new System.Text.StringBuilder();
            cmd.CommandText = "Select codigo,descricao from produtosinventariotabelas where tabela='SubFamPro' order by tabela,descricao";
            dr = cmd.ExecuteReader();
            s.Append("todos:Todas;");
            while (dr.Read())
            {
                s.Append(dr["codigo"].ToString().Trim());
                s.Append(":");
                s.Append(dr["descricao"].ToString().Trim());
                s.Append(";");
            }
            dr.Close();
            eselSubfamilia.Lista = s.ToString();
            Cursor.Current = Cursors.Default;
            dr.Dispose();
            cmd.Dispose();
            s = null;
        }

        private void gridProdutos_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returning to Filtros resets the Produtos tab: the grid is emptied, both letter lists are
        /// reduced to a blank item and the counters are refreshed. Entering Produtos rebuilds the
        /// first-letter list from the current filters, so filter changes take effect the next time
        /// Produtos is opened.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabControl1.SelectedIndex == 0) //Filtros
            {
                tabPesq.SelectedIndex = 1; //tab A..Z
                m_gridProdutos.LimpaTudo();
                LimpaListview(listViewLetras);
                LimpaListview(listViewLetras1);
                contaRegs();
            }
            if (tabControl1.SelectedIndex == 1) //Produtos
            {
                CarregaLetras();

            }
        }

        /// <summary>
        /// Removes every item except the first and blanks its text. Five items leave one item with
        /// text " ". An empty list stays empty. CarregaLetras relies on this single blank item.
        /// </summary>
        private void LimpaListview(ListView list)
        {
            for (int j = list.Items.Count - 1; j > 0; j--)
            {
                list.Items.RemoveAt(j);
            }
            if (list.Items.Count > 0)
                list.Items[0].Text = " ";
        }

        /// <summary>
        /// Writes the quantity as a Money parameter to the row with this numregisto. MouseDown and
        /// AfterEdit update the grid cell themselves, so grid and table stay in step.
        /// </summary>
        private void ActualizaRegisto(int numregisto, double quantidade)
        {
            SqlCeCommand cmd = new SqlCeCommand();
            cmd.Connection = conn;
            cmd.CommandText = "Update ProdutosInventario Set quantidade=@quantidade where numregisto=@numregisto";
            cmd.Parameters.Add("@quantidade", System.Data.SqlDbType.Money).Value = quantidade;
            cmd.Parameters.Add("@numregisto", System.Data.SqlDbType.BigInt).Value = numregisto;
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }

        /// <summary>
        /// Sets the quantity to null instead of zero, and this is how a negative result is recorded
        /// in both callers.
        /// </summary>
        private void ActualizaRegistoNull(int numregisto)
        {
            SqlCeCommand cmd = new SqlCeCommand();
            cmd.Connection = conn;
            cmd.CommandText = "Update ProdutosInventario Set quantidade=null where numregisto=@numregisto";
            cmd.Parameters.Add("@numregisto", System.Data.SqlDbType.BigInt).Value = numregisto;
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }

        /// <summary>
        /// Shows the current row as "description (code)" in the footer label, for example "Camisa
        /// (C01)". Any exception while reading the values leaves the label as it was.
        /// </summary>
        private void gridProdutos_RowColChange(object sender, EventArgs e)
        {
            try
            {
                string s = m_gridProdutos.GetValorColuna("ProdutoDescricao", -1).ToString();
                string c = m_gridProdutos.GetValorColuna("Produto", -1).ToString();
                lblProduto.Text = string.Format("{0} ({1})", s.Trim(), c.Trim());
            }
            catch
            {
            }
        }
    }
}
