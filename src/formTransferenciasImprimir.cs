/*
 * Shows a checklist of warehouse transfer routes (origin/destination pairs) read from a local SQL
 * CE table, and prints one slip per ticked route to a serial printer. The constructor stores the
 * connection and wraps the grid in a Browse helper. Load defines the columns, restores saved
 * widths and fills the grid. The print menu walks the grid rows, queries the transfer lines for
 * each ticked pair and streams them to the port. Cancel saves the column widths under the same key
 * that Load reads, then closes the form.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlServerCe;
using System.IO.Ports;
using System.Data.SqlClient;
using System.Text;
using System.Drawing;

namespace AllaVo
{
    public class formTransferenciasImprimir : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuOpcoes;
        private System.Windows.Forms.MenuItem menuImprimir;
        private System.Windows.Forms.MenuItem menuCancelar;
        private System.Windows.Forms.MenuItem menuInverte;
        private C1.Win.C1FlexGrid.C1FlexGrid gridImprimir;

        /// <summary>
        /// Helper over gridImprimir; columns are defined, read and toggled by name through it, so
        /// "c", "armazemorigem" and "armazemdestino" must match the query aliases.
        /// </summary>
        Browse m_gridImprimir;
        /// <summary>
        /// Connection passed in by the caller; used both to list routes and to fetch each route's
        /// lines while printing.
        /// </summary>
        private SqlCeConnection m_conn;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formTransferenciasImprimir));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuOpcoes = new System.Windows.Forms.MenuItem();
            this.menuImprimir = new System.Windows.Forms.MenuItem();
            this.menuInverte = new System.Windows.Forms.MenuItem();
            this.menuCancelar = new System.Windows.Forms.MenuItem();
            this.gridImprimir = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuOpcoes);
            this.mainMenu1.MenuItems.Add(this.menuCancelar);
            // 
            // menuOpcoes
            // 
            this.menuOpcoes.MenuItems.Add(this.menuImprimir);
            this.menuOpcoes.MenuItems.Add(this.menuInverte);
            this.menuOpcoes.Text = "Opções";
            // 
            // menuImprimir
            // 
            this.menuImprimir.Text = "Imprimir";
            this.menuImprimir.Click += new System.EventHandler(this.menuImprimir_Click);
            // 
            // menuInverte
            // 
            this.menuInverte.Text = "Inverte Seleccção";
            this.menuInverte.Click += new System.EventHandler(this.menuInverte_Click);
            // 
            // menuCancelar
            // 
            this.menuCancelar.Text = "Cancelar";
            this.menuCancelar.Click += new System.EventHandler(this.menuCancelar_Click);
            // 
            // gridImprimir
            // 
            this.gridImprimir.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gridImprimir.Cols.Count = 1;
            this.gridImprimir.ForeColor = System.Drawing.SystemColors.WindowText;
            this.gridImprimir.Location = new System.Drawing.Point(0, 0);
            this.gridImprimir.Name = "gridImprimir";
            this.gridImprimir.Rows.Count = 1;
            this.gridImprimir.Size = new System.Drawing.Size(240, 268);
            this.gridImprimir.StyleInfo = resources.GetString("gridImprimir.StyleInfo");
            this.gridImprimir.SupportInfo = "uwBzAa4BPAFMADgBDwE4AbMA7QAqAZoA+ABfAbEAKQGvAJYAPQDeACUB2ABRAKUALAHAALMACQGUALEA";
            this.gridImprimir.TabIndex = 0;
            // 
            // formTransferenciasImprimir
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.gridImprimir);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "formTransferenciasImprimir";
            this.Text = "Transferências Imprimir";
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Load += new System.EventHandler(this.formTransferenciasImprimir_Load);
            this.ResumeLayout(false);
        }

        public formTransferenciasImprimir(SqlCeConnection conn)
        {
            InitializeComponent();
            m_conn = conn;
            // The Browse wrapper needs the grid, so it is built only after InitializeComponent has
            // created gridImprimir.
            m_gridImprimir = new Browse(this.gridImprimir);
        }

        private void formTransferenciasImprimir_Load(object sender, EventArgs e)
        {
            m_gridImprimir.CriaColuna("", "c", "C", 40, typeof(System.Int32), "", false, true, true, "", false);
            m_gridImprimir.CriaColuna("Arm. Origem", "armazemorigem", "L", 100, typeof(System.String), "", false, true, false, "", false);
            m_gridImprimir.CriaColuna("Arm. Destino", "armazemdestino", "L", 100, typeof(System.String), "", false, true, false, "", false);
            // Widths are restored after the columns exist, under the key that menuCancelar_Click
            // saves to.
            m_gridImprimir.ReadColsWidths(MainMod.ConnStrDBConfig(), "gridtransferenciasimprimir");

            CarregaGridImprimir();
            Cursor.Current = Cursors.Default;
        }

        private void CarregaGridImprimir()
        {
            Cursor.Current = Cursors.WaitCursor;
            SqlCeCommand cmd = new SqlCeCommand();
            StringBuilder sel = new StringBuilder();
            // The constant 0 fills the tick column, so every route starts unticked. DISTINCT with
            // GROUP BY gives one row per origin/destination pair however many products it holds.
            sel.Append("select distinct 0 as c,armazemorigem,armazemdestino ");
            sel.Append(" from TransferenciasArmazens ");
            sel.Append(" group by armazemorigem,armazemdestino ");

            cmd.CommandText = sel.ToString();
            cmd.Connection = m_conn;
            SqlCeDataAdapter da = new SqlCeDataAdapter(cmd);
            DataTable dt = new DataTable();
            da.Fill(dt);
            m_gridImprimir.Carrega(dt);
            dt.Dispose();
            da.Dispose();
            if (gridImprimir.Rows.Count > 0)
            {
                // Row 0 is the header (the print loop also starts at 1), so index 1 is the first
                // data row.
                m_gridImprimir.SeleccionaItem(1);
            }
            Cursor.Current = Cursors.Default;
        }

        private void menuCancelar_Click(object sender, EventArgs e)
        {
            // Widths are saved before the wrapper is disposed, since disposing comes after this
            // call.
            m_gridImprimir.SaveColsWidths(MainMod.ConnStrDBConfig(), "gridtransferenciasimprimir");
            m_gridImprimir.Dispose();
            Close();
        }

        private void menuInverte_Click(object sender, EventArgs e)
        {
            // Flips the tick on every row, so ticked routes become unticked and the reverse.
            m_gridImprimir.CheckTodosInverte("c");
        }

        private void ImprimeTransferencias_MZ320()
        {
            SerialPort coms232_port = new SerialPort();
            try
            {
                // i is the line index inside the current print batch; NumMaxChars is the slip
                // width in characters, used for centring and the '=' rules.
                int i = 0, NumMaxChars = 47;

                coms232_port.PortName = MainMod.printer_comport;
                coms232_port.Parity = Parity.None;
                coms232_port.StopBits = StopBits.One;
                coms232_port.DataBits = 8;
                coms232_port.BaudRate = MainMod.drint(MainMod.printer_comspeed);
                // A 5000 ms write timeout makes a stalled printer raise an exception, which the
                // catch reports, instead of blocking the form.
                coms232_port.WriteTimeout = 5000;
                coms232_port.Open();

                RS232Printer posPrint = new RS232Printer();
                posPrint.Init(NumMaxChars);


                // Starts at 1 to skip the header row; only rows whose tick column converts to 1
                // produce a slip.
                for (int l = 1; l <= gridImprimir.Rows.Count - 1; l++)
                {
                    int c = MainMod.drint(m_gridImprimir.GetValorColuna("c",l));
                    string armazemorigem = m_gridImprimir.GetValorColuna("armazemorigem",l).ToString();
                    string armazemdestino = m_gridImprimir.GetValorColuna("armazemdestino", l).ToString();
                    if (c == 1)
                    {
                        i = 0;
                        // Raw printer commands go straight to the port between batches, so each
                        // one takes effect for the lines sent after it.
                        coms232_port.Write("! U1 SETLP 7 1 48\r");
                        posPrint.L(i, 0, MainMod.NomeEmpresa.ToUpper());
                        // The company name goes out as its own batch so that the command written
                        // next applies only to the lines that follow.
                        posPrint.SendToPrinter(coms232_port);
                        coms232_port.Write("! U1 SETLP 7 0 24 ");
                        coms232_port.Write("! U1 SETLF 2 ");
                        i++;
                        coms232_port.Write("! U1 SETBOLD 2\r");
                        posPrint.C(i, 0, NumMaxChars, String.Format("<< Transferência de Armazem >> (Vend:{0})",MainMod.Vendedor));
                        i++;
                        posPrint.C(i, 0, NumMaxChars, String.Format("Armazém Origem :{0}  Armazem Destino:{1}", armazemorigem, armazemdestino));
                        i++;
                        posPrint.L(i, 0, new string('=', NumMaxChars));
                        i++;
                        posPrint.L(i, 0, "Produto");
                        // Right-aligned at 25 to line up with the quantities printed by the line
                        // loop; "Lote" is right-aligned to the full width.
                        posPrint.R(i, 25, "Qty");
                        posPrint.R(i, NumMaxChars, "Lote");
                        i++;
                        posPrint.L(i, 0, new string('=', NumMaxChars));

                        posPrint.SendToPrinter(coms232_port);

                        coms232_port.Write("! U1 SETBOLD 0\r\n");

                        // Each SendToPrinter is followed by resetting i, so every batch numbers
                        // its lines from 0.
                        i = 0;
                        
                        SqlCeCommand cmd = new SqlCeCommand();
                        cmd.Connection = m_conn;
                        StringBuilder selTransf = new StringBuilder();
                        selTransf.Append("Select * from TransferenciasArmazens Where armazemorigem=@armazemorigem and armazemdestino=@armazemdestino order by produto");
                        cmd.CommandText = selTransf.ToString();
                        // Parameters are declared as 3-character NChar, the size the warehouse
                        // codes are sent with.
                        cmd.Parameters.Add("@armazemorigem",SqlDbType.NChar,3).Value=armazemorigem;
                        cmd.Parameters.Add("@armazemdestino", SqlDbType.NChar, 3).Value = armazemdestino;

                        SqlCeDataReader RecTransf = cmd.ExecuteReader();
                        while (RecTransf.Read())
                        {
                            string cod = RecTransf["produto"].ToString().Trim();
                            double qtd = MainMod.drdouble(RecTransf["quantidade"]);
                            string lote = RecTransf["lote"].ToString().Trim();
 
                            // Each transfer line uses three columns: product code at 0, quantity
                            // right-aligned ending at 25, lot at 37. With the '=' rule at width 47
                            // this fits one line per record.
                            posPrint.L(i, 0, cod);

                            // The quantity uses the configured decimal format and is trimmed so
                            // its right edge sits exactly at 25.
                            posPrint.R(i, 25, qtd.ToString(MainMod.Config_Format_DecimaisQuantidade).Trim());

                            posPrint.L(i, 37, lote);
                            i++;
                        }
                        RecTransf.Close();
                        cmd.Dispose();

                        posPrint.SendToPrinter(coms232_port);
                        i = 0;
                        coms232_port.Write("! U1 SETBOLD 2\r");
                        posPrint.L(i, 0, new string('=', NumMaxChars));

                        posPrint.SendToPrinter(coms232_port);

                        coms232_port.Write("! U1 SETBOLD 0\r");
                        
                        i++;

                        posPrint.C(i, 0, NumMaxChars, "Responsável");
                        // Stepping by 3 leaves two blank lines as signing space above the
                        // underline.
                        i += 3;
                        posPrint.C(i, 0, NumMaxChars, "_____________");
                        i += 2;
                        posPrint.L(i, 0, "Processado por computador");
                        i++;
                        posPrint.L(i, 0, "* art.7 Dec. Lei 147/2003");
                        i++;
                        posPrint.L(i, 0, "\r ");

                        posPrint.SendToPrinter(coms232_port);
                    }
                }
                // The port is closed here when every slip prints; if an exception occurs, the
                // catch closes it after its message.
                coms232_port.Close();
                // Releases the port after a successful run so the next print can open it again.
                coms232_port.Dispose();

            }
            catch (Exception)
            {
                // Any failure, whether opening the port, a write timeout or the query, ends all
                // remaining slips with this one message.
                MessageBox.Show(String.Format("Ocorreu um erro ao tentar imprimir o documento!"), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                coms232_port.Close();
            }
        }

        private void menuImprimir_Click(object sender, EventArgs e)
        {
            // Prints straight away with no confirmation, and the form stays open so routes can be
            // reprinted or changed.
            ImprimeTransferencias_MZ320();
        }
    }
}
