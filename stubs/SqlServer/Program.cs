// Stand-in for the central SQL Server: a TDS server on 127.0.0.1 that keeps each database in an
// SQLite file of the data folder (<NAME>.sqlite) and runs the SQL Server Agent jobs kept in MSDB.
// Usage: SqlServer.exe <port> <data folder> [--init <database> <script.sql>]
// --init runs the script (GO batches, "use <database>" switches) when the database's file is missing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;
using Mono.Unix;
using Mono.Unix.Native;

namespace SqlServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2 && !(args.Length == 5 && args[2] == "--init"))
            {
                Console.Error.WriteLine("usage: SqlServer.exe <port> <data folder> [--init <database> <script.sql>]");
                return 2;
            }
            int port = int.Parse(args[0], CultureInfo.InvariantCulture);
            Catalog catalog = new Catalog(Path.GetFullPath(args[1]));
            if (args.Length == 5)
                catalog.Init(args[3], args[4]);

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            UnixSignal[] signals = { new UnixSignal(Signum.SIGTERM), new UnixSignal(Signum.SIGINT) };
            Thread stopper = new Thread(() => { UnixSignal.WaitAny(signals); listener.Stop(); });
            stopper.IsBackground = true;
            stopper.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:{0}, data in {1}", port, catalog.Folder);

            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    break;
                }
                Thread session = new Thread(new TdsSession(client, catalog).Run);
                session.IsBackground = true;
                session.Start();
            }
            return 0;
        }
    }

    /// <summary>
    /// The databases of the server, one SQLite file each. MSDB always exists and holds the job steps.
    /// </summary>
    class Catalog
    {
        public readonly string Folder;

        public Catalog(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
            SqliteFunction.RegisterFunction(typeof(SqlServerCollation));
            using (SqliteConnection msdb = Open("MSDB"))
                Sql.Script(msdb, "create table if not exists sysjobsteps (job_name nvarchar(128) not null, step_id int not null, database_name nvarchar(128) not null, command nvarchar(max) not null)");
        }

        string PathOf(string database)
        {
            return Path.Combine(Folder, database.ToUpperInvariant() + ".sqlite");
        }

        public bool Exists(string database)
        {
            return database.Length > 0 && database.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && File.Exists(PathOf(database));
        }

        public SqliteConnection Open(string database)
        {
            SqliteConnection conn = new SqliteConnection("Data Source=" + PathOf(database) + ";Version=3");
            conn.Open();
            using (SqliteCommand cmd = conn.CreateCommand())
            {
                // SQLite locks a whole database file while it writes, so writers on one database
                // wait here up to 30 seconds and then fail. SQL Server, by contrast, locks rows
                // and pages.
                cmd.CommandText = "pragma busy_timeout = 30000";
                cmd.ExecuteNonQuery();
            }
            return conn;
        }

        public void Init(string database, string script)
        {
            if (Exists(database))
                return;
            string current = database;
            foreach (string batch in Regex.Split(File.ReadAllText(script), @"^\s*go\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                Match use = Regex.Match(batch, @"^\s*use\s+\[?(\w+)\]?\s*;?\s*$", RegexOptions.IgnoreCase);
                if (use.Success)
                    current = use.Groups[1].Value;
                else if (batch.Trim().Length > 0)
                    using (SqliteConnection conn = Open(current))
                        Sql.Script(conn, batch);
            }
        }

        /// <summary>
        /// sp_start_job: the job runs on its own thread, as SQL Server Agent runs it, while the caller goes on.
        /// </summary>
        public void StartJob(string job)
        {
            List<string[]> steps = new List<string[]>();
            using (SqliteConnection msdb = Open("MSDB"))
            using (SqliteCommand cmd = msdb.CreateCommand())
            {
                cmd.CommandText = "select database_name, command from sysjobsteps where job_name = @job order by step_id";
                cmd.Parameters.AddWithValue("@job", job);
                using (SqliteDataReader rd = cmd.ExecuteReader())
                    while (rd.Read())
                        steps.Add(new string[] { rd.GetString(0), rd.GetString(1) });
            }
            if (steps.Count == 0)
                throw new SqlError(14262, 16, string.Format("The specified @job_name ('{0}') does not exist.", job));

            // Each call starts a new run, even while the same job is still running; SQL Server
            // Agent refuses such a request. Steps always run in step_id order, and the first
            // failing step ends the job. The failure goes only to standard error, with no job
            // history kept.
            Thread agent = new Thread(() =>
            {
                for (int i = 0; i < steps.Count; i++)
                {
                    try
                    {
                        if (!Exists(steps[i][0]))
                            throw new SqlError(911, 16, string.Format("Database '{0}' does not exist.", steps[i][0]));
                        using (SqliteConnection conn = Open(steps[i][0]))
                            Sql.Script(conn, steps[i][1]);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("Job '{0}' step {1} failed: {2}", job, i + 1, Sql.ToSqlError(e).Message);
                        return;
                    }
                }
            });
            agent.IsBackground = true;
            agent.Start();
        }
    }

    /// <summary>
    /// Text comparison of the server's default collation: case-insensitive, trailing spaces ignored.
    /// </summary>
    [SqliteFunction(Name = "SQLSERVER", FuncType = FunctionType.Collation)]
    class SqlServerCollation : SqliteFunction
    {
        public override int Compare(string param1, string param2)
        {
            return CultureInfo.InvariantCulture.CompareInfo.Compare(param1.TrimEnd(' '), param2.TrimEnd(' '), CompareOptions.IgnoreCase);
        }
    }
}
