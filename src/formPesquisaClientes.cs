/*
 * Lets the user find a customer in the local SQL Server CE database and hands its code,
 * description and situation back to the caller. On load it fills the A..Z tab with the distinct
 * first letters of customer descriptions. Picking a letter, or pressing Pesquisar, builds a filter
 * clause and an @pesq value and passes both to CarregaGrid, which runs one of four queries and
 * loads the rows into the grid wrapper. The recibos flag is fixed at construction and switches the
 * letter list and the queries to customers linked to movcliente or Recibos. Choosing a row by menu
 * or double-click copies its values into the read-only properties and closes the dialog with OK.
 */
using System;
using System.Text;
using System.Windows.Forms;
using AllaVo;
using C1.Win.C1FlexGrid;
using System.Data.SqlServerCe;
using System.Data;


namespace AllaVo
{
    public partial class formPesquisaClientes : Form
    {

        /// <summary>
        /// Wraps gridPesquisa; column setup, loading, row selection and column-width persistence
        /// all go through it.
        /// </summary>
        Browse grid;
        /// <summary>
        /// When true, letters and results are limited to customers joined to movcliente, or to
        /// Recibos when the checkbox is on, instead of Movimentos.
        /// </summary>
        bool m_recibos;
        /// <summary>
        /// These three are set only by a successful selection and stay null if the dialog is
        /// cancelled, so callers should read the properties only after DialogResult.OK.
        /// </summary>
        string m_codigo;
        string m_descricao;
        string m_situacao;

        public string Codigo
        {
            get { return m_codigo; }
        }

        public string Descricao
        {
            get { return m_descricao; }
        }


        public string Situacao
        {
            get { return m_situacao; }
        }

        public formPesquisaClientes()
        {
            InitializeComponent();

            grid = new Browse(gridPesquisa);


        }

        /// <summary>
        /// The flag is stored before the form is built because the Load handler reads it to choose
        /// the letter query; the parameterless constructor leaves it false.
        /// </summary>
        public formPesquisaClientes(bool recibos)
        {
            m_recibos = recibos;
            InitializeComponent();
            grid = new Browse(gridPesquisa);
            if (m_recibos)
            {
                this.checkSoClientesEncomendas.Text = "Ver apenas clientes com recibos";
            }
        }

        private void formPesquisaClientes_Load(object sender, EventArgs e)
        {

            this.CarregaLetras();
            grid.CriaColuna("Nome do Cliente", "Descricao", "L", 300, typeof(string), "", false, true, false, "", false);
            grid.CriaColuna("Código", "Codigo", "L", 100, typeof(string), "", false, true, false, "", false);
            // Width 0 keeps this column out of view while it still carries situacao for the
            // selection handler; saved widths for the "encomendaspesquisaclientes" key are then
            // read from the configuration database.
            grid.CriaColuna("Sit", "situacao", "L", 0, typeof(string), "", false, false, false, "", false);
            grid.ReadColsWidths(MainMod.ConnStrDBConfig(), "encomendaspesquisaclientes");
            // Opens on the A..Z tab, index 1, rather than the Diversos search tab.
            this.tabPesq.SelectedIndex = 1;
            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }

        private void CarregaLetras()
        {
            SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDB());
            conn.Open();

            SqlCeCommand natcmd = new SqlCeCommand();
            // With recibos, only customers that have at least one movcliente row contribute a
            // letter.
            if (!m_recibos)
            {
                natcmd.CommandText = "select Distinct substring(descricao,1,1) as Letra from Clientes order by substring(descricao,1,1) ";
            }
            else
            {
                natcmd.CommandText = "select Distinct substring(clientes.descricao,1,1) as Letra from Clientes  inner join movcliente on movcliente.cliente=clientes.codigo order by substring(clientes.descricao,1,1) ";
            }
            natcmd.Connection = conn;
            SqlCeDataReader natreader = natcmd.ExecuteReader();

            while (natreader.Read())
            {
                string letra = natreader["Letra"].ToString().Trim();
                this.listViewLetras.Items.Add(new ListViewItem(letra));
                this.listViewLetras.Update();

            }

            natreader.Close();
            conn.Close();
            natreader.Dispose();
            conn.Dispose();
            this.listViewLetras.View = View.SmallIcon;
            this.listViewLetras.Refresh();

        }

        /// <summary>
        /// Widths are written back under the same key used on load, before the grid is disposed and
        /// the dialog cancelled.
        /// </summary>
        private void menuCancelar_Click(object sender, EventArgs e)
        {
            grid.SaveColsWidths(MainMod.ConnStrDBConfig(), "encomendaspesquisaclientes");
            grid.Dispose();
            this.DialogResult = DialogResult.Cancel;
        }

        private void CarregaGrid(string sqlfiltro, string pesquisa)
        {
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

            SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDB());
            conn.Open();

            SqlCeCommand natcmd = new SqlCeCommand();
            StringBuilder natsb = new StringBuilder();

