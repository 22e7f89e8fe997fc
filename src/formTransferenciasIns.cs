/*
 * Lets the user move stock of one product between warehouses and locations, recording each move in
 * a local SQL Server Compact table. On load it fills an origin grid from ArmazensExistencia,
 * adjusts each row by the transfers already recorded, and fills the destination warehouse and
 * location lists. The menu item has two roles. On the first tab it validates the input and inserts
 * a TransferenciasArmazens row. On the history tab it deletes the selected transfer. Both paths
 * reload the origin grid so balances match the transfer table, and the connection comes from the
 * caller and is never opened or closed here.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SqlServerCe;

namespace AllaVo {
    public class formTransferenciasIns : System.Windows.Forms.Form {
        private IContainer components;
        private MainMenu mainMenu1;
        private MenuItem menuTransferir;
        private System.Windows.Forms.MenuItem menuCancelar;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private esel eselLocalizacaoDestino;
        private System.Windows.Forms.Label label3;
        private esel eselArmazemDestino;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private Valor evalQuantidade;
        private System.Windows.Forms.Label label4;
        private C1.Win.C1FlexGrid.C1FlexGrid gridOrigem;
        private System.Windows.Forms.Label lblProduto;        
        private C1.Win.C1FlexGrid.C1FlexGrid gridMovimentos;
        private Browse m_gridOrigem;
        private Browse m_gridMovimentos;

        /// <summary>
        /// Connection supplied by the caller and shared by every query in the form. Fill opens a
        /// closed connection by itself, but ExecuteReader and ExecuteNonQuery need it already open.
        /// </summary>
        private System.Data.SqlServerCe.SqlCeConnection m_conn;
        private string m_produto="";
        private string m_descricao = "";
        /// <summary>
        /// The Browse wrappers can only be created after InitializeComponent, because the grids
        /// they wrap exist only from then on. The label shows the description followed by the code.
        /// </summary>
        public formTransferenciasIns(string produto, string descricao, System.Data.SqlServerCe.SqlCeConnection conn) {
            InitializeComponent();
            m_gridOrigem = new Browse(this.gridOrigem);
            m_gridMovimentos = new Browse(this.gridMovimentos);
            m_conn = conn;
            m_produto = produto;
            m_descricao = descricao;
            lblProduto.Text = string.Format("{0} {1}", m_descricao,m_produto);
        }
        /// <summary>
        /// Only the designer components are released here. The two Browse wrappers are disposed in
        /// menuCancelar_Click before Close.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer layout. It wires the menu clicks, the tab change, the origin grid's
        /// RowColChange and Load, which drive all the behaviour below.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formTransferenciasIns));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuTransferir = new System.Windows.Forms.MenuItem();
            this.menuCancelar = new System.Windows.Forms.MenuItem();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.gridOrigem = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.lblProduto = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.evalQuantidade = new AllaVo.Valor();
            this.eselLocalizacaoDestino = new AllaVo.esel();
            this.label3 = new System.Windows.Forms.Label();
            this.eselArmazemDestino = new AllaVo.esel();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.gridMovimentos = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuTransferir);
            this.mainMenu1.MenuItems.Add(this.menuCancelar);
            // 
            // menuTransferir
            // 
            this.menuTransferir.Text = "Gravar";
            this.menuTransferir.Click += new System.EventHandler(this.menuTransferir_Click);
            // 
            // menuCancelar
            // 
            this.menuCancelar.Text = "Cancelar";
            this.menuCancelar.Click += new System.EventHandler(this.menuCancelar_Click);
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
            this.tabControl1.TabIndex = 9;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.gridOrigem);
            this.tabPage1.Controls.Add(this.lblProduto);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.evalQuantidade);
            this.tabPage1.Controls.Add(this.eselLocalizacaoDestino);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.eselArmazemDestino);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Location = new System.Drawing.Point(0, 0);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(240, 245);
            this.tabPage1.Text = "Lançamentos";
            // 
            // gridOrigem
            // 
            this.gridOrigem.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridOrigem.Location = new System.Drawing.Point(7, 17);
            this.gridOrigem.Name = "gridOrigem";
            this.gridOrigem.Size = new System.Drawing.Size(226, 77);
            this.gridOrigem.StyleInfo = resources.GetString("gridOrigem.StyleInfo");
            this.gridOrigem.SupportInfo = "qQAWAfYA5wA4ACsBbwBkAT0BawBjAFcBGgFSATcBIAEpAXgAAwGmANQAuACCACQBhABRAP8A5QA=";
            this.gridOrigem.TabIndex = 21;
            this.gridOrigem.RowColChange += new System.EventHandler(this.gridOrigem_RowColChange);
            // 
            // lblProduto
            // 
            this.lblProduto.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProduto.BackColor = System.Drawing.SystemColors.Info;
            this.lblProduto.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.lblProduto.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblProduto.Location = new System.Drawing.Point(3, 214);
            this.lblProduto.Name = "lblProduto";
            this.lblProduto.Size = new System.Drawing.Size(237, 31);
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label4.Location = new System.Drawing.Point(7, 169);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(118, 13);
            this.label4.Text = "Quantidade :";
            // 
            // evalQuantidade
            // 
            this.evalQuantidade.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.evalQuantidade.Location = new System.Drawing.Point(4, 183);
            this.evalQuantidade.Name = "evalQuantidade";
            this.evalQuantidade.Size = new System.Drawing.Size(103, 20);
            this.evalQuantidade.TabIndex = 17;
            this.evalQuantidade.Click += new System.EventHandler(this.valor1_Click);
            // 
            // eselLocalizacaoDestino
            // 
            this.eselLocalizacaoDestino.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.eselLocalizacaoDestino.Location = new System.Drawing.Point(4, 148);
            this.eselLocalizacaoDestino.Name = "eselLocalizacaoDestino";
            this.eselLocalizacaoDestino.Size = new System.Drawing.Size(229, 20);
            this.eselLocalizacaoDestino.TabIndex = 16;
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label3.Location = new System.Drawing.Point(7, 132);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(136, 15);
            this.label3.Text = "Localização Destino :";
            // 
            // eselArmazemDestino
            // 
            this.eselArmazemDestino.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.eselArmazemDestino.Location = new System.Drawing.Point(4, 112);
            this.eselArmazemDestino.Name = "eselArmazemDestino";
            this.eselArmazemDestino.Size = new System.Drawing.Size(229, 20);
            this.eselArmazemDestino.TabIndex = 13;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label2.Location = new System.Drawing.Point(7, 97);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(111, 15);
            this.label2.Text = "Armazém Destino :";
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(7, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 13);
            this.label1.Text = "Origem :";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.gridMovimentos);
            this.tabPage2.Location = new System.Drawing.Point(0, 0);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(240, 245);
            this.tabPage2.Text = "Registos";
            // 
            // gridMovimentos
            // 
            this.gridMovimentos.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridMovimentos.Cols.Count = 1;
            this.gridMovimentos.Location = new System.Drawing.Point(0, 0);
            this.gridMovimentos.Name = "gridMovimentos";
            this.gridMovimentos.Rows.Count = 1;
            this.gridMovimentos.Size = new System.Drawing.Size(240, 245);
            this.gridMovimentos.StyleInfo = resources.GetString("gridMovimentos.StyleInfo");
            this.gridMovimentos.SupportInfo = "7gDxAPIAnAASAR8BeQBjAVgBGgGmAKkAWAFlAW4AFgHuAJEArAB5AJwA3gC/AL4AiwCYACEBVwC4APkAIwFlAA==";
            this.gridMovimentos.TabIndex = 0;
            // 
            // formTransferenciasIns
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.tabControl1);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "formTransferenciasIns";
            this.Text = "Transferências";
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Load += new System.EventHandler(this.formTransferenciasIns_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Saves column widths under the same keys Load reads them from, then disposes the wrappers
        /// and closes the form. It is also called after a saved transfer when the user chooses not
        /// to continue.
        /// </summary>
        private void menuCancelar_Click(object sender, EventArgs e) {
            m_gridMovimentos.SaveColsWidths(MainMod.ConnStrDBConfig(),"gridmovimentostransferencias");
            m_gridOrigem.SaveColsWidths(MainMod.ConnStrDBConfig(),"gridtransferenciasorigem");
            m_gridOrigem.Dispose();
            m_gridMovimentos.Dispose();
            this.Close();
        }

        /// <summary>
        /// The order matters here. Columns must exist before widths are read and data loaded.
        /// CarregaGridOrigem must run before CriaListaArmDest, because that list excludes the
        /// selected origin warehouse and is empty while the grid has no data rows.
        /// </summary>
        private void formTransferenciasIns_Load(object sender, EventArgs e) {
            evalQuantidade.Decimais = MainMod.Config_DecimaisQuantidade;
            evalQuantidade.Val = 0;
            m_gridOrigem.CriaColuna("Arm", "armazem", "L", 100, typeof(string), "", false, true, false, "", false);
            m_gridOrigem.CriaColuna("Localiz.", "localizacao", "L", 100, typeof(string), "", false, true, false, "", false);
            m_gridOrigem.CriaColuna("Lote", "lote", "L", 100, typeof(string), "", false, true, false, "", false);
            m_gridOrigem.CriaColuna("Exist.", "existencia", "R", 100, typeof(string), "", false, true, false, "", false);
            m_gridOrigem.ReadColsWidths(MainMod.ConnStrDBConfig(), "gridtransferenciasorigem");

            // The history grid holds every transfer joined with its product description. The
            // NumRegisto column carries the key used to delete a transfer.
            m_gridMovimentos.CriaColuna("Arm.O", "ArmazemOrigem", "L", 80, typeof(string), "", false, true, false, "", false);
            m_gridMovimentos.CriaColuna("Arm.D", "ArmazemDestino", "L", 80, typeof(string), "", false, true, false, "", false);
            m_gridMovimentos.CriaColuna("Loc.O", "LocalizacaoOrigem", "L", 80, typeof(string), "", false, true, false, "", false);
            m_gridMovimentos.CriaColuna("Loc.D", "LocalizacaoDestino", "L", 80, typeof(string), "", false, true, false, "", false);
            m_gridMovimentos.CriaColuna("Qty", "Quantidade", "R", 80, typeof(double), "", false, true, false, "", false);
            m_gridMovimentos.CriaColuna("Produto", "Produto", "L", 80, typeof(string), "", false, true, false, "", false);
            m_gridMovimentos.CriaColuna("Descricao", "produtoDescricao", "L", 80, typeof(string), "", false, true, false, "", false);
            m_gridMovimentos.CriaColuna("Lote", "Lote", "L", 80, typeof(string), "", false, true, false, "", false);
            m_gridMovimentos.CriaColuna("Data", "Data", "L", 80, typeof(DateTime), "dd-MM-yyyy", false, true, false, "", false);
            m_gridMovimentos.CriaColuna("NumRegisto", "NumRegisto", "L", 80, typeof(string), "", false, false, false, "", false);
            m_gridMovimentos.ReadColsWidths(MainMod.ConnStrDBConfig(), "gridmovimentostransferencias");

            CarregaGridOrigem();
            eselArmazemDestino.Lista = CriaListaArmDest();
            eselLocalizacaoDestino.Lista = CriaListaLocDest();
            Cursor.Current = Cursors.Default;
        }
        /// <summary>
        /// Loads every stock row of the product, ordered by warehouse, location and lot. It then
        /// corrects the balances and selects row 1, the first row after the header that the loops
        /// here skip.
        /// </summary>
        private void CarregaGridOrigem() {
            Cursor.Current = Cursors.WaitCursor;
            SqlCeCommand myCmd = new SqlCeCommand();
            StringBuilder myQuery = new StringBuilder();
            myQuery.Append("select * ");
            myQuery.Append(" from ArmazensExistencia ");
            myQuery.Append(" Where produto=@produto ");
            myQuery.Append(" order by armazem,localizacao,lote ");
            myCmd.CommandText = myQuery.ToString();
            myCmd.Connection = m_conn;
            myCmd.Parameters.Add("@produto", SqlDbType.NChar,15).Value=m_produto;                        
            SqlCeDataAdapter myAdapter = new SqlCeDataAdapter(myCmd);
            DataTable dtCarrega = new DataTable();
            myAdapter.Fill(dtCarrega);
            m_gridOrigem.Carrega(dtCarrega);
            dtCarrega.Dispose();
            myAdapter.Dispose();
            myCmd.Dispose();
            myQuery = null;
            // AcertaExistencias must run after Carrega, because it reads and overwrites the grid's
            // existencia cells. Each reload starts again from the raw stock values, so transfers
            // are never counted twice.
            AcertaExistencias();
            if (gridOrigem.Rows.Count > 0) { m_gridOrigem.SeleccionaItem(1); }
            Cursor.Current = Cursors.Default;
        }
        /// <summary>
        /// Lists transfers for all products, not only m_produto. The inner join drops any transfer
        /// whose product code has no row in Produtos. It runs each time the history tab is
        /// selected.
        /// </summary>
        private void CarregaGridMovimentos() {
            Cursor.Current = Cursors.WaitCursor;
            SqlCeCommand myCmd = new SqlCeCommand();
            StringBuilder myQuery = new StringBuilder();
            myQuery.Append("select TransferenciasArmazens.*,Produtos.descricao as ProdutoDescricao ");
            myQuery.Append(" from TransferenciasArmazens ");
            myQuery.Append(" inner join produtos on produtos.codigo=TransferenciasArmazens.produto ");
            myQuery.Append(" order by TransferenciasArmazens.Data,TransferenciasArmazens.ArmazemOrigem,TransferenciasArmazens.ArmazemDestino ");
            myCmd.CommandText = myQuery.ToString();
            myCmd.Connection = m_conn;            
            SqlCeDataAdapter myAdapter = new SqlCeDataAdapter(myCmd);
            DataTable dtCarrega = new DataTable();
            myAdapter.Fill(dtCarrega);
            m_gridMovimentos.Carrega(dtCarrega);
            dtCarrega.Dispose();
            myAdapter.Dispose();
            myCmd.Dispose();
            myQuery = null;
            if (gridMovimentos.Rows.Count > 0) { m_gridMovimentos.SeleccionaItem(1); }
            Cursor.Current = Cursors.Default;
        }
        private void valor1_Click(object sender, EventArgs e) {

        }
        /// <summary>
        /// Returns an empty string when the grid holds only its header. Otherwise it lists every
        /// warehouse in TransferenciasTabelas except the origin row's own. Each entry is code:code
        /// - description followed by ';', so a code A02 described as Norte gives "A02:A02 -
        /// Norte;".
        /// </summary>
        private string CriaListaArmDest() {
            if (gridOrigem.Rows.Count <= 1) { return ""; }
            string myArmazem = m_gridOrigem.GetValorColuna("armazem", -1).ToString();
            StringBuilder myList = new StringBuilder();
            SqlCeCommand myCmd = new SqlCeCommand();
            myCmd.Connection = m_conn;
            myCmd.CommandText = "Select * from TransferenciasTabelas Where Tabela='Armazens' and codigo<>@codigo order by codigo";
            myCmd.Parameters.Add("@codigo", SqlDbType.NChar, 3).Value = myArmazem;
            SqlCeDataReader myDr = myCmd.ExecuteReader();
            while (myDr.Read()) {
                myList.Append(myDr["codigo"].ToString().Trim());
                myList.Append(":");
                myList.Append(myDr["codigo"].ToString().Trim());
                myList.Append(" - ");
                myList.Append(myDr["descricao"].ToString().Trim());
                myList.Append(";");
            }
            myDr.Close();
            myDr.Dispose();
            myCmd.Dispose();
            return myList.ToString();
        }
        /// <summary>
        /// Same entry format as CriaListaArmDest, but with all locations and nothing excluded. It
        /// is built only once, in Load.
        /// </summary>
        private string CriaListaLocDest() {
            StringBuilder myList = new StringBuilder();
            SqlCeCommand myCmd = new SqlCeCommand();
            myCmd.Connection = m_conn;
            myCmd.CommandText = "Select * from TransferenciasTabelas Where Tabela='Localizacao'  order by codigo";
            SqlCeDataReader myDr = myCmd.ExecuteReader();
            while (myDr.Read()) {
                myList.Append(myDr["codigo"].ToString().Trim());
                myList.Append(":");
                myList.Append(myDr["codigo"].ToString().Trim());
                myList.Append(" - ");
                myList.Append(myDr["descricao"].ToString().Trim());
                myList.Append(";");
            }
            myDr.Close();
            myDr.Dispose();
            myCmd.Dispose();

            return myList.ToString();
        }
        /// <summary>
        /// Rebuilds the destination warehouse list whenever the origin selection moves, so the new
        /// origin warehouse drops out of it. Any exception during the rebuild is caught and
        /// ignored.
        /// </summary>
        private void gridOrigem_RowColChange(object sender, EventArgs e) {
            try {
                if (gridOrigem.Rows.Count > 1) {
                    eselArmazemDestino.Lista = CriaListaArmDest();
                }
            }
            catch { }
        }

        /// <summary>
        /// On tab 0 this saves a transfer, and on any other tab it deletes the selected history
        /// row. Checks run in this order: both lists have entries, quantity is above zero, and
        /// quantity is no more than the adjusted existence of the origin row.
        /// </summary>
        private void menuTransferir_Click(object sender, EventArgs e) {
            if (tabControl1.SelectedIndex == 0) {
                if (eselArmazemDestino.Lista.Trim().Length == 0) {
                    System.Windows.Forms.MessageBox.Show(string.Format("Não pode transferir sem definir o armazém"), "Atenção", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button2);
                    eselArmazemDestino.Focus();
                    return;
                }
                if (eselLocalizacaoDestino.Lista.Trim().Length == 0) {
                    System.Windows.Forms.MessageBox.Show(string.Format("Não pode transferir sem definir a localização"), "Atenção", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button2);
                    eselLocalizacaoDestino.Focus();
                    return;
                }
                if (evalQuantidade.Val <= 0) {
                    System.Windows.Forms.MessageBox.Show(string.Format("Não pode transferir quantidades menores ou iguais a zero!"), "Atenção", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button2);
                    evalQuantidade.Focus();
                    return;
                }
                // This existence is the value after AcertaExistencias. For stock 10 with 4 already
                // transferred out, the cell shows 6, so entering 7 is refused.
                double drExistencia = MainMod.drdouble(m_gridOrigem.GetValorColuna("Existencia", -1));
                if (evalQuantidade.Val > drExistencia) {
                    System.Windows.Forms.MessageBox.Show(string.Format("Não pode transferir quantidades superiores à existência!"), "Atenção", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button2);
                    evalQuantidade.Focus();
                    return;
                }
                SqlCeCommand myCmd = new SqlCeCommand();
                myCmd.Connection = m_conn;
                StringBuilder myQuery = new StringBuilder();
                myQuery.Append("Insert into TransferenciasArmazens (data,ArmazemOrigem,LocalizacaoOrigem,ArmazemDestino,LocalizacaoDestino,Lote,Produto,Quantidade)");
                myQuery.Append("Values (@data,@ArmazemOrigem,@LocalizacaoOrigem,@ArmazemDestino,@LocalizacaoDestino,@Lote,@Produto,@Quantidade)");                
                myCmd.CommandText = myQuery.ToString();
                // The date is written as ten characters, yyyy-MM-dd, to match the NChar 10
                // parameter.
                myCmd.Parameters.Add("@data", SqlDbType.NChar, 10).Value = System.DateTime.Now.ToString("yyyy-MM-dd");
                // Origin warehouse, location and lot come from the origin grid row read with -1.
                // Destination values come from the two selectors.
                myCmd.Parameters.Add("@ArmazemOrigem", SqlDbType.NChar, 3).Value = m_gridOrigem.GetValorColuna("Armazem", -1).ToString().Trim();
                myCmd.Parameters.Add("@LocalizacaoOrigem", SqlDbType.NChar, 5).Value = m_gridOrigem.GetValorColuna("Localizacao", -1).ToString().Trim();
                myCmd.Parameters.Add("@ArmazemDestino", SqlDbType.NChar, 3).Value = eselArmazemDestino.Chave.Trim();
                myCmd.Parameters.Add("@LocalizacaoDestino", SqlDbType.NChar, 5).Value = eselLocalizacaoDestino.Chave.Trim();                
                myCmd.Parameters.Add("@Lote", SqlDbType.NChar, 10).Value = m_gridOrigem.GetValorColuna("Lote", -1).ToString().Trim();
                myCmd.Parameters.Add("@Produto", SqlDbType.NChar, 15).Value = m_produto;
                myCmd.Parameters.Add("@Quantidade", SqlDbType.Money).Value = evalQuantidade.Val;
                myCmd.ExecuteNonQuery();
                myCmd.Dispose();
                myQuery = null;
                // Yes reloads the origin grid so the new transfer is reflected, and resets the
                // quantity to 0. No leaves through menuCancelar_Click, which also saves column
                // widths.
                System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show(string.Format("Transferência gravada com sucesso.\rQuer continuar a transferir o mesmo produto?"), "Atenção", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button2);
                if (dr == System.Windows.Forms.DialogResult.Yes)
                {
                    CarregaGridOrigem();
                    evalQuantidade.Val = 0;
                    gridOrigem.Focus();
                }
                else { menuCancelar_Click(new object(), new EventArgs()); }                
                return;
            }
            // Needs at least one data row after the header. Without one there is nothing to
            // delete.
            if (gridMovimentos.Rows.Count < 2) { return; }
            System.Windows.Forms.DialogResult drDelete = System.Windows.Forms.MessageBox.Show(string.Format("Confirma a Eliminação da transferência seleccionada?"), "ELIMINAR", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button2);
            if (drDelete == System.Windows.Forms.DialogResult.Yes)
            {
                // The delete matches only on numregisto taken from the selected history row. The
                // grid line is removed afterwards, and the origin grid is reloaded so balances no
                // longer count the deleted transfer.
                int drNumRegisto = MainMod.drint(m_gridMovimentos.GetValorColuna("numregisto", -1));
                SqlCeCommand myCmd = new SqlCeCommand();
                myCmd.Connection = m_conn;
                myCmd.CommandText = "Delete from Transferenciasarmazens where numregisto=@numregisto";
                myCmd.Parameters.Add("@numregisto", SqlDbType.BigInt).Value = drNumRegisto;
                myCmd.ExecuteNonQuery();
                m_gridMovimentos.EliminaLinha(-1);
                CarregaGridOrigem();
                myCmd.Dispose();
            }
        }

        /// <summary>
        /// Index 1 is the history tab. Selecting it relabels the menu Eliminar and reloads the
        /// history, and any other tab restores Gravar without reloading the origin grid.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e) {
            if (tabControl1.SelectedIndex == 1) {
                menuTransferir.Text = "Eliminar";
                CarregaGridMovimentos();
                return;
            }
            menuTransferir.Text = "Gravar";
        }
        /// <summary>
        /// For each data row from 1, two sums over TransferenciasArmazens match product, warehouse,
        /// location and lot. Transfers out of the row are subtracted and transfers into it are
        /// added. For stock 10, 3 out and 2 in, the cell ends at 9. Only places already in
        /// ArmazensExistencia get a row, so transfers into a new place do not appear here.
        /// </summary>
        private void AcertaExistencias() {
            Cursor.Current = Cursors.WaitCursor;
            for (int Linha = 1; Linha < gridOrigem.Rows.Count; Linha++) {
                string gridArmazem = m_gridOrigem.GetValorColuna("Armazem", Linha).ToString().Trim();
                string gridLocalizacao = m_gridOrigem.GetValorColuna("Localizacao", Linha).ToString().Trim();
                string gridLote = m_gridOrigem.GetValorColuna("Lote", Linha).ToString().Trim();
                double gridExistencia = MainMod.drdouble(m_gridOrigem.GetValorColuna("Existencia", Linha));
                SqlCeCommand myCmd = new SqlCeCommand();
                myCmd.Connection = m_conn;
                StringBuilder myQuery = new StringBuilder();
                myQuery.Append("Select sum(quantidade) as soma from TransferenciasArmazens ");
                myQuery.Append(" Where produto=@produto and ArmazemOrigem=@armazemorigem and LocalizacaoOrigem=@localizacaoorigem and LOte=@lote ");
                myCmd.CommandText = myQuery.ToString();
                myCmd.Parameters.Add("@ArmazemOrigem", SqlDbType.NChar, 3).Value = gridArmazem;
                myCmd.Parameters.Add("@LocalizacaoOrigem", SqlDbType.NChar, 5).Value = gridLocalizacao;
                myCmd.Parameters.Add("@lote", SqlDbType.NChar, 10).Value = gridLote;
                myCmd.Parameters.Add("@produto", SqlDbType.NChar, 15).Value = m_produto;
                double drValor = MainMod.drdouble(myCmd.ExecuteScalar());
                m_gridOrigem.SetValorColuna("existencia", gridExistencia - drValor, Linha);
                // The command object is reused for the destination sum. Its parameters are cleared
                // and added again under the names the second query uses.
                myCmd.Parameters.Clear();
                
                myQuery = new StringBuilder();
                myQuery.Append("Select sum(quantidade) as soma from TransferenciasArmazens ");
                myQuery.Append(" Where produto=@produto and Armazemdestino=@armazemdestino and Localizacaodestino=@localizacaodestino and LOte=@lote ");
                myCmd.Parameters.Add("@ArmazemDestino", SqlDbType.NChar, 3).Value = gridArmazem;
                myCmd.Parameters.Add("@LocalizacaoDestino", SqlDbType.NChar, 5).Value = gridLocalizacao;
                myCmd.Parameters.Add("@Lote", SqlDbType.NChar, 10).Value = gridLote;
                myCmd.Parameters.Add("@Produto", SqlDbType.NChar, 15).Value = m_produto;
                myCmd.CommandText = myQuery.ToString();
                drValor = MainMod.drdouble(myCmd.ExecuteScalar());
                // The cell is read again rather than reusing gridExistencia, because it now holds
                // the value after subtracting outgoing transfers. The incoming sum is added to
                // that net value.
                gridExistencia = MainMod.drdouble(m_gridOrigem.GetValorColuna("Existencia", Linha));
                m_gridOrigem.SetValorColuna("existencia", gridExistencia + drValor, Linha);

                myCmd.Dispose();
                myQuery = null;
            }
            Cursor.Current = Cursors.Default;
        }
    }
}
