/*
 * Imports data from a server into the device's local SQL Server CE database, either straight from
 * SQL Server (ImportaSQL) or from a fixed-width text file that the ECN web service prepares
 * (ImportaECN). The first time the form is activated, CheckSQL and CheckECN probe both sources and
 * enable the matching radio buttons and the Importar menu. The radio handlers then enable or clear
 * the checkboxes that pick which table groups to import. menuIImportar_Click checks that selection
 * and any pending local data before calling one route. Both routes empty local tables before
 * refilling them, show row counts in listStatus and write the import time to the Configura table
 * of the separate config database.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.IO;
using System.Net;

namespace AllaVo
{
    public partial class formImportaDados : Form
    {
        /// <summary>
        /// Stays zero until the first Activated or Shown event has run the source checks, then
        /// becomes 1. The designer wires both events to the same handler, so without this flag
        /// every reactivation, such as closing a message box, would probe the servers again.
        /// </summary>
        private int vez;
        /// <summary>
        /// Number of inserted rows between forced repaints of listStatus inside the import loops.
        /// With 15, a 40-row table repaints at rows 15 and 30, then once more after its loop ends.
        /// ImportaECN uses it the same way, counting file lines instead of rows.
        /// </summary>
        int registosrefresh = 15;
        /// <summary>
        /// ImportaSQL adds this to the current time to set the deadline for its polling loop. Since
        /// the loop sleeps 2000 ms between counts, 300 seconds allows about 150 polls before it
        /// gives up.
        /// </summary>
        int esperamaxima = 300; // segundos à espera dos dados do servidor

        public formImportaDados()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the red info label with the warning that importing overwrites the data already on
        /// the device. It runs before Activated, so the text is in place before the server checks
        /// start.
        /// </summary>
        private void formImportaDados_Load(object sender, EventArgs e)
        {
            StringBuilder S = new StringBuilder();
            S.Append("Esta opção vai importar os dados do servidor principal para o dispositivo (PDA).");
            S.Append("Todos os dados contidos no dispositivo serão sobrepostos pelos importados.");
            lblInfo.Text = S.ToString();
        }

        /// <summary>
        /// The menu item is labelled "Fechar". Closing here never touches any database.
        /// </summary>
        private void menuCancelar_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Runs the SQL Server route in a fixed order. It clears the vendedor's pda_config rows and
        /// starts a SQL Agent job. It polls until the job has written new pda_config rows, then
        /// copies the Config table and each checked group from the server's PDA_* views or tables
        /// into the local tables. Last it stamps the import time. Any exception after the job
        /// starts goes to the outer catch, which closes both connections and shows the error.
        /// </summary>
        private void ImportaSQL()
        {
            bool sucesso = false;
            DialogResult resposta;
            // Button2 makes "No" the default answer, so pressing Enter by accident does not start
            // an import. The connections below are created whatever the answer, which is why they
            // are disposed after the if block.
            resposta = MessageBox.Show("Confirma a Importação dos Dados?", "IMPORTAR SQL", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            this.Refresh();
            SqlConnection db = new SqlConnection(MainMod.ConnStrDBSQL());
            SqlCeConnection dbPDA = new SqlCeConnection(MainMod.ConnStrDB());
            // Start time for the elapsed-time message shown after a successful import.
            DateTime inicio = DateTime.Now;

            if (resposta == DialogResult.Yes)
            {
                lblStatus0.Text = "Preparando informação!";
                lblStatus0.Refresh();
                try
                {
                    db.Open();
                    dbPDA.Open();
                    Cursor.Current = Cursors.WaitCursor;
                    // A separate connection is used because sp_start_job is a SQL Server Agent
                    // procedure that lives in msdb, not in the application database. It is only
                    // opened inside the try below.
                    SqlConnection dbMSDB = new SqlConnection(MainMod.ConnStrDBSQLMSDB(5));
                    try
                    {
                        // Deleting this vendedor's pda_config rows first is what makes the polling
                        // loop work. The loop below waits until rows for the vendedor appear again
                        // and takes that as the sign that the job has prepared fresh data.
                        SqlCommand sqlDeleteConfig = new SqlCommand();
                        sqlDeleteConfig.Connection = db;
                        sqlDeleteConfig.CommandText = "Delete from pda_config where vendedor=@vendedor";
                        sqlDeleteConfig.Parameters.Add("@vendedor", SqlDbType.NChar, 2).Value = MainMod.Vendedor;
                        sqlDeleteConfig.ExecuteNonQuery();
                        sqlDeleteConfig.Dispose();

                        // The job name must match a job defined on the server. For database "DB"
                        // and vendedor "07" the text is "DB - Export to PDA - (Vendedor 07)".
                        // sp_start_job only starts the job and returns, so the data is not ready
                        // when this call comes back.
                        string nomejob = string.Format("{0} - Export to PDA - (Vendedor {1})", MainMod.SQLDatabase, MainMod.Vendedor);
                        dbMSDB.Open();
                        SqlCommand sqlSP = new SqlCommand();
                        sqlSP.Connection = dbMSDB;
                        sqlSP.CommandText = "EXEC sp_start_job @job_name = @nomejob";
                        sqlSP.Parameters.Add("@nomejob", SqlDbType.NVarChar, 128).Value = nomejob;
                        sqlSP.ExecuteNonQuery();
                        sqlSP.Dispose();
                        dbMSDB.Close();
                        dbMSDB.Dispose();
                    }
                    catch (SqlException erroSQL)
                    {
                        MessageBox.Show(string.Format("Ocorreu um erro!\n{0}", erroSQL.Message), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                        dbMSDB.Dispose();
                        db.Close();
                        dbPDA.Close();
                        db.Dispose();
                        dbPDA.Dispose();
                        return;
                    }

                    SqlCommand sqlCount;
                    int numreg=0;
                    // Polls every 2 seconds until at least one pda_config row exists for the
                    // vendedor. NOLOCK lets the count see rows the job is still writing. When the
                    // deadline passes, the thrown exception reaches the outer catch before any
                    // local delete has run.
                    DateTime limite = DateTime.Now.AddSeconds(esperamaxima);
                    while (true)
                    {
                        sqlCount = new SqlCommand();
                        sqlCount.Connection = db;
                        sqlCount.CommandText = "Select count(*) from pda_config with (nolock) where vendedor=@vendedor";
                        sqlCount.Parameters.Add("@vendedor", SqlDbType.NVarChar).Value = MainMod.Vendedor;
                        // count(*) comes back from ExecuteScalar as a boxed int, so the direct
                        // cast holds.
                        numreg = (int)sqlCount.ExecuteScalar();
                        sqlCount.Dispose();
                        if (numreg != 0) break;
                        if (DateTime.Now > limite) throw new Exception("O servidor não preparou os dados do vendedor!");
                        MainMod.Espera(2000);
                    }

                    Cursor.Current = Cursors.Default;                    
                    sqlCount.Parameters.Clear();
                    // Reuses sqlCount to create a global temporary table whose name joins "##PDA"
                    // with the upper-cased vendedor and database, so each pair gets its own name.
                    // SQL Server drops a global temp table once the creating session ends and no
                    // other session uses it. If a table with that name already exists, the
                    // SqlException goes to the outer catch.
                    sqlCount.CommandText = @" create table ##PDA" + MainMod.Vendedor.ToUpper() + MainMod.SQLDatabase.ToUpper() + @" ( NumRegisto numeric(18,0) identity (1,1) not null,Datasys DateTime null CONSTRAINT [DF_" + MainMod.Vendedor.ToUpper() + "_datasys]  DEFAULT (getdate()) )";
                    sqlCount.ExecuteNonQuery();
                    listStatus.Items.Clear();
                    SqlCommand cmdSQL = new SqlCommand();
                    SqlCeCommand cmdPDA = new SqlCeCommand();
                    // Index of the listStatus line for the table being imported. It starts at -1
                    // and is raised right after each Add, so Items[numstatus] always rewrites the
                    // newest line. With Obras and Inventário checked the lines are 0 Config, 1
                    // Obras, 2 Empregados, 3 Inventário and 4 Tabela de Apoio.
                    int numstatus = -1;
                    long recsInsert = 0;
                    
                    recsInsert = 0;
                    // The Config table is imported on every run, whatever the checkboxes say. The
                    // local deletes and inserts in this method run without a transaction, so an
                    // error partway leaves the tables already processed replaced and the current
                    // one partly filled.
                    lblStatus0.Text = "Eliminando Tabela de Configurações";
                    lblStatus0.Refresh();
                    listStatus.Items.Add(string.Format("{0} Registos Importados (Configurações)", recsInsert));
                    numstatus++;
                    cmdSQL = new SqlCommand();
                    cmdSQL.CommandText = "Select * from PDA_Config where vendedor=@vendedor ";
                    cmdSQL.Parameters.Add("@vendedor", SqlDbType.NVarChar).Value = MainMod.Vendedor;
                    cmdSQL.Connection = db;
                    cmdPDA = new SqlCeCommand();
                    cmdPDA.Connection = dbPDA;
                    // The local table is emptied before the server reader opens, so an empty
                    // server result leaves Config empty.
                    cmdPDA.CommandText = "Delete from Config";
                    cmdPDA.ExecuteNonQuery();
                    lblStatus0.Text = "Importando Tabela de Configurações";
                    lblStatus0.Refresh();
                    // The reader reads on the server connection while the inserts go to the
                    // separate CE connection, so both can stay open at once. The server column
                    // vendedordescricao is stored as the local VendedorNome.
                    SqlDataReader rs = cmdSQL.ExecuteReader();
                    while (rs.Read())
                    {
                        // The same command object is reused for every row, so its parameters are
                        // cleared and its text set again each time. Otherwise Add would throw on
                        // duplicate parameter names.
                        cmdPDA.Parameters.Clear();
                        StringBuilder S = new StringBuilder();
                        S.Append("Insert into Config (NomeEmpresa,Armazem,VendedorNome,DecimaisPreco,DecimaisQuantidade,DecimaisGeral,Fornecedor_Contribuinte,Fornecedor_CodigoECN)");
                        S.Append(" Values (@NomeEmpresa,@Armazem,@VendedorNome,@DecimaisPreco,@DecimaisQuantidade,@DecimaisGeral,@Fornecedor_Contribuinte,@Fornecedor_CodigoECN)");
                        cmdPDA.CommandText = S.ToString();
                        cmdPDA.Parameters.Add("@NomeEmpresa", System.Data.SqlDbType.NChar, 50).Value = rs["NomeEmpresa"];
                        cmdPDA.Parameters.Add("@Armazem", System.Data.SqlDbType.NChar, 3).Value = rs["armazem"];
                        cmdPDA.Parameters.Add("@VendedorNome", System.Data.SqlDbType.NChar, 30).Value = rs["vendedordescricao"];
                        cmdPDA.Parameters.Add("@DecimaisPreco", System.Data.SqlDbType.SmallInt).Value = rs["DecimaisPreco"];
                        cmdPDA.Parameters.Add("@DecimaisQuantidade", System.Data.SqlDbType.SmallInt).Value = rs["DecimaisQuantidade"];
                        cmdPDA.Parameters.Add("@DecimaisGeral", System.Data.SqlDbType.SmallInt).Value = rs["DecimaisGeral"];
                        cmdPDA.Parameters.Add("@Fornecedor_Contribuinte", SqlDbType.NChar,9).Value = rs["fornecedor_contribuinte"];
                        cmdPDA.Parameters.Add("@Fornecedor_CodigoECN", SqlDbType.NChar, 4).Value = rs["fornecedor_codigoecn"];
                        cmdPDA.ExecuteNonQuery();
                        recsInsert++;
                        // The Config loop repaints on every row, unlike the later loops that
                        // repaint only every registosrefresh rows.
                        listStatus.Items[numstatus] = string.Format("{0} Registos Importados (Config)", recsInsert);
                        listStatus.Refresh();
                    }
                    rs.Close();
                    //Actualiza nomeempresa em memoria

                    MainMod.LoadConfiguraEmpresa();
                    // Guarda Nome da Empresa em Cache
                    SqlCeConnection dbConfig = new SqlCeConnection(MainMod.ConnStrDBConfig());
                    // Writes MainMod.NomeEmpresa, read after LoadConfiguraEmpresa has run on the
                    // new Config rows, into the rows of Configura marked Activo='1'. Configura
                    // sits in the separate database from ConnStrDBConfig, not in the data
                    // database.
                    dbConfig.Open();
                    SqlCeCommand sqlLogo = new SqlCeCommand();
                    sqlLogo.Connection = dbConfig;
                    sqlLogo.CommandText = string.Format("Update Configura set NomeEmpresa=@NomeEmpresa Where Activo='1'");
                    sqlLogo.Parameters.Clear();
                    sqlLogo.Parameters.Add("@NomeEmpresa", System.Data.SqlDbType.NChar, 50).Value = MainMod.NomeEmpresa;
                    
                    sqlLogo.ExecuteNonQuery();
                    dbConfig.Close();
                    dbConfig.Dispose();

                    // The Obras group refills two local tables, Obras and then ObrasEmpregados,
                    // each with its own listStatus line.
                    if (checkObras.Checked)
                    {
                        recsInsert = 0;
                        lblStatus0.Text = "Eliminando Tabela de Obras";
                        lblStatus0.Refresh();
                        listStatus.Items.Add(string.Format("{0} Registos Importados (Obras)", recsInsert));
                        numstatus++;
                        cmdSQL = new SqlCommand();
                        // Dates come across as NChar(10) text and are stored unchanged, never
                        // converted to DateTime.
                        cmdSQL.CommandText = "Select * from PDA_Obras where vendedor=@vendedor order by obraNumero";
                        cmdSQL.Parameters.Add("@vendedor", SqlDbType.NVarChar).Value = MainMod.Vendedor;
                        cmdSQL.Connection = db;
                        cmdPDA = new SqlCeCommand();
                        cmdPDA.Connection = dbPDA;
                        cmdPDA.CommandText = "Delete from Obras";
                        cmdPDA.ExecuteNonQuery();
                        lblStatus0.Text = "Importando Tabela de Obras";
                        lblStatus0.Refresh();
                        rs = cmdSQL.ExecuteReader();
                        while (rs.Read())
                        {
                            cmdPDA.Parameters.Clear();
                            StringBuilder S = new StringBuilder();
                            S.Append("Insert into Obras (ObraNumero,ObraDescricao,Cliente,ClienteDescricao,ObraDatainicio,ObraDataPrevista)");
                            S.Append(" Values (@ObraNumero,@ObraDescricao,@Cliente,@ClienteDescricao,@ObraDatainicio,@ObraDataPrevista)");
                            cmdPDA.CommandText = S.ToString();
                            cmdPDA.Parameters.Add("@ObraNumero", System.Data.SqlDbType.NChar, 10).Value = rs["ObraNumero"];
                            cmdPDA.Parameters.Add("@ObraDescricao", System.Data.SqlDbType.NChar, 50).Value = rs["ObraDescricao"];
                            cmdPDA.Parameters.Add("@Cliente", System.Data.SqlDbType.NChar, 10).Value = rs["Cliente"];
                            cmdPDA.Parameters.Add("@ClienteDescricao", System.Data.SqlDbType.NChar, 50).Value = rs["ClienteDescricao"];
                            cmdPDA.Parameters.Add("@ObraDataInicio", System.Data.SqlDbType.NChar, 10).Value = rs["ObraDataInicio"];
                            cmdPDA.Parameters.Add("@ObraDataPrevista", System.Data.SqlDbType.NChar, 10).Value = rs["ObraDataPrevista"];
                            cmdPDA.ExecuteNonQuery();
                            recsInsert++;
                            listStatus.Items[numstatus] = string.Format("{0} Registos Importados (Obras)", recsInsert);
                            // Repaints only when the count is a multiple of registosrefresh, so
                            // with 15 the list redraws at 15, 30, 45 and so on.
                            if ((recsInsert % registosrefresh) == 0) listStatus.Refresh();
                        }
                        rs.Close();
                        // A final repaint after the loop, so the last count shows even when it is
                        // not a multiple of registosrefresh, including 0 for an empty table.
                        listStatus.Refresh();
                        // Empregados
                        recsInsert = 0;
                        // Same pattern as Obras: a new status line, a local delete, then a
                        // row-by-row copy from the server view filtered by vendedor.
                        lblStatus0.Text = "Eliminando Tabela de Empregados";
                        lblStatus0.Refresh();
                        listStatus.Items.Add(string.Format("{0} Registos Importados (Empregados)", recsInsert));
                        numstatus++;
                        cmdSQL = new SqlCommand();
                        cmdSQL.CommandText = "Select * from PDA_ObrasEmpregados where vendedor=@vendedor order by Empregado";
                        cmdSQL.Parameters.Add("@vendedor", SqlDbType.NVarChar).Value = MainMod.Vendedor;
                        cmdSQL.Connection = db;
                        cmdPDA = new SqlCeCommand();
                        cmdPDA.Connection = dbPDA;
                        cmdPDA.CommandText = "Delete from ObrasEmpregados";
                        cmdPDA.ExecuteNonQuery();
                        lblStatus0.Text = "Importando Tabela de Empregados";
                        lblStatus0.Refresh();
                        rs = cmdSQL.ExecuteReader();
                        while (rs.Read())
                        {
                            cmdPDA.Parameters.Clear();
                            StringBuilder S = new StringBuilder();
                            S.Append("Insert into ObrasEmpregados (Empregado,Descricao)");
                            S.Append(" Values (@Empregado,@Descricao)");
                            cmdPDA.CommandText = S.ToString();
                            cmdPDA.Parameters.Add("@Empregado", System.Data.SqlDbType.NChar, 4).Value = rs["Empregado"];
                            cmdPDA.Parameters.Add("@Descricao", System.Data.SqlDbType.NChar, 50).Value = rs["Descricao"];
                            cmdPDA.ExecuteNonQuery();
                            recsInsert++;
                            listStatus.Items[numstatus] = string.Format("{0} Registos Importados (Empregados)", recsInsert);
                            if ((recsInsert % registosrefresh) == 0) listStatus.Refresh();
                        }
                        rs.Close();
                        listStatus.Refresh();
                    }
                    // The Inventário group refills ProdutosInventario and then its lookup table
                    // ProdutosInventarioTabelas.
                    if (checkInventario.Checked)
                    {
                        recsInsert = 0;
                        lblStatus0.Text = "Eliminando Tabela de Inventário";
                        lblStatus0.Refresh();
                        listStatus.Items.Add(string.Format("{0} Registos Importados (Inventário)", recsInsert));
                        numstatus++;
                        cmdSQL = new SqlCommand();
                        cmdSQL.CommandText = "Select * from PDA_ProdutosInventario where vendedor=@vendedor order by Produto";
                        cmdSQL.Parameters.Add("@vendedor", SqlDbType.NVarChar).Value = MainMod.Vendedor;
                        cmdSQL.Connection = db;
                        cmdPDA = new SqlCeCommand();
                        cmdPDA.Connection = dbPDA;
                        cmdPDA.CommandText = "Delete from ProdutosInventario";
                        cmdPDA.ExecuteNonQuery();
                        lblStatus0.Text = "Importando Tabela de Inventario";
                        lblStatus0.Refresh();
                        rs = cmdSQL.ExecuteReader();
                        while (rs.Read())
                        {
                            cmdPDA.Parameters.Clear();
                            StringBuilder S = new StringBuilder();
                            // Every column is copied as fixed-length NChar text, so the local
                            // values keep the server's codes unconverted.
                            S.Append("Insert into ProdutosInventario (grupo,familia,subfamilia,tipoproduto,produto,produtodescricao,armazem,localizacao,lote,estacao,sexo,referencia,modelo,cor,tamanho,comprimento,fornecedor)");
                            S.Append(" Values (@grupo,@familia,@subfamilia,@tipoproduto,@produto,@produtodescricao,@armazem,@localizacao,@lote,@estacao,@sexo,@referencia,@modelo,@cor,@tamanho,@comprimento,@fornecedor)");
                            cmdPDA.CommandText = S.ToString();
                            cmdPDA.Parameters.Add("@grupo", System.Data.SqlDbType.NChar, 3).Value = rs["grupo"];
                            cmdPDA.Parameters.Add("@familia", System.Data.SqlDbType.NChar, 3).Value = rs["familia"];
                            cmdPDA.Parameters.Add("@subfamilia", System.Data.SqlDbType.NChar, 3).Value = rs["subfamilia"];
                            cmdPDA.Parameters.Add("@tipoproduto", System.Data.SqlDbType.NChar, 1).Value = rs["tipoproduto"];
                            cmdPDA.Parameters.Add("@produto", System.Data.SqlDbType.NChar, 15).Value = rs["produto"];
                            cmdPDA.Parameters.Add("@produtodescricao", System.Data.SqlDbType.NChar, 50).Value = rs["produtodescricao"];
                            cmdPDA.Parameters.Add("@armazem", System.Data.SqlDbType.NChar, 3).Value = rs["armazem"];
                            cmdPDA.Parameters.Add("@localizacao", System.Data.SqlDbType.NChar, 5).Value = rs["localizacao"];
                            cmdPDA.Parameters.Add("@lote", System.Data.SqlDbType.NChar, 10).Value = rs["lote"];
                            cmdPDA.Parameters.Add("@estacao", System.Data.SqlDbType.NChar, 1).Value = rs["estacao"];
                            cmdPDA.Parameters.Add("@sexo", System.Data.SqlDbType.NChar, 1).Value = rs["sexo"];
                            cmdPDA.Parameters.Add("@referencia", System.Data.SqlDbType.NChar, 10).Value = rs["referencia"];
                            cmdPDA.Parameters.Add("@modelo", System.Data.SqlDbType.NChar, 10).Value = rs["modelo"];
                            cmdPDA.Parameters.Add("@cor", System.Data.SqlDbType.NChar, 10).Value = rs["cor"];
                            cmdPDA.Parameters.Add("@tamanho", System.Data.SqlDbType.NChar, 5).Value = rs["tamanho"];
                            cmdPDA.Parameters.Add("@comprimento", System.Data.SqlDbType.NChar, 5).Value = rs["comprimento"];
                            cmdPDA.Parameters.Add("@fornecedor", System.Data.SqlDbType.NChar, 10).Value = rs["fornecedor"];
                            cmdPDA.ExecuteNonQuery();
                            recsInsert++;
                            listStatus.Items[numstatus] = string.Format("{0} Registos Importados (Inventário)", recsInsert);
                            if ((recsInsert % registosrefresh) == 0) listStatus.Refresh();
                        }
                        rs.Close();
                        listStatus.Refresh();
                        // Lookup rows are keyed by the Tabela name plus Codigo. The Tabela
                        // parameter is NChar(128), wide enough for any table name.
                        recsInsert = 0;
                        lblStatus0.Text = "Eliminando Tabela de Apoio";
                        lblStatus0.Refresh();
                        listStatus.Items.Add(string.Format("{0} Registos Importados (Tabela de Apoio)", recsInsert));
                        numstatus++;
                        cmdSQL = new SqlCommand();
                        cmdSQL.CommandText = "Select * from PDA_ProdutosInventarioTabelas where vendedor=@vendedor order by Tabela";
                        cmdSQL.Parameters.Add("@vendedor", SqlDbType.NVarChar).Value = MainMod.Vendedor;
                        cmdSQL.Connection = db;
                        cmdPDA = new SqlCeCommand();
                        cmdPDA.Connection = dbPDA;
                        cmdPDA.CommandText = "Delete from ProdutosInventarioTabelas";
                        cmdPDA.ExecuteNonQuery();
                        lblStatus0.Text = "Importando Tabela de Apoio";
                        lblStatus0.Refresh();
                        rs = cmdSQL.ExecuteReader();
                        while (rs.Read())
                        {
                            cmdPDA.Parameters.Clear();
                            StringBuilder S = new StringBuilder();
                            S.Append("Insert into ProdutosInventarioTabelas (Tabela,Codigo,Descricao)");
                            S.Append(" Values (@Tabela,@Codigo,@Descricao)");
                            cmdPDA.CommandText = S.ToString();
                            cmdPDA.Parameters.Add("@Tabela", System.Data.SqlDbType.NChar, 128).Value = rs["tabela"];
                            cmdPDA.Parameters.Add("@Codigo", System.Data.SqlDbType.NChar, 5).Value = rs["codigo"];
                            cmdPDA.Parameters.Add("@Descricao", System.Data.SqlDbType.NChar, 50).Value = rs["Descricao"];
                            cmdPDA.ExecuteNonQuery();
                            recsInsert++;
                            listStatus.Items[numstatus] = string.Format("{0} Registos Importados (Tabela Apoio)", recsInsert);
                            if ((recsInsert % registosrefresh) == 0) listStatus.Refresh();
                        }
                        rs.Close();
                        listStatus.Refresh();
                    }
                    // The Transferências group refills three tables in order:
                    // TransferenciasTabelas, Produtos and ArmazensExistencia.
                    if (checkTransferencias.Checked)
                    {
                        recsInsert = 0;
                        lblStatus0.Text = "Eliminando Tabela de Apoio Transferências";
                        lblStatus0.Refresh();
                        listStatus.Items.Add(string.Format("{0} Registos Importados (Tabela de Apoio Transf)", recsInsert));
                        numstatus++;
                        cmdSQL = new SqlCommand();
                        cmdSQL.CommandText = "Select * from PDA_TransferenciasTabelas where vendedor=@vendedor order by Tabela";
                        cmdSQL.Parameters.Add("@vendedor", SqlDbType.NVarChar).Value = MainMod.Vendedor;
                        cmdSQL.Connection = db;
                        cmdPDA = new SqlCeCommand();
                        cmdPDA.Connection = dbPDA;
                        cmdPDA.CommandText = "Delete from TransferenciasTabelas";
                        cmdPDA.ExecuteNonQuery();
                        lblStatus0.Text = "Importando Tabela de Apoio Transf.";
                        lblStatus0.Refresh();
                        rs = cmdSQL.ExecuteReader();
                        while (rs.Read())
                        {
                            cmdPDA.Parameters.Clear();
                            StringBuilder S = new StringBuilder();
                            S.Append("Insert into TransferenciasTabelas (Tabela,Codigo,Descricao)");
                            S.Append(" Values (@Tabela,@Codigo,@Descricao)");
                            cmdPDA.CommandText = S.ToString();
                            cmdPDA.Parameters.Add("@Tabela", System.Data.SqlDbType.NChar, 128).Value = rs["tabela"];
                            cmdPDA.Parameters.Add("@Codigo", System.Data.SqlDbType.NChar, 5).Value = rs["codigo"];
                            cmdPDA.Parameters.Add("@Descricao", System.Data.SqlDbType.NChar, 50).Value = rs["Descricao"];
                            cmdPDA.ExecuteNonQuery();
                            recsInsert++;
                            listStatus.Items[numstatus] = string.Format("{0} Registos Importados (Tabela Apoio Transf.)", recsInsert);
                            if ((recsInsert % registosrefresh) == 0) listStatus.Refresh();
                        }
                        rs.Close();
                        listStatus.Refresh();
                        recsInsert = 0;
                        lblStatus0.Text = "Eliminando Tabela de Produtos";
                        lblStatus0.Refresh();
                        listStatus.Items.Add(string.Format("{0} Registos Importados (Produtos)", recsInsert));
                        numstatus++;
                        cmdSQL = new SqlCommand();
                        cmdSQL.CommandText = "Select * from PDA_Produtos where vendedor=@vendedor order by Codigo";
                        cmdSQL.Parameters.Add("@vendedor", SqlDbType.NVarChar).Value = MainMod.Vendedor;
                        cmdSQL.Connection = db;
                        cmdPDA = new SqlCeCommand();
                        cmdPDA.Connection = dbPDA;
                        cmdPDA.CommandText = "Delete from Produtos";
                        cmdPDA.ExecuteNonQuery();
                        lblStatus0.Text = "Importando Tabela de Produtos";
                        lblStatus0.Refresh();
                        rs = cmdSQL.ExecuteReader();
                        while (rs.Read())
                        {
                            // ToString on a DBNull gives an empty string, so a null code or
                            // description is stored as empty text, not NULL.
                            string prod_codigo =  rs["codigo"].ToString();
                            string prod_descricao =  rs["descricao"].ToString();
                            
                            cmdPDA.Parameters.Clear();
                            StringBuilder S = new StringBuilder();
                            S.Append("Insert into Produtos (Codigo,Descricao,Situacao,Unidade,IvaIncluido,TaxaIva,");
                            S.Append("PrecoVenda1,PrecoVenda2,PrecoVenda3,PrecoVenda4,Desconto1,Desconto2,Desconto3,");
                            S.Append("Lote,Existencia,QtyConverteEtiquetas,UltPrecoCusto,UltPrecoCompra,PrecoMedioCusto)");
                            S.Append(" Values (");
                            S.Append("@Codigo,@Descricao,@Situacao,@Unidade,@IvaIncluido,@TaxaIva,@PrecoVenda1,");
                            S.Append("@PrecoVenda2,@PrecoVenda3,@PrecoVenda4,@Desconto1,@Desconto2,@Desconto3,");
                            S.Append("@Lote,@Existencia,@QtyConverteEtiquetas,@UltPrecoCusto,@UltPrecoCompra,@PrecoMedioCusto)");


                            // drdouble turns null or unparseable prices into 0, so the VAT
                            // arithmetic below never fails on a missing value.
                            double ComponIVA = drdouble(rs["TaxaIva"]);
                            double ComponP1 = drdouble(rs["PrecoVenda1"]);
                            double ComponP2 = drdouble(rs["PrecoVenda2"]);
                            double ComponP3 = drdouble(rs["PrecoVenda3"]);
                            double ComponP4 = drdouble(rs["PrecoVenda4"]);

                            String IVAInc = rs["IvaIncluido"].ToString();
                            // When IvaIncluido is "1", the four prices are stored without VAT. For
                            // example 123 with TaxaIva 23 becomes 123 / 1.23 = 100. Each price is
                            // then rounded to Config_DecimaisPreco places. The IvaIncluido flag
                            // itself is copied unchanged.
                            if ( IVAInc == "1")
                            {
                                ComponP1 = ComponP1 / (1 + ComponIVA / 100);
                                ComponP2 = ComponP2 / (1 + ComponIVA / 100);
                                ComponP3 = ComponP3 / (1 + ComponIVA / 100);
                                ComponP4 = ComponP4 / (1 + ComponIVA / 100);
                            }

                            cmdPDA.CommandText = S.ToString();
                            cmdPDA.Parameters.Add(
                                "@Codigo"
                                , System.Data.SqlDbType.NChar
                                , 15
                            )
                            .Value = prod_codigo;
                            cmdPDA.Parameters.Add(
                                "@Descricao"
                                , System.Data.SqlDbType.NChar
                                , 50
                            )
                            .Value = prod_descricao;
                            cmdPDA.Parameters.Add(
                                "@Situacao"
                                , System.Data.SqlDbType.NChar
                                , 1
                            )
                            .Value = rs["Situacao"];
                            cmdPDA.Parameters.Add(
                                "@Unidade"
                                , System.Data.SqlDbType.NChar
                                , 3
                            )
                            .Value = rs["Unidade"];
                            cmdPDA.Parameters.Add(
                                "@IvaIncluido"
                                , System.Data.SqlDbType.NChar, 1)
                            .Value = rs["IvaIncluido"];
                            // TaxaIva is passed as the raw reader value, not through drdouble, so
                            // a null rate goes in as NULL even though the price maths above
                            // treated it as 0.
                            cmdPDA.Parameters.Add(
                                "@TaxaIva"
                                , System.Data.SqlDbType.Money
                            )
                            .Value = rs["TaxaIva"];
                            cmdPDA.Parameters.Add(
                                "@PrecoVenda1"
                                , System.Data.SqlDbType.Money
                            )
                            .Value = MainMod.ArredondaVal(ComponP1, MainMod.Config_DecimaisPreco);
                            cmdPDA.Parameters.Add(
                                "@PrecoVenda2"
                                , System.Data.SqlDbType.Money
                            )
                            .Value = MainMod.ArredondaVal(ComponP2, MainMod.Config_DecimaisPreco);
                            cmdPDA.Parameters.Add(
                                "@PrecoVenda3"
                                , System.Data.SqlDbType.Money
                            )
                            .Value = MainMod.ArredondaVal(ComponP3, MainMod.Config_DecimaisPreco);
                            cmdPDA.Parameters.Add(
                                "@PrecoVenda4"
                                , System.Data.SqlDbType.Money
                            )
                            .Value = MainMod.ArredondaVal(ComponP4, MainMod.Config_DecimaisPreco);
                            // The three cost prices go through drdouble, so nulls become 0. The
                            // discounts, Existencia and QtyConverteEtiquetas below pass the raw
                            // reader value, nulls included.
                            cmdPDA.Parameters.Add(
                                "@UltPrecoCusto"
                                , System.Data.SqlDbType.Money
                            )
                            .Value = drdouble(rs["UltPrecoCusto"]);

                            cmdPDA.Parameters.Add(
                                "@UltPrecoCompra"
                                , System.Data.SqlDbType.Money
                            )
                            .Value = drdouble(rs["UltPrecoCompra"]);

                            cmdPDA.Parameters.Add(
                                "@PrecoMedioCusto"
                                , System.Data.SqlDbType.Money
                            )
                            .Value = drdouble(rs["PrecoMedioCusto"]);
                            cmdPDA.Parameters.Add(
                                "@Desconto1"
                                , System.Data.SqlDbType.Money
                            )
                            .Value = rs["Desconto1"];
                            cmdPDA.Parameters.Add(
                                "@Desconto2"
                                , System.Data.SqlDbType.Money
                            )
                            .Value = rs["Desconto2"];
                            cmdPDA.Parameters.Add(
                                "@Desconto3"
                                , System.Data.SqlDbType.Money
                            )
                            .Value = rs["Desconto3"];
                            cmdPDA.Parameters.Add(
                                "@Lote"
                                , System.Data.SqlDbType.NChar
                                , 1
                            )
                            .Value = rs["Lote"];
                            cmdPDA.Parameters.Add(
                                "@Existencia"
                                , System.Data.SqlDbType.Money
                            )
                            .Value = rs["Existencia"];
                            cmdPDA.Parameters.Add(
                                "@QtyConverteEtiquetas"
                                , System.Data.SqlDbType.Money
                            )
                            .Value = rs["QtyConverteEtiquetas"];

                            cmdPDA.ExecuteNonQuery();
                            recsInsert++;
                            listStatus.Items[numstatus] = string.Format("{0} Registos Importados (Produtos)", recsInsert);
                            if ((recsInsert % registosrefresh) == 0) listStatus.Refresh();
                        }
                        rs.Close();
                        listStatus.Refresh();
                        recsInsert = 0;
                        lblStatus0.Text = "Eliminando Tabela de Armazens/Existências";
                        lblStatus0.Refresh();
                        listStatus.Items.Add(string.Format("{0} Registos Importados (Armazens Existência)", recsInsert));
                        numstatus++;
                        cmdSQL = new SqlCommand();
                        cmdSQL.CommandText = "Select * from PDA_ArmazensExistencia where vendedor=@vendedor order by Armazem,Produto";
                        cmdSQL.Parameters.Add("@vendedor", SqlDbType.NVarChar).Value = MainMod.Vendedor;
                        cmdSQL.Connection = db;
                        cmdPDA = new SqlCeCommand();
                        cmdPDA.Connection = dbPDA;
                        cmdPDA.CommandText = "Delete from ArmazensExistencia";
                        cmdPDA.ExecuteNonQuery();
                        lblStatus0.Text = "Importando Tabela de Armazens/Existências";
                        lblStatus0.Refresh();
                        rs = cmdSQL.ExecuteReader();
                        while (rs.Read())
                        {
                            // Produto and Armazem are turned into strings first, so nulls become
                            // empty text. The other columns keep the raw reader value.
                            string produto = rs["produto"].ToString();
                            string armazem = rs["Armazem"].ToString();
                            cmdPDA.Parameters.Clear();
                            StringBuilder S = new StringBuilder();
                            S.Append("Insert into ArmazensExistencia (Produto,Armazem,Localizacao,Existencia,lote,datafabrico,datavalidade)");
                            S.Append(" Values (@Produto,@Armazem,@Localizacao,@Existencia,@lote,@datafabrico,@datavalidade)");
                            cmdPDA.CommandText = S.ToString();
                            cmdPDA.Parameters.Add("@Produto", System.Data.SqlDbType.NChar, 15).Value = produto;
                            cmdPDA.Parameters.Add("@Armazem", System.Data.SqlDbType.NChar, 3).Value = armazem;
                            cmdPDA.Parameters.Add("@Localizacao", System.Data.SqlDbType.NChar, 5).Value = rs["localizacao"];
                            cmdPDA.Parameters.Add("@Lote", System.Data.SqlDbType.NChar, 10).Value = rs["lote"];
                            cmdPDA.Parameters.Add("@DataFabrico", System.Data.SqlDbType.NChar, 10).Value = rs["datafabrico"];
                            cmdPDA.Parameters.Add("@DataValidade", System.Data.SqlDbType.NChar, 10).Value = rs["datavalidade"];
                            cmdPDA.Parameters.Add("@Existencia", System.Data.SqlDbType.Money).Value = rs["Existencia"];
                            cmdPDA.ExecuteNonQuery();
                            recsInsert++;
                            listStatus.Items[numstatus] = string.Format("{0} Registos Importados (Armazens Existência)", recsInsert);
                            if ((recsInsert % registosrefresh) == 0) listStatus.Refresh();
                        }
                        rs.Close();
                        listStatus.Refresh();
                        //FIM IMPORTAÇÃO TABELAS
                    }
                    // The server connection is closed before the timestamp is written. cmdPDA is
                    // the last command created above, which always exists because the Config
                    // section always runs, and it is moved to the config database.
                    db.Close();

                    SqlCeConnection dbCache = new SqlCeConnection(MainMod.ConnStrDBConfig());
                    dbCache.Open();
                    DateTime agora = DateTime.Now;
                    cmdPDA.Connection = dbCache;
                    cmdPDA.Parameters.Clear();
                    cmdPDA.CommandText = "update Configura set ultimaimportacao=@ultimaimportacao";
                    // Stores DateTime.ToString in the current culture, up to 30 characters. The
                    // update has no WHERE, so every Configura row gets the same time.
                    cmdPDA.Parameters.Add("@ultimaimportacao", System.Data.SqlDbType.NChar, 30).Value = agora.ToString();
                    cmdPDA.ExecuteNonQuery();
                    dbCache.Close();
                    dbCache.Dispose();
                    // Set only when every step above has finished. It is the sole trigger for the
                    // "Importação Terminada" message box.
                    sucesso = true;
                }
                catch (Exception e)
                {
                    // Closes whichever connection is still open and shows the message. Local
                    // tables already replaced keep their new contents.
                    if (db.State == ConnectionState.Open) db.Close();
                    if (dbPDA.State == ConnectionState.Open) dbPDA.Close();
                    MessageBox.Show(string.Format("Não foi possível importar a informação porque ocorreu um erro.\n{0}", e.Message), "ERRO", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
                // State checks make this safe to run after the catch above has already closed the
                // connections.
                if (db.State == ConnectionState.Open)
                    db.Close();
                if (dbPDA.State == ConnectionState.Open)
                    dbPDA.Close();
                lblStatus0.Text = "Importação Terminada";
                // Only the Minutes and Seconds parts of the TimeSpan are shown, so 125 seconds
                // prints "2 Minutos 5 sec". Whole hours are dropped.
                TimeSpan terminado = DateTime.Now - inicio;
                if (sucesso)
                {
                    MessageBox.Show(string.Format("Importação Terminada!\n{0} Minutos {1} sec", terminado.Minutes, terminado.Seconds), "Importação", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
            }

            // Reached whether or not the user confirmed, because the connections were created
            // before the answer was checked.
            db.Dispose();
            dbPDA.Dispose();
        }

        /// <summary>
        /// Checks run in this order: at least one group must be checked. Obras is blocked by unsent
        /// movimentos. Inventário only warns and carries on. Transferências is blocked by any
        /// pending transfer. Then the checked radio button picks the route; if neither is checked,
        /// nothing happens.
        /// </summary>
        private void menuIImportar_Click(object sender, EventArgs e)
        {
            if (checkObras.Checked == false && checkTransferencias.Checked == false && checkInventario.Checked==false)
            {
                MessageBox.Show(string.Format("Não pode importar porque não seleccionou nenhum item!"), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                return;
            }

            if (checkObras.Checked)
            {
                if (TemMovimentos() > 0)
                {
                    MessageBox.Show("Não pode importar, porque tem recolha de tempos (obras) ainda por enviar para o SQL Server!", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    return;
                }
            }

            if (checkInventario.Checked)
            {
                // Verificar se Existem produtos Recolhidos
                SqlCeConnection dbPDA = new SqlCeConnection(MainMod.ConnStrDB());
                dbPDA.Open();
                // Only the count matters here. The connection is opened just for this call and
                // closed right away.
                int reginv = MainMod.ContaInventariados(dbPDA);
                dbPDA.Close();
                dbPDA.Dispose();
                if (reginv > 0)
                {
                    // The message has only an OK button, so the import goes on after the warning
                    // and the recorded inventory is overwritten.
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show(string.Format("Já existem produtos inventariados!\nSe importar, vai perder os dados registados!"), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                }
            }

            if (checkTransferencias.Checked)
            {
                if (TemTransferencias() > 0)
                {
                    MessageBox.Show("Não pode importar, porque tem transferências ainda por enviar para o SQL Server!", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    return;
                }
            }

            // SQL is tested first and returns, so if both radios were checked the SQL route would
            // win.
            if (radioSQL.Checked)
            {
                ImportaSQL();
                return;
            }
            if (radioECN.Checked)
            {
                ImportaECN();
                return;
            }
        }

        /// <summary>
        /// Parses value.ToString as a double and returns 0 on any failure. DBNull gives an empty
        /// string, and a null value throws NullReferenceException; both are caught. ToString and
        /// double.Parse both use the current culture, so a boxed double round-trips.
        /// </summary>
        private double drdouble(object value) {
            double valor = 0;
            try
            {
                valor = double.Parse(value.ToString());
            }
            catch (Exception)
            {
                valor = 0;
            }
            return valor;
        }

        /// <summary>
        /// Same rule as drdouble for integers. ImportaECN feeds it one-character fields, so "3"
        /// gives 3 and a blank or letter gives 0.
        /// </summary>
        private int drint(object value)
        {
            int valor = 0;
            try
            {
                valor = int.Parse(value.ToString());
            }
            catch (Exception)
            {
                valor = 0;
            }
            return valor;
        }

        /// <summary>
        /// Opens and closes a test connection. On success it enables the Importar menu and
        /// radioSQL. On failure it disables the menu but leaves radioSQL as it was, which the
        /// designer sets to disabled. CheckECN runs next and may enable the menu again.
        /// </summary>
        private void CheckSQL()
        {
            labelSQL.Text = "Verificando SQL Server!";
            labelSQL.ForeColor = Color.Black;
            labelSQL.Refresh();
            System.Data.SqlClient.SqlConnection dbSQLServer = new SqlConnection(MainMod.ConnStrDBSQL(4));
            try
            {
                dbSQLServer.Open();
                dbSQLServer.Close();
                menuIImportar.Enabled = true;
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
                menuIImportar.Enabled = false;
            }
            dbSQLServer.Dispose();
        }

        /// <summary>
        /// Both the supplier's ECN code and the vendedor's ECN code must be non-empty, or the ECN
        /// option is turned off without contacting the service.
        /// </summary>
        private void CheckECN()
        {
            if (MainMod.Config_Fornecedor_CodigoECN.Length == 0 || MainMod.CodigoECNVendedor.Length == 0)
            {
                radioECN.Checked = false;
                radioECN.Enabled = false;
                labelECN.Text = "ECN não configurado ";
                labelECN.ForeColor = Color.Red;
                return;
            }

            try
            {
                labelECN.Text = "Verificando ECN...";
                labelECN.ForeColor = Color.Black;
                labelECN.Refresh();
                AllaVo.pt.jalridor.ws.ECNService WS = new AllaVo.pt.jalridor.ws.ECNService();

                // A result of zero or less counts as "not available". Only a positive value
                // enables the ECN option.
                int estado = WS.verinternet();

                if( estado <= 0)
                {
                    radioECN.Checked = false;
                    radioECN.Enabled = false;
                    labelECN.Text = "ECN Inexistente";
                    labelECN.ForeColor = Color.Red;
                }
                else
                {
                    menuIImportar.Enabled = true;
                    radioECN.Enabled = true;
                    labelECN.Text = "ECN Encontrado";
                    labelECN.ForeColor = Color.Green;
                }
                WS.Dispose();
            }
            catch (Exception)
            {
                labelECN.Text = "ECN Inexistente";
                labelECN.ForeColor = Color.Red;
                labelECN.Refresh();
            }
        }

        /// <summary>
        /// Runs the source checks once, guarded by vez. Setting Checked raises CheckedChanged,
        /// which sets up the checkboxes. radioECN is set last, so ECN is the default when both
        /// sources answered. The final if overrides whatever the checks did to the menu, keeping it
        /// enabled only when a route is actually selected.
        /// </summary>
        private void formImportaDados_Activated(object sender, EventArgs e)
        {
           
            if (vez == 0)
            {
                Cursor.Current = Cursors.WaitCursor;
                vez = 1;
                this.Refresh();
                CheckSQL();
                CheckECN();
                this.Refresh();
                if (radioSQL.Enabled)
                    radioSQL.Checked = true;
                if (radioECN.Enabled)
                    radioECN.Checked = true;

                if (!radioECN.Checked && !radioSQL.Checked)
                    menuIImportar.Enabled = false;
                else
                    menuIImportar.Enabled = true;
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Runs the ECN route inside one SqlCeTransaction on the data database. It confirms with
        /// the user, compares the service's file time with the last ECN import, downloads the named
        /// file and rebuilds Config, Obras and ObrasEmpregados from its lines. It commits, tells
        /// the service the file was taken, then records both timestamps and clears movimentos.
        /// </summary>
        private void ImportaECN()
        {
            bool sucesso = false;
            DialogResult resposta;
            resposta = MessageBox.Show("Confirma a Importação dos Dados?", "IMPORTAR ECN", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            this.Refresh();
            SqlCeConnection dbPDA = new SqlCeConnection(MainMod.ConnStrDB());
            dbPDA.Open();
            // The transaction is opened before the user answers, so declining still leaves it open
            // until the connection is closed at the end.
            SqlCeTransaction cmdPDATrans = dbPDA.BeginTransaction();
            SqlCeCommand cmdPDA = new SqlCeCommand();
            cmdPDA.Connection = dbPDA;
            cmdPDA.Transaction = cmdPDATrans;
            DateTime inicio = DateTime.Now;
            bool confirmado = false;
            WebResponse wsResponse = null;
            if (resposta == DialogResult.Yes)
            {
                try
                {                    
                    lblStatus0.Text = "Ligando ao ECN....";
                    lblStatus0.Refresh();
                    AllaVo.pt.jalridor.ws.ECNService WS = new AllaVo.pt.jalridor.ws.ECNService();
                    // Returns the server's date and time for the vendedor's current file. If it is
                    // not later than MainMod.UltimaImportacaoECN, for example the same instant,
                    // dt3 is 0 seconds and the user is asked whether to import the same file
                    // again.
                    DateTime ultimadatahora = WS.TabelasPDACheckObras(131113, MainMod.CodigoECNVendedor, MainMod.Config_Fornecedor_CodigoECN);

                    TimeSpan dt3 = ultimadatahora - MainMod.UltimaImportacaoECN;
                    if (dt3.TotalSeconds<=0 )
                    {
                        System.Windows.Forms.DialogResult dr;
                        dr = MessageBox.Show("Já importou este ficheiro\nPretende continuar?", "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                        if (dr == DialogResult.No)
                        {
                            // Declining rolls back and leaves without touching any table.
                            cmdPDATrans.Rollback();
                            cmdPDATrans.Dispose();
                            dbPDA.Close();
                            dbPDA.Dispose();
                            return;
                        }
                    }

                    // Returns the file name to download. An empty name means there is nothing to
                    // import and leads to the message in the else branch.
                    string ficheirofinal = WS.TabelasPDAObras(131113, MainMod.CodigoECNVendedor, MainMod.Config_Fornecedor_CodigoECN);

                    if (ficheirofinal.Length > 0)
                    {
                        lblStatus0.Text = "Pedindo Dados ao ECN...";
                        lblStatus0.Refresh();
                        WebRequest ws;
                        // The download address is built from the returned file name.
                        // Encoding.Default reads the file in the device's default code page.
                        ws = WebRequest.Create(string.Format("http://ws.ecn-servidor.example/temp/{0}", ficheirofinal));
                        wsResponse = ws.GetResponse();
                        Stream stream = wsResponse.GetResponseStream();
                        StreamReader reader = new StreamReader(stream, Encoding.Default);
                        string line = null;
                        listStatus.Items.Clear();
                        // Three empty lines are added so the loop can assign Items[0], [1] and [2]
                        // straight away for record types A, B and C, in any order in the file.
                        listStatus.Items.Add("");
                        listStatus.Items.Add("");
                        listStatus.Items.Add("");
                        cmdPDA.Parameters.Clear();
                        int numregs = 0;
                        // Eliminar tabelas antes de actualizar
                        // Configurações
                        lblStatus0.Text = "Eliminando Tabela de Configurações";
                        lblStatus0.Refresh();
                        // These three deletes join the transaction, so a rollback after any later
                        // error restores the old rows.
                        cmdPDA.CommandText = "Delete from Config";
                        cmdPDA.ExecuteNonQuery();

                        int numregsObras = 0;
                        // Obras
                        lblStatus0.Text = "Eliminando Obras";
                        lblStatus0.Refresh();
                        cmdPDA.CommandText = "Delete from Obras";
                        cmdPDA.ExecuteNonQuery();

                        int numregsEmpregados = 0;
                        // Empregados
                        lblStatus0.Text = "Eliminando Tabela de Empregados";
                        lblStatus0.Refresh();
                        cmdPDA.CommandText = "Delete from ObrasEmpregados";
                        cmdPDA.ExecuteNonQuery();
                        int contadorlinha = 0;
                        // The first character of each line picks the record type: "A" for config,
                        // "B" for obras, "C" for empregados. Lines starting with anything else are
                        // skipped. An empty line makes Substring(0, 1) throw, which rolls back the
                        // whole import.
                        while ((line = reader.ReadLine()) != null)
                        {
                            contadorlinha++;
                            string c  = line.Substring(0, 1);
                            if ((contadorlinha % registosrefresh) == 0)
                            {
                                listStatus.Refresh();
                            }
                            if (c == "A")
                            {
                                numregs++;
                                // The text is set on every A line, but the label only repaints on
                                // the first one.
                                lblStatus0.Text = "Eliminando Tabela de Configurações";
                                if (numregs == 1)
                                    lblStatus0.Refresh();
                                listStatus.Items[0] = string.Format("{0} Registos Importados (Configurações)", numregs);
                                // Each A line also reloads the company settings and writes the
                                // company name to the config database, outside this transaction.
                                InsertECNConfig(cmdPDA, line);
                            }
                            else if (c == "B")
                            {
                                numregsObras++;
                                lblStatus0.Text = "Importando Tabela de Obras";
                                if (numregsObras == 1)
                                    lblStatus0.Refresh();
                                listStatus.Items[1] = string.Format("{0} Registos Importados (Obras)", numregsObras);
                                InsertECNObras(cmdPDA, line);
                            }
                            else if (c == "C")
                            {
                                numregsEmpregados++;
                                lblStatus0.Text = "Importando Tabela de Empregados";
                                if (numregsEmpregados == 1)
                                    lblStatus0.Refresh();
                                listStatus.Items[2] = string.Format("{0} Registos Importados (Empregados)", numregsEmpregados);
                                InsertECNObrasEmpregados(cmdPDA, line);
                            }
                        }
                        listStatus.Refresh();
                        Cursor.Current = Cursors.WaitCursor;
                        reader.Close();
                        // The transaction is committed before the service is told the file was
                        // taken. confirmado stops the catch from calling Rollback on a committed
                        // transaction if a later step throws.
                        cmdPDATrans.Commit();
                        confirmado = true;
                        // Called only after the local data is committed, so the service is never
                        // told a file was taken that was not stored.
                        WS.ETabelasPDA(131113,ficheirofinal);
                        Cursor.Current = Cursors.Default;
                        //Guardar datahora de sucesso na base de dados
                        SqlCeConnection dbCache = new SqlCeConnection(MainMod.ConnStrDBConfig());
                        dbCache.Open();
                        DateTime agora = DateTime.Now;
                        cmdPDA.Connection = dbCache;
                        cmdPDA.Parameters.Clear();
                        cmdPDA.CommandText = "update Configura set ultimaimportacao=@ultimaimportacao,ultimaimportacaoECN=@ultimaimportacaoECN";
                        cmdPDA.Parameters.Add("@ultimaimportacao", System.Data.SqlDbType.NChar, 30).Value = agora.ToString();
                        // Stores the server's file time, not the device's clock, so the next run's
                        // comparison at the top uses the same time source.
                        // MainMod.UltimaImportacaoECN is updated to match in memory.
                        cmdPDA.Parameters.Add("@ultimaimportacaoECN", System.Data.SqlDbType.DateTime).Value = ultimadatahora;
                        cmdPDA.ExecuteNonQuery();
                        MainMod.UltimaImportacaoECN = ultimadatahora;
                        dbCache.Close();
                        dbCache.Dispose();
                        // With ECN selected, Inventário and Transferências are cleared and
                        // disabled, so reaching here needs Obras checked. That means TemMovimentos
                        // found no rows with enviadoECN other than 'S' before the import. This
                        // delete runs on the data connection after the commit, outside any
                        // transaction.
                        SqlCeCommand cmddel = new SqlCeCommand();
                        cmddel.Connection = dbPDA;
                        cmddel.CommandText = "Delete from movimentos";
                        cmddel.ExecuteNonQuery();
                        sucesso = true;
                    }
                    else
                    {
                        MessageBox.Show(string.Format("Não Existem Dados Disponíveis para Importar!"), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    }
                }
                catch (Exception e)
                {
                    // Closes the HTTP response if one was opened and rolls back unless the commit
                    // already happened.
                    Cursor.Current = Cursors.WaitCursor;
                    if (wsResponse != null) wsResponse.Close();
                    if (!confirmado) cmdPDATrans.Rollback();
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show(string.Format("Não foi possível importar a informação porque ocorreu um erro.\n{0}", e.Message), "ERRO", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }

                // The elapsed-time message follows the same Minutes and Seconds rule as
                // ImportaSQL.
                lblStatus0.Text = "Importação Terminada";
                TimeSpan terminado = DateTime.Now - inicio;
                if (sucesso)
                {
                    MessageBox.Show(string.Format("Importação Terminada!\n{0} Minutos {1} sec", terminado.Minutes, terminado.Seconds), "Importação", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
            }
            // Runs on every path, including when the user declined.
            cmdPDA.Dispose();
            dbPDA.Close();
            dbPDA.Dispose();

        }

        /// <summary>
        /// Counts movimentos rows whose enviadoECN is not 'S', the same query as TemMovimentos. It
        /// opens and closes its own connection on every call.
        /// </summary>
        private int TemEncomendasporEnviar()
        {
            SqlCeConnection dbPDA = new SqlCeConnection(MainMod.ConnStrDB());
            dbPDA.Open();
            SqlCeCommand cmdPDA = new SqlCeCommand();
            cmdPDA.Connection = dbPDA;
            cmdPDA.CommandText = "Select count(*) from movimentos where enviadoECN<>'S'";
            int num = (int)cmdPDA.ExecuteScalar();
            cmdPDA.Dispose();
            dbPDA.Close();
            dbPDA.Dispose();
            return num;
        }

        /// <summary>
        /// The count of unsent movimentos. menuIImportar_Click refuses an Obras import while this
        /// is above zero.
        /// </summary>
        private int TemMovimentos()
        {
            SqlCeConnection dbPDA = new SqlCeConnection(MainMod.ConnStrDB());
            dbPDA.Open();
            SqlCeCommand cmdPDA = new SqlCeCommand();
            cmdPDA.Connection = dbPDA;
            cmdPDA.CommandText = "Select count(*) from movimentos where enviadoECN<>'S'";
            int num = (int)cmdPDA.ExecuteScalar();
            cmdPDA.Dispose();
            dbPDA.Close();
            dbPDA.Dispose();
            return num;
        }

        /// <summary>
        /// Counts every row of TransferenciasArmazens, with no filter, so any pending transfer
        /// blocks a Transferências import.
        /// </summary>
        private int TemTransferencias()
        {
            SqlCeConnection dbPDA = new SqlCeConnection(MainMod.ConnStrDB());
            dbPDA.Open();
            SqlCeCommand cmdPDA = new SqlCeCommand();
            cmdPDA.Connection = dbPDA;
            cmdPDA.CommandText = "Select count(*) from TransferenciasArmazens ";
            int num = (int)cmdPDA.ExecuteScalar();
            cmdPDA.Dispose();
            dbPDA.Close();
            dbPDA.Dispose();
            return num;
        }

        /// <summary>
        /// The SQL route can import all three groups. When SQL is unchecked, Inventário and
        /// Transferências are cleared and disabled, while Obras stays enabled and keeps its check.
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
        }

        /// <summary>
        /// Mirrors radioSQL_CheckedChanged: the ECN file only carries config, obras and empregados
        /// records, so only Obras stays available while ECN is checked.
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
        }

        /// <summary>
        /// Reads one fixed-width "A" line. Column 0 holds the type, 1-3 Armazem, 4-13 ten
        /// one-character flags and digit counts, 14-43 VendedorNome, 44-47 the ECN code, 48-56 the
        /// contribuinte number, 57-106 NomeEmpresa, 107-108 two flags, 109-111 TipoRec and 112-119
        /// UltNumeroRec. A line shorter than 120 characters throws and rolls back the whole import.
        /// </summary>
        private void InsertECNConfig(SqlCeCommand cmdPDA, string linha)
        {
            cmdPDA.Parameters.Clear();
            StringBuilder S = new StringBuilder();
            S.Append("Insert into Config (NomeEmpresa,Armazem,VendedorNome,TabDescontosMandaDataVazia,TipoPreco,Preco,TipoDesconto,Desconto1,Desconto2,Desconto3,DecimaisPreco,DecimaisQuantidade,DecimaisGeral,Fornecedor_Contribuinte,Fornecedor_CodigoECN,AlteraPrecos,AlteraDescontos,TipoRec,UltNumeroRec)");
            S.Append(" Values (@NomeEmpresa,@Armazem,@VendedorNome,@TabDescontosMandaDataVazia,@TipoPreco,@Preco,@TipoDesconto,@Desconto1,@Desconto2,@Desconto3,@DecimaisPreco,@DecimaisQuantidade,@DecimaisGeral,@Fornecedor_Contribuinte,@Fornecedor_CodigoECN,@AlteraPrecos,@AlteraDescontos,@TipoRec,@UltNumeroRec)");
            cmdPDA.CommandText = S.ToString();
            cmdPDA.Parameters.Add("@Armazem", System.Data.SqlDbType.NChar, 3).Value = linha.Substring(1, 3);
            cmdPDA.Parameters.Add("@TabDescontosMandaDataVazia", System.Data.SqlDbType.NChar, 1).Value = linha.Substring(4, 1);
            cmdPDA.Parameters.Add("@TipoPreco", System.Data.SqlDbType.NChar, 1).Value = linha.Substring(5, 1);
            cmdPDA.Parameters.Add("@Preco", System.Data.SqlDbType.NChar, 1).Value = linha.Substring(6, 1);
            cmdPDA.Parameters.Add("@TipoDesconto", System.Data.SqlDbType.NChar, 1).Value = linha.Substring(7, 1);
            cmdPDA.Parameters.Add("@Desconto1", System.Data.SqlDbType.NChar, 1).Value = linha.Substring(8, 1);
            cmdPDA.Parameters.Add("@Desconto2", System.Data.SqlDbType.NChar, 1).Value = linha.Substring(9, 1);
            cmdPDA.Parameters.Add("@Desconto3", System.Data.SqlDbType.NChar, 1).Value = linha.Substring(10, 1);
            // The three digit counts each come from one character through drint, so a blank gives
            // 0 decimals.
            cmdPDA.Parameters.Add("@DecimaisPreco", System.Data.SqlDbType.SmallInt).Value = drint(linha.Substring(11, 1));
            cmdPDA.Parameters.Add("@DecimaisQuantidade", System.Data.SqlDbType.SmallInt).Value = drint(linha.Substring(12, 1));
            cmdPDA.Parameters.Add("@DecimaisGeral", System.Data.SqlDbType.SmallInt).Value = drint(linha.Substring(13, 1));
            cmdPDA.Parameters.Add("@VendedorNome", System.Data.SqlDbType.NChar, 30).Value = linha.Substring(14, 30);
            cmdPDA.Parameters.Add("@Fornecedor_CodigoECN", System.Data.SqlDbType.NChar, 4).Value = linha.Substring(44, 4);
            cmdPDA.Parameters.Add("@Fornecedor_Contribuinte", System.Data.SqlDbType.NChar, 9).Value = linha.Substring(48, 9);
            cmdPDA.Parameters.Add("@NomeEmpresa", System.Data.SqlDbType.NChar, 50).Value = linha.Substring(57, 50);
            cmdPDA.Parameters.Add("@AlteraPrecos", System.Data.SqlDbType.NChar, 1).Value = linha.Substring(107, 1);
            cmdPDA.Parameters.Add("@AlteraDescontos", System.Data.SqlDbType.NChar, 1).Value = linha.Substring(108, 1);
            cmdPDA.Parameters.Add("@TipoRec", System.Data.SqlDbType.NChar, 3).Value = linha.Substring(109, 3);
            cmdPDA.Parameters.Add("@UltNumeroRec", System.Data.SqlDbType.NChar, 8).Value = linha.Substring(112, 8);

            cmdPDA.ExecuteNonQuery();
            // The Config row is inserted first so the reload can see it. The company name is then
            // written to the active Configura row, as ImportaSQL does.
            MainMod.LoadConfiguraEmpresa();
            // Guarda Nome da Empresa em Cache
            SqlCeConnection dbConfig = new SqlCeConnection(MainMod.ConnStrDBConfig());
            dbConfig.Open();
            SqlCeCommand sqlLogo = new SqlCeCommand();
            sqlLogo.Connection = dbConfig;
            sqlLogo.CommandText = string.Format("Update Configura set NomeEmpresa=@NomeEmpresa Where Activo='1'");
            sqlLogo.Parameters.Clear();
            sqlLogo.Parameters.Add("@NomeEmpresa", System.Data.SqlDbType.NChar, 50).Value = MainMod.NomeEmpresa;
            sqlLogo.ExecuteNonQuery();
            sqlLogo.Dispose();
            dbConfig.Close();
            dbConfig.Dispose();
            S = null;
        }

        /// <summary>
        /// Reads one fixed-width "B" line. Columns 1-10 hold ObraNumero, 11-60 the description,
        /// 61-70 Cliente, 71-120 its description, 121-130 the start date and 131-140 the planned
        /// date. The line must have at least 141 characters or Substring throws.
        /// </summary>
        private void InsertECNObras(SqlCeCommand cmdPDA, string linha)
        {
            StringBuilder S = new StringBuilder();
            S.Append("Insert into Obras (ObraNumero,ObraDescricao,Cliente,ClienteDescricao,ObraDataInicio,ObraDataPrevista)");
            S.Append("Values (@ObraNumero,@ObraDescricao,@Cliente,@ClienteDescricao,@ObraDataInicio,@ObraDataPrevista)");
            cmdPDA.CommandText = S.ToString();
            cmdPDA.Parameters.Clear();
            cmdPDA.Parameters.Add("@ObraNumero", System.Data.SqlDbType.NChar, 10).Value = linha.Substring(1, 10);
            cmdPDA.Parameters.Add("@ObraDescricao", System.Data.SqlDbType.NChar, 50).Value = linha.Substring(11, 50);
            cmdPDA.Parameters.Add("@Cliente", System.Data.SqlDbType.NChar, 10).Value = linha.Substring(61, 10);
            cmdPDA.Parameters.Add("@ClienteDescricao", System.Data.SqlDbType.NChar, 50).Value = linha.Substring(71, 50);
            cmdPDA.Parameters.Add("@ObraDataInicio", System.Data.SqlDbType.NChar, 10).Value = linha.Substring(121, 10);
            cmdPDA.Parameters.Add("@ObraDataPrevista", System.Data.SqlDbType.NChar, 10).Value = linha.Substring(131, 10);
            cmdPDA.ExecuteNonQuery();
            S = null;
        }

        /// <summary>
        /// Reads one fixed-width "C" line. Columns 1-4 hold Empregado and 5-54 the Descricao, so
        /// the line needs at least 55 characters.
        /// </summary>
        private void InsertECNObrasEmpregados(SqlCeCommand cmdPDA, string linha)
        {
            StringBuilder S = new StringBuilder();
            S.Append("Insert into ObrasEmpregados (Empregado,Descricao)");
            S.Append(" Values (@Empregado,@Descricao)");
            cmdPDA.CommandText = S.ToString();
            cmdPDA.Parameters.Clear();
            cmdPDA.Parameters.Add("@Empregado", System.Data.SqlDbType.NChar, 4).Value = linha.Substring(1, 4);
            cmdPDA.Parameters.Add("@Descricao", System.Data.SqlDbType.NChar, 50).Value = linha.Substring(5, 50);
            cmdPDA.ExecuteNonQuery();
            S = null;
        }
    }
}