            if (checkSoClientesEncomendas.Checked)
            {
                if (!m_recibos)
                {
                    natsb.Append("Select distinct Movimentos.Cliente as codigo,Clientes.Descricao,Clientes.Situacao from Movimentos ");
                    natsb.Append("Inner Join Clientes on Movimentos.Cliente=Clientes.codigo ");
                    natsb.Append(sqlfiltro);
                    natsb.Append(" order by Clientes.descricao");
                }
                else
                {
                    natsb.Append("Select distinct Recibos.Cliente as codigo,Clientes.Descricao,Clientes.Situacao from Recibos ");
                    natsb.Append("Inner Join Clientes on Recibos.Cliente=Clientes.codigo ");
                    natsb.Append(sqlfiltro);
                    natsb.Append(" order by Clientes.descricao");
                }

            }
            else
            {
                if (!m_recibos)
                {
                    natsb.Append("select codigo,descricao,situacao,numregisto from clientes Where Numregisto>0 ");
                    natsb.Append(sqlfiltro);
                    natsb.Append(" order by descricao");
                }
                else
                {
                    natsb.Append("select distinct Clientes.codigo,clientes.descricao,clientes.situacao,clientes.numregisto ");
                    natsb.Append(" from clientes ");
                    natsb.Append(" inner join movcliente on movcliente.cliente=clientes.codigo ");
                    natsb.Append(" Where Clientes.Numregisto>0 ");
                    natsb.Append(sqlfiltro);
                    natsb.Append(" order by clientes.descricao");
                }
            }

            natcmd.CommandText = natsb.ToString();
            if (pesquisa != null)
            {
                natcmd.Parameters.Add(new SqlCeParameter("@pesq", pesquisa));
            }

            natcmd.Connection = conn;



            SqlCeDataAdapter natAdapter = new SqlCeDataAdapter(natcmd);
            DataTable natTable = new DataTable();
            natAdapter.Fill(natTable);

            grid.Carrega(natTable);

            natTable.Dispose();
            conn.Close();
            natAdapter.Dispose();
            conn.Dispose();
            natsb = null;
            // Selects row 1, the first row after the single row the grid starts with.
            grid.SeleccionaItem(1);

            System.Windows.Forms.Cursor.Current = Cursors.Default;

        }

        private void listViewLetras_ItemActivate(object sender, EventArgs e)
        {
            // One-click activation means the clicked letter is the first selected index; it is
            // matched against the first character of the description.
            int linhaseleccionada = this.listViewLetras.SelectedIndices[0];
            string letra = this.listViewLetras.Items[linhaseleccionada].Text;

            this.CarregaGrid(" and substring(descricao,1,1)=@pesq ", letra);

        }

        private void butPesquisar_Click(object sender, EventArgs e)
        {
            // Empty text is allowed only when the checkbox is on; the pattern then becomes "%" or
            // "%%", which matches every non-null value.
            if (txtPesq.Text.Length == 0 && !checkSoClientesEncomendas.Checked)
            {
                MessageBox.Show("Tem que introduzir digitos no campo de pesquisa!",
                    "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1);
                txtPesq.Focus();
                return;
            }
            StringBuilder natsb = new StringBuilder();
            string pesquisa;

            if (this.radioCodigo.Checked)
            {
                natsb.Append(" and codigo like @pesq");
            }
            else
            {
                natsb.Append(" and descricao like @pesq");
            }

            // Example: text "ana" gives "%ana%", matching anywhere; with Só Início it gives
            // "ana%", matching only the start.
            if (!this.checkSoInicio.Checked)
            {
                pesquisa = "%" + txtPesq.Text + "%";
            }
            else
            {
                pesquisa = txtPesq.Text + "%";
            }
            CarregaGrid(natsb.ToString(), pesquisa);
            natsb = null;

        }

        private void menuSeleccionar_Click(object sender, EventArgs e)
        {
            // The code is required; description and situation are copied only when the grid
            // returns values for them, otherwise those properties keep their previous value.
            System.Collections.ArrayList al = grid.RegistosSeleccionados("codigo");
            if (al.Count > 0)
            {
                m_codigo = al[0].ToString();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Não seleccionou nenhum cliente!",
                    "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1);
                return;
            }

            System.Collections.ArrayList al1 = grid.RegistosSeleccionados("descricao");
            if (al1.Count > 0)
            {
                m_descricao = al1[0].ToString();
            }

            System.Collections.ArrayList al2 = grid.RegistosSeleccionados("situacao");
            if (al2.Count > 0)
            {
                m_situacao = al2[0].ToString();
            }

            // Setting DialogResult ends a modal ShowDialog, after which the caller can read
            // Codigo, Descricao and Situacao.
            this.DialogResult = DialogResult.OK;
            grid.Dispose();

        }

        private void gridPesquisa_DoubleClick(object sender, EventArgs e)
        {
            this.menuSeleccionar_Click(sender, new System.EventArgs());
        }

        private void checkSoClientesEncomendas_CheckStateChanged(object sender, EventArgs e)
        {
            if (checkSoClientesEncomendas.Checked)
            {
                // A row count of 1 means nothing has been loaded yet, so ticking the box runs a
                // search at once; an already filled grid waits for the next search.
                if (gridPesquisa.Rows.Count == 1)
                {
                    this.butPesquisar_Click(new object(), new EventArgs());
                }
            }
        }

        private void gridPesquisa_AfterSort(object sender, SortColEventArgs e)
        {
            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// BeforeSort and AfterSort bracket the sort with a wait cursor.
        /// </summary>
        private void gridPesquisa_BeforeSort(object sender, SortColEventArgs e)
        {
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
        }

        private void txtPesq_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs when focus leaves the box, so a name typed with an apostrophe is searched with
            // a backtick in its place, e.g. O'Neil becomes O`Neil.
            this.txtPesq.Text = this.txtPesq.Text.Replace('\'', '`');
        }
    }
}
