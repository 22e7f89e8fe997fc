/*
 * Lists the clients found in the Obras table of a local SQL Server CE database and, for the
 * selected client, that client's works, then opens formObrasEmpregados for the chosen client and
 * work. The constructor opens one connection that every query and the child dialog share, and
 * menuFechar_Click closes it. Load defines the grid columns, restores saved widths, fills the
 * client grid and then the works of the first client. Each later row change in the client grid
 * reloads the works grid. Closing saves both grids' column widths to the configuration database
 * before the connection is closed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlServerCe;
using C1.Win.C1FlexGrid;

namespace AllaVo
{
     public class formObras : System.Windows.Forms.Form
     {
          private System.ComponentModel.IContainer components;
          private MainMenu mainMenu1;
          private MenuItem menuLancar;
          private MenuItem menuFechar;
          private C1.Win.C1FlexGrid.C1FlexGrid gridClientes;
          private C1.Win.C1FlexGrid.C1FlexGrid gridObras;
          private Browse m_gridClientes;
          private Browse m_gridObras;
          /// <summary>
          /// Opened in the constructor and passed to the employees dialog, so it has to stay open
          /// while that dialog runs.
          /// </summary>
          private SqlCeConnection conn;
          protected override void Dispose(bool disposing)
          {
               if (disposing && components != null)
                    components.Dispose();
               base.Dispose(disposing);
          }

          #region Windows Form Designer
          private void InitializeComponent()
          {
               System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formObras));
               this.mainMenu1 = new MainMenu();
               this.menuLancar = new MenuItem();
               this.menuFechar = new MenuItem();
               this.gridClientes = new C1.Win.C1FlexGrid.C1FlexGrid();
               this.gridObras = new C1.Win.C1FlexGrid.C1FlexGrid();
               this.SuspendLayout();
               // mainMenu1
               this.mainMenu1.MenuItems.Add(this.menuLancar);
               this.mainMenu1.MenuItems.Add(this.menuFechar);
               // menuLancar
               this.menuLancar.Text = "Seleccionar";
               this.menuLancar.Click += new System.EventHandler(this.menuLancar_Click);
               // menuFechar
               this.menuFechar.Text = "Fechar";
               this.menuFechar.Click += new System.EventHandler(this.menuFechar_Click);
               // gridClientes
               this.gridClientes.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
               this.gridClientes.AutoResize = false;
               this.gridClientes.Cols.Count = 1;
               this.gridClientes.Font = new System.Drawing.Font("Tahoma", 7.0F, System.Drawing.FontStyle.Bold);
               this.gridClientes.ForeColor = System.Drawing.SystemColors.WindowText;
               this.gridClientes.Location = new System.Drawing.Point(0, 0);
               this.gridClientes.Name = "gridClientes";
               this.gridClientes.Rows.Count = 1;
               this.gridClientes.Size = new System.Drawing.Size(240, 124);
               this.gridClientes.StyleInfo = resources.GetString("gridClientes.StyleInfo");
               this.gridClientes.SupportInfo = "PgCQAUIBKAHqAFEB9wA/AeMA9AC+ABwBbAApAe0AfQCJABEB1gDkACUBJQEXAQYBlgC1ABoBawAcAU" +
                    "4A";
               this.gridClientes.TabIndex = 0;
               this.gridClientes.RowColChange += new System.EventHandler(this.gridClientes_RowColChange);
               // gridObras
               this.gridObras.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
               this.gridObras.AutoResize = false;
               this.gridObras.Cols.Count = 1;
               this.gridObras.Font = new System.Drawing.Font("Tahoma", 7.0F, System.Drawing.FontStyle.Bold);
               this.gridObras.ForeColor = System.Drawing.SystemColors.WindowText;
               this.gridObras.Location = new System.Drawing.Point(0, 130);
               this.gridObras.Name = "gridObras";
               this.gridObras.Rows.Count = 1;
               this.gridObras.Size = new System.Drawing.Size(240, 138);
               this.gridObras.StyleInfo = resources.GetString("gridObras.StyleInfo");
               this.gridObras.SupportInfo = "IQECASAB+QBJAOYAugAwASABeQDtAJ4AgAAtAVUBAgFDADwAVgCFADQAmwDfAIMAqABqAJEAmQDVAA" +
                    "==";
               this.gridObras.TabIndex = 1;
               // formObras
               this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
               this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
               this.AutoScroll = true;
               this.ClientSize = new System.Drawing.Size(240, 268);
               this.ControlBox = false;
               this.Controls.Add(this.gridObras);
               this.Controls.Add(this.gridClientes);
               this.Menu = this.mainMenu1;
               this.MinimizeBox = false;
               this.Name = "formObras";
               this.Text = "Obras";
               this.ClientSize = new System.Drawing.Size(240, 268);
               this.Load += new System.EventHandler(this.formObras_Load);
               this.ResumeLayout(false);

          }
          #endregion
          public formObras()
          {
               InitializeComponent();
               conn = new SqlCeConnection(MainMod.ConnStrDB());
               // setup browse object
               m_gridClientes = new Browse(this.gridClientes);
               m_gridObras = new Browse(this.gridObras);
               // Opened before Load fires, because formObras_Load queries through this connection
               // straight away.
               conn.Open();
          }

          private void formObras_Load(object sender, System.EventArgs e)
          {
               // setup grid
               m_gridClientes.CriaColuna("Nome Cliente", "ClienteDescricao", "L", 230, typeof(string), "", false, true, false, "", false);
               // The second argument names a column of the query results below, such as Cliente or
               // ObraNumero.
               m_gridClientes.CriaColuna("Código", "Cliente", "L", 100, typeof(string), "", false, true, false, "", false);
               // Saved widths are read only after the columns exist, under the same key that
               // menuFechar_Click saves with.
               m_gridClientes.ReadColsWidths(MainMod.ConnStrDBConfig(), "formobrasgridclientes");
               m_gridObras.CriaColuna("Descrição Obra", "ObraDescricao", "L", 200, typeof(string), "", false, true, false, "", false);
               m_gridObras.CriaColuna("Dt. Início", "ObraDataInicio", "L", 70, typeof(DateTime), "dd-MM-yyyy", false, true, false, "", false);
               m_gridObras.CriaColuna("Dt. Prevista", "ObraDataPrevista", "L", 70, typeof(DateTime), "dd-MM-yyyy", false, true, false, "", false);
               m_gridObras.CriaColuna("Código", "ObraNumero", "L", 70, typeof(string), "", false, true, false, "", false);
               m_gridObras.ReadColsWidths(MainMod.ConnStrDBConfig(), "formobrasgridobras");
               // carrega clientes
               CarregaClientes();
               if (gridClientes.Rows.Count > 0)
               {
                    // Reads the client code from the row that SeleccionaItem(1) in CarregaClientes
                    // made current.
                    string cliente = m_gridClientes.GetValorColuna("cliente", -1).ToString();
                    CarregaObras(cliente);
               }
               Cursor.Current = Cursors.Default;
          }

          private void menuFechar_Click(object sender, System.EventArgs e)
          {
               // save cols widths
               m_gridObras.SaveColsWidths(MainMod.ConnStrDBConfig(), "formobrasgridobras");
               // Widths are saved through ConnStrDBConfig, so they do not depend on conn, which is
               // closed only afterwards.
               m_gridClientes.SaveColsWidths(MainMod.ConnStrDBConfig(), "formobrasgridclientes");
               conn.Close();
               conn.Dispose();
               this.Close();
          }

          private void CarregaClientes()
          {
               Cursor.Current = Cursors.WaitCursor;
               SqlCeCommand cmd = new SqlCeCommand();
               // Distinct turns the many works rows of one client into a single client row.
               cmd.CommandText = "Select Distinct Cliente,ClienteDescricao from Obras Order by ClienteDescricao";
               cmd.Connection = conn;
               SqlCeDataAdapter adapter = new SqlCeDataAdapter(cmd);
               DataTable tabela = new DataTable();
               adapter.Fill(tabela);
               // carrega browse
               m_gridClientes.Carrega(tabela);
               // Row 0 is the header, so 1 selects the first client, as the Rows.Count < 2 checks
               // in menuLancar_Click also assume.
               m_gridClientes.SeleccionaItem(1);
               Cursor.Current = Cursors.Default;
          }

          private void CarregaObras(string cliente)
          {
               Cursor.Current = Cursors.WaitCursor;
               SqlCeCommand cmd = new SqlCeCommand();
               cmd.CommandText = "Select ObraNumero,ObraDescricao,ObraDataInicio,ObraDataPrevista from Obras Where cliente=@cliente Order by ObraDescricao";
               cmd.Connection = conn;
               // The client code goes in as a typed NChar(10) parameter and is not concatenated
               // into the SQL text.
               cmd.Parameters.Add("@cliente", SqlDbType.NChar, 10).Value = cliente;
               SqlCeDataAdapter adapter = new SqlCeDataAdapter(cmd);
               DataTable tabela = new DataTable();
               adapter.Fill(tabela);
               adapter.Dispose();
               cmd.Dispose();
               // carrega browse
               m_gridObras.Carrega(tabela);
               // Selects the first work after each reload, so the current work always belongs to
               // the current client.
               m_gridObras.SeleccionaItem(1);
               Cursor.Current = Cursors.Default;

          }

          private void gridClientes_RowColChange(object sender, System.EventArgs e)
          {
               // Any failure from the lookup or the query is caught and ignored, and the works
               // grid keeps its previous rows.
               try
               {
                    string cliente = m_gridClientes.GetValorColuna("cliente", -1).ToString();
                    CarregaObras(cliente);
               }
               catch
               {

               }
          }

          private void menuLancar_Click(object sender, System.EventArgs e)
          {
               // Counts include the header row, so fewer than two rows means no client or no work
               // is listed, and no dialog opens.
               if (gridClientes.Rows.Count < 2)
               {
                    return;
               }
               if (gridObras.Rows.Count < 2)
               {
                    return;
               }

               Cursor.Current = Cursors.WaitCursor;
               string cliente = m_gridClientes.GetValorColuna("cliente", -1).ToString();
               string clientedescricao = m_gridClientes.GetValorColuna("clientedescricao", -1).ToString();
               string obra = m_gridObras.GetValorColuna("obranumero", -1).ToString();
               string obradescricao = m_gridObras.GetValorColuna("obradescricao", -1).ToString();

               // editar empregados
               formObrasEmpregados fObrasEmpregados = new formObrasEmpregados(conn,cliente, obra,clientedescricao,obradescricao);
               fObrasEmpregados.ShowDialog();
               // ShowDialog returns only when the dialog closes, so the form is disposed once the
               // user is done with it.
               fObrasEmpregados.Dispose();

          }


     }
}
