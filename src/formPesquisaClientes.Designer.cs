namespace AllaVo
{
    partial class formPesquisaClientes
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formPesquisaClientes));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuSeleccionar = new System.Windows.Forms.MenuItem();
            this.menuCancelar = new System.Windows.Forms.MenuItem();
            this.gridPesquisa = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.tabPesq = new System.Windows.Forms.TabControl();
            this.tabCodigo = new System.Windows.Forms.TabPage();
            this.checkSoInicio = new System.Windows.Forms.CheckBox();
            this.radioDescricao = new System.Windows.Forms.RadioButton();
            this.radioCodigo = new System.Windows.Forms.RadioButton();
            this.txtPesq = new System.Windows.Forms.TextBox();
            this.butPesquisar = new System.Windows.Forms.Button();
            this.tabDescricao = new System.Windows.Forms.TabPage();
            this.listViewLetras = new System.Windows.Forms.ListView();
            this.checkSoClientesEncomendas = new System.Windows.Forms.CheckBox();
            this.tabPesq.SuspendLayout();
            this.tabCodigo.SuspendLayout();
            this.tabDescricao.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuSeleccionar);
            this.mainMenu1.MenuItems.Add(this.menuCancelar);
            // 
            // menuSeleccionar
            // 
            this.menuSeleccionar.Text = "Seleccionar";
            this.menuSeleccionar.Click += new System.EventHandler(this.menuSeleccionar_Click);
            // 
            // menuCancelar
            // 
            this.menuCancelar.Text = "Cancelar";
            this.menuCancelar.Click += new System.EventHandler(this.menuCancelar_Click);
            // 
            // gridPesquisa
            // 
            this.gridPesquisa.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.gridPesquisa.BorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.None;
            this.gridPesquisa.Cols.Count = 1;
            this.gridPesquisa.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.gridPesquisa.ForeColor = System.Drawing.SystemColors.WindowText;
            this.gridPesquisa.Location = new System.Drawing.Point(0, 82);
            this.gridPesquisa.Name = "gridPesquisa";
            this.gridPesquisa.Rows.Count = 1;
            this.gridPesquisa.Size = new System.Drawing.Size(240, 186);
            this.gridPesquisa.StyleInfo = resources.GetString("gridPesquisa.StyleInfo");
            this.gridPesquisa.SupportInfo = "CgHkAGIBVwEOAagBNwHJAGYBEQH7ADMBsAAiAYUAcgDHAN8AKwEpAYcAXgBXAJYAGAFgAFgAMwBLAMAAHwE=";
            this.gridPesquisa.TabIndex = 0;
            this.gridPesquisa.AfterSort += new C1.Win.C1FlexGrid.SortColEventHandler(this.gridPesquisa_AfterSort);
            this.gridPesquisa.BeforeSort += new C1.Win.C1FlexGrid.SortColEventHandler(this.gridPesquisa_BeforeSort);
            this.gridPesquisa.DoubleClick += new System.EventHandler(this.gridPesquisa_DoubleClick);
            // 
            // tabPesq
            // 
            this.tabPesq.Controls.Add(this.tabCodigo);
            this.tabPesq.Controls.Add(this.tabDescricao);
            this.tabPesq.Dock = System.Windows.Forms.DockStyle.Top;
            this.tabPesq.Location = new System.Drawing.Point(0, 0);
            this.tabPesq.Name = "tabPesq";
            this.tabPesq.SelectedIndex = 0;
            this.tabPesq.Size = new System.Drawing.Size(240, 64);
            this.tabPesq.TabIndex = 3;
            // 
            // tabCodigo
            // 
            this.tabCodigo.Controls.Add(this.checkSoInicio);
            this.tabCodigo.Controls.Add(this.radioDescricao);
            this.tabCodigo.Controls.Add(this.radioCodigo);
            this.tabCodigo.Controls.Add(this.txtPesq);
            this.tabCodigo.Controls.Add(this.butPesquisar);
            this.tabCodigo.Location = new System.Drawing.Point(0, 0);
            this.tabCodigo.Name = "tabCodigo";
            this.tabCodigo.Size = new System.Drawing.Size(240, 41);
            this.tabCodigo.Text = "Diversos";
            // 
            // checkSoInicio
            // 
            this.checkSoInicio.Location = new System.Drawing.Point(163, -1);
            this.checkSoInicio.Name = "checkSoInicio";
            this.checkSoInicio.Size = new System.Drawing.Size(75, 20);
            this.checkSoInicio.TabIndex = 4;
            this.checkSoInicio.Text = "Só Início";
            // 
            // radioDescricao
            // 
            this.radioDescricao.Checked = true;
            this.radioDescricao.Location = new System.Drawing.Point(70, -1);
            this.radioDescricao.Name = "radioDescricao";
            this.radioDescricao.Size = new System.Drawing.Size(76, 20);
            this.radioDescricao.TabIndex = 3;
            this.radioDescricao.Text = "Descrição";
            // 
            // radioCodigo
            // 
            this.radioCodigo.Location = new System.Drawing.Point(3, -1);
            this.radioCodigo.Name = "radioCodigo";
            this.radioCodigo.Size = new System.Drawing.Size(61, 20);
            this.radioCodigo.TabIndex = 2;
            this.radioCodigo.TabStop = false;
            this.radioCodigo.Text = "Código";
            // 
            // txtPesq
            // 
            this.txtPesq.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPesq.Location = new System.Drawing.Point(3, 19);
            this.txtPesq.Name = "txtPesq";
            this.txtPesq.Size = new System.Drawing.Size(158, 21);
            this.txtPesq.TabIndex = 1;
            this.txtPesq.Validating += new System.ComponentModel.CancelEventHandler(this.txtPesq_Validating);
            // 
            // butPesquisar
            // 
            this.butPesquisar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.butPesquisar.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.butPesquisar.Location = new System.Drawing.Point(167, 19);
            this.butPesquisar.Name = "butPesquisar";
            this.butPesquisar.Size = new System.Drawing.Size(70, 21);
            this.butPesquisar.TabIndex = 0;
            this.butPesquisar.Text = "Pesquisar";
            this.butPesquisar.Click += new System.EventHandler(this.butPesquisar_Click);
            // 
            // tabDescricao
            // 
            this.tabDescricao.Controls.Add(this.listViewLetras);
            this.tabDescricao.Location = new System.Drawing.Point(0, 0);
            this.tabDescricao.Name = "tabDescricao";
            this.tabDescricao.Size = new System.Drawing.Size(240, 41);
            this.tabDescricao.Text = "A..Z";
            // 
            // listViewLetras
            // 
            this.listViewLetras.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listViewLetras.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.listViewLetras.Dock = System.Windows.Forms.DockStyle.Top;
            this.listViewLetras.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listViewLetras.Location = new System.Drawing.Point(0, 0);
            this.listViewLetras.Name = "listViewLetras";
            this.listViewLetras.Size = new System.Drawing.Size(240, 41);
            this.listViewLetras.TabIndex = 4;
            this.listViewLetras.View = System.Windows.Forms.View.SmallIcon;
            this.listViewLetras.ItemActivate += new System.EventHandler(this.listViewLetras_ItemActivate);
            // 
            // checkSoClientesEncomendas
            // 
            this.checkSoClientesEncomendas.Dock = System.Windows.Forms.DockStyle.Top;
            this.checkSoClientesEncomendas.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.checkSoClientesEncomendas.Location = new System.Drawing.Point(0, 64);
            this.checkSoClientesEncomendas.Name = "checkSoClientesEncomendas";
            this.checkSoClientesEncomendas.Size = new System.Drawing.Size(240, 18);
            this.checkSoClientesEncomendas.TabIndex = 4;
            this.checkSoClientesEncomendas.Text = "Ver apenas clientes com encomendas";
            this.checkSoClientesEncomendas.CheckStateChanged += new System.EventHandler(this.checkSoClientesEncomendas_CheckStateChanged);
            // 
            // formPesquisaClientes
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.checkSoClientesEncomendas);
            this.Controls.Add(this.tabPesq);
            this.Controls.Add(this.gridPesquisa);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "formPesquisaClientes";
            this.Text = "Pesquisar Clientes";
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Load += new System.EventHandler(this.formPesquisaClientes_Load);
            this.tabPesq.ResumeLayout(false);
            this.tabCodigo.ResumeLayout(false);
            this.tabDescricao.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuSeleccionar;
        private System.Windows.Forms.MenuItem menuCancelar;
        private C1.Win.C1FlexGrid.C1FlexGrid gridPesquisa;
        private System.Windows.Forms.TabControl tabPesq;
        private System.Windows.Forms.TabPage tabCodigo;
        private System.Windows.Forms.TabPage tabDescricao;
        private System.Windows.Forms.Button butPesquisar;
        private System.Windows.Forms.CheckBox checkSoInicio;
        private System.Windows.Forms.RadioButton radioDescricao;
        private System.Windows.Forms.RadioButton radioCodigo;
        private System.Windows.Forms.TextBox txtPesq;
        private System.Windows.Forms.ListView listViewLetras;
        private System.Windows.Forms.CheckBox checkSoClientesEncomendas;
    }
}
