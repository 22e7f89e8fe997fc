/*
 * Runs the main menu window: on load it records the executable's creation time, loads the
 * configuration, makes the user create a company if none is configured, and upgrades the data
 * database when the executable is newer than it. Companies are rows of the Configura table in the
 * configuration database; exactly one is marked activo='1'. LoadEmpresas lists them as numbered
 * items under the Options menu, and m_Click switches the active row. The buttons each open a modal
 * form for one task, and most first pass MainMod.CheckAE and then call RefreshInformacao so the
 * header label shows current company, seller, sync dates and free memory.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.Data.SqlServerCe;
using System.Text;
using System.IO;

using System.Runtime.InteropServices;

namespace AllaVo
{
    public partial class formMenu : Form
    {

        /// <summary>
        /// Native Windows CE call that fills a MEMORYSTATUS passed by reference;
        /// Show_Available_Memory_inMB reads it.
        /// </summary>
        [DllImport("CoreDll.dll")]
        public static extern void GlobalMemoryStatus(ref MEMORYSTATUS lpBuffer);


        /// <summary>
        /// Rebuilt by LoadEmpresas in the same order as the numbered menu items, so the item
        /// labelled n matches index n - 1; m_Click relies on this.
        /// </summary>
        List<empresa> lista_empresas = new List<empresa>();

        public formMenu()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passed by reference to native code, so the fields must stay in this order and stay
        /// 32-bit unsigned to match the native layout.
        /// </summary>
        public struct MEMORYSTATUS
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public uint dwTotalPhys;
            public uint dwAvailPhys;
            public uint dwTotalPageFile;
            public uint dwAvailPageFile;
            public uint dwTotalVirtual;
            public uint dwAvailVirtual;
        }


        private void menuItem2_Click(object sender, EventArgs e)
        {
            // Closing the main form ends Application.Run in Main, which exits the program.
            this.Close();
        }


        private void formMenu_Load(object sender, EventArgs e)
        {

            // The executable's creation time serves as its build stamp; the Uri converts the
            // CodeBase URL into a local file path.
            String qualcodeBase = Assembly.GetExecutingAssembly().GetName().CodeBase;

            FileInfo fInfo = new FileInfo(new Uri(qualcodeBase).LocalPath);

            MainMod.EXEDate = fInfo.CreationTime;


            // The configuration database is updated before any configuration is read from it.
            MainMod.ActualizaDBConfig();

            MainMod.LoadConfigura();

            // No configuration exists, so company creation is forced before the menu can be used.
            if (!MainMod.existeconfig)
            {
                formConfigura o1 = new formConfigura("N");

                o1.ShowDialog();

                o1.Dispose();

                MainMod.LoadConfigura();

                // The user closed the configuration form without saving, and the menu cannot work
                // without a company.
                if (!MainMod.existeconfig)
                {
                    // Under Mono the program can't end while this form is still being shown, so
                    // the exit waits for the menu's message loop.
                    BeginInvoke(new MethodInvoker(Application.Exit));
                    return;
                }

            }


            // A positive difference means the executable is newer than the database's stamp, e.g.
            // an executable dated a day after DBDate gives 86400 seconds, so the schema is updated
            // once.
            if ((MainMod.EXEDate - MainMod.DBDate).TotalSeconds > 0)
            {

                MainMod.ActualizaDB();

            }


            LoadEmpresas();

            RefreshInformacao();


            fInfo = null;

        }

        private void RefreshInformacao()
        {
            // Configuration is re-read on every refresh, because the child forms and menu handlers
            // change it in the database.
            GC.Collect();
            MainMod.LoadConfigura();

            MainMod.LoadConfiguraEmpresa();

            StringBuilder strSql = new StringBuilder();

            // Falls back to "server database" when the company has no name, the same label
            // LoadEmpresas uses for menu items.
            strSql.Append(string.Format("{0}\n", (MainMod.NomeEmpresa.Length > 0 ? MainMod.NomeEmpresa : string.Format("{0} {1}", MainMod.SQLServer, MainMod.SQLDatabase))));
            strSql.Append(string.Format("{0} {1}", MainMod.Vendedor, MainMod.VendedorNome));
            strSql.Append("\n");
            // Empty strings mean the operation has never run, and that line is left out.
            if (MainMod.UltimaImportacao.Length > 0)
            {
                DateTime dt = Convert.ToDateTime(MainMod.UltimaImportacao);
                strSql.Append(string.Format("Última Recepção :{0}", dt.ToString("dd-MM-yyyy HH:mm")));
                strSql.Append("\n");
            }
            if (MainMod.UltimaExportacao.Length > 0)
            {
                DateTime dt = Convert.ToDateTime(MainMod.UltimaExportacao);
                strSql.Append(string.Format("Último Envio :{0}", dt.ToString("dd-MM-yyyy HH:mm")));
                strSql.Append("\n");
            }
            // The memory figure is a bare number of megabytes appended as the label's last line.
            strSql.Append(Show_Available_Memory_inMB());
            lblInformacao.Text = strSql.ToString();

            strSql = null;
        }

        private void butImportar_Click(object sender, EventArgs e)
        {


            // When CheckAE returns false the import form is not opened.
            if (!MainMod.CheckAE(false))
            {

                return;
            }

            Cursor.Current = Cursors.WaitCursor;

            formImportaDados o1 = new formImportaDados();

            o1.ShowDialog();

            o1.Dispose();

            RefreshInformacao();

            // Companies are reloaded after an import, since the import can change the company data
            // the menu shows.
            LoadEmpresas();

        }

        private void butExportar_Click(object sender, EventArgs e)
        {

            if (!MainMod.CheckAE(false))
            {

                return;
            }

            Cursor.Current = Cursors.WaitCursor;

            SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDB());

            conn.Open();

            // The count only drives a warning; the export form opens whatever the count is.
            int NumPorInventariar = MainMod.ContaPorInventariar(conn);

            conn.Close();

            conn.Dispose();


            if (NumPorInventariar > 0)
            {

                // The wait cursor is cleared first so it does not stay visible over the message
                // box.
                Cursor.Current = Cursors.Default;

                MessageBox.Show(string.Format("Existem ainda produtos por inventariar."), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
            }


            formExportaDados o1 = new formExportaDados();

            o1.ShowDialog();

            o1.Dispose();

            RefreshInformacao();
        }

        private void butConfigura_Click(object sender, EventArgs e)
        {
            // The same form is opened with "N" for creating a company; here it is opened with "A".
            formConfigura o1 = new formConfigura("A");

            o1.ShowDialog();

            o1.Dispose();

            RefreshInformacao();

        }

        private void LoadEmpresas()
        {

            SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDBConfig());
            conn.Open();

            SqlCeCommand cmd = new SqlCeCommand();
            cmd.Connection = conn;

            StringBuilder strSql = new StringBuilder();
            // Sorting by name fixes the menu numbering; numbers are given again on every call, so
            // they can change when companies are added or renamed.
            strSql.Append("Select NumRegisto,Activo,NomeEmpresa,SQLServer,SQLDatabase from Configura Order by NomeEmpresa");



            cmd.CommandText = strSql.ToString();


            SqlCeDataReader RdSql = cmd.ExecuteReader();

            #region Empresas

            // Removes earlier company items, recognised by a leading digit, such as "1.", while
            // the non-numbered "Manutenção de Empresas" item stays because int.Parse fails on it.
            // Walking backwards keeps removals from shifting the unvisited indices.
            for (int i = menuOpcoes.MenuItems.Count - 1; i >= 0; i--)
            {

                MenuItem mnuI = menuOpcoes.MenuItems[i];

                string str = mnuI.Text.Substring(0, 1);

                try
                {
                    int x = int.Parse(str);
                    menuOpcoes.MenuItems.Remove(mnuI);
                }
                catch
                {
                }
            }


            int n = 1;

            lista_empresas.Clear();

            while (RdSql.Read())
            {

                empresa o1 = new empresa();

                o1.activo = RdSql["activo"].ToString();
                o1.numregisto = Convert.ToInt32(RdSql["numregisto"]);

                lista_empresas.Add(o1);

                MenuItem mnuI = new MenuItem();

                string nomeempresa = RdSql["NomeEmpresa"].ToString().Trim();
                string sqlserver = RdSql["SQLServer"].ToString().Trim();
                string sqldatabase = RdSql["SQLDatabase"].ToString().Trim();

                // An unnamed company is shown as its server and database, e.g. "SRV1 GESTAO".
                if (nomeempresa.Length == 0)
                {
                    nomeempresa = string.Format("{0} {1}", sqlserver, sqldatabase);
                }

                mnuI.Text = string.Format("{0}.{1}", n, nomeempresa);


                // For the active company the label comes from the loaded configuration and that
                // name is written back to the row, so an unnamed active company gets "server
                // database" stored as its name.
                if (o1.activo == "1")
                {
                    mnuI.Checked = true;
                    mnuI.Text = string.Format("{0}.{1}", n, (MainMod.NomeEmpresa.Length > 0 ? MainMod.NomeEmpresa : string.Format("{0} {1}", MainMod.SQLServer, MainMod.SQLDatabase)));
                    SqlCeCommand cmd2 = new SqlCeCommand();
                    cmd2.Connection = conn;
                    cmd2.CommandText = "Update configura set NomeEmpresa=@nomeempresa where activo='1'";
                    cmd2.Parameters.Add("@nomeempresa", System.Data.SqlDbType.NChar, 50).Value = (MainMod.NomeEmpresa.Length > 0 ? MainMod.NomeEmpresa : string.Format("{0} {1}", MainMod.SQLServer, MainMod.SQLDatabase));

                    cmd2.ExecuteNonQuery();

                    cmd2.Dispose();
                }

                // Every company item shares one handler, which finds the company from the number
                // in the item's text.
                mnuI.Click += new System.EventHandler(this.m_Click);

                menuOpcoes.MenuItems.Add(mnuI);

                n += 1;

            }
            RdSql.Close();
            RdSql.Dispose();
            cmd.Dispose();
            conn.Close();
            conn.Dispose();

            #endregion

            strSql = null;
        }

        private void m_Click(object sender, EventArgs e)
        {

            MenuItem mnuI = (MenuItem)sender;

            // A checked item is already the active company, so nothing is switched.
            if (mnuI.Checked)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;

            // Takes the digits before the first dot: "3.Armazém Norte" gives 3, which selects
            // lista_empresas[2].
            int n = Convert.ToInt32(mnuI.Text.Substring(0, mnuI.Text.IndexOf('.')));

            int regempresa = lista_empresas[n - 1].numregisto;

            SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDBConfig());
            conn.Open();

            SqlCeCommand cmd = new SqlCeCommand();
            cmd.Connection = conn;

            // Clearing every row first and then setting one keeps exactly one active company;
            // reversing the two statements would leave none active.
            cmd.CommandText = "Update Configura set activo='0'";
            cmd.ExecuteNonQuery();

            cmd.CommandText = string.Format("Update Configura set activo='1' where numregisto={0}", regempresa);
            cmd.ExecuteNonQuery();

            cmd.Dispose();

            conn.Close();

            conn.Dispose();


            // Loading the configuration before ActualizaDB lets the database update target the
            // newly chosen company's data file.
            MainMod.LoadConfigura();

            MainMod.ActualizaDB();

            MainMod.LoadConfiguraEmpresa();

            RefreshInformacao();

            Cursor.Current = Cursors.Default;

        }

        private void menuCriarEmpresa_Click(object sender, EventArgs e)
        {
            formConfigura o1 = new formConfigura("N");

            o1.ShowDialog();

            o1.Dispose();

            RefreshInformacao();
        }


        private void menuOpcoes_Popup(object sender, EventArgs e)
        {
            // Rebuilding on every popup keeps the check mark and names current after switches,
            // creations and deletions made since the last time it opened.
            LoadEmpresas();
        }

        private void menuEliminarEmpresa_Click(object sender, EventArgs e)
        {
            // MainMod still holds the active company, so its name is shown and is later used for
            // the data file path.
            DialogResult result1 = MessageBox.Show(string.Format("Confirma a Eliminação?\n{0}", MainMod.NomeEmpresa), "Eliminar Empresa", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            this.Refresh();
            if (result1 == DialogResult.Yes)
            {

                SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDBConfig());
                conn.Open();

                SqlCeCommand cmd = new SqlCeCommand();
                cmd.Connection = conn;

                // Only the active company's row is removed; its data file stays unless the next
                // prompts are confirmed.
                cmd.CommandText = "delete from  Configura where activo='1'";

                cmd.ExecuteNonQuery();

                cmd.Dispose();

                conn.Close();

                conn.Dispose();

                DialogResult result2 = MessageBox.Show(string.Format("Quer eliminar o ficheiro de dados?\n{0}", MainMod.NomeEmpresa), "Eliminar Empresa", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (result2 == DialogResult.Yes)
                {
                    MessageBox.Show(string.Format("Ao eliminar o ficheiro de dados, perde toda a informação existente no mesmo!\n{0}", MainMod.NomeEmpresa), "Eliminar Empresa", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                    DialogResult result3 = MessageBox.Show(string.Format("Confirma a eliminação do ficheiro de dados?\n{0}", MainMod.NomeEmpresa), "Eliminar Empresa", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                    if (result3 == DialogResult.Yes)
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        // The file name is built from the deleted company's server and database,
                        // e.g. PathDB "\Dados", server "SRV1", database "GESTAO" gives
                        // \Dados\WRM_SRV1_GESTAO.sdf.
                        File.Delete(string.Format("{0}\\WRM_{1}_{2}.sdf",MainMod.PathDB,MainMod.SQLServer,MainMod.SQLDatabase));
                        Cursor.Current = Cursors.Default;
                    }
                }


                Cursor.Current = Cursors.WaitCursor;

                conn = new SqlCeConnection(MainMod.ConnStrDBConfig());
                conn.Open();

                cmd = new SqlCeCommand();
                cmd.Connection = conn;

                cmd.CommandText = "Select * from configura ";



                SqlCeDataReader RdSql = cmd.ExecuteReader();
                bool naoexisteempresa = false;
                // Reading one row is enough to know whether any company remains.
                if (RdSql.Read())
                {
                    MainMod.LoadConfigura();

                    MainMod.LoadConfiguraEmpresa();

                    LoadEmpresas();

                    RefreshInformacao();
                }
                else
                {
                    naoexisteempresa = true;
                }
                RdSql.Close();
                RdSql.Dispose();
                cmd.Dispose();
                conn.Close();
                conn.Dispose();

                Cursor.Current = Cursors.Default;

                if (naoexisteempresa)
                {
                    // With no companies left, the load logic runs again, which forces creating a
                    // company or exits the program.
                    formMenu_Load(new object(), new System.EventArgs());
                }
            }
        }

        private void butObras_Click(object sender, EventArgs e)
        {

            if (!MainMod.CheckAE(false))
            {

                return;
            }


            Cursor.Current = Cursors.WaitCursor;

            SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDB());

            conn.Open();

            SqlCeCommand cmd = new SqlCeCommand();
            cmd.Connection = conn;

            // The form is opened only when at least one obra exists.
            cmd.CommandText = "Select count(*) from obras ";

            int nobras = 0;

            object scalar = cmd.ExecuteScalar();
            // An empty scalar result keeps the count at 0, which blocks opening the form.
            if (scalar.ToString().Length > 0)
            {
                nobras = Convert.ToInt32(scalar);
            }


            cmd.Dispose();

            conn.Close();

            conn.Dispose();

            if (nobras == 0)
            {

                Cursor.Current = Cursors.Default;

                MessageBox.Show(string.Format("Não tem obras!"), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                return;
            }


            formObras o1 = new formObras();

            o1.ShowDialog();

            o1.Dispose();

            RefreshInformacao();


        }

        private void butRecolhaInventario_Click(object sender, EventArgs e)
        {



            if (!MainMod.CheckAE(false))
            {

                return;
            }


            SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDB());

            conn.Open();

            SqlCeCommand cmd = new SqlCeCommand();
            cmd.Connection = conn;

            // The inventory form is opened only when at least one product is queued for inventory.
            cmd.CommandText = "Select count(*) from produtosinventario ";

            int nprod = 0;

            object scalar = cmd.ExecuteScalar();
            if (scalar.ToString().Length > 0)
            {
                nprod = Convert.ToInt32(scalar);
            }


            cmd.Dispose();

            conn.Close();

            conn.Dispose();

            if (nprod == 0)
            {

                Cursor.Current = Cursors.Default;

                MessageBox.Show(string.Format("Não tem produtos!"), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                return;
            }


            // Unlike the other task buttons, the header label is not refreshed after this form
            // closes.
            formInventario o1 = new formInventario();

            o1.ShowDialog();

            o1.Dispose();

        }


        private void butTransArmazens_Click(object sender, EventArgs e)
        {

            if (!MainMod.CheckAE(false))
            {

                return;
            }

            // This task opens its form without first checking that data exists.
            Cursor.Current = Cursors.WaitCursor;

            formTransferencias o1 = new formTransferencias();

            o1.ShowDialog();

            o1.Dispose();


            RefreshInformacao();


        }

        public string Show_Available_Memory_inMB()
        {
            MEMORYSTATUS ms = new MEMORYSTATUS();
            GlobalMemoryStatus(ref ms);
            // Integer division drops the fraction: 52,953,088 bytes gives 50 rather than 50.5.
            return (ms.dwAvailPhys / 1024 / 1024).ToString();
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {


        }





    }
}
