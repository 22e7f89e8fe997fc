/*
 * Product search screen over a SQL Server CE Produtos table, used to pick a product for a transfer
 * or to open printing. On load the connection opens, the A..Z tab fills with distinct first
 * letters and the grid wrapper gets its columns and saved widths. A letter click fills the Aa..Zz
 * tab with two-letter prefixes, and a prefix click or the P button builds an " and ..." filter
 * passed to CarregaGridProdutos. The one open connection is shared by every query and handed to
 * the child forms, and is closed only by Fechar.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlServerCe;

namespace AllaVo
{
    public class formTransferencias : System.Windows.Forms.Form
    {
        #region Designer

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuTransferir;
        private System.Windows.Forms.MenuItem menuFechar;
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
        private System.Windows.Forms.MenuItem menuImprimir;
        private Browse m_gridProdutos;
        private SqlCeConnection conn;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formTransferencias));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuTransferir = new System.Windows.Forms.MenuItem();
            this.menuImprimir = new System.Windows.Forms.MenuItem();
            this.menuFechar = new System.Windows.Forms.MenuItem();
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
            this.gridProdutos = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.tabPesq.SuspendLayout();
            this.tabCodigo.SuspendLayout();
            this.tabDescricao.SuspendLayout();
            this.tabAAZZ.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuTransferir);
            this.mainMenu1.MenuItems.Add(this.menuImprimir);
            this.mainMenu1.MenuItems.Add(this.menuFechar);
            // 
            // menuTransferir
            // 
            this.menuTransferir.Text = "  Transferir  ";
            this.menuTransferir.Click += new System.EventHandler(this.menuTransferir_Click);
            // 
            // menuImprimir
            // 
            this.menuImprimir.Text = "  Imprimir  ";
            this.menuImprimir.Click += new System.EventHandler(this.menuImprimir_Click);
            // 
            // menuFechar
            // 
            this.menuFechar.Text = "  Fechar  ";
            this.menuFechar.Click += new System.EventHandler(this.menuFechar_Click);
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
            this.tabPesq.Size = new System.Drawing.Size(240, 51);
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
            this.tabCodigo.Size = new System.Drawing.Size(240, 29);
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
            this.txtPesq.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPesq.Location = new System.Drawing.Point(128, 0);
            this.txtPesq.Name = "txtPesq";
            this.txtPesq.Size = new System.Drawing.Size(88, 21);
            this.txtPesq.TabIndex = 3;
            // 
            // butPesquisar_Produtos
            // 
            this.butPesquisar_Produtos.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.butPesquisar_Produtos.Location = new System.Drawing.Point(215, 0);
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
            this.tabDescricao.Size = new System.Drawing.Size(240, 29);
            this.tabDescricao.Text = "A..Z";
            // 
            // listViewLetras
            // 
            this.listViewLetras.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listViewLetras.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.listViewLetras.Dock = System.Windows.Forms.DockStyle.Top;
            this.listViewLetras.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.listViewLetras.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listViewLetras.Location = new System.Drawing.Point(0, 0);
            this.listViewLetras.Name = "listViewLetras";
            this.listViewLetras.Size = new System.Drawing.Size(240, 31);
            this.listViewLetras.TabIndex = 3;
            this.listViewLetras.View = System.Windows.Forms.View.SmallIcon;
            this.listViewLetras.ItemActivate += new System.EventHandler(this.listViewLetras_ItemActivate_1);
            // 
            // tabAAZZ
            // 
            this.tabAAZZ.Controls.Add(this.listViewLetras1);
            this.tabAAZZ.Location = new System.Drawing.Point(0, 0);
            this.tabAAZZ.Name = "tabAAZZ";
            this.tabAAZZ.Size = new System.Drawing.Size(232, 27);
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
            this.listViewLetras1.Size = new System.Drawing.Size(232, 30);
            this.listViewLetras1.TabIndex = 4;
            this.listViewLetras1.View = System.Windows.Forms.View.SmallIcon;
            this.listViewLetras1.ItemActivate += new System.EventHandler(this.listViewLetras1_ItemActivate_1);
            // 
            // gridProdutos
            // 
            this.gridProdutos.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridProdutos.AutoResize = false;
            this.gridProdutos.BorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.None;
            this.gridProdutos.Cols.Count = 1;
            this.gridProdutos.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
            this.gridProdutos.ForeColor = System.Drawing.SystemColors.WindowText;
            this.gridProdutos.Location = new System.Drawing.Point(0, 51);
            this.gridProdutos.Name = "gridProdutos";
            this.gridProdutos.Rows.Count = 1;
            this.gridProdutos.Size = new System.Drawing.Size(240, 217);
            this.gridProdutos.StyleInfo = resources.GetString("gridProdutos.StyleInfo");
            this.gridProdutos.SupportInfo = "4wB/AWkB2gBmAC4BvgDdAHgA4ACCACUBZgFxAD8BFAHgAKEAAwH2AJwA0QDUAIAA/gD+AJ0A8wBjAC0BTAA=";
            this.gridProdutos.TabIndex = 6;
            // 
            // formTransferencias
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.gridProdutos);
            this.Controls.Add(this.tabPesq);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "formTransferencias";
            this.Text = "Transferências";
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Load += new System.EventHandler(this.formTransferencias_Load);
            this.tabPesq.ResumeLayout(false);
            this.tabCodigo.ResumeLayout(false);
            this.tabDescricao.ResumeLayout(false);
            this.tabAAZZ.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion // Windows Form Designer generated code
        #endregion // Designer

        public formTransferencias()
        {
            //
            // Required for Windows Form Designer support
            //

            InitializeComponent();
            // The connection is only created here; it is opened in the Load handler, so no query
            // may run before Load.
            conn = new SqlCeConnection(MainMod.ConnStrDB());
            // Wraps the designer grid; all column setup, loading and selection go through this
            // wrapper.
            m_gridProdutos = new Browse(gridProdutos);
        }

        private void formTransferencias_Load(object sender, System.EventArgs e)
        {
            // Must come before CarregaLetras, which runs its reader on this connection.
            conn.Open();

            CarregaLetras();

            // The field names match the aliases selected in CarregaGridProdutos and the names read
            // back by menuTransferir.
            m_gridProdutos.CriaColuna("Descrição", "Descricao", "L", 300, typeof(System.String), "", false, true, false, "", false);
            m_gridProdutos.CriaColuna("Código", "Codigo", "L", 100, typeof(System.String), "", false, true, false, "", false);

            m_gridProdutos.CriaColuna("Sit", "situacao", "L", 100, typeof(System.String), "", false, false, false, "", false);
            m_gridProdutos.CriaColuna("P", "promo", "L", 100, typeof(System.String), "", false, false, false, "", false);


            // Index 1 is the A..Z tab, so the screen opens on letter browsing rather than text
            // search.
            tabPesq.SelectedIndex = 1;

            // Widths are read after all columns exist, under the same key that menuFechar saves
            // to.
            m_gridProdutos.ReadColsWidths(MainMod.ConnStrDBConfig(), "gridtransferenciasprodutos");
            
            Cursor.Current = Cursors.Default;
        }

        #region Procurar Produto
        private void txtPesq_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Trocar plicas ' por ` (erro quando se procura por strings com as ')
            txtPesq.Text = txtPesq.Text.Replace('\'', '`');
        }


        private void butPesquisar_Produtos_Click(object sender, System.EventArgs e)
        {

            // An empty box would give LIKE '%%' and list every product, so the search is refused
            // instead.
            if (txtPesq.Text.Length == 0)
            {

                MessageBox.Show("Tem que introduzir digitos no campo de pesquisa!", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                txtPesq.Focus();
                return;
            }

            System.Text.StringBuilder sqlfiltro = new System.Text.StringBuilder();
            // Doubling quotes keeps the text inside the SQL literal, e.g. O'Neil becomes O''Neil.
            string pesq = txtPesq.Text.Replace("'", "''");

            // Code or description field, then contains or starts-with: with Cód chosen and Ini
            // unchecked, abc gives " and codigo like '%abc%'", and with Ini checked gives " and
            // codigo like 'abc%'".
            if (radioCodigo.Checked)
            {
                if (this.checkSoInicio.Checked == false)
                {
                    sqlfiltro.Append(System.String.Format(" and codigo like \'%{0}%\'", pesq));
                }
                else
                {
                    sqlfiltro.Append(System.String.Format(" and codigo like \'{0}%\'", pesq));
                }
            }
            else
            {
                if (this.checkSoInicio.Checked == false)
                {
                    sqlfiltro.Append(System.String.Format(" and descricao like \'%{0}%\'", pesq));
                    
                }
                else
                {
                    sqlfiltro.Append(System.String.Format(" and descricao like \'{0}%\'", pesq));
                }
            }
            this.CarregaGridProdutos(sqlfiltro.ToString());
        }

        private void listViewLetras_ItemActivate_1(object sender, System.EventArgs e)
        {
            // OneClick activation makes the clicked item the first selected index.
            int itemAct = this.listViewLetras.SelectedIndices[0];
            string letra = this.listViewLetras.Items[itemAct].Text;
            // Index 2 switches to the Aa..Zz tab, which CarregaLetras1 fills next.
            tabPesq.SelectedIndex = 2;
            CarregaLetras1(letra);

            // Clears results from an earlier search so the grid does not show rows for a different
            // letter.
            m_gridProdutos.LimpaGrid();
        }

        private void CarregaGridProdutos(string sqlfiltro)
        {
            String data;
            data = System.DateTime.Now.ToString("yyyy-MM-dd");

            Cursor.Current = Cursors.WaitCursor;


            SqlCeCommand cmd2 = new SqlCeCommand();
            
            System.Text.StringBuilder sqlgrupos = new System.Text.StringBuilder();

            // Situacao is loaded for the Sit column; promo is not selected, so that column gets no
            // value from this query.
            sqlgrupos.Append("select Codigo,Descricao,situacao ");
            sqlgrupos.Append("from Produtos ");
            // An always-true condition, so every filter can be appended as " and ..." without
            // checking whether it is the first.
            sqlgrupos.Append("Where descricao=descricao ");
            sqlgrupos.Append(sqlfiltro);
            sqlgrupos.Append(" order by descricao");

            cmd2.CommandText = sqlgrupos.ToString();
            cmd2.Connection = conn;

            SqlCeDataAdapter da = new SqlCeDataAdapter(cmd2);
            DataTable dt = new DataTable();
            da.Fill(dt);

            m_gridProdutos.Carrega(dt);

             dt.Dispose();
            da.Dispose();
            cmd2.Dispose();


            sqlgrupos = null;

            // Selects row 1 so Transferir has a current row right after a search.
            if (gridProdutos.Rows.Count > 0)
            {
                m_gridProdutos.SeleccionaItem(1);
            }

            Cursor.Current = Cursors.Default;
        }

        #endregion



        private void listViewLetras1_ItemActivate_1(object sender, System.EventArgs e)
        {
            int itemAct = this.listViewLetras1.SelectedIndices[0];
            string letra = this.listViewLetras1.Items[itemAct].Text;

            // The prefix length drives the comparison: A compares 1 character, giving
            // substring(descricao,1,1)='A', while Ab compares 2, giving
            // substring(descricao,1,2)='Ab'.
            CarregaGridProdutos(System.String.Format(" and substring(descricao,1,{0})='{1}' ", letra.Trim().Length, letra.Replace("'", "''")));
        }

        private void menuFechar_Click(object sender, System.EventArgs e)
        {
            // Saves widths before the grid wrapper is disposed, under the key read in the Load
            // handler.
            m_gridProdutos.SaveColsWidths(MainMod.ConnStrDBConfig(), "gridtransferenciasprodutos");

            m_gridProdutos.Dispose();
            // The connection is closed only here, after child forms that borrowed it have already
            // closed.
            conn.Close();
            conn.Dispose();
            Cursor.Current = Cursors.Default;
            Close();
        }


        #region Carrega Letras

        private void CarregaLetras()
        {

            SqlCeCommand cmd = new SqlCeCommand();

            // One entry per distinct first character of a description, in sort order, shown as the
            // A..Z buttons.
            cmd.CommandText = "select Distinct substring(descricao,1,1) as Letra from Produtos order by substring(descricao,1,1) ";

            cmd.Connection = conn;

            SqlCeDataReader reader = cmd.ExecuteReader();

            while (reader.Read())
            {
                string letra = reader["Letra"].ToString().Trim();

                this.listViewLetras.Items.Add(new System.Windows.Forms.ListViewItem(letra));
                // Repaints after each added item so the list grows visibly while the reader runs.
                this.listViewLetras.Update();
            }
            reader.Close();
            reader.Dispose();
            cmd.Dispose();

            listViewLetras.View = View.SmallIcon;
            listViewLetras.Refresh();
        }

        private void CarregaLetras1(string letra)
        {
            int i;
            // Removes from the last index down so the indices still to remove stay valid.
            for (i = this.listViewLetras1.Items.Count; i > 0; i--)
            {
                this.listViewLetras1.Items.RemoveAt(i - 1);
            }

            SqlCeCommand cmd = new SqlCeCommand();

            cmd.CommandText = "select Distinct substring(descricao,1,2) as Letra from Produtos Where substring(descricao,1,1)=@letra order by substring(descricao,1,2) ";

            cmd.Connection = conn;

            // Typed as a one-character NChar, matching the one-character letter from the A..Z
            // list.
            cmd.Parameters.Add("@letra", SqlDbType.NChar, 1).Value = letra;

            // The single letter goes first so a click on it lists every product starting with that
            // letter, not just one prefix.
            this.listViewLetras1.Items.Add(new System.Windows.Forms.ListViewItem(letra));

            SqlCeDataReader reader = cmd.ExecuteReader();

            while (reader.Read())
            {


                string letra1 = reader["Letra"].ToString().Trim();

                this.listViewLetras1.Items.Add(new System.Windows.Forms.ListViewItem(letra1));
                this.listViewLetras1.Update();
            }
            reader.Close();
            reader.Dispose();
            cmd.Dispose();

            listViewLetras1.Refresh();

        }



        #endregion


        private void menuTransferir_Click(object sender, System.EventArgs e)
        {

            // Fewer than two rows leaves no product row to transfer, so nothing opens.
            if (this.gridProdutos.Rows.Count < 2)
                return;

            Cursor.Current = Cursors.WaitCursor;

            // Both values come from the grid's current row, the one set by SeleccionaItem or by
            // the user.
            string codigo = m_gridProdutos.GetValorColuna("codigo", -1).ToString();
            string descricao = m_gridProdutos.GetValorColuna("descricao", -1).ToString();

               // Passes the open connection; ShowDialog blocks, so the connection stays open until
               // the dialog closes.
               formTransferenciasIns frmtransferirins = new formTransferenciasIns(codigo, descricao, conn);
               frmtransferirins.ShowDialog();
               frmtransferirins.Dispose();


        }

        private void menuImprimir_Click(object sender, System.EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            // The print form also runs its work on this screen's open connection, modally.
            formTransferenciasImprimir frmtransferenciasimprimir = new formTransferenciasImprimir(conn);
            frmtransferenciasimprimir.ShowDialog();
            frmtransferenciasimprimir.Dispose();
        }
    }
}
