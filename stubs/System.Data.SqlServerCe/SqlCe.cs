// Stand-in for SQL Server Compact (System.Data.SqlServerCe) over SQLite: the classes and members the
// program calls, handing the work to Mono.Data.Sqlite. Tradutor.cs turns the T-SQL they send into
// SQLite's dialect and gives values back typed as SQL Server Compact types them.
using System.Collections.Generic;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeEngine : IDisposable
    {
        private string connectionString;

        public SqlCeEngine(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>Fails when the file already exists.</summary>
        public void CreateDatabase()
        {
            string ficheiro = Sqlite.Ficheiro(connectionString);
            if (File.Exists(ficheiro))
                throw new IOException(string.Format("File already exists. Try using a different database name. [ File name = {0} ]", ficheiro));
            // A log left behind by a deleted file of the same name would be replayed into the new one.
            File.Delete(ficheiro + "-wal");
            File.Delete(ficheiro + "-shm");
            Sqlite.Abre(ficheiro).Dispose();
        }

        /// <summary>Holds nothing open between calls.</summary>
        public void Dispose()
        {
        }
    }

    public class SqlCeConnection : IDisposable
    {
        private string connectionString;
        private SqliteConnection sqlite;

        public SqlCeConnection(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public ConnectionState State
        {
            get { return sqlite == null ? ConnectionState.Closed : ConnectionState.Open; }
        }

        public void Open()
        {
            if (sqlite != null)
                throw new InvalidOperationException("The connection is already open.");
            string ficheiro = Sqlite.Ficheiro(connectionString);
            if (!File.Exists(ficheiro))
                throw new FileNotFoundException(string.Format("The database file cannot be found. Check the path to the database. [ File name = {0} ]", ficheiro), ficheiro);
            sqlite = Sqlite.Abre(ficheiro);
        }

        /// <summary>A transaction still open is rolled back.</summary>
        public void Close()
        {
            if (sqlite == null)
                return;
            sqlite.Dispose();
            sqlite = null;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// SQLite has one transaction per connection: every command on this connection runs in it
        /// until it ends, whether or not the command names it.
        /// </summary>
        public SqlCeTransaction BeginTransaction()
        {
            Executa("BEGIN IMMEDIATE");
            return new SqlCeTransaction(this);
        }

        internal SqliteConnection Ligacao()
        {
            if (sqlite == null)
                throw new InvalidOperationException("The connection is not open.");
            return sqlite;
        }

        internal void Executa(string sql)
        {
            using (SqliteCommand comando = Ligacao().CreateCommand())
            {
                comando.CommandText = sql;
                comando.ExecuteNonQuery();
            }
        }
    }

    public class SqlCeTransaction : IDisposable
    {
        /// <summary>Null once the transaction is committed or rolled back.</summary>
        private SqlCeConnection connection;

        internal SqlCeTransaction(SqlCeConnection connection)
        {
            this.connection = connection;
        }

        public void Commit()
        {
            Termina("COMMIT");
        }

        public void Rollback()
        {
            Termina("ROLLBACK");
        }

        public void Dispose()
        {
            if (connection != null && connection.State == ConnectionState.Open)
                Rollback();
            connection = null;
        }

        private void Termina(string sql)
        {
            if (connection == null)
                throw new InvalidOperationException("This transaction has already been committed or rolled back.");
            connection.Executa(sql);
            connection = null;
        }
    }

    public class SqlCeParameter
    {
        internal string nome;
        /// <summary>Null when the parameter was made from a name and a value only.</summary>
        internal SqlDbType? tipo;
        internal int tamanho;

        public SqlCeParameter(string parameterName, object value)
        {
            nome = parameterName;
            Value = value;
        }

        internal SqlCeParameter(string parameterName, SqlDbType dbType, int size)
        {
            nome = parameterName;
            tipo = dbType;
            tamanho = size;
        }

        public object Value { get; set; }
    }

    public class SqlCeParameterCollection
    {
        private List<SqlCeParameter> lista = new List<SqlCeParameter>();

        public SqlCeParameter Add(string parameterName, SqlDbType dbType)
        {
            return Add(parameterName, dbType, 0);
        }

        /// <summary>A text value longer than size is cut to size when sent.</summary>
        public SqlCeParameter Add(string parameterName, SqlDbType dbType, int size)
        {
            return Add(new SqlCeParameter(parameterName, dbType, size));
        }

        public SqlCeParameter Add(SqlCeParameter value)
        {
            lista.Add(value);
            return value;
        }

        public void Clear()
        {
            lista.Clear();
        }

        /// <summary>Names match without regard to case, with or without the leading '@'.</summary>
        internal SqlCeParameter Procura(string nome)
        {
            foreach (SqlCeParameter p in lista)
            {
                if (string.Equals(p.nome.TrimStart('@'), nome, StringComparison.OrdinalIgnoreCase))
                    return p;
            }
            return null;
        }
    }

    public class SqlCeCommand : IDisposable
    {
        private SqlCeParameterCollection parameters = new SqlCeParameterCollection();

        public SqlCeCommand()
        {
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }

        public SqlCeConnection Connection { get; set; }

        /// <summary>
        /// Kept but not needed to run: the command runs in whatever transaction its connection has
        /// open, so one whose transaction has ended runs on its own.
        /// </summary>
        public SqlCeTransaction Transaction { get; set; }

        public SqlCeParameterCollection Parameters
        {
            get { return parameters; }
        }

        public int ExecuteNonQuery()
        {
            Traducao traducao;
            using (SqliteCommand comando = Prepara(out traducao))
                return comando.ExecuteNonQuery();
        }

        public SqlCeDataReader ExecuteReader()
        {
            Traducao traducao;
            SqliteCommand comando = Prepara(out traducao);
            try
            {
                return new SqlCeDataReader(comando, comando.ExecuteReader(), traducao);
            }
            catch
            {
                comando.Dispose();
                throw;
            }
        }

        /// <summary>The first column of the first row, or null when there is no row.</summary>
        public object ExecuteScalar()
        {
            using (SqlCeDataReader leitor = ExecuteReader())
                return leitor.Read() ? leitor.Valor(0) : null;
        }

        public void Dispose()
        {
        }

        /// <summary>A parameter that the text does not use is left out; one it uses must be there.</summary>
        private SqliteCommand Prepara(out Traducao traducao)
        {
            if (Connection == null)
                throw new InvalidOperationException("The Connection property has not been initialized.");
            traducao = Tradutor.Traduz(CommandText);
            SqliteCommand comando = Connection.Ligacao().CreateCommand();
            comando.CommandText = traducao.Texto;
            foreach (string nome in traducao.Parametros)
            {
                SqlCeParameter p = parameters.Procura(nome);
                if (p == null)
                {
                    comando.Dispose();
                    throw new InvalidOperationException(string.Format("The parameterized query expects the parameter @{0}, which was not supplied.", nome));
                }
                comando.Parameters.Add(new SqliteParameter("@" + nome, Tipos.ValorParametro(p)));
            }
            return comando;
        }
    }

    public class SqlCeDataReader : IDisposable
    {
        private SqliteCommand comando;
        private SqliteDataReader leitor;
        private Traducao traducao;

        internal SqlCeDataReader(SqliteCommand comando, SqliteDataReader leitor, Traducao traducao)
        {
            this.comando = comando;
            this.leitor = leitor;
            this.traducao = traducao;
        }

        public bool Read()
        {
            return leitor.Read();
        }

        /// <summary>Names match without regard to case; of two columns with one name, the first.</summary>
        public object this[string name]
        {
            get
            {
                for (int i = 0; i < leitor.FieldCount; i++)
                {
                    if (string.Equals(leitor.GetName(i), name, StringComparison.OrdinalIgnoreCase))
                        return Valor(i);
                }
                throw new IndexOutOfRangeException(name);
            }
        }

        public void Close()
        {
            if (leitor == null)
                return;
            leitor.Dispose();
            comando.Dispose();
            leitor = null;
        }

        public void Dispose()
        {
            Close();
        }

        internal int Colunas
        {
            get { return leitor.FieldCount; }
        }

        internal string Nome(int i)
        {
            return leitor.GetName(i);
        }

        /// <summary>
        /// The SQL type of a column: the declared one for a table's column, else the one the
        /// select list gives (such as int for count(*)), else "".
        /// </summary>
        internal string TipoSql(int i)
        {
            string declarado = leitor.GetDataTypeName(i);
            return string.IsNullOrEmpty(declarado) ? traducao.TipoColuna(i, leitor.FieldCount) : declarado;
        }

        internal object Valor(int i)
        {
            return Tipos.Valor(leitor.GetValue(i), TipoSql(i));
        }
    }

    public class SqlCeDataAdapter : IDisposable
    {
        private SqlCeCommand selectCommand;

        public SqlCeDataAdapter(SqlCeCommand selectCommand)
        {
            this.selectCommand = selectCommand;
        }

        /// <summary>
        /// Adds one column per result column, typed from its SQL type (or from its first value when
        /// that is unknown), and one unchanged row per result row. A name met again gets 1, 2 and
        /// so on added, so "select Quantidade,*" gives Quantidade and Quantidade1.
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            using (SqlCeDataReader leitor = selectCommand.ExecuteReader())
            {
                int n = leitor.Colunas;
                List<object[]> linhas = new List<object[]>();
                while (leitor.Read())
                {
                    object[] valores = new object[n];
                    for (int i = 0; i < n; i++)
                        valores[i] = leitor.Valor(i);
                    linhas.Add(valores);
                }

                DataColumn[] colunas = new DataColumn[n];
                HashSet<string> nomes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < n; i++)
                {
                    Type tipo = Tipos.TipoNet(leitor.TipoSql(i));
                    for (int l = 0; tipo == null && l < linhas.Count; l++)
                    {
                        if (!(linhas[l][i] is DBNull))
                            tipo = linhas[l][i].GetType();
                    }
                    string nome = leitor.Nome(i);
                    for (int k = 1; !nomes.Add(nome); k++)
                        nome = leitor.Nome(i) + k;
                    colunas[i] = dataTable.Columns.Contains(nome) ? dataTable.Columns[nome] : dataTable.Columns.Add(nome, tipo ?? typeof(string));
                }

                dataTable.BeginLoadData();
                foreach (object[] valores in linhas)
                {
                    DataRow linha = dataTable.NewRow();
                    for (int i = 0; i < n; i++)
                        linha[colunas[i]] = valores[i];
                    dataTable.Rows.Add(linha);
                    linha.AcceptChanges();
                }
                dataTable.EndLoadData();
                return linhas.Count;
            }
        }

        public void Dispose()
        {
        }
    }
}
