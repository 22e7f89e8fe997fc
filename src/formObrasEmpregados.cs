/*
 * Lets the user pick an employee for one client's obra, then either open a form to record hours or
 * browse, filter and delete that employee's movement rows in a SQL Server CE database. The
 * constructor receives an already open connection plus the client and obra codes and descriptions.
 * Load builds the two Browse grid wrappers and fills the letter list, so every other handler
 * depends on Load having run first. The employee grid is filled from the letter list or the search
 * panel. Selecting the Movimentos tab reads the chosen employee from that grid and runs
 * CarregaMovimentos, whose filters come from the two checkable menu items. Closing saves both
 * grids' column widths under the same keys Load read them from.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using C1.Win.C1FlexGrid;

namespace AllaVo
{
	/// <summary>
	/// Lanca Horas do Empregado nas Obras
	/// </summary>

	public class formObrasEmpregados : System.Windows.Forms.Form
	{
		// Connection
		private SqlCeConnection conn = null;
		/// <summary>
		/// Wraps gridEmpregados; it is created in formObrasEmpregados_Load, so it stays null until
		/// the form has loaded.
		/// </summary>
		private Browse m_gridEmpregados;
		/// <summary>
		/// Wraps gridMovimentos; it is created in Load and disposed in menuFechar_Click.
		/// </summary>
		private Browse m_gridMovimentos;

		// Controlos
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuLancar;
		private System.Windows.Forms.MenuItem menuFechar;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private C1.Win.C1FlexGrid.C1FlexGrid gridEmpregados;
		private System.Windows.Forms.Label lblCliente;
		private System.Windows.Forms.Label lblObra;
		private C1.Win.C1FlexGrid.C1FlexGrid gridMovimentos;
		private System.Windows.Forms.Label lblEmpregado;
		private System.Windows.Forms.MenuItem menuOpcoes;
		private System.Windows.Forms.MenuItem menuEliminar;
		private System.Windows.Forms.MenuItem menuVerSoEmpregado;
		private System.Windows.Forms.MenuItem menuVerSoObra;
		private System.Windows.Forms.TabControl tabControl2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.ListView listViewLetras;
		private System.Windows.Forms.CheckBox checkSoInicio;
		private System.Windows.Forms.RadioButton radioDescricao;
		private System.Windows.Forms.RadioButton radioCodigo;
		private System.Windows.Forms.TextBox txtPesq;
		private System.Windows.Forms.Button butPesquisar;

		// Campos Privados
		private string m_cliente = "";
		private string m_obranumero = "";

		#region Construtores

		/// <summary>
		/// Stores the shared connection without opening or closing it. The two descriptions only
		/// feed the bottom labels, whose text is later passed to formObrasLancar and shown in the
		/// Opções menu captions.
		/// </summary>
		public formObrasEmpregados(SqlCeConnection connection,string cliente,string obranumero,string clientedescricao,string obradescricao)
		{

			InitializeComponent();

			conn = connection;
			m_cliente=cliente;
			m_obranumero=obranumero;
			lblCliente.Text=clientedescricao;
			lblObra.Text=obradescricao;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formObrasEmpregados));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuLancar = new System.Windows.Forms.MenuItem();
			this.menuOpcoes = new System.Windows.Forms.MenuItem();
			this.menuEliminar = new System.Windows.Forms.MenuItem();
			this.menuVerSoEmpregado = new System.Windows.Forms.MenuItem();
			this.menuVerSoObra = new System.Windows.Forms.MenuItem();
			this.menuFechar = new System.Windows.Forms.MenuItem();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabControl2 = new System.Windows.Forms.TabControl();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.checkSoInicio = new System.Windows.Forms.CheckBox();
			this.radioDescricao = new System.Windows.Forms.RadioButton();
			this.radioCodigo = new System.Windows.Forms.RadioButton();
			this.txtPesq = new System.Windows.Forms.TextBox();
			this.butPesquisar = new System.Windows.Forms.Button();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.listViewLetras = new System.Windows.Forms.ListView();
			this.gridEmpregados = new C1.Win.C1FlexGrid.C1FlexGrid();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.lblEmpregado = new System.Windows.Forms.Label();
			this.gridMovimentos = new C1.Win.C1FlexGrid.C1FlexGrid();
			this.lblCliente = new System.Windows.Forms.Label();
			this.lblObra = new System.Windows.Forms.Label();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabControl2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuLancar);
			this.mainMenu1.MenuItems.Add(this.menuOpcoes);
			this.mainMenu1.MenuItems.Add(this.menuFechar);
			// 
			// menuLancar
			// 
			this.menuLancar.Text = "  Lançar  ";
			this.menuLancar.Click += new System.EventHandler(this.menuLancar_Click);
			// 
			// menuOpcoes
			// 
			this.menuOpcoes.Enabled = false;
			this.menuOpcoes.MenuItems.Add(this.menuEliminar);
			this.menuOpcoes.MenuItems.Add(this.menuVerSoEmpregado);
			this.menuOpcoes.MenuItems.Add(this.menuVerSoObra);
			this.menuOpcoes.Text = "  Opções  ";
			this.menuOpcoes.Popup += new System.EventHandler(this.menuOpcoes_Popup);
			// 
			// menuEliminar
			// 
			this.menuEliminar.Text = "Eliminar Movimento";
			this.menuEliminar.Click += new System.EventHandler(this.menuEliminar_Click);
			// 
			// menuVerSoEmpregado
			// 
			this.menuVerSoEmpregado.Checked = true;
			this.menuVerSoEmpregado.Text = "Ver só do Empregado";
			this.menuVerSoEmpregado.Click += new System.EventHandler(this.menuVerSoEmpregado_Click);
			// 
			// menuVerSoObra
			// 
			this.menuVerSoObra.Checked = true;
			this.menuVerSoObra.Text = "Ver só da Obra";
			this.menuVerSoObra.Click += new System.EventHandler(this.menuVerSoObra_Click);
			// 
			// menuFechar
			// 
			this.menuFechar.Text = "  Fechar  ";
			this.menuFechar.Click += new System.EventHandler(this.menuFechar_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.None;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(240, 234);
			this.tabControl1.TabIndex = 0;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.tabControl2);
			this.tabPage1.Controls.Add(this.gridEmpregados);
			this.tabPage1.Location = new System.Drawing.Point(0, 0);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(240, 211);
			this.tabPage1.Text = "Empregados";
			this.tabPage1.Click += new System.EventHandler(this.tabPage1_Click);
			// 
			// tabControl2
			// 
			this.tabControl2.Controls.Add(this.tabPage3);
			this.tabControl2.Controls.Add(this.tabPage4);
			this.tabControl2.Location = new System.Drawing.Point(0, 0);
			this.tabControl2.Name = "tabControl2";
			this.tabControl2.SelectedIndex = 0;
			this.tabControl2.Size = new System.Drawing.Size(240, 64);
			this.tabControl2.TabIndex = 6;
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.checkSoInicio);
			this.tabPage3.Controls.Add(this.radioDescricao);
			this.tabPage3.Controls.Add(this.radioCodigo);
			this.tabPage3.Controls.Add(this.txtPesq);
			this.tabPage3.Controls.Add(this.butPesquisar);
			this.tabPage3.Location = new System.Drawing.Point(0, 0);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(240, 41);
			this.tabPage3.Text = "Diversos";
			// 
			// checkSoInicio
			// 
			this.checkSoInicio.Location = new System.Drawing.Point(163, -1);
			this.checkSoInicio.Name = "checkSoInicio";
			this.checkSoInicio.Size = new System.Drawing.Size(75, 20);
			this.checkSoInicio.TabIndex = 9;
			this.checkSoInicio.Text = "Só Início";
			// 
			// radioDescricao
			// 
			this.radioDescricao.Checked = true;
			this.radioDescricao.Location = new System.Drawing.Point(70, -1);
			this.radioDescricao.Name = "radioDescricao";
			this.radioDescricao.Size = new System.Drawing.Size(76, 20);
			this.radioDescricao.TabIndex = 8;
			this.radioDescricao.Text = "Descrição";
			// 
			// radioCodigo
			// 
			this.radioCodigo.Location = new System.Drawing.Point(3, -1);
			this.radioCodigo.Name = "radioCodigo";
			this.radioCodigo.Size = new System.Drawing.Size(61, 20);
			this.radioCodigo.TabIndex = 7;
			this.radioCodigo.TabStop = false;
			this.radioCodigo.Text = "Código";
			// 
			// txtPesq
			// 
			this.txtPesq.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtPesq.Location = new System.Drawing.Point(3, 19);
			this.txtPesq.Name = "txtPesq";
			this.txtPesq.Size = new System.Drawing.Size(158, 21);
			this.txtPesq.TabIndex = 6;
			this.txtPesq.Validating += new System.ComponentModel.CancelEventHandler(this.txtPesq_Validating_1);
			// 
			// butPesquisar
			// 
			this.butPesquisar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.butPesquisar.Location = new System.Drawing.Point(167, 19);
			this.butPesquisar.Name = "butPesquisar";
			this.butPesquisar.Size = new System.Drawing.Size(70, 21);
			this.butPesquisar.TabIndex = 5;
			this.butPesquisar.Text = "Pesquisar";
			this.butPesquisar.Click += new System.EventHandler(this.butPesquisar_Click_1);
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.Add(this.listViewLetras);
			this.tabPage4.Location = new System.Drawing.Point(0, 0);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new System.Drawing.Size(232, 38);
			this.tabPage4.Text = "A..Z";
			// 
			// listViewLetras
			// 
			this.listViewLetras.Activation = System.Windows.Forms.ItemActivation.OneClick;
			this.listViewLetras.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.listViewLetras.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.listViewLetras.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
			this.listViewLetras.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listViewLetras.Location = new System.Drawing.Point(0, 0);
			this.listViewLetras.Name = "listViewLetras";
			this.listViewLetras.Size = new System.Drawing.Size(232, 42);
			this.listViewLetras.TabIndex = 5;
			this.listViewLetras.View = System.Windows.Forms.View.SmallIcon;
			this.listViewLetras.ItemActivate += new System.EventHandler(this.listViewLetras_ItemActivate);
			// 
			// gridEmpregados
			// 
			this.gridEmpregados.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.gridEmpregados.AutoResize = false;
			this.gridEmpregados.BorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.None;
			this.gridEmpregados.Cols.Count = 1;
			this.gridEmpregados.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
			this.gridEmpregados.ForeColor = System.Drawing.SystemColors.WindowText;
			this.gridEmpregados.Location = new System.Drawing.Point(2, 66);
			this.gridEmpregados.Name = "gridEmpregados";
			this.gridEmpregados.Rows.Count = 1;
			this.gridEmpregados.Size = new System.Drawing.Size(236, 145);
			this.gridEmpregados.StyleInfo = resources.GetString("gridEmpregados.StyleInfo");
			this.gridEmpregados.SupportInfo = "/gBTAdIAjwGgADIB1gCvAPsAtwBQABYBdwBlAVoB4gAfAZ4AwQAvARIB9QBRACIBiwCiAN8A5gDFAEoAhwDXAOUA";
			this.gridEmpregados.TabIndex = 5;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.lblEmpregado);
			this.tabPage2.Controls.Add(this.gridMovimentos);
			this.tabPage2.Location = new System.Drawing.Point(0, 0);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(240, 211);
			this.tabPage2.Text = "Movimentos";
			// 
			// lblEmpregado
			// 
			this.lblEmpregado.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lblEmpregado.BackColor = System.Drawing.SystemColors.Info;
			this.lblEmpregado.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.lblEmpregado.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.lblEmpregado.Location = new System.Drawing.Point(0, 196);
			this.lblEmpregado.Name = "lblEmpregado";
			this.lblEmpregado.Size = new System.Drawing.Size(240, 15);
			// 
			// gridMovimentos
			// 
			this.gridMovimentos.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.gridMovimentos.AutoResize = false;
			this.gridMovimentos.Cols.Count = 1;
			this.gridMovimentos.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
			this.gridMovimentos.ForeColor = System.Drawing.SystemColors.WindowText;
			this.gridMovimentos.Location = new System.Drawing.Point(0, 0);
			this.gridMovimentos.Name = "gridMovimentos";
			this.gridMovimentos.Rows.Count = 1;
			this.gridMovimentos.Size = new System.Drawing.Size(239, 194);
			this.gridMovimentos.StyleInfo = resources.GetString("gridMovimentos.StyleInfo");
			this.gridMovimentos.SupportInfo = "EAFMAf8A9QC6AEIBqgClAHYASQE1ATwBpwB9AIgA8AAvATABfQArAXUAagC/AP0ALQCvABwB/QCFAMoA5QALAQ==";
			this.gridMovimentos.TabIndex = 0;
			// 
			// lblCliente
			// 
			this.lblCliente.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lblCliente.BackColor = System.Drawing.SystemColors.Info;
			this.lblCliente.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.lblCliente.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.lblCliente.Location = new System.Drawing.Point(0, 236);
			this.lblCliente.Name = "lblCliente";
			this.lblCliente.Size = new System.Drawing.Size(240, 15);
			// 
			// lblObra
			// 
			this.lblObra.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lblObra.BackColor = System.Drawing.SystemColors.Info;
			this.lblObra.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.lblObra.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.lblObra.Location = new System.Drawing.Point(0, 251);
			this.lblObra.Name = "lblObra";
			this.lblObra.Size = new System.Drawing.Size(240, 15);
			// 
			// formObrasEmpregados
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.lblObra);
			this.Controls.Add(this.lblCliente);
			this.Controls.Add(this.tabControl1);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "formObrasEmpregados";
			this.Text = "Obras - Empregados";
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Load += new System.EventHandler(this.formObrasEmpregados_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabControl2.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.tabPage4.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		#region Forms

		private void formObrasEmpregados_Load(object sender, System.EventArgs e)
		{
			// Starts on the A..Z page (index 1) rather than the search page.
			tabControl2.SelectedIndex=1;
			// Grid Empregados
			m_gridEmpregados = new Browse(gridEmpregados);
			m_gridEmpregados.CriaColuna("Nome Empregado","Descricao","L",180,typeof(System.String),"",false,true,false,"",false);
			m_gridEmpregados.CriaColuna("Código","Empregado","L",38,typeof(System.String),"",false,true,false,"",false);
			// Saved widths are read only after the columns exist, keyed by a string that
			// menuFechar_Click must repeat exactly when saving.
			m_gridEmpregados.ReadColsWidths(MainMod.ConnStrDBConfig(),"formObrasEmpregadosgridempregados");

			// Grid Movimentos
			m_gridMovimentos = new Browse(gridMovimentos);
			m_gridMovimentos.CriaColuna("Data","data","L",69,typeof(System.DateTime),"dd-MM-yyyy",false,true,false,"",false);
			m_gridMovimentos.CriaColuna("Início","ini","L",39,typeof(System.String),"",false,true,false,"",false);
			m_gridMovimentos.CriaColuna("Fim","fim","L",39,typeof(System.String),"",false,true,false,"",false);
			m_gridMovimentos.CriaColuna("Total","total","R",30,typeof(System.Double),"",false,true,false,"",false);
			m_gridMovimentos.CriaColuna("Observações","observacoes","L",100,typeof(System.String),"",false,true,false,"",false);
			m_gridMovimentos.CriaColuna("Cliente","clientedescricao","L",100,typeof(System.String),"",false,true,false,"",false);
			m_gridMovimentos.CriaColuna("Obra","obradescricao","L",100,typeof(System.String),"",false,true,false,"",false);
			m_gridMovimentos.CriaColuna("Empregado","empregadod","L",100,typeof(System.String),"",false,true,false,"",false);
			// numregisto has no caption but must stay in the grid, because menuEliminar_Click
			// reads it to build the DELETE.
			m_gridMovimentos.CriaColuna("","numregisto","L",100,typeof(System.Int32),"",false,false,false,"",false);
			m_gridMovimentos.ReadColsWidths(MainMod.ConnStrDBConfig(),"formObrasEmpregadosgridmovimentos");

			// Carrega Letras
			this.CarregaLetras();

			Cursor.Current=Cursors.Default;
		}

		#endregion

		#region Metodos Privados

		/// <summary>
		/// Rebuilds the movements grid from an inner join of Movimentos with Obras and
		/// ObrasEmpregados, so a movement whose obra or employee has no matching row is not listed.
		/// </summary>
		private void CarregaMovimentos()
		{
			Cursor.Current=Cursors.WaitCursor;

			// Carrega Movimentos
			SqlCeCommand SQLCe = new SqlCeCommand();

			StringBuilder sb = new StringBuilder();
			sb.Append("Select Movimentos.*,Obras.ObraDescricao,Obras.ClienteDescricao,ObrasEmpregados.Descricao as empregadod from Movimentos ");
			sb.Append(" Inner Join Obras on Movimentos.Obra=Obras.ObraNumero ");
			sb.Append(" Inner Join ObrasEmpregados on Movimentos.empregado=ObrasEmpregados.empregado ");
			// 1=1 lets each optional filter below begin with " and " whether or not the other one
			// was added; with both menu items unchecked, every movement is listed.
			sb.Append(" Where 1=1 ");

			if (menuVerSoEmpregado.Checked)
			{
				sb.Append(" and movimentos.empregado=@empregado ");
				// The employee code is read from the employee grid, so that grid needs a data row;
				// the tab handler checks this before calling.
				string empregado=this.m_gridEmpregados.GetValorColuna("empregado",-1).ToString();
				SQLCe.Parameters.Add("@empregado",SqlDbType.NChar,4).Value=empregado;
			}

			if (menuVerSoObra.Checked)
			{
				sb.Append(" and movimentos.obra=@obra ");
				SQLCe.Parameters.Add("@obra",SqlDbType.NChar,10).Value=m_obranumero;
			}

			// Newest first within each employee: for example, two rows on the same date are
			// ordered by ini and then by fim, both descending.
			sb.Append(" Order by movimentos.empregado,movimentos.data desc,ini desc,fim desc,movimentos.obra ");
			SQLCe.CommandText=sb.ToString();
			SQLCe.Connection=conn;
			
			SqlCeDataAdapter SQLCeDataAdapter1 = new SqlCeDataAdapter(SQLCe);
			DataTable dt=new DataTable();
			SQLCeDataAdapter1.Fill(dt);
	
			// Inicia Grid
			m_gridMovimentos.Carrega(dt);

			SQLCe.Dispose();
			dt.Dispose();
			SQLCeDataAdapter1.Dispose();

			sb=null;
			

			// Seleciona Item
			if (gridMovimentos.Rows.Count>1)
			{
				// Row 1 is selected only when Rows.Count exceeds 1.
				m_gridMovimentos.SeleccionaItem(1);
			}

			Cursor.Current=Cursors.Default;

		}

		#endregion

		#region Trata Menus

		private void menuFechar_Click(object sender, System.EventArgs e)
		{
			Cursor.Current=Cursors.WaitCursor;
			// These keys match those passed to ReadColsWidths in Load. The wrappers are disposed
			// before Close, so nothing may use them afterwards.
			this.m_gridEmpregados.SaveColsWidths(MainMod.ConnStrDBConfig(),"formObrasEmpregadosgridempregados");
			this.m_gridMovimentos.SaveColsWidths(MainMod.ConnStrDBConfig(),"formObrasEmpregadosgridmovimentos");
			this.m_gridEmpregados.Dispose();
			this.m_gridMovimentos.Dispose();
			Cursor.Current=Cursors.Default;
			Close();
		}

		private void listViewLetras_ItemActivate(object sender, System.EventArgs e)
		{
			// Reads the text of the first selected item and reloads the employee grid from it.
			int index=this.listViewLetras.SelectedIndices[0];
			string letra=listViewLetras.Items[index].Text;

			this.CarregaEmpregados(letra);
		}

		private void CarregaLetras()
		{
			// Carrega as letras iniciais dos empregados
			SqlCeCommand SQLCe = new SqlCeCommand();
			SQLCe.CommandText = "select Distinct substring(descricao,1,1) as Letra from ObrasEmpregados order by substring(descricao,1,1) ";
			SQLCe.Connection=conn;

			// These three fixed entries come before the letters and are matched by their text,
			// ignoring case, in CarregaEmpregados.
			listViewLetras.Items.Add(new ListViewItem("Todos"));
			listViewLetras.Items.Add(new ListViewItem("EL"));
			listViewLetras.Items.Add(new ListViewItem("EO"));
			
			// Executa Leitura
			SqlCeDataReader rdr=SQLCe.ExecuteReader();
			
			while (rdr.Read())
			{
				// One item is added per distinct first character of descricao, in the order the
				// query returns them.
				string Letra=rdr["Letra"].ToString().Trim();
				listViewLetras.Items.Add(new ListViewItem(Letra));
				listViewLetras.Update();
			}
		
			rdr.Close();
			rdr.Dispose();
			SQLCe.Dispose();

			listViewLetras.View=View.SmallIcon;
			listViewLetras.Refresh();
		}

		/// <summary>
		/// Chooses one of four queries from the item text and loads the result into the employee
		/// grid. The EL and EO queries alias their columns to empregado and descricao so the grid's
		/// column fields still find them.
		/// </summary>
		private void CarregaEmpregados(string letra)
		{
			// Carrega os empregados
			SqlCeCommand SQLCe = new SqlCeCommand();
			SQLCe.Connection=conn;

			if (letra.ToLower()=="todos")
			{
				SQLCe.CommandText = "Select * from ObrasEmpregados Order by descricao";
			}
			else
			{
				// Seleciona os empregados já lançados
				if (letra.ToLower()=="el")
				{
					// Lists employees with at least one row in movimentos, for any obra; the group
					// by removes duplicates.
					StringBuilder s1 = new StringBuilder();
					s1.Append(" Select movimentos.empregado as empregado,obrasempregados.descricao as descricao");
					s1.Append(" from movimentos ");
					s1.Append(" inner join obrasempregados on movimentos.empregado=obrasempregados.empregado");
					s1.Append(" group by movimentos.empregado,obrasempregados.descricao");
					s1.Append(" order by obrasempregados.descricao");
					SQLCe.CommandText=s1.ToString();
					s1=null;
				}
				else
				{
					// Seleciona os empregados já lançados nesta obra
					if (letra.ToLower()=="eo")
					{
						// Lists the employees recorded in ObrasEmpregadosHist for this form's
						// obra.
						StringBuilder s1 = new StringBuilder();
						s1.Append(" Select ObrasEmpregadosHist.empregado as empregado,obrasempregados.descricao as descricao");
						s1.Append(" from ObrasEmpregadosHist");
						s1.Append(" inner join obrasempregados on ObrasEmpregadosHist.empregado=obrasempregados.empregado");
						s1.Append(" Where obranumero=@obranumero ");
						s1.Append(" group by ObrasEmpregadosHist.empregado,obrasempregados.descricao");
						s1.Append(" order by obrasempregados.descricao");
						SQLCe.Parameters.Add("@obranumero",SqlDbType.NChar,10).Value=m_obranumero;
						SQLCe.CommandText=s1.ToString();
						s1=null;
					}
					else
					{
						// Any other text is treated as a first character: for letra "M" this lists
						// the descriptions that start with M.
						SQLCe.CommandText = "Select * from ObrasEmpregados Where substring(descricao,1,1)=@letra Order by descricao";
						SQLCe.Parameters.Add("@letra",SqlDbType.NChar,1).Value=letra;
					}
				}
			}

			// DataEmpregados
			SqlCeDataAdapter SQLCeDataAdapter1 = new SqlCeDataAdapter(SQLCe);
			DataTable dt=new DataTable();
			SQLCeDataAdapter1.Fill(dt);
	
			// Inicia Grid
			m_gridEmpregados.Carrega(dt);

			// Seleciona Item
			m_gridEmpregados.SeleccionaItem(1);

			// Grid
			dt.Dispose();
			SQLCeDataAdapter1.Dispose();
			SQLCe.Dispose();

		}

		#endregion

		#region Lançar

		private void tabPage1_Click(object sender, System.EventArgs e)
		{
			
		}

		/// <summary>
		/// Needs at least one data row in the employee grid; otherwise it returns without opening
		/// anything.
		/// </summary>
		private void menuLancar_Click(object sender, System.EventArgs e)
		{
			// Não Existe nada na Grid
			if (this.gridEmpregados.Rows.Count<2)
			{
				return;
			}

			// Returns to the Empregados page before opening the dialog, so the Movimentos page is
			// reloaded when it is selected again.
			tabControl1.SelectedIndex=0;

			// Empregado Activo
			string empregado=this.m_gridEmpregados.GetValorColuna("empregado",-1).ToString();
			string empregadodescricao=this.m_gridEmpregados.GetValorColuna("descricao",-1).ToString();

			// Formulario de Lançamento
			formObrasLancar f = new formObrasLancar(this.conn,m_cliente,this.lblCliente.Text,this.m_obranumero,this.lblObra.Text,empregado,empregadodescricao);

			// The dialog is modal and is disposed right after it closes.
			DialogResult r=f.ShowDialog();
			f.Dispose();
		}

		#endregion

		#region Diversos

		// Mudança de Página
		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Página de Movimentos
			if (tabControl1.SelectedIndex==1)
			{
				// Activa Menu
				this.menuOpcoes.Enabled=true;

				// Verifica se Existe

				if (this.gridEmpregados.Rows.Count<2)
				{
					// The menu was enabled just above. Setting the index back to 0 raises this
					// handler again, and its else branch disables the menu.
					MessageBox.Show(string.Format("Não Seleccionou o Empregado!"),"Atenção",MessageBoxButtons.OK,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button2);
					tabControl1.SelectedIndex=0;
					return;
				}

				string empregadodescricao=this.m_gridEmpregados.GetValorColuna("descricao",-1).ToString();
				this.lblEmpregado.Text=empregadodescricao;

				this.CarregaMovimentos();

			}
			else
			{
				this.menuOpcoes.Enabled=false;
			}

		
		}

		#endregion

		/// <summary>
		/// Deletes the selected movement by its numregisto after a Yes/No prompt whose default
		/// button is No.
		/// </summary>
		private void menuEliminar_Click(object sender, System.EventArgs e)
		{
			// Verifica se Existe

			if (this.gridMovimentos.Rows.Count<2)
			{
				return;
			}

			// Confirmação de Eliminação
			DialogResult res=MessageBox.Show(string.Format("Confirma a eliminação do registo seleccionado?"),"ELIMINAR",MessageBoxButtons.YesNo,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button2);
			if (res==DialogResult.Yes)
			{
				// numregisto
				long numregisto=MainMod.drint(this.m_gridMovimentos.GetValorColuna("numregisto",-1));
				
				// linha seleccionada
				int line=this.gridMovimentos.RowSel;

				SqlCeCommand SQLCe = new SqlCeCommand();

				// Edits em bd
				SQLCe.Connection=conn;
				SQLCe.CommandText = "Delete from movimentos where numregisto=@numregisto";
				SQLCe.Parameters.Add("@numregisto",SqlDbType.BigInt).Value=numregisto;
				int regs=SQLCe.ExecuteNonQuery();

				// Eliminado com sucesso, elimina da grid
				if (regs>0)
				{
					// The grid row is removed only when the DELETE affected a row, using the row
					// index captured before the query ran.
					this.m_gridMovimentos.EliminaLinha(line);
				}
				
				SQLCe.Dispose();
			}
		}

		/// <summary>
		/// Toggles the employee filter and reloads at once; both filter items start checked.
		/// </summary>
		private void menuVerSoEmpregado_Click(object sender, System.EventArgs e)
		{
			menuVerSoEmpregado.Checked=!menuVerSoEmpregado.Checked;
			this.CarregaMovimentos();
		}

		private void menuVerSoObra_Click(object sender, System.EventArgs e)
		{
			menuVerSoObra.Checked=!menuVerSoObra.Checked;
			this.CarregaMovimentos();
		}

		/// <summary>
		/// The captions are rebuilt each time the menu opens, so they show the current obra and
		/// employee label text inside "Ver só (...)".
		/// </summary>
		private void menuOpcoes_Popup(object sender, System.EventArgs e)
		{
			menuVerSoObra.Text=string.Format("Ver só ({0})",this.lblObra.Text.Trim()).Trim();
			menuVerSoEmpregado.Text=string.Format("Ver só ({0})",this.lblEmpregado.Text.Trim()).Trim();

		}

		#region Pesquisa

		/// <summary>
		/// Searches employees with LIKE: radioCodigo picks the column (code or description) and
		/// checkSoInicio picks prefix or substring matching.
		/// </summary>
		private void butPesquisar_Click_1(object sender, System.EventArgs e)
		{
			if (txtPesq.Text.Length==0)
			{
				MessageBox.Show("Tem que introduzir digitos no campo de pesquisa!","Atenção",MessageBoxButtons.OK,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button1);
				txtPesq.Focus();
				return;
			}

			
			StringBuilder sbWhere = new StringBuilder();
			string pesq;

			// For the input "Ana", leaving the box unchecked gives "%Ana%" (a match anywhere),
			// while checking it gives "Ana%" (starts with).
			if (this.radioCodigo.Checked)
			{
				if (!checkSoInicio.Checked)
				{
					sbWhere.Append(" and empregado like @pesq");
					pesq="%"+txtPesq.Text+"%";
				}
				else
				{
					sbWhere.Append(" and empregado like @pesq");
					pesq=txtPesq.Text+"%";
				}

			}
			else
			{
				if (!checkSoInicio.Checked)
				{
					sbWhere.Append(" and descricao like @pesq");
					pesq="%"+txtPesq.Text+"%";
				}
				else
				{
					sbWhere.Append(" and descricao like @pesq");
					pesq=txtPesq.Text+"%";
				}
					
				
			}

			Cursor.Current=Cursors.WaitCursor;

			SqlCeCommand SQLCe = new SqlCeCommand();
			SQLCe.Connection=conn;

			// empregado=empregado serves as the opening condition so the built clause can start
			// with " and "; the search text goes in as the @pesq parameter, not into the SQL
			// string.
			SQLCe.CommandText=string.Format("Select * from  ObrasEmpregados Where empregado=empregado {0} Order by descricao",sbWhere.ToString());
			SQLCe.Parameters.Add("@pesq",SqlDbType.NVarChar).Value=pesq;

			// DataEmpregados
			SqlCeDataAdapter SQLCeDataAdapter1 = new SqlCeDataAdapter(SQLCe);
			DataTable dt=new DataTable();
			SQLCeDataAdapter1.Fill(dt);
	
			// Inicia Grid
			m_gridEmpregados.Carrega(dt);

			// Seleciona Item
			m_gridEmpregados.SeleccionaItem(1);

			// Grid
			dt.Dispose();
			SQLCeDataAdapter1.Dispose();
			SQLCe.Dispose();

			sbWhere=null;

			Cursor.Current=Cursors.Default;
		}

		/// <summary>
		/// Replaces every single quote in the search text with a backtick when the box is
		/// validated.
		/// </summary>
		private void txtPesq_Validating_1(object sender, System.ComponentModel.CancelEventArgs e)
		{
			txtPesq.Text=txtPesq.Text.Replace('\'','`');
		}

		#endregion
	}
}
