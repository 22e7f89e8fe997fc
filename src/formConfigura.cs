using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Windows.Forms;

namespace AllaVo
{
    /// <summary>
    /// Settings of one company connection, kept in a Configura row of the config database. Mode "N"
    /// adds a row and makes it the one active row; mode "A" shows the active row and updates it.
    /// After a save the company's database is built or extended by MainMod.ActualizaDB. Cancelar
    /// writes nothing.
    /// </summary>
    public partial class formConfigura : Form
    {
        private string modo;

        public formConfigura(string modo)
        {
            InitializeComponent();

            this.modo = modo;

            if (modo == "A")
            {
                MainMod.LoadConfigura();

                txtSQLServer.Text = MainMod.SQLServer;
                txtSQLLogin.Text = MainMod.SQLLogin;
                txtSQLPassword.Text = MainMod.SQLPassword;
                txtSQLDatabase.Text = MainMod.SQLDatabase;
                txtPathDB.Text = MainMod.PathDB;
                txtVendedor.Text = MainMod.Vendedor;
                txtCodigoECNVendedor.Text = MainMod.CodigoECNVendedor;
                txtImprimeComPort.Text = MainMod.printer_comport;
                txtImprimeComSpeed.Text = MainMod.printer_comspeed;
            }
            else
            {
                txtPathDB.Text = MainMod.getApplicationDir();
                txtImprimeComSpeed.Text = "57600";
            }
        }

        private void menuGravar_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            SqlCeConnection conn = new SqlCeConnection(MainMod.ConnStrDBConfig());
            conn.Open();

            SqlCeCommand cmd = new SqlCeCommand();
            cmd.Connection = conn;

            if (modo == "N")
            {
                cmd.CommandText = "Update Configura set activo='0'";
                cmd.ExecuteNonQuery();

                cmd.CommandText = "Insert into Configura (Activo,SQLServer,SQLLogin,SQLPassword,SQLDatabase,PathDB,Vendedor,CodigoECNVendedor,ImprimeComPort,ImprimeComSpeed) values ('1',@SQLServer,@SQLLogin,@SQLPassword,@SQLDatabase,@PathDB,@Vendedor,@CodigoECNVendedor,@ImprimeComPort,@ImprimeComSpeed)";
            }
            else
            {
                cmd.CommandText = "Update Configura set SQLServer=@SQLServer,SQLLogin=@SQLLogin,SQLPassword=@SQLPassword,SQLDatabase=@SQLDatabase,PathDB=@PathDB,Vendedor=@Vendedor,CodigoECNVendedor=@CodigoECNVendedor,ImprimeComPort=@ImprimeComPort,ImprimeComSpeed=@ImprimeComSpeed where numregisto=@numregisto";
                cmd.Parameters.Add("@numregisto", SqlDbType.BigInt).Value = MainMod.NumRegistoActivo;
            }

            cmd.Parameters.Add("@SQLServer", SqlDbType.NChar, 50).Value = txtSQLServer.Text.Trim();
            cmd.Parameters.Add("@SQLLogin", SqlDbType.NChar, 50).Value = txtSQLLogin.Text.Trim();
            cmd.Parameters.Add("@SQLPassword", SqlDbType.NChar, 100).Value = txtSQLPassword.Text.Trim();
            cmd.Parameters.Add("@SQLDatabase", SqlDbType.NChar, 30).Value = txtSQLDatabase.Text.Trim();
            cmd.Parameters.Add("@PathDB", SqlDbType.NChar, 250).Value = txtPathDB.Text.Trim();
            cmd.Parameters.Add("@Vendedor", SqlDbType.NChar, 2).Value = txtVendedor.Text.Trim();
            cmd.Parameters.Add("@CodigoECNVendedor", SqlDbType.NChar, 4).Value = txtCodigoECNVendedor.Text.Trim();
            cmd.Parameters.Add("@ImprimeComPort", SqlDbType.NChar, 5).Value = txtImprimeComPort.Text.Trim();
            cmd.Parameters.Add("@ImprimeComSpeed", SqlDbType.NChar, 6).Value = txtImprimeComSpeed.Text.Trim();

            cmd.ExecuteNonQuery();

            cmd.Dispose();
            conn.Close();
            conn.Dispose();

            MainMod.LoadConfigura();

            MainMod.ActualizaDB();

            Cursor.Current = Cursors.Default;

            DialogResult = DialogResult.OK;
        }

        private void menuCancelar_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
