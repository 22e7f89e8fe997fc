/*
 * Keeps the program's shared settings in static fields and provides helpers that read, build and
 * use two local SQL Server Compact files: a config file beside the executable, and a working file
 * whose name comes from the selected server and database. LoadConfigura fills the connection
 * fields from the active Configura row. ConnStrDB and ConnStrDBSQL then turn those fields into
 * connection strings, and LoadConfiguraEmpresa reads the working file's Config table into company
 * name, warehouse and decimal formats. ActualizaDBConfig and ActualizaDB lay down each file's
 * tables and indexes through SQLCE calls, and ActualizaDB writes EXEDate back into the config.
 * Smaller helpers handle rounding, culture-dependent number text, left padding, inventory counts,
 * a busy wait and a device serial check.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlServerCe;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.IO;
using System.Reflection;


namespace AllaVo
{
    /// <summary>
    /// Every field is static and shared process-wide, so a value loaded by one method is what every
    /// later caller sees until it is loaded again.
    /// </summary>
    public static class MainMod
    {

        #region Internal Variables

        /// <summary>
        /// Hexadecimal texts that CheckAE parses as long integers and compares, in decimal form,
        /// with the device serial number; each entry must fit in a signed 64-bit value or
        /// long.Parse throws.
        /// </summary>
        internal static string[] ai = new string[] { "7E88622F4F7F5D", "1417B1DA4A746", "1465D2E6C0539", "7E78318C87D8E1", "7E88622F5114D5" };


        /// <summary>
        /// Not set in this class; ActualizaDB writes it into Configura.DBDate, so it must hold the
        /// intended value before that call.
        /// </summary>
        internal static System.DateTime EXEDate = new DateTime();
        /// <summary>
        /// Filled by LoadConfigura from Configura.DBDate; keeps its previous value when that column
        /// cannot be converted, for instance when it is NULL.
        /// </summary>
        internal static DateTime DBDate = new DateTime();

        /// <summary>
        /// Loaded from Config.Armazem by LoadConfiguraEmpresa and blanked when the Config table has
        /// no row.
        /// </summary>
        internal static string Config_Armazem = "";

        /// <summary>
        /// Decimal counts default to 2 until LoadConfiguraEmpresa reads them from Config; they keep
        /// their earlier values when any of the three columns fails to convert.
        /// </summary>
        internal static int Config_DecimaisPreco = 2;
        internal static int Config_DecimaisQuantidade = 2;
        internal static int Config_DecimaisGeral = 2;

        /// <summary>
        /// Format strings stay empty until LoadConfiguraEmpresa builds them from the three decimal
        /// counts; for example a count of 3 gives "#,###,###,##0.000".
        /// </summary>
        internal static string Config_Format_DecimaisPreco = "";
        internal static string Config_Format_DecimaisQuantidade = "";
        internal static string Config_Format_DecimaisGeral = "";

        /// <summary>
        /// Read from Config without trimming, so any nchar padding is kept in these two values.
        /// </summary>
        internal static string Config_Fornecedor_Contribuinte = "";
        internal static string Config_Fornecedor_CodigoECN = "";

        /// <summary>
        /// Set true by LoadConfigura only after a Configura row has been read; reset to false at
        /// the start of each load, so a failed or empty load leaves it false.
        /// </summary>
        internal static bool existeconfig = false;
        /// <summary>
        /// NumRegisto of the Configura row LoadConfigura loaded; the fallback path uses it to flag
        /// that row as active.
        /// </summary>
        internal static int NumRegistoActivo = 0;

        internal static string NomeEmpresa = "";
        /// <summary>
        /// SQLServer and SQLDatabase serve two roles: they feed the remote connection strings and
        /// they also form the local working file name WRM_{server}_{database}.sdf under PathDB.
        /// </summary>
        internal static string SQLServer = "";
        internal static string SQLLogin = "";
        internal static string SQLPassword = "";
        internal static string SQLDatabase = "";

        /// <summary>
        /// Folder of the working .sdf file; ConnStrDB and ActualizaDB append a backslash and the
        /// file name to it as it stands.
        /// </summary>
        internal static string PathDB = "";

        internal static string Vendedor = "";
        internal static string VendedorNome = "";
        internal static string CodigoECNVendedor = "";
        /// <summary>
        /// Kept as text, as stored in Configura; UltimaImportacaoECN below is converted to a
        /// DateTime instead.
        /// </summary>
        internal static string UltimaImportacao = "";
        internal static System.DateTime UltimaImportacaoECN = new DateTime();
        internal static string UltimaExportacao = "";

        internal static string printer_comport = "";
        /// <summary>
        /// Default serial speed; LoadConfigura overwrites it with the ImprimeComSpeed column, and a
        /// NULL there becomes an empty string because DBNull converts to "".
        /// </summary>
        internal static string printer_comspeed = "57600";
        #endregion

        #region Functions

        #region Basicas

        /// <summary>
        /// Returns the folder holding the executing assembly; the config file AllaVoConfig.sdf is
        /// looked up there.
        /// </summary>
        internal static string getApplicationDir()
        {
            string f1;
            // CodeBase is a file URI, so it goes through Uri.LocalPath to get a plain path before
            // the file name is dropped.
            f1 = System.IO.Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            return f1;
        }

        /// <summary>
        /// Both overloads funnel into ConnStrDBSQL0; the parameterless one uses a 15-second connect
        /// timeout.
        /// </summary>
        internal static string ConnStrDBSQL(int timeout)
        {
            return ConnStrDBSQL0(timeout);
        }
        internal static string ConnStrDBSQL()
        {
            return ConnStrDBSQL0(15);
        }
        static string ConnStrDBSQL0(int timeout)
        {

            // Server, catalog, login and password come from fields LoadConfigura fills, so it must
            // run first; before that they are all empty.
            string connStr = @"Data Source={0};Initial Catalog={1};User ID={2};password={3};Connect Timeout={4}";

            string connString1;
            connString1 = string.Format(connStr, SQLServer, SQLDatabase, SQLLogin, SQLPassword, timeout);
            return connString1;
        }
        public static string ConnStrDBSQLMSDB(int timeout)
        {

            string connStr = @"Data Source={0};Initial Catalog={1};User ID={2};password={3};Connect Timeout={4}";

            string connString1;
            // Same server and credentials as ConnStrDBSQL, but the catalog is fixed to MSDB
            // instead of SQLDatabase.
            connString1 = string.Format(connStr, SQLServer, "MSDB", SQLLogin, SQLPassword, timeout);
            return connString1;
        }
        /// <summary>
        /// Rounds to the given number of decimals, but pushes an exact half at the last kept
        /// decimal away from the banker's rounding Math.Round uses by default. For example, 2.5
        /// with 0 decimals becomes 2.500000000001 and rounds to 3, where Math.Round alone gives 2.
        /// </summary>
        internal static double ArredondaVal(double valor, int decimais)
        {
            double retval = 0;

            // The fraction is taken at the last kept decimal against Floor, so for negatives it
            // is measured upward. For example, -2.5 with 0 decimals gives a floor of -3 and a
            // fraction of 0.5, so it is nudged to -2.499999999999 and rounds to -2; 1.125 with 2
            // decimals is nudged the same way and rounds to 1.13.
            double escala = System.Math.Pow(10, decimais);
            double inteiro = System.Math.Floor(valor * escala);
            double decimals = valor * escala - inteiro;

            // The test is exact, so a scaled fraction that floating point leaves just off 0.5 is
            // not nudged and reaches Math.Round unchanged.
            if (decimals == 0.5)
            {
                // Math.Round takes the decimal count itself, so the nudge is added to the unscaled
                // value rather than to the scaled one.
                valor = valor + 0.000000000001;
            }

            retval = System.Math.Round(valor, decimais);

            return retval;
        }
        internal static string ConnStrDB()
        {
            // Must name the same file ActualizaDB creates, since both build it from PathDB,
            // SQLServer and SQLDatabase. For example PathDB "\Dados", server "SRV" and database
            // "LOJA" give "Data Source=\Dados\WRM_SRV_LOJA.sdf;".
            return string.Format(@"Data Source={0}\WRM_{1}_{2}.sdf;", PathDB, SQLServer, SQLDatabase);

        }
        internal static string ConnStrDBConfig()
        {
            // Fixed file beside the executable, independent of any loaded setting, so it can be
            // opened before LoadConfigura has run.
            return string.Format(@"Data Source={0}\AllaVoConfig.sdf;", getApplicationDir());

        }

        #endregion




        /// <summary>
        /// Builds the config file schema: Configura holds the connection setting rows LoadConfigura
        /// chooses between, and Settings holds key and integer pairs. Must run before
        /// LoadConfigura, which reads Configura.
        /// </summary>
        internal static void ActualizaDBConfig()
        {
            Cursor.Current = Cursors.WaitCursor;

            // This path must match ConnStrDBConfig, which is opened on the next lines.
            SQLCE.CreateDatabase(getApplicationDir() + @"\AllaVoConfig.sdf", true);

            SQLCE sqlce = new SQLCE();
            sqlce.OpenConnection(ConnStrDBConfig());

            #region Criar Tabelas CONFIGURAÇÃO

            // Each table is created before its fields are added, and its fields before any index
            // over them, so these calls must keep this order.
            sqlce.CreateTable("Configura", true);
            sqlce.AddField("Configura", "Activo", "nchar(1) null", true);
            sqlce.AddField("Configura", "NomeEmpresa", "nchar(50) null", true);
            sqlce.AddField("Configura", "SQLServer", "nchar(50) null", true);
            sqlce.AddField("Configura", "SQLLogin", "nchar(50) null", true);
            sqlce.AddField("Configura", "SQLPassword", "nchar(100) null", true);
            sqlce.AddField("Configura", "SQLDatabase", "nchar(30) null", true);
            sqlce.AddField("Configura", "PathDB", "nchar(250) null", true);
            sqlce.AddField("Configura", "Vendedor", "nchar(2) null", true);
            sqlce.AddField("Configura", "CodigoECNVendedor", "nchar(4) null", true);
            sqlce.AddField("Configura", "UltimaImportacao", "nchar(30) null", true);
            sqlce.AddField("Configura", "UltimaExportacao", "nchar(30) null", true);
            // LoadConfigura converts these two Datetime columns with Convert.ToDateTime and
            // ignores conversion failures.
            sqlce.AddField("Configura", "UltimaImportacaoECN", "Datetime null", true);
            sqlce.AddField("Configura", "DBDate", "Datetime null", true);
            sqlce.AddField("Configura", "ImprimeComPort", "nchar(5) null", true);
            sqlce.AddField("Configura", "ImprimeComSpeed", "nchar(6) null", true);


            sqlce.CreateTable("Settings", true);
            sqlce.AddField("Settings", "Chave", "nchar(100) null", true);
            sqlce.AddField("Settings", "IntValue", "bigint null", true);
            sqlce.CreateIndex("Settings1", "Settings", "Chave", true, true);

            #endregion


            // Closes the SQLCE connection opened at the start of the method.
            sqlce.CloseConnection();

            Cursor.Current = Cursors.Default;



        }

        /// <summary>
        /// Builds the working file's schema for the current server and database. It needs
        /// LoadConfigura to have filled PathDB, SQLServer and SQLDatabase, and it needs the config
        /// file, because it finishes by writing EXEDate into Configura.
        /// </summary>
        internal static void ActualizaDB()
        {
            Cursor.Current = Cursors.WaitCursor;

            // Same path as ConnStrDB, assembled by concatenation instead of string.Format, so both
            // name patterns must change together.
            SQLCE.CreateDatabase(PathDB + "" + @"\" + "WRM_" + SQLServer + "_" + SQLDatabase + ".sdf", true);

            SQLCE sqlce = new SQLCE();
            sqlce.OpenConnection(ConnStrDB());


            #region Criar Tabelas




            #region Clientes

            // Code and description columns used for lookups get separate indexes, for example
            // Clientes1 on Codigo and Clientes2 on Descricao.
            sqlce.CreateTable("Clientes", true);
            sqlce.AddField("Clientes", "Codigo", "nchar(10) null", true);
            sqlce.AddField("Clientes", "Descricao", "nchar(50) null", true);
            sqlce.AddField("Clientes", "Deferencia", "nchar(50) null", true);
            sqlce.AddField("Clientes", "Morada", "nchar(50) null", true);
            sqlce.AddField("Clientes", "Localidade", "nchar(30) null", true);
            sqlce.AddField("Clientes", "CodigoPostal", "nchar(30) null", true);
            sqlce.AddField("Clientes", "Contribuinte", "nchar(9) null", true);
            sqlce.AddField("Clientes", "Situacao", "nchar(1) null", true);
            sqlce.AddField("Clientes", "Telefone", "nchar(20) null", true);
            sqlce.AddField("Clientes", "Telemovel", "nchar(20) null", true);
            sqlce.AddField("Clientes", "Fax", "nchar(20) null", true);
            sqlce.AddField("Clientes", "Email", "nchar(50) null", true);
            sqlce.AddField("Clientes", "Precario", "nchar(1) null", true);
            sqlce.AddField("Clientes", "LimiteCredito", "money null", true);
            sqlce.AddField("Clientes", "Desconto1", "money null", true);
            sqlce.AddField("Clientes", "Desconto2", "money null", true);
            sqlce.AddField("Clientes", "Desconto3", "money null", true);
            sqlce.AddField("Clientes", "Saldo", "money null", true);
            sqlce.CreateIndex("Clientes1", "Clientes", "Codigo", false, true);
            sqlce.CreateIndex("Clientes2", "Clientes", "Descricao", false, true);

            sqlce.CreateTable("Recibos", true);
            sqlce.AddField("Recibos", "Cliente", "nchar(10) null", true);
            sqlce.AddField("Recibos", "Valor", "money null", true);
            sqlce.CreateIndex("Recibos1", "Recibos", "Cliente", false, true);

            sqlce.CreateTable("MovCliente", true);
            sqlce.AddField("MovCliente", "Cliente", "nchar(10) null", true);
            sqlce.CreateIndex("MovCliente1", "MovCliente", "Cliente", false, true);
            #endregion

            #region Obras

            sqlce.CreateTable("Obras", true);
            sqlce.AddField("Obras", "ObraNumero", "nchar(10) null", true);
            sqlce.AddField("Obras", "ObraDescricao", "nchar(50) null", true);
            sqlce.AddField("Obras", "Cliente", "nchar(10) null", true);
            sqlce.AddField("Obras", "ClienteDescricao", "nchar(50) null", true);
            sqlce.AddField("Obras", "ObraDataInicio", "nchar(10) null", true);
            sqlce.AddField("Obras", "ObraDataPrevista", "nchar(10) null", true);
            sqlce.CreateIndex("Obras1", "Obras", "ObraNumero", false, true);
            sqlce.CreateIndex("Obras2", "Obras", "ObraDescricao", false, true);
            sqlce.CreateIndex("Obras3", "Obras", "Cliente", false, true);

            sqlce.CreateTable("ObrasEmpregados", true);
            sqlce.AddField("ObrasEmpregados", "Empregado", "nchar(4) null", true);
            sqlce.AddField("ObrasEmpregados", "Descricao", "nchar(50) null", true);
            sqlce.CreateIndex("ObrasEmpregados1", "ObrasEmpregados", "Empregado", false, true);
            sqlce.CreateIndex("ObrasEmpregados2", "ObrasEmpregados", "Descricao", false, true);

            sqlce.CreateTable("ObrasEmpregadosHist", true);
            sqlce.AddField("ObrasEmpregadosHist", "Empregado", "nchar(4) null", true);
            sqlce.AddField("ObrasEmpregadosHist", "ObraNumero", "nchar(10) null", true);
            sqlce.CreateIndex("ObrasEmpregadosHist1", "ObrasEmpregadosHist", "Empregado", false, true);
            sqlce.CreateIndex("ObrasEmpregadosHist1", "ObrasEmpregadosHist", "Empregado,ObraNumero", true, true);
            #endregion

            #region Movimentos
            sqlce.CreateTable("Movimentos", true);
            sqlce.AddField("Movimentos", "Cliente", "nchar(10) null", true);
            sqlce.AddField("Movimentos", "Obra", "nchar(10) null", true);
            sqlce.AddField("Movimentos", "Empregado", "nchar(4) null", true);
            sqlce.AddField("Movimentos", "Data", "nchar(10) null", true);
            sqlce.AddField("Movimentos", "Ini", "nchar(5) null", true);
            sqlce.AddField("Movimentos", "Fim", "nchar(5) null", true);
            sqlce.AddField("Movimentos", "Total", "money null", true);
            sqlce.AddField("Movimentos", "Observacoes", "nchar(100) null", true);
            sqlce.AddField("Movimentos", "EnviadoECN", "nchar(1) null", true);
            sqlce.AddField("Movimentos", "GUID", "nchar(40) null", true);
            // Orders by employee, then date, start and end descending; because Data, Ini and Fim
            // are nchar columns, that order is by text, not by date or time value.
            sqlce.CreateIndex("Movimentos2", "Movimentos", "empregado,data desc,ini desc,fim desc", false, true);




            sqlce.CreateTable("Observacoes", true);
            sqlce.AddField("Observacoes", "Observacoes", "nchar(100) null", true);
            sqlce.CreateIndex("Observacoes1", "Observacoes", "Observacoes", true, true);

            #endregion

            #region Config

            sqlce.CreateTable("Config", true);
            sqlce.AddField("Config", "NomeEmpresa", "nchar(50) null", true);
            sqlce.AddField("Config", "Armazem", "nchar(3) null", true);
            sqlce.AddField("Config", "VendedorNome", "nchar(30) null", true);
            sqlce.AddField("Config", "Fornecedor_Contribuinte", "nchar(9) null", true);
            sqlce.AddField("Config", "Fornecedor_CodigoECN", "nchar(4) null", true);

            sqlce.AddField("Config", "TabDescontosMandaDataVazia", "nchar(1) null", true);
            sqlce.AddField("Config", "TipoPreco", "nchar(1) null", true);
            sqlce.AddField("Config", "Preco", "nchar(1) null", true);
            sqlce.AddField("Config", "TipoDesconto", "nchar(1) null", true);
            sqlce.AddField("Config", "Desconto1", "nchar(1) null", true);
            sqlce.AddField("Config", "Desconto2", "nchar(1) null", true);
            sqlce.AddField("Config", "Desconto3", "nchar(1) null", true);

            // Stored as smallint; LoadConfiguraEmpresa reads them with Convert.ToInt32 and builds
            // the display format strings from them.
            sqlce.AddField("Config", "DecimaisPreco", "smallint null", true);
            sqlce.AddField("Config", "DecimaisQuantidade", "smallint null", true);
            sqlce.AddField("Config", "DecimaisGeral", "smallint null", true);

            sqlce.AddField("Config", "AlteraPrecos", "nchar(1) null", true);
            sqlce.AddField("Config", "AlteraDescontos", "nchar(1) null", true);
            sqlce.AddField("Config", "TipoRec", "nchar(3) null", true);
            sqlce.AddField("Config", "UltNumeroRec", "nchar(10) null", true);
            sqlce.AddField("Config", "MovimentaClientesBloqueados", "nchar(1) null", true);

            #endregion

            #region Inventario

            // A NULL Quantidade marks a row as not yet counted, which is what ContaInventariados
            // and ContaPorInventariar test.
            sqlce.CreateTable("ProdutosInventario", true);
            sqlce.AddField("ProdutosInventario", "Grupo", "nchar(3) null", true);
            sqlce.AddField("ProdutosInventario", "Familia", "nchar(3) null", true);
            sqlce.AddField("ProdutosInventario", "Subfamilia", "nchar(3) null", true);
            sqlce.AddField("ProdutosInventario", "TipoProduto", "nchar(1) null", true);

            sqlce.AddField("ProdutosInventario", "Produto", "nchar(15) null", true);
            sqlce.AddField("ProdutosInventario", "ProdutoDescricao", "nchar(50) null", true);

            sqlce.AddField("ProdutosInventario", "Armazem", "nchar(3) null", true);
            sqlce.AddField("ProdutosInventario", "Localizacao", "nchar(5) null", true);
            sqlce.AddField("ProdutosInventario", "Lote", "nchar(10) null", true);

            sqlce.AddField("ProdutosInventario", "Estacao", "nchar(1) null", true);
            sqlce.AddField("ProdutosInventario", "Sexo", "nchar(1) null", true);

            sqlce.AddField("ProdutosInventario", "Referencia", "nchar(10) null", true);
            sqlce.AddField("ProdutosInventario", "Modelo", "nchar(10) null", true);
            sqlce.AddField("ProdutosInventario", "Cor", "nchar(10) null", true);
            sqlce.AddField("ProdutosInventario", "Tamanho", "nchar(5) null", true);
            sqlce.AddField("ProdutosInventario", "Comprimento", "nchar(5) null", true);
            sqlce.AddField("ProdutosInventario", "Fornecedor", "nchar(10) null", true);


            sqlce.AddField("ProdutosInventario", "Quantidade", "money null", true);
            sqlce.CreateIndex("ProdutosInventario1", "ProdutosInventario", "Armazem,ProdutoDescricao", false, true);
            sqlce.CreateIndex("ProdutosInventario2", "ProdutosInventario", "Armazem,Localizacao,Grupo,Familia,Subfamilia,ProdutoDescricao", false, true);
            // Indexes the column those two counts filter on.
            sqlce.CreateIndex("ProdutosInventario3", "ProdutosInventario", "Quantidade", false, true);


            // Keyed by a table name plus a code, so several code lists share one table; both
            // indexes start with Tabela.
            sqlce.CreateTable("ProdutosInventarioTabelas", true);
            sqlce.AddField("ProdutosInventarioTabelas", "Tabela", "nchar(128) null", true);
            sqlce.AddField("ProdutosInventarioTabelas", "Codigo", "nchar(5) null", true);
            sqlce.AddField("ProdutosInventarioTabelas", "Descricao", "nchar(50) null", true);
            sqlce.CreateIndex("ProdutosInventarioTabelas1", "ProdutosInventarioTabelas", "Tabela,codigo", false, true);
            sqlce.CreateIndex("ProdutosInventarioTabelas2", "ProdutosInventarioTabelas", "Tabela,descricao", false, true);


            #endregion Inventario

            #region Produtos
            sqlce.CreateTable("Produtos", true);
            sqlce.AddField("Produtos", "Codigo", "nchar(15) null", true);
            sqlce.AddField("Produtos", "Descricao", "nchar(50) null", true);
            sqlce.AddField("Produtos", "Situacao", "nchar(1) null", true);
            sqlce.AddField("Produtos", "Unidade", "nchar(3) null", true);
            sqlce.AddField("Produtos", "IvaIncluido", "nchar(1) null", true);
            sqlce.AddField("Produtos", "TaxaIva", "money null", true);
            sqlce.AddField("Produtos", "PrecoVenda1", "money null", true);
            sqlce.AddField("Produtos", "PrecoVenda2", "money null", true);
            sqlce.AddField("Produtos", "PrecoVenda3", "money null", true);
            sqlce.AddField("Produtos", "PrecoVenda4", "money null", true);
            sqlce.AddField("Produtos", "UltPrecoCompra", "money null", true);
            sqlce.AddField("Produtos", "UltPrecoCusto", "money null", true);
            sqlce.AddField("Produtos", "PrecoMedioCusto", "money null", true);
            sqlce.AddField("Produtos", "Desconto1", "money null", true);
            sqlce.AddField("Produtos", "Desconto2", "money null", true);
            sqlce.AddField("Produtos", "Desconto3", "money null", true);
            sqlce.AddField("Produtos", "Lote", "nchar(1) null", true);
            sqlce.AddField("Produtos", "QtyConverteEtiquetas", "money null", true);
            sqlce.AddField("Produtos", "Existencia", "money null", true);
            sqlce.CreateIndex("Produtos1", "Produtos", "codigo", false, true);
            sqlce.CreateIndex("Produtos2", "Produtos", "descricao", false, true);
            #endregion Produtos

            #region Existências
            // Stock per product, warehouse, location and batch; only product and warehouse are
            // indexed.
            sqlce.CreateTable("ArmazensExistencia", true);
            sqlce.AddField("ArmazensExistencia", "Produto", "nchar(15) null", true);
            sqlce.AddField("ArmazensExistencia", "Armazem", "nchar(3) null", true);
            sqlce.AddField("ArmazensExistencia", "Localizacao", "nchar(5) null", true);
            sqlce.AddField("ArmazensExistencia", "Lote", "nchar(10) null", true);
            sqlce.AddField("ArmazensExistencia", "DataFabrico", "nchar(10) null", true);
            sqlce.AddField("ArmazensExistencia", "DataValidade", "nchar(10) null", true);
            sqlce.AddField("ArmazensExistencia", "Existencia", "money null", true);
            sqlce.CreateIndex("ArmazensExistencia1", "ArmazensExistencia", "produto,armazem", false, true);
            #endregion

            #region Transferências
            sqlce.CreateTable("TransferenciasArmazens", true);
            sqlce.AddField("TransferenciasArmazens", "Data", "nchar(10) null", true);
            sqlce.AddField("TransferenciasArmazens", "ArmazemOrigem", "nchar(3) null", true);
            sqlce.AddField("TransferenciasArmazens", "LocalizacaoOrigem", "nchar(5) null", true);
            sqlce.AddField("TransferenciasArmazens", "ArmazemDestino", "nchar(3) null", true);
            sqlce.AddField("TransferenciasArmazens", "LocalizacaoDestino", "nchar(5) null", true);
            sqlce.AddField("TransferenciasArmazens", "Lote", "nchar(10) null", true);
            sqlce.AddField("TransferenciasArmazens", "Produto", "nchar(15) null", true);
            sqlce.AddField("TransferenciasArmazens", "Quantidade", "money null", true);

            // Same table name, code and description layout as ProdutosInventarioTabelas, with a
            // longer code column.
            sqlce.CreateTable("TransferenciasTabelas", true);
            sqlce.AddField("TransferenciasTabelas", "Tabela", "nchar(128) null", true);
            sqlce.AddField("TransferenciasTabelas", "Codigo", "nchar(10) null", true);
            sqlce.AddField("TransferenciasTabelas", "Descricao", "nchar(50) null", true);
            sqlce.CreateIndex("TransferenciasTabelas1", "TransferenciasTabelas", "tabela,codigo", false, true);
            #endregion

            #endregion

            #region Actualiza Configura com data de Actualização



            // Separate connection to the config file, opened while the working file's SQLCE
            // connection is still open.
            SqlCeConnection conn_global = new SqlCeConnection(ConnStrDBConfig());
            conn_global.Open();

            SqlCeCommand install1_cmd = new SqlCeCommand();
            install1_cmd.Connection = conn_global;
            // Only rows with Activo equal to 1 are updated; with no active row nothing changes and
            // no error is raised.
            install1_cmd.CommandText = "Update Configura Set DBDate=@DBDate Where Activo=1";
            // Typed as DateTime so the column receives a date value rather than formatted text.
            install1_cmd.Parameters.Add("@DBDate", SqlDbType.DateTime).Value = EXEDate;


            install1_cmd.ExecuteNonQuery();
            install1_cmd.Dispose();
            conn_global.Close();
            conn_global.Dispose();

            // The working file's connection is closed only after the config update has run.
            sqlce.CloseConnection();

            Cursor.Current = Cursors.Default;


            #endregion
        }

        /// <summary>
        /// Loads connection settings from the config file: it prefers the row flagged active and,
        /// when none is, takes the first row in NomeEmpresa order and flags it active. Callers
        /// learn the outcome from existeconfig and the loaded fields.
        /// </summary>
        internal static bool LoadConfigura()
        {
            bool retval = false;
            // Reset first so that a missing row or an exception leaves it false.
            existeconfig = false;

            Cursor.Current = Cursors.WaitCursor;

            SqlCeConnection conn2 = new SqlCeConnection(ConnStrDBConfig());
            try
            {
                conn2.Open();

                // Activo is compared as the text '1', matching its nchar(1) column.
                SqlCeCommand comand2 = new SqlCeCommand("Select * from configura where activo='1' ", conn2);
                SqlCeDataReader Reader2;
                Reader2 = comand2.ExecuteReader();
                if (Reader2.Read())
                {
                    // NumRegisto is kept so the fallback path can flag this exact row as active.
                    NumRegistoActivo = Convert.ToInt32(Reader2["NumRegisto"]);
                    SQLServer = Reader2["SQLServer"].ToString().Trim();
                    SQLLogin = Reader2["SQLLogin"].ToString().Trim();
                    SQLPassword = Reader2["SQLPassword"].ToString().Trim();
                    SQLDatabase = Reader2["SQLDatabase"].ToString().Trim();
                    PathDB = Reader2["PathDB"].ToString().Trim();
                    Vendedor = Reader2["Vendedor"].ToString().Trim();
                    CodigoECNVendedor = Reader2["CodigoECNVendedor"].ToString().Trim();
                    UltimaImportacao = Reader2["ultimaimportacao"].ToString().Trim();
                    UltimaExportacao = Reader2["ultimaexportacao"].ToString().Trim();
                    printer_comport = Reader2["ImprimeComPort"].ToString().Trim();
                    printer_comspeed = Reader2["ImprimeComSpeed"].ToString().Trim();

                    // A NULL or unconvertible date throws inside Convert.ToDateTime; the empty
                    // catch keeps the field's previous value and lets loading continue.
                    try
                    {
                        UltimaImportacaoECN = Convert.ToDateTime(Reader2["ultimaimportacaoECN"]);
                    }
                    catch (Exception) { }
                    try
                    {
                        DBDate = Convert.ToDateTime(Reader2["DBDate"]);
                    }
                    catch (Exception) { }

                    existeconfig = true;



                }
                else
                {
                    // The reader is closed before the same command is re-run with new text.
                    Reader2.Close();
                    // Fallback when no row is active: the first row in NomeEmpresa order is loaded
                    // with the same fields as above.
                    comand2.CommandText = "Select * from Configura order by NomeEmpresa";
                    Reader2 = comand2.ExecuteReader();

                    if (Reader2.Read())
                    {
                        NumRegistoActivo = Convert.ToInt32(Reader2["NumRegisto"]);
                        SQLServer = Reader2["SQLServer"].ToString().Trim();
                        SQLLogin = Reader2["SQLLogin"].ToString().Trim();
                        SQLPassword = Reader2["SQLPassword"].ToString().Trim();
                        SQLDatabase = Reader2["SQLDatabase"].ToString().Trim();
                        PathDB = Reader2["PathDB"].ToString().Trim();
                        Vendedor = Reader2["Vendedor"].ToString().Trim();
                        CodigoECNVendedor = Reader2["CodigoECNVendedor"].ToString().Trim();
                        printer_comport = Reader2["ImprimeComPort"].ToString().Trim();
                        printer_comspeed = Reader2["ImprimeComSpeed"].ToString().Trim();
                        UltimaImportacao = Reader2["ultimaimportacao"].ToString().Trim();
                        UltimaExportacao = Reader2["ultimaexportacao"].ToString().Trim();
                        try
                        {
                            UltimaImportacaoECN = Convert.ToDateTime(Reader2["ultimaimportacaoECN"]);
                        }
                        catch (Exception) { }
                        try
                        {
                            DBDate = Convert.ToDateTime(Reader2["DBDate"]);
                        }
                        catch (Exception) { }

                        SqlCeCommand command1 = new SqlCeCommand();
                        command1.Connection = conn2;

                        // Flags the chosen row active so the next load finds it through the first
                        // query; no other row is touched.
                        command1.CommandText = string.Format("Update Configura set activo='1' where numregisto={0}", NumRegistoActivo);

                        command1.ExecuteNonQuery();
                        command1.Dispose();




                        // Set only after the update succeeds, so an exception in the update leaves
                        // existeconfig false even though the fields above are already loaded.
                        existeconfig = true;
                    }
                }
                // Runs for both branches, including when neither query found a row.
                Reader2.Close();
                Reader2.Dispose();
                conn2.Close();
                conn2.Dispose();
            }
            catch (Exception e)
            {
                // On any exception the cursor is reset, the connection disposed and the message
                // shown; fields read before the failure keep their new values.
                Cursor.Current = Cursors.Default;
                conn2.Dispose();
                MessageBox.Show(e.Message, "ERRO-LoadConfigura");
            }
            Cursor.Current = Cursors.Default;

            return retval;
        }
        /// <summary>
        /// Loads company settings from the Config table in the working file, so LoadConfigura must
        /// already have set PathDB, SQLServer and SQLDatabase.
        /// </summary>
        internal static bool LoadConfiguraEmpresa()
        {
            bool retval = false;

            Cursor.Current = Cursors.WaitCursor;

            SqlCeConnection conn2 = new SqlCeConnection(ConnStrDB());
            try
            {
                conn2.Open();

                // There is no ORDER BY, so when several rows exist, whichever row the reader
                // returns first is used.
                SqlCeCommand comand2 = new SqlCeCommand("Select * from Config", conn2);
                SqlCeDataReader Reader2;
                Reader2 = comand2.ExecuteReader();
                // With no row, the text settings are blanked but decimal counts and format strings
                // keep their current values.
                if (Reader2.Read())
                {
                    NomeEmpresa = Reader2["NomeEmpresa"].ToString().Trim();
                    VendedorNome = Reader2["VendedorNome"].ToString().Trim();
                    Config_Armazem = Reader2["Armazem"].ToString().Trim();
                    Config_Fornecedor_CodigoECN = Reader2["Fornecedor_CodigoECN"].ToString();
                    Config_Fornecedor_Contribuinte = Reader2["Fornecedor_Contribuinte"].ToString();
                    try
                    {

                        // All three counts are converted before any format string is built. A NULL
                        // DecimaisQuantidade, for instance, leaves DecimaisGeral updated while
                        // DecimaisQuantidade, DecimaisPreco and all three formats stay as they
                        // were.
                        Config_DecimaisGeral = Convert.ToInt32(Reader2["DecimaisGeral"]);
                        Config_DecimaisQuantidade = Convert.ToInt32(Reader2["DecimaisQuantidade"]);
                        Config_DecimaisPreco = Convert.ToInt32(Reader2["DecimaisPreco"]);

                        // new string('0', n) gives n zero placeholders after the point; a negative
                        // count throws ArgumentOutOfRangeException, which the empty catch below
                        // swallows.
                        string temp = new string('0', Config_DecimaisGeral);
                        Config_Format_DecimaisGeral = string.Format("#,###,###,##0.{0}", temp);

                        temp = new string('0', Config_DecimaisQuantidade);
                        Config_Format_DecimaisQuantidade = string.Format("#,###,###,##0.{0}", temp);

                        temp = new string('0', Config_DecimaisPreco);
                        // Only the price format ends in a euro sign; with DecimaisPreco 2 it is
                        // "#,###,###,##0.00€", which shows 1234.5 as 1,234.50€ under a culture
                        // using comma groups and point decimals.
                        Config_Format_DecimaisPreco = string.Format("#,###,###,##0.{0}€", temp);
                    }
                    catch
                    {
                    }



                }
                else
                {
                    NomeEmpresa = "";
                    VendedorNome = "";
                    Config_Armazem = "";
                    Config_Fornecedor_CodigoECN = "";
                    Config_Fornecedor_Contribuinte = "";
                }
                Reader2.Close();
                Reader2.Dispose();
                conn2.Close();
                conn2.Dispose();
            }
            catch (Exception e)
            {
                Cursor.Current = Cursors.Default;
                conn2.Dispose();
                MessageBox.Show(e.Message, "ERRO-LoadConfigura Empresa");
            }
            Cursor.Current = Cursors.Default;

            return retval;
        }

        #endregion

        #region Functions e Procedures

        #region Auxiliares de Conversões
        /// <summary>
        /// Converts through ToString and double.Parse under the current culture; null (its ToString
        /// throws inside the try), DBNull (whose text is empty) and unparsable text all give 0.
        /// </summary>
        internal static double drdouble(object value)
        {
            double retval = 0;
            try
            {
                retval = double.Parse(value.ToString());
            }
            catch (Exception)
            {
                retval = 0;
            }

            return retval;
        }
        /// <summary>
        /// Same pattern for int, so text with a decimal part such as "3.0" fails int.Parse and
        /// gives 0.
        /// </summary>
        internal static int drint(object value)
        {
            int retval = 0;
            try
            {
                retval = int.Parse(value.ToString());
            }
            catch (Exception)
            {
                retval = 0;
            }

            return retval;
        }

        #endregion

        #region Caracteres

        /// <summary>
        /// Left-pads strValue with chr up to intComp, so Zerar("42", 5, "0") gives "00042". A
        /// string already at or over intComp comes back untouched and untrimmed, and a null
        /// strValue throws at Length.
        /// </summary>
        internal static string Zerar(string strValue, int intComp, string chr)
        {
            string retval = "";
            if (strValue.Length >= intComp)
            {
                return strValue;
            }
            else
            {
                // The pad count uses the untrimmed length but the trimmed value is appended, so
                // Zerar("42 ", 5, "0") gives "0042"; a multi-character chr is repeated whole each
                // time.
                int intx = intComp - strValue.Length;
                for (int i = 1; i <= intx; i++)
                {
                    retval = retval + chr;
                }
                return retval + strValue.Trim();
            }
        }

        #endregion

        #region formatar
        /// <summary>
        /// Produces number text with '.' as the decimal point whatever the current culture.
        /// value.ToString() uses the culture, then digits and '-' are kept, the culture's decimal
        /// separator becomes '.', and every other character is dropped. Under a comma-decimal
        /// culture 1234.5 becomes "1234,5" and then "1234.5".
        /// </summary>
        internal static string CurrToSQL(double value)
        {
            string values = value.ToString();

            String decimalSeparator =
                System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            StringBuilder builder = new StringBuilder();
            foreach (char c in values)
            {
                try
                {
                    // int.Parse on one character succeeds only for a digit; anything else lands in
                    // the catch, which decides whether to keep it.
                    int.Parse(c.ToString());
                    builder.Append(c);
                }
                catch
                {
                    if (c == '-')
                    {
                        builder.Append(c);
                    }
                    else if (c.ToString() == decimalSeparator)
                    {
                        // Comparing c.ToString() with the separator matches only when that
                        // separator is a single character.
                        builder.Append(".");
                    }
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Reverse of CurrToSQL: trims, keeps digits and '-', turns each '.' into the current
        /// culture's decimal separator, drops everything else, then parses with the culture. Under
        /// a comma-decimal culture "12.5" becomes "12,5" and parses to 12.5; empty or unparsable
        /// text gives 0, and a null argument throws at Trim, outside the try.
        /// </summary>
        internal static double SQLToCurr(string value)
        {
            double retval = 0;
            string val = value.Trim();

            String decimalSeparator =
                System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            // Commas are dropped as non-digits, so "1,234.50" under a point-decimal culture
            // becomes "1234.50" and parses to 1234.5.
            StringBuilder builder = new StringBuilder();
            foreach (char c in val)
            {

                try
                {
                    int.Parse(c.ToString());
                    builder.Append(c);
                }
                catch
                {
                    if (c == '-')
                    {
                        builder.Append(c);
                    }
                    else if (c == '.')
                    {
                        builder.Append(decimalSeparator);
                    }
                }
            }

            try
            {
                retval = double.Parse(builder.ToString());
            }

            catch (Exception)
            {
                retval = 0;
            }
            return retval;
        }

        #endregion

        #region Contagens Inventário

        /// <summary>
        /// Counts products already counted, meaning rows with a non-NULL Quantidade; the caller
        /// passes an open connection to the working file and keeps ownership of it.
        /// </summary>
        public static int ContaInventariados(SqlCeConnection conn)
        {
            Cursor.Current = Cursors.WaitCursor;

            SqlCeCommand comm1 = new SqlCeCommand();
            comm1.Connection = conn;
            // count(produto) skips rows whose produto is NULL, so the two counts together cover
            // only rows that have a product code.
            comm1.CommandText = @"Select count(produto) from produtosinventario where quantidade is not null";
            object obj1 = comm1.ExecuteScalar();
            comm1.Dispose();

            Cursor.Current = Cursors.Default;

            // ExecuteScalar returns the count as an object; drint turns it, or a null result, into
            // an int.
            return drint(obj1);

        }
        /// <summary>
        /// Complement of ContaInventariados: counts rows whose Quantidade is still NULL, on the
        /// caller's open connection.
        /// </summary>
        public static int ContaPorInventariar(SqlCeConnection conn)
        {
            Cursor.Current = Cursors.WaitCursor;

            SqlCeCommand comm1 = new SqlCeCommand();
            comm1.Connection = conn;
            comm1.CommandText = @"Select count(produto) from produtosinventario where quantidade is null";
            object obj1 = comm1.ExecuteScalar();
            comm1.Dispose();

            Cursor.Current = Cursors.Default;

            return drint(obj1);

        }
        #endregion

        #region Pausa

        /// <summary>
        /// Pausa na execução de instruções.
        /// </summary>
        /// <param name="milisecs">Tempo de espera em milisegundos.</param>
        public static void Espera(double milisecs)
        {
            // Busy-waits: the loop re-reads DateTime.Now until the elapsed time reaches milisecs,
            // keeping the calling thread occupied and processing no window messages meanwhile.
            // Zero or a negative value returns after the first check.
            DateTime inicio = DateTime.Now;
            TimeSpan intervalo;

            do
            {
                intervalo = DateTime.Now - inicio;
            } while (!(intervalo.TotalMilliseconds >= milisecs));
        }

        #endregion

        #region Auto Encerramento
        /// <summary>
        /// Returns true when the device serial matches an entry of ai, or when DeviceInfo reports
        /// no serial at all; otherwise returns false and shows a warning unless reg is true.
        /// </summary>
        internal static bool CheckAE(bool reg)
        {
            bool retval = false;

            DeviceInfo deviceInfo = new DeviceInfo();

            if (deviceInfo.SerialNumber != null)
            {
                foreach (string st1 in ai)
                {
                    // Each hex entry is turned into its decimal text, so a match needs
                    // SerialNumber to be exactly those decimal digits, with no leading zeros or
                    // separators.
                    string serial1 = long.Parse(st1, System.Globalization.NumberStyles.HexNumber).ToString();
                    if (serial1 == deviceInfo.SerialNumber)
                    {
                        retval = true;
                        break;
                    }
                }
            }
            else
            {
                // A null serial is counted as a match.
                retval = true;
            }

            // reg only suppresses the message; the return value is the same either way.
            if (!retval && !reg)
            {
                MessageBox.Show("Este equipamento não está registado!\nEfectue o registo para que possa trabalhar normalmente!");
            }
            return retval;


        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Plain holder of three public int fields, with no behaviour of its own.
    /// </summary>
    public class TabDescontosArray
    {
        public int zero;
        public int um;
        public int dois;
    }


}
