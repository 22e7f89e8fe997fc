/*
 * Form on a Windows CE device that sends works movements, inventory counts and warehouse transfers
 * from the local SQL Server Compact database to one of two targets: a SQL Server reached over the
 * network, or an ECN web service. On first activation it probes both targets, enables the radio
 * button of each one that answers, and shows how many local rows are waiting. The selected radio
 * button decides which checkboxes can be used, and the export menu then calls ExportaSQL or
 * ExportaECN. The SQL path copies rows inside a server transaction and deletes them locally inside
 * a local one. The ECN path builds a fixed-width text file of unsent works rows, uploads it and
 * flags the movimentos rows as sent, and contaRegs reruns after each change so the counters stay
 * current.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using System.Data;
using System.Drawing;
using Microsoft.WindowsCE.Forms;

namespace AllaVo
{
    /// <summary>
    /// Besides control state the form keeps only the vez flag; every count and export reads the
    /// local database again, with connection strings and codes from MainMod and the user's choices
    /// from the radio buttons and checkboxes.
    /// </summary>
    public class formExportaDados : Form
    {
        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private MenuItem menuFechar;
        private Label labelSQL;
        private PictureBox pictureBox1;
        /// <summary>
        /// Selects the SQL Server target; it starts disabled and only CheckSQL enables it, after a
        /// successful connection.
        /// </summary>
        private RadioButton radioSQL;
        private Panel panel1;
        /// <summary>
        /// Selects the ECN upload target; it starts disabled and only CheckECN enables it, after a
        /// positive reply from the service.
        /// </summary>
        private RadioButton radioECN;
        private Label labelECN;
        private PictureBox pictureBox2;
        private MenuItem menuOpcoes;
        private MenuItem menuExportar;
        private Label lblStatus;
        private Label labelObras;
        private Label labelInventario;
        private Label labelInfo;
        private Label lblTransferencias;
        /// <summary>
        /// These three checkboxes choose which sections are exported; under the ECN target only
        /// checkObras stays usable.
        /// </summary>
        private CheckBox checkTransferencias;
        private CheckBox checkInventario;
        private CheckBox checkObras;
        private Browse g;
        int vez = 0;

        /// <summary>
        /// Standard designer dispose: the components container is released only on an explicit
        /// Dispose call, not from a finalizer, and then the base form frees its own resources.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

        /// <summary>
        /// Designer layout. Both target radio buttons start disabled, and they share panel1, so
        /// checking one unchecks the other. The same Activated handler is wired to both Activated
        /// and Shown, and Load runs the first count before any target is selected.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formExportaDados));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuOpcoes = new System.Windows.Forms.MenuItem();
            this.menuExportar = new System.Windows.Forms.MenuItem();
            this.menuFechar = new System.Windows.Forms.MenuItem();
            this.labelSQL = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.radioSQL = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioECN = new System.Windows.Forms.RadioButton();
            this.labelECN = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.labelObras = new System.Windows.Forms.Label();
            this.labelInventario = new System.Windows.Forms.Label();
            this.labelInfo = new System.Windows.Forms.Label();
            this.lblTransferencias = new System.Windows.Forms.Label();
            this.checkTransferencias = new System.Windows.Forms.CheckBox();
            this.checkInventario = new System.Windows.Forms.CheckBox();
            this.checkObras = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuOpcoes);
            this.mainMenu1.MenuItems.Add(this.menuFechar);
            // 
            // menuOpcoes
            // 
            this.menuOpcoes.MenuItems.Add(this.menuExportar);
            this.menuOpcoes.Text = "Opções";
            this.menuOpcoes.Click += new System.EventHandler(this.menuOpcoes_Click);
            // 
            // menuExportar
            // 
            this.menuExportar.Text = "Enviar Movimentos";
            this.menuExportar.Click += new System.EventHandler(this.menuExportar_Click);
            // 
            // menuFechar
            // 
            this.menuFechar.Text = "Fechar";
            this.menuFechar.Click += new System.EventHandler(this.menuFechar_Click);
            // 
            // labelSQL
            // 
            this.labelSQL.ForeColor = System.Drawing.Color.Green;
            this.labelSQL.Location = new System.Drawing.Point(52, 25);
            this.labelSQL.Name = "labelSQL";
            this.labelSQL.Size = new System.Drawing.Size(177, 18);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(29, 24);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(17, 18);
            // 
            // radioSQL
            // 
            this.radioSQL.Enabled = false;
            this.radioSQL.Location = new System.Drawing.Point(4, 22);
            this.radioSQL.Name = "radioSQL";
            this.radioSQL.Size = new System.Drawing.Size(19, 20);
            this.radioSQL.TabIndex = 2;
            this.radioSQL.TabStop = false;
            this.radioSQL.Click += new System.EventHandler(this.radioSQL_Click);
            this.radioSQL.CheckedChanged += new System.EventHandler(this.radioSQL_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.labelSQL);
            this.panel1.Controls.Add(this.radioSQL);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.radioECN);
            this.panel1.Controls.Add(this.labelECN);
            this.panel1.Controls.Add(this.pictureBox2);
            this.panel1.Location = new System.Drawing.Point(0, 192);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(234, 48);
            // 
            // radioECN
            // 
            this.radioECN.Enabled = false;
            this.radioECN.Location = new System.Drawing.Point(4, 4);
            this.radioECN.Name = "radioECN";
            this.radioECN.Size = new System.Drawing.Size(19, 20);
            this.radioECN.TabIndex = 2;
            this.radioECN.TabStop = false;
            this.radioECN.Click += new System.EventHandler(this.radioECN_Click);
            this.radioECN.CheckedChanged += new System.EventHandler(this.radioECN_CheckedChanged);
            // 
            // labelECN
            // 
            this.labelECN.ForeColor = System.Drawing.Color.Green;
            this.labelECN.Location = new System.Drawing.Point(52, 6);
            this.labelECN.Name = "labelECN";
            this.labelECN.Size = new System.Drawing.Size(178, 18);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(29, 5);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(17, 18);
            // 
            // lblStatus
            // 
            this.lblStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblStatus.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblStatus.Location = new System.Drawing.Point(0, 248);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(240, 20);
            // 
            // labelObras
            // 
            this.labelObras.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelObras.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.labelObras.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.labelObras.Location = new System.Drawing.Point(4, 13);
            this.labelObras.Name = "labelObras";
            this.labelObras.Size = new System.Drawing.Size(232, 19);
            // 
            // labelInventario
            // 
            this.labelInventario.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInventario.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.labelInventario.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.labelInventario.Location = new System.Drawing.Point(4, 34);
            this.labelInventario.Name = "labelInventario";
            this.labelInventario.Size = new System.Drawing.Size(232, 17);
            // 
            // labelInfo
            // 
            this.labelInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInfo.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.labelInfo.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.labelInfo.Location = new System.Drawing.Point(4, 72);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(232, 17);
            // 
            // lblTransferencias
            // 
            this.lblTransferencias.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTransferencias.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.lblTransferencias.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblTransferencias.Location = new System.Drawing.Point(4, 53);
            this.lblTransferencias.Name = "lblTransferencias";
            this.lblTransferencias.Size = new System.Drawing.Size(232, 17);
            // 
            // checkTransferencias
            // 
            this.checkTransferencias.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.checkTransferencias.Location = new System.Drawing.Point(140, 166);
            this.checkTransferencias.Name = "checkTransferencias";
            this.checkTransferencias.Size = new System.Drawing.Size(94, 20);
            this.checkTransferencias.TabIndex = 14;
            this.checkTransferencias.Text = "Transferências";
            // 
            // checkInventario
            // 
            this.checkInventario.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.checkInventario.Location = new System.Drawing.Point(57, 166);
            this.checkInventario.Name = "checkInventario";
            this.checkInventario.Size = new System.Drawing.Size(77, 20);
            this.checkInventario.TabIndex = 13;
            this.checkInventario.Text = "Inventário";
            // 
            // checkObras
            // 
            this.checkObras.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.checkObras.Location = new System.Drawing.Point(2, 166);
            this.checkObras.Name = "checkObras";
            this.checkObras.Size = new System.Drawing.Size(57, 20);
            this.checkObras.TabIndex = 12;
            this.checkObras.Text = "Obras";
            // 
            // formExportaDados
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.checkTransferencias);
            this.Controls.Add(this.checkInventario);
            this.Controls.Add(this.checkObras);
            this.Controls.Add(this.lblTransferencias);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.labelInventario);
            this.Controls.Add(this.labelObras);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.panel1);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "formExportaDados";
            this.Text = "Enviar Movimentos";
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Activated += new System.EventHandler(this.formExportaDados_Activated);
            this.Shown += new System.EventHandler(this.formExportaDados_Activated);
            this.Load += new System.EventHandler(this.formExportaDados_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		
		#endregion

        /// <summary>
        /// Only builds the controls; no database or network work happens until Load and the first
        /// activation.
        /// </summary>
        public formExportaDados()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
        /// <summary>
        /// At load no radio button is checked yet, so the works counter shows all movimentos rows
        /// rather than only the unsent ones.
        /// </summary>
        private void formExportaDados_Load(object sender, System.EventArgs e)
        {
            contaRegs();
        }

        private void menuFechar_Click(object sender, System.EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Fills the three counter labels using one local connection and one reused command. There
        /// is no try block, so a failure to open or query the database propagates into whichever
        /// event handler called this.
        /// </summary>
        private void contaRegs()
        {
            SqlCeConnection conn;
            string sqlconnect;
            SqlCeCommand cmd;
            Int32 Regs;

            sqlconnect = MainMod.ConnStrDB();
            conn = new SqlCeConnection(sqlconnect);
            conn.Open();

            cmd = new SqlCeCommand();
            cmd.Connection = conn;
            // With ECN selected, only rows not yet flagged 'S' are counted, because the ECN path
            // flags rows instead of deleting them; for the SQL target every row counts, because
            // that path empties the table after sending.
            if (radioECN.Checked)
                cmd.CommandText = "Select count(*) from movimentos where enviadoecn<>'S'";
            else
                cmd.CommandText = "Select count(*) from movimentos ";
            // ExecuteScalar returns the count as an object, and string.Format prints it directly,
            // so no cast is needed.
            object aux = cmd.ExecuteScalar();
            labelObras.Text = string.Format("{0} registos de OBRAS para enviar", aux);

            // The inventory and transfer counts are never filtered, because only the SQL export
            // handles those tables and it empties them rather than flagging rows.
            cmd.CommandText = "Select count(*) from produtosinventario";
            aux = cmd.ExecuteScalar();
            labelInventario.Text = string.Format("{0} registos de INVENTÁRIO para enviar", aux);

            cmd.CommandText = "Select count(*) from transferenciasarmazens";
            aux = cmd.ExecuteScalar();
            lblTransferencias.Text = string.Format("{0} registos de TRANSFERÊNCIAS para enviar", aux);

            cmd.Dispose();
            conn.Close();
            conn.Dispose();
        }
        /// <summary>
        /// Probes the SQL Server by opening and immediately closing a connection; a successful open
        /// is the whole test. The label is repainted before the open because this runs inside an
        /// event handler and the open can block until the connection times out.
        /// </summary>
        private void CheckSQL()
        {
            SqlConnection conn;
            string sqlconnect;

            labelSQL.Text = "Verificando SQL Server!";
            labelSQL.ForeColor = Color.Black;
            labelSQL.Refresh();
            // The probe uses the ConnStrDBSQL(1) overload, while ExportaSQL opens its connection
            // with the parameterless one.
            sqlconnect = MainMod.ConnStrDBSQL(1);
            conn = new SqlConnection(sqlconnect);
            try
            {
                conn.Open();
                conn.Close();
                // Success enables the shared export menu. CheckECN runs afterwards and can also
                // enable it, so the menu stays usable when only one of the two targets answers.
                menuExportar.Enabled = true;
                radioSQL.Enabled = true;
                labelSQL.Text = "Servidor SQL Encontrado";
                labelSQL.ForeColor = Color.Green;
                labelSQL.Refresh();
            }
            catch (Exception)
            {
                labelSQL.Text = "Servidor SQL Inexistente";
                labelSQL.ForeColor = Color.Red;
                labelSQL.Refresh();
                // Failure disables the menu but leaves radioSQL as it was, which on first
                // activation is still its designer default of disabled.
                menuExportar.Enabled = false;
            }
            conn.Dispose();
        }
        /// <summary>
        /// Decides whether the ECN target can be offered. If either ECN code is missing, this
        /// returns without any network call; otherwise the result of the service's verinternet call
        /// decides. Any exception only turns the label red and leaves radioECN in whatever enabled
        /// state it already had.
        /// </summary>
        private void CheckECN()
        {
            // One empty code is enough: a supplier code with an empty vendor code still gives "ECN
            // não configurado" and leaves the radio disabled.
            if (MainMod.Config_Fornecedor_CodigoECN.Length == 0 || MainMod.CodigoECNVendedor.Length == 0)
            {
                radioECN.Checked = false;
                radioECN.Enabled = false;
                labelECN.Text = "ECN não configurado";
                labelECN.ForeColor = Color.Red;
                return;
            }
            try
            {
                if (MainMod.CodigoECNVendedor.Length == 0 || MainMod.Config_Fornecedor_CodigoECN.Length == 0)
                {
                    radioECN.Checked = false;
                    radioECN.Enabled = false;
                    labelECN.Text = "ECN Inexistente";
                    labelECN.ForeColor = Color.Red;
                    return;
                }
                labelECN.Text = string.Format("Verificando ECN...");
                labelECN.ForeColor = Color.Black;
                labelECN.Refresh();

                AllaVo.pt.jalridor.ws.ECNService ecn = new AllaVo.pt.jalridor.ws.ECNService();

                // Only a positive return counts as reachable; zero and negative values are handled
                // the same as no answer.
                int aux = ecn.verinternet();
                if (aux <= 0)
                {
                    radioECN.Checked = false;
                    radioECN.Enabled = false;
                    labelECN.Text = "ECN Inexistente";
                    labelECN.ForeColor = Color.Red;
                }
                else
                {
                    // As in CheckSQL, success enables the shared export menu, even if the SQL
                    // probe has just disabled it.
                    menuExportar.Enabled = true;
                    radioECN.Enabled = true;
                    labelECN.Text = "ECN Encontrado";
                    labelECN.ForeColor = Color.Green;
                }
                ecn.Dispose();
            }
            catch (Exception)
            {
                // Reached when the proxy constructor or verinternet throws, for example when there
                // is no network. Unlike the other failure branches, this one does not change
                // radioECN.
                labelECN.Text = "ECN Inexistente";
                labelECN.ForeColor = Color.Red;
                labelECN.Refresh();
            }
        }
        /// <summary>
        /// Dispatches on the selected target; if neither radio button is checked, nothing is sent.
        /// The counters are refreshed afterwards either way, because both export paths change the
        /// local tables.
        /// </summary>
        private void menuExportar_Click(object sender, System.EventArgs e)
        {
            if (radioSQL.Checked)
                ExportaSQL();
            else if (radioECN.Checked)
                ExportaECN();
            contaRegs();
        }
        /// <summary>
        /// ECN export. The guard accepts any of the three checkboxes, but only works movements are
        /// sent. radioECN_CheckedChanged unchecks and disables the other two, so checkObras is in
        /// practice the one that lets this path proceed.
        /// </summary>
        private void ExportaECN()
        {
            if (!checkObras.Checked && !checkTransferencias.Checked && !checkInventario.Checked)
            {
                MessageBox.Show(string.Format("Não pode exportar porque não seleccionou nenhum item!"), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                return;
            }
            // No is the default button, so confirming the prompt without choosing cancels. Refresh
            // repaints the area the message box covered before the long work starts.
            DialogResult result = MessageBox.Show("Confirma o Envio dos Movimentos?", "Enviar", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            Refresh();

            SqlCeConnection conn;
            string sqlconnect;
            SqlCeCommand cmd;
            DateTime datamov;

            sqlconnect = MainMod.ConnStrDB();
            datamov = DateTime.Now;
            conn = new SqlCeConnection(sqlconnect);
            cmd = new SqlCeCommand();
            cmd.Connection = conn;
            // If the user answers No, the connection is created and disposed without ever being
            // opened.
            if (result == DialogResult.Yes)
            {
                Cursor.Current = Cursors.WaitCursor;
                conn.Open();
                // yyyy-MM-dd is exactly ten characters, so it fills the header's ten-wide date
                // field without padding.
                if (ProcessaMovimentosObras(conn, MainMod.CodigoECNVendedor, MainMod.Config_Fornecedor_CodigoECN, DateTime.Now.ToString("yyyy-MM-dd")))
                {
                    SqlCeCommand cmd2 = new SqlCeCommand();
                    // Runs only when the service returned a positive value. The statement has no
                    // WHERE clause, so every movimentos row is flagged 'S', not only the rows that
                    // were read into the file.
                    cmd2.CommandText = "Update movimentos set enviadoecn='S'";
                    cmd2.Connection = conn;
                    cmd2.ExecuteNonQuery();
                }
                conn.Close();

                lblStatus.Text = "";
                lblStatus.Refresh();

            }
            conn.Dispose();
            Cursor.Current = Cursors.Default;
        }
        /// <summary>
        /// SQL Server export. The server connection is opened first, so an unreachable server
        /// aborts the export before the local database is touched. Each checked section reads its
        /// local table into a DataTable, inserts each row on the server under iSQLTrans and deletes
        /// the local table under iTrans. Both transactions are committed only after all sections
        /// and the last-export stamp have run.
        /// </summary>
        private void ExportaSQL()
        {
            if (!checkObras.Checked && !checkTransferencias.Checked && !checkInventario.Checked)
            {
                MessageBox.Show(string.Format("Não pode exportar porque não seleccionou nenhum item!"), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                return;
            }
            // As in ExportaECN, No is the default answer, and every database step below runs only
            // after Yes.
            DialogResult result = MessageBox.Show("Confirma o Envio dos Movimentos?", "Enviar", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            Refresh();

            SqlConnection conn;
            SqlCeConnection connCE;
            string sqlconnect;

            sqlconnect = MainMod.ConnStrDBSQL();
            DateTime datamov = DateTime.Now;
            conn = new SqlConnection(sqlconnect);
            connCE = new SqlCeConnection(MainMod.ConnStrDB());
            if (result == DialogResult.Yes)
            {
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    // A failed open is reported with the provider's message and both connection
                    // objects are released; the local connection has not been opened at that
                    // point.
                    conn.Open();
                }
                catch (Exception ex)
                {
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show(ex.Message, "ERRO", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    connCE.Dispose();
                    conn.Dispose();
                    return;
                }
                connCE.Open();
                // Both transactions stay open across all three sections, so the local deletes
                // either all apply or none of them do.
                SqlCeTransaction iTrans = connCE.BeginTransaction();
                SqlTransaction iSQLTrans = conn.BeginTransaction();

                try
                {
                    Int32 cont = 0;
                    #region ---------- envia movimentos obras
                    // Works section. Rows whose Total is zero are not sent, but the delete after
                    // the loop clears the whole movimentos table, so those rows are removed from
                    // the device too.
                    if (checkObras.Checked)
                    {
                        SqlCeCommand cmd1 = new SqlCeCommand();

                        StringBuilder sbSql1 = new StringBuilder();
                        sbSql1.Append(" Select * ");
                        sbSql1.Append(" from movimentos");
                        sbSql1.Append(" Where movimentos.Total<>0 ");

                        cmd1.CommandText = sbSql1.ToString();
                        cmd1.Connection = connCE;

                        DataTable dt1 = new DataTable();

                        SqlCeDataAdapter sqlAdapter1 = new SqlCeDataAdapter(cmd1);
                        sqlAdapter1.Fill(dt1);

                        cont = 0;
                        string strObra;
                        string strEmpregado;
                        string strData;
                        string strIni;
                        string strFim;
                        string strObservacoes;
                        string strGUID;
                        double dblTotal;
                        SqlCommand cmd2;
                        StringBuilder sb;

                        foreach (DataRow dr in dt1.Rows)
                        {
                            cont++;
                            labelInfo.Text = string.Format("{0} Registos enviados (OBRAS)", cont);
                            // The label text changes on every row but is repainted only on
                            // multiples of fifteen (at 15, 30, 45 and so on), which keeps redraws
                            // out of most iterations.
                            if (cont % 15 == 0)
                                labelInfo.Refresh();
                            strObra = dr["obra"].ToString().Trim();
                            strEmpregado = dr["empregado"].ToString().Trim();
                            strData = dr["data"].ToString().Trim();
                            strIni = dr["ini"].ToString().Trim();
                            strFim = dr["fim"].ToString().Trim();
                            strObservacoes = dr["observacoes"].ToString().Trim();
                            dblTotal = MainMod.drdouble(dr["total"]);
                            strGUID = dr["guid"].ToString().Trim();

                            // A new command is created for each row and bound to iSQLTrans;
                            // SqlClient refuses to run a command on a connection with a pending
                            // local transaction unless the command carries that transaction.
                            cmd2 = new SqlCommand();
                            cmd2.Connection = conn;
                            cmd2.Transaction = iSQLTrans;
                            sb = new StringBuilder();
                            sb.Append("INSERT INTO PDA_ObrasRecolhas ");
                            sb.Append("(vendedor,obranumero,empregado,data,entrada,saida,observa,quantidade,guid)");
                            sb.Append("VALUES (@vendedor,@obranumero,@empregado,@data,@entrada,@saida,@observa,@quantidade,@guid)");

                            cmd2.CommandText = sb.ToString();
                            cmd2.Parameters.Clear();
                            // The same MainMod.Vendedor value goes with every row in all three
                            // sections.
                            cmd2.Parameters.Add("@vendedor", SqlDbType.VarChar, 2).Value = MainMod.Vendedor;
                            cmd2.Parameters.Add("@obranumero", SqlDbType.VarChar, 10).Value = strObra;
                            cmd2.Parameters.Add("@data", SqlDbType.VarChar, 10).Value = strData;
                            cmd2.Parameters.Add("@empregado", SqlDbType.VarChar, 4).Value = strEmpregado;
                            cmd2.Parameters.Add("@entrada", SqlDbType.VarChar, 5).Value = strIni;
                            cmd2.Parameters.Add("@saida", SqlDbType.VarChar, 5).Value = strFim;
                            cmd2.Parameters.Add("@quantidade", SqlDbType.Money).Value = dblTotal;
                            cmd2.Parameters.Add("@observa", SqlDbType.Text).Value = strObservacoes;
                            cmd2.Parameters.Add("@guid", SqlDbType.NChar, 40).Value = strGUID;

                            // A work-hour row already on the server (its guid is unique there) is
                            // skipped and the loop carries on; any other failed insert aborts the
                            // whole export through the outer catch, as in the inventory and
                            // transfer loops.
                            try
                            {
                                cmd2.ExecuteNonQuery();
                            }
                            catch (SqlException erro)
                            {
                                // 2627 and 2601 are SQL Server's duplicate-key errors for a unique
                                // constraint and for a unique index; any other SqlException is
                                // rethrown to the outer catch.
                                if (erro.Number != 2627 && erro.Number != 2601) throw;
                            }
                        }
                        // The local delete runs only after every row has been inserted or skipped.
                        // It belongs to iTrans, so it is undone if a later section fails.
                        SqlCeCommand cmd3 = new SqlCeCommand();
                        cmd3.Connection = connCE;
                        cmd3.Transaction = iTrans;
                        cmd3.CommandText = "Delete from movimentos";
                        cmd3.ExecuteNonQuery();
                    }
                    #endregion
                    #region ----------- envia inventários
                    // Inventory section: every produtosinventario row is sent without a filter,
                    // and the table is emptied afterwards.
                    if (checkInventario.Checked)
                    {
                        SqlCeCommand cmd1 = new SqlCeCommand();

                        StringBuilder sbSql1 = new StringBuilder();
                        sbSql1.Append(" Select * ");
                        sbSql1.Append(" from produtosinventario ");

                        cmd1.CommandText = sbSql1.ToString();
                        cmd1.Connection = connCE;

                        DataTable dt1 = new DataTable();

                        SqlCeDataAdapter sqlAdapter1 = new SqlCeDataAdapter(cmd1);
                        sqlAdapter1.Fill(dt1);

                        cont = 0;
                        string strProduto;
                        string strArmazem;
                        string strLocalizacao;
                        string strLote;
                        string strEstacao;
                        string strSexo;
                        string strReferencia;
                        string strModelo;
                        string strCor;
                        string strTamanho;
                        string strComprimento;
                        string strFornecedor;
                        double dblQuantidade;

                        foreach (DataRow dr in dt1.Rows)
                        {
                            cont++;
                            labelInfo.Text = string.Format("{0} Registos enviados (INVENTÁRIO)", cont);
                            if (cont % 15 == 0)
                                labelInfo.Refresh();

                            strProduto = dr["produto"].ToString().Trim();
                            strArmazem = dr["armazem"].ToString().Trim();
                            strLocalizacao = dr["localizacao"].ToString().Trim();
                            strLote = dr["lote"].ToString().Trim();
                            strEstacao = dr["estacao"].ToString().Trim();
                            strSexo = dr["sexo"].ToString().Trim();
                            strReferencia = dr["referencia"].ToString().Trim();
                            strModelo = dr["modelo"].ToString().Trim();
                            strCor = dr["cor"].ToString().Trim();
                            strTamanho = dr["tamanho"].ToString().Trim();
                            strComprimento = dr["comprimento"].ToString().Trim();
                            strFornecedor = dr["fornecedor"].ToString().Trim();
                            dblQuantidade = MainMod.drdouble(dr["quantidade"]);

                            SqlCommand cmd2 = new SqlCommand();
                            cmd2.Connection = conn;
                            cmd2.Transaction = iSQLTrans;
                            StringBuilder sb = new StringBuilder();
                            sb.Append("INSERT INTO PDA_ProdutosInventarioRecolha ");
                            sb.Append("(vendedor,quantidade,produto,armazem,localizacao,lote,estacao,sexo,referencia,modelo,cor,tamanho,comprimento,fornecedor)");
                            sb.Append("VALUES (@vendedor,@quantidade,@produto,@armazem,@localizacao,@lote,@estacao,@sexo,@referencia,@modelo,@cor,@tamanho,@comprimento,@fornecedor)");

                            cmd2.CommandText = sb.ToString();
                            cmd2.Parameters.Clear();
                            cmd2.Parameters.Add("@vendedor", SqlDbType.VarChar, 2).Value = MainMod.Vendedor;
                            cmd2.Parameters.Add("@quantidade", SqlDbType.Money).Value = dblQuantidade;
                            cmd2.Parameters.Add("@produto", SqlDbType.NChar, 15).Value = strProduto;
                            cmd2.Parameters.Add("@armazem", SqlDbType.NChar, 3).Value = strArmazem;
                            cmd2.Parameters.Add("@localizacao", SqlDbType.NChar, 5).Value = strLocalizacao;
                            cmd2.Parameters.Add("@lote", SqlDbType.NChar, 10).Value = strLote;
                            cmd2.Parameters.Add("@estacao", SqlDbType.NChar, 1).Value = strEstacao;
                            cmd2.Parameters.Add("@sexo", SqlDbType.NChar, 1).Value = strSexo;
                            cmd2.Parameters.Add("@referencia", SqlDbType.NChar, 10).Value = strReferencia;
                            cmd2.Parameters.Add("@modelo", SqlDbType.NChar, 10).Value = strModelo;
                            cmd2.Parameters.Add("@cor", SqlDbType.NChar, 10).Value = strCor;
                            cmd2.Parameters.Add("@tamanho", SqlDbType.NChar, 5).Value = strTamanho;
                            cmd2.Parameters.Add("@comprimento", SqlDbType.NChar, 5).Value = strComprimento;
                            cmd2.Parameters.Add("@fornecedor", SqlDbType.NChar, 10).Value = strFornecedor;
                            cmd2.ExecuteNonQuery();
                        }
                        // A final repaint shows the last count even when it is not a multiple of
                        // fifteen.
                        labelInfo.Text = string.Format("{0} Registos enviados (INVENTÁRIO)", cont);
                        labelInfo.Refresh();

                        SqlCeCommand cmd3 = new SqlCeCommand();
                        cmd3.Connection = connCE;
                        cmd3.Transaction = iTrans;
                        cmd3.CommandText = "Delete from produtosinventario";
                        cmd3.ExecuteNonQuery();

                    }
                    #endregion

                    #region --------- envia transferências de armazém
                    // Transfers section, following the same pattern as inventory: all rows are
                    // sent, then the local table is emptied under iTrans.
                    if (checkTransferencias.Checked)
                    {
                        SqlCeCommand cmd1 = new SqlCeCommand();
                        StringBuilder sbSql1 = new StringBuilder();
                        sbSql1.Append(" Select * ");
                        sbSql1.Append(" from transferenciasarmazens ");

                        cmd1.CommandText = sbSql1.ToString();
                        cmd1.Connection = connCE;

                        DataTable dt1 = new DataTable();

                        SqlCeDataAdapter sqlAdapter1 = new SqlCeDataAdapter(cmd1);
                        sqlAdapter1.Fill(dt1);

                        cont = 0;
                        string strProduto;
                        string strArmazemOrigem;
                        string strLocalizacaoOrigem;
                        string strArmazemDestino;
                        string strLocalizacaoDestino;
                        string strLote;
                        double dblQuantidade;
                        string strData;

                        foreach (DataRow dr in dt1.Rows)
                        {
                            cont++;
                            labelInfo.Text = string.Format("{0} Registos enviados (TRANSFERÊNCIAS)", cont);
                            if (cont % 15 == 0)
                                labelInfo.Refresh();

                            strProduto = dr["produto"].ToString().Trim();
                            strArmazemOrigem = dr["armazemorigem"].ToString().Trim();
                            strLocalizacaoOrigem = dr["localizacaoorigem"].ToString().Trim();
                            strArmazemDestino = dr["armazemdestino"].ToString().Trim();
                            strLocalizacaoDestino = dr["localizacaodestino"].ToString().Trim();
                            strLote = dr["lote"].ToString().Trim();
                            dblQuantidade = MainMod.drdouble(dr["quantidade"]);
                            strData = dr["data"].ToString().Trim();

                            SqlCommand cmd2 = new SqlCommand();
                            cmd2.Connection = conn;
                            cmd2.Transaction = iSQLTrans;
                            StringBuilder sb = new StringBuilder();
                            sb.Append("INSERT INTO PDA_TransferenciasArmazens ");
                            sb.Append("(vendedor,data,quantidade,produto,armazemorigem,localizacaoorigem,armazemdestino,localizacaodestino,lote)");
                            sb.Append("VALUES (@vendedor,@data,@quantidade,@produto,@armazemorigem,@localizacaoorigem,@armazemdestino,@localizacaodestino,@lote)");
                            cmd2.CommandText = sb.ToString();
                            cmd2.Parameters.Clear();
                            cmd2.Parameters.Add("@vendedor", SqlDbType.VarChar, 2).Value = MainMod.Vendedor;
                            cmd2.Parameters.Add("@quantidade", SqlDbType.Money).Value = dblQuantidade;
                            cmd2.Parameters.Add("@data", SqlDbType.VarChar, 10).Value = strData;
                            cmd2.Parameters.Add("@produto", SqlDbType.VarChar, 15).Value = strProduto;
                            cmd2.Parameters.Add("@armazemorigem", SqlDbType.VarChar, 3).Value = strArmazemOrigem;
                            cmd2.Parameters.Add("@armazemdestino", SqlDbType.VarChar, 3).Value = strArmazemDestino;
                            cmd2.Parameters.Add("@localizacaoorigem", SqlDbType.VarChar, 5).Value = strLocalizacaoOrigem;
                            cmd2.Parameters.Add("@localizacaodestino", SqlDbType.VarChar, 5).Value = strLocalizacaoDestino;
                            cmd2.Parameters.Add("@lote", SqlDbType.VarChar, 10).Value = strLote;
                            cmd2.ExecuteNonQuery();
                            sb = null;
                        }
                        labelInfo.Text = string.Format("{0} Registos enviados (TRANSFERÊNCIAS)", cont);
                        labelInfo.Refresh();

                        SqlCeCommand cmd3 = new SqlCeCommand();
                        cmd3.Connection = connCE;
                        cmd3.Transaction = iTrans;
                        cmd3.CommandText = "Delete from transferenciasarmazens";
                        cmd3.ExecuteNonQuery();
                    }
                    #endregion
                    #region ---------------- grava a última exportação
                    // The last-export time is written through a separate configuration-database
                    // connection that belongs to neither transaction, so a rollback below does not
                    // undo it. Every Configura row receives the same value: the current time as
                    // text in the device's culture format.
                    SqlCeConnection connCEConf = new SqlCeConnection(MainMod.ConnStrDBConfig());

                    SqlCeCommand cmd = new SqlCeCommand();
                    connCEConf.Open();
                    DateTime dataexp;
                    dataexp = DateTime.Now;
                    cmd.Connection = connCEConf;
                    cmd.Parameters.Clear();
                    cmd.CommandText = "update Configura set ultimaexportacao=@ultimaexportacao";
                    cmd.Parameters.Add("@ultimaexportacao", SqlDbType.NChar, 30).Value=dataexp.ToString();
                    cmd.ExecuteNonQuery();
                    connCEConf.Close();
                    connCEConf.Dispose();
                    #endregion

                    // The server commits before the local database does. If works rows stay on the
                    // device after a failure between the two commits, resending them is absorbed
                    // by the duplicate-key skip above.
                    iSQLTrans.Commit();
                    iTrans.Commit();
                    labelInfo.Text = string.Format("Envio Concluído !", cont);

                }
                catch (Exception ex)
                {
                    // Both transactions are rolled back together, so the local tables keep every
                    // row when any insert, delete or the configuration update throws. When only
                    // the local commit fails, the server side is already committed and stays.
                    iTrans.Rollback();
                    // SqlTransaction.Connection becomes null once the transaction has been
                    // committed or the server has already rolled it back; calling Rollback then
                    // would throw and hide the original error.
                    if (iSQLTrans.Connection != null) iSQLTrans.Rollback();
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show(ex.Message, "ERRO", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

                }

                // Reached after both success and failure, so the form closes either way once any
                // error box has been dismissed.
                connCE.Close();
                conn.Close();
                connCE.Dispose();
                conn.Dispose();

                Cursor.Current = Cursors.Default;
                Close();
            }
        }
        /// <summary>
        /// Builds a twelve-digit yyMMddHHmmss stamp from the clock. The four-digit year is cut to
        /// its last two digits, and every other part is left-padded to two digits, so hour 9
        /// becomes "09". The stamp names the uploaded file, so two uploads in the same second would
        /// get the same name.
        /// </summary>
        private string CriaNumeroFicheiroECN()
        {
            string nummov;
            nummov = Zerar(DateTime.Now.Year.ToString(), 4, "0").Substring(2, 2);
            nummov += Zerar(DateTime.Now.Month.ToString(), 2, "0");
            nummov += Zerar(DateTime.Now.Day.ToString(), 2, "0");
            nummov += Zerar(DateTime.Now.Hour.ToString(), 2, "0");
            nummov += Zerar(DateTime.Now.Minute.ToString(), 2, "0");
            nummov += Zerar(DateTime.Now.Second.ToString(), 2, "0");
            return nummov;
        }

        /// <summary>
        /// Builds and uploads the ECN file of works movements and returns true only when the
        /// service replies with a positive number. The file is plain text: a header line holds the
        /// vendor code, the supplier code and the date, each right-padded to ten characters, then
        /// the four digits shown; one fixed-width line follows for each unsent row. With no unsent
        /// rows nothing is uploaded and the result is false, so the caller leaves the flags alone.
        /// Any exception is shown in a message box and also yields false.
        /// </summary>
        private bool ProcessaMovimentosObras(SqlCeConnection conn, string strCodigoECNVendedor, string strFornecedor, string strData)
        {
            bool temobra = false;
            try
            {
                // Accede a BD local

                string nomeficheiro = CriaNumeroFicheiroECN();
                // The file name joins the two ECN codes, the fixed letters and digits shown and
                // the time stamp, and ends in .ecn.
                string ficheiro = "E" + strCodigoECNVendedor + "R" + strFornecedor + "T5017N" + nomeficheiro + ".ecn";

                bool temregistos = false;
                StringBuilder sb;

                sb = new StringBuilder();
                sb.Append(ZerarD(strCodigoECNVendedor, 10, " "));
                sb.Append(ZerarD(strFornecedor, 10, " "));
                sb.Append(ZerarD(strData, 10, " "));
                sb.Append("5017");
                sb.Append("\r\n");

                StringBuilder sql = new StringBuilder();
                sql.Append("Select Movimentos.* from Movimentos ");
                // Only rows flagged 'N' go into the file, and numregisto fixes the order of the
                // lines.
                sql.Append("Where  enviadoecn='N'  ");
                sql.Append("Order By numregisto");

                SqlCeCommand cmd2 = new SqlCeCommand();
                cmd2.Connection = conn;
                cmd2.CommandText = sql.ToString();
                SqlCeDataReader datarow = cmd2.ExecuteReader();

                Int32 cont = 0;

                while (datarow.Read())
                {
                    temregistos = true;
                    // Each record line is 186 characters before its CRLF: vendor 2, works 10,
                    // employee 4, date 10, start 5, end 5, total 10, notes 100 and guid 40. Longer
                    // values are not cut, so an oversized value shifts every field after it.
                    sb.Append(ZerarD(MainMod.Vendedor, 2, " "));
                    sb.Append(ZerarD(datarow["Obra"].ToString().Trim(), 10, " "));
                    sb.Append(ZerarD(datarow["Empregado"].ToString().Trim(), 4, " "));
                    sb.Append(ZerarD(datarow["data"].ToString(), 10, " "));
                    sb.Append(ZerarD(datarow["ini"].ToString(), 5, " "));
                    sb.Append(ZerarD(datarow["fim"].ToString(), 5, " "));
                    // The total is the only left-padded field, and its decimal comma is turned
                    // into a dot first: 7.5 becomes seven spaces followed by "7.5".
                    sb.Append(Zerar(MudaPonto(drdouble(datarow["total"])), 10, " "));
                    sb.Append(ZerarD(datarow["observacoes"].ToString(), 100, " "));
                    sb.Append(ZerarD(datarow["guid"].ToString(), 40, " "));
                    sb.Append("\r\n");
                    cont++;
                    labelInfo.Text = string.Format("{0} Registos enviados (OBRAS)", cont);
                    labelInfo.Refresh();
                }
                datarow.Close();
                datarow.Dispose();
                Int32 retorno = 0;
                if (temregistos)
                {
                    byte[] buff = Encoding.Default.GetBytes(sb.ToString());
                    AllaVo.pt.jalridor.ws.ECNService ecn = new AllaVo.pt.jalridor.ws.ECNService();

                    // The service receives the file name, the bytes and the vendor and supplier
                    // codes again, and its integer reply is the only success signal used here.
                    retorno = ecn.MovimentoObras(131113, ficheiro, buff, MainMod.CodigoECNVendedor, MainMod.Config_Fornecedor_CodigoECN, MainMod.Vendedor);
                    ecn.Dispose();
                    buff = null;
                }
                if (retorno <= 0)
                {
                    temobra = false;
                }
                else
                {
                    temobra = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Erro ao enviar os movimentos\n{0}", ex.Message), "ERRO", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                temobra = false;
            }
            return temobra;
        }
        /// <summary>
        /// Formats the number with the current culture and then forces a dot as the decimal
        /// separator, so 12.25 printed as "12,25" in a comma culture comes back as "12.25".
        /// Convert.ToString adds no digit grouping for a double, so only the decimal separator is
        /// affected.
        /// </summary>
        private string MudaPonto(double Valor)
        {
            string retorno = System.Convert.ToString(Valor);
            return retorno.Replace(",", ".");
        }
        /// <summary>
        /// Parses any value through its text form with the current culture. DBNull gives "", which
        /// fails to parse, and a null reference throws inside the try, so both return 0, as does
        /// any non-numeric text.
        /// </summary>
        private double drdouble(object value)
        {
            double retorno = 0;
            try
            {
                retorno = double.Parse(value.ToString());
            }
            catch (Exception)
            {
                retorno = 0;
            }
            return retorno;
        }
        /// <summary>
        /// Left-pads strValue with chr up to intComp characters: Zerar("5", 2, "0") gives "05". A
        /// value already at or past the width is returned whole, without truncation.
        /// </summary>
        private string Zerar(string strValue, int intComp, string chr)
        {
            string retorno = "";
            if (strValue.Length >= intComp)
                return strValue;
            Int32 Lenzeros = intComp - strValue.Length;
            for (int i = 1; i <= Lenzeros; i++)
                retorno += chr;
            return retorno + strValue.Trim();
        }
        /// <summary>
        /// Right-padding counterpart of Zerar: ZerarD("AB", 5, " ") gives "AB" followed by three
        /// spaces. The same no-truncation rule applies.
        /// </summary>
        private string ZerarD(string strValue, int intComp, string chr)
        {
            string retorno = "";
            if (strValue.Length >= intComp)
                return strValue;
            Int32 Lenzeros = intComp - strValue.Length;
            for (int i = 1; i <= Lenzeros; i++)
                retorno += chr;
            return strValue.Trim() + retorno;
        }
        /// <summary>
        /// The reachability checks run once, when the form is first shown or activated. The vez flag
        /// stops them from repeating each time the form regains focus.
        /// </summary>
        private void formExportaDados_Activated(object sender, System.EventArgs e)
        {
            if (vez == 0)
            {
                Cursor.Current = Cursors.WaitCursor;
                vez = 1;
                // Paints the form before the blocking probes so the screen is not left blank while
                // they run.
                Refresh();

                CheckSQL();
                CheckECN();
                Refresh();
                // radioSQL is checked first and radioECN second. Because they share a panel, the
                // second check clears the first, so ECN is preselected whenever both targets
                // answered. Each check fires its CheckedChanged handler, which sets up the
                // checkboxes.
                if (radioSQL.Enabled)
                    radioSQL.Checked = true;
                if (radioECN.Enabled)
                    radioECN.Checked = true;
                // Covers the case where neither target answered, so no CheckedChanged handler ran
                // to recount.
                contaRegs();
                Cursor.Current = Cursors.Default;
            }
        }
        private void radioECN_Click(object sender, EventArgs e)
        {

        }

        private void radioSQL_Click(object sender, EventArgs e)
        {

        }

        private void menuVerEnviadas_Click(object sender, EventArgs e)
        {

        }

        private void menuOpcoes_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Selecting ECN limits the checkboxes to works, the only section that path uploads, and
        /// recounts so the works total shows only unsent rows. Switching between the two radio
        /// buttons raises this handler and radioSQL_CheckedChanged once each, so contaRegs runs
        /// twice per switch.
        /// </summary>
        private void radioECN_CheckedChanged(object sender, EventArgs e)
        {
            if (radioECN.Checked)
            {
                checkInventario.Checked = false;
                checkTransferencias.Checked = false;
                checkInventario.Enabled = false;
                checkTransferencias.Enabled = false;
                checkObras.Enabled = true;
            }
            else
            {
                checkInventario.Enabled = true;
                checkTransferencias.Enabled = true;
                checkObras.Enabled = true;
            }
            contaRegs();
        }

        /// <summary>
        /// Mirror of radioECN_CheckedChanged: the SQL target allows all three sections. When
        /// radioSQL is unchecked, the checkboxes fall back to the works-only state.
        /// </summary>
        private void radioSQL_CheckedChanged(object sender, EventArgs e)
        {
            if (radioSQL.Checked)
            {
                checkInventario.Enabled = true;
                checkTransferencias.Enabled = true;
                checkObras.Enabled = true;
            }
            else
            {
                checkInventario.Checked = false;
                checkTransferencias.Checked = false;
                checkInventario.Enabled = false;
                checkTransferencias.Enabled = false;
                checkObras.Enabled = true;
            }
            contaRegs();
        }
    }
}
