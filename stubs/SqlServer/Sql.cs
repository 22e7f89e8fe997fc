// Stand-in for SQL Server: runs the T-SQL the program sends on SQLite. Only what is sent is
// translated (N'' strings, "with (nolock)", getdate(), identity columns, # and ## temporary tables,
// the server's case-insensitive text compare on the text columns of created tables), and each
// result column is described with the SQL Server type its declared type names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServer
{
    class SqlError : Exception
    {
        public readonly int Number;
        public readonly byte Class;

        public SqlError(int number, byte cls, string message) : base(message)
        {
            Number = number;
            Class = cls;
        }
    }

    /// <summary>
    /// What one statement gives back: a result set, a count of rows affected or a message.
    /// </summary>
    class Outcome
    {
        public Column[] Columns;
        public List<object[]> Rows;
        public long Count = -1;
        public byte Command;
        public string Info;
    }

    static class Sql
    {
        const RegexOptions Ci = RegexOptions.IgnoreCase;
        static readonly Regex Literals = new Regex(@"(?:(?<!\w)[Nn])?'(?:[^']|'')*'|--[^\n]*|/\*.*?\*/", RegexOptions.Singleline);
        static readonly Regex Placeholder = new Regex("\u0001(\\d+)\u0002");
        static readonly Regex NoLock = new Regex(@"\bwith\s*\(\s*nolock\s*\)", Ci);
        /// <summary>
        /// getdate() becomes SQLite's local time as text to the whole second, while SQL Server's
        /// datetime keeps fractions of a second.
        /// </summary>
        static readonly Regex GetDate = new Regex(@"\bgetdate\s*\(\s*\)", Ci);
        static readonly Regex MaxSize = new Regex(@"\(\s*max\s*\)", Ci);
        /// <summary>
        /// The seed and increment are dropped and the column becomes SQLite's 64-bit primary key,
        /// so numbering always starts at 1 and steps by 1. A table that also declares its own
        /// primary key is refused. SQL Server honours identity(seed, increment) alongside another
        /// key.
        /// </summary>
        static readonly Regex Identity = new Regex(@"\b\w+(\s*\([\d\s,]*\))?\s+identity\b(\s*\(\s*\d+\s*,\s*\d+\s*\))?", Ci);
        /// <summary>
        /// Both # and ## names become SQLite temporary tables of this one connection, so a ## table
        /// is not seen by other connections as a SQL Server global temporary table is.
        /// </summary>
        static readonly Regex TempName = new Regex(@"(?<![\w""@#])#{1,2}[A-Za-z_]\w*");
        static readonly Regex CreateTemp = new Regex(@"\bcreate\s+table\s+(?=""#)", Ci);
        static readonly Regex CreateTable = new Regex(@"\bcreate\s+(temp\s+)?table\s[^(]*\(", Ci);
        static readonly Regex TextType = new Regex(@"\b(n?char|n?varchar|n?text)\b(\s*\(\s*\d+\s*\))?", Ci);
        static readonly Regex StartJob = new Regex(@"^\s*exec(ute)?\s+(msdb\.(dbo)?\.)?sp_start_job\s+@job_name\s*=\s*(?:(@\w+)|[Nn]?'((?:[^']|'')*)')\s*;?\s*$", Ci);
        static readonly string[][] Errors =
        {
            new[] { "208", @"no such table: (\S+)", "Invalid object name '$1'." },
            new[] { "207", @"no such column: (\S+)", "Invalid column name '$1'." },
            new[] { "2627", @"UNIQUE constraint failed: (.+)", "Violation of UNIQUE KEY constraint. Cannot insert duplicate key ($1)." },
            new[] { "515", @"NOT NULL constraint failed: (\w+)\.(\w+)", "Cannot insert the value NULL into column '$2', table '$1'; column does not allow nulls. INSERT fails." },
            new[] { "547", @"(CHECK|FOREIGN KEY) constraint failed", "The statement conflicted with the $1 constraint." },
            new[] { "2714", @"(?:table|index) ""?([^"" ]+)""? already exists", "There is already an object named '$1' in the database." },
            new[] { "102", @"near ""(.*)"": syntax error", "Incorrect syntax near '$1'." },
        };

        public static string Translate(string tsql)
        {
            List<string> literals = new List<string>();
            string sql = Literals.Replace(tsql, m =>
            {
                if (m.Value[0] == '-' || m.Value[0] == '/')
                    return " ";
                literals.Add(m.Value.TrimStart('N', 'n'));
                return "\u0001" + (literals.Count - 1) + "\u0002";
            });
            sql = NoLock.Replace(sql, "");
            sql = GetDate.Replace(sql, "datetime('now','localtime')");
            sql = MaxSize.Replace(sql, "(2147483647)");
            sql = Identity.Replace(sql, "integer primary key autoincrement");
            sql = TempName.Replace(sql, "\"$0\"");
            sql = CreateTemp.Replace(sql, "create temp table ");
            sql = AddCollation(sql);
            return Placeholder.Replace(sql, m => literals[int.Parse(m.Groups[1].Value)]);
        }

        /// <summary>
        /// Gives the text columns of each created table the server's collation.
        /// </summary>
        static string AddCollation(string sql)
        {
            StringBuilder sb = new StringBuilder();
            int pos = 0;
            foreach (Match m in CreateTable.Matches(sql))
            {
                if (m.Index < pos)
                    continue;
                int start = m.Index + m.Length, end = start, depth = 1;
                while (end < sql.Length && depth > 0)
                {
                    if (sql[end] == '(') depth++;
                    else if (sql[end] == ')') depth--;
                    end++;
                }
                sb.Append(sql, pos, start - pos);
                sb.Append(TextType.Replace(sql.Substring(start, end - start), "$0 collate SQLSERVER"));
                pos = end;
            }
            sb.Append(sql, pos, sql.Length - pos);
            return sb.ToString();
        }

        /// <summary>
        /// Runs a script (a job step or a batch of the sample) whose results nobody reads.
        /// </summary>
        public static void Script(SqliteConnection conn, string tsql)
        {
            using (SqliteCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = Translate(tsql);
                cmd.ExecuteNonQuery();
            }
        }

        public static List<Outcome> Execute(Catalog catalog, string database, SqliteConnection conn, string tsql, List<KeyValuePair<string, object>> parameters)
        {
            Match job = StartJob.Match(tsql);
            if (job.Success)
            {
                if (!job.Groups[2].Success && !database.Equals("MSDB", StringComparison.OrdinalIgnoreCase))
                    throw new SqlError(2812, 16, "Could not find stored procedure 'sp_start_job'.");
                string name = job.Groups[4].Success ? Convert.ToString(Parameter(parameters, job.Groups[4].Value)) : job.Groups[5].Value.Replace("''", "'");
                catalog.StartJob(name);
                return new List<Outcome> { new Outcome { Info = string.Format("Job '{0}' started successfully.", name) } };
            }

            List<Outcome> outcomes = new List<Outcome>();
            try
            {
                using (SqliteCommand cmd = conn.CreateCommand())
                {
                    // The whole batch goes to SQLite as one command. When it yields no result set,
                    // a single count is sent, named after its first statement's kind, where SQL
                    // Server sends a count for each statement.
                    cmd.CommandText = Translate(tsql);
                    foreach (KeyValuePair<string, object> p in parameters)
                        cmd.Parameters.AddWithValue(p.Key, p.Value);
                    using (SqliteDataReader rd = cmd.ExecuteReader())
                    {
                        do
                        {
                            if (rd.FieldCount > 0)
                                outcomes.Add(ReadResult(rd));
                        } while (rd.NextResult());
                        rd.Close();
                        if (outcomes.Count == 0)
                        {
                            byte command = CommandOf(cmd.CommandText);
                            outcomes.Add(new Outcome { Command = command, Count = command != 0 ? rd.RecordsAffected : -1 });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw ToSqlError(e);
            }
            return outcomes;
        }

        static object Parameter(List<KeyValuePair<string, object>> parameters, string name)
        {
            foreach (KeyValuePair<string, object> p in parameters)
                if (p.Key.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return p.Value;
            throw new SqlError(137, 15, string.Format("Must declare the scalar variable \"{0}\".", name));
        }

        /// <summary>
        /// The statement kind a DONE token names: SELECT, INSERT, DELETE, UPDATE, or none (no count).
        /// </summary>
        static byte CommandOf(string sql)
        {
            switch (Regex.Match(sql, @"^\s*(\w*)").Groups[1].Value.ToLowerInvariant())
            {
                case "select": return 0xC1;
                case "insert": return 0xC3;
                case "delete": return 0xC4;
                case "update": return 0xC5;
                default: return 0;
            }
        }

        static Outcome ReadResult(SqliteDataReader rd)
        {
            List<object[]> rows = new List<object[]>();
            while (rd.Read())
            {
                object[] row = new object[rd.FieldCount];
                for (int i = 0; i < row.Length; i++)
                    row[i] = rd.GetValue(i);
                rows.Add(row);
            }
            Column[] columns = new Column[rd.FieldCount];
            for (int i = 0; i < columns.Length; i++)
                columns[i] = Column.Describe(rd.GetName(i), rd.GetDataTypeName(i), rows, i);
            return new Outcome { Columns = columns, Rows = rows, Count = rows.Count, Command = 0xC1 };
        }

        public static SqlError ToSqlError(Exception e)
        {
            if (e is SqlError)
                return (SqlError)e;
            if (e is FormatException || e is InvalidCastException || e is OverflowException)
                return new SqlError(245, 16, "Conversion failed: " + e.Message);
            string message = e.Message.Substring(e.Message.LastIndexOfAny(new[] { '\r', '\n' }) + 1).Trim();
            foreach (string[] rule in Errors)
            {
                Match m = Regex.Match(message, rule[1]);
                if (m.Success)
                    return new SqlError(int.Parse(rule[0]), 16, m.Result(rule[2]));
            }
            return new SqlError(50000, 16, message);
        }
    }

    /// <summary>
    /// A result column with the TDS type it is sent as; Describe also turns the values into that type.
    /// </summary>
    class Column
    {
        public const byte IntN = 0x26, BitN = 0x68, MoneyN = 0x6E, FloatN = 0x6D, DateTimeN = 0x6F, DecimalN = 0x6A, NChar = 0xEF, NVarChar = 0xE7, NText = 0x63;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public string Name;
        public byte Type;
        public int Size;
        public byte Precision, Scale;

        public static Column Describe(string name, string declared, List<object[]> rows, int i)
        {
            Column c = new Column { Name = name, Type = NVarChar };
            Match m = Regex.Match(declared ?? "", @"^\s*(\w+)\s*(?:\(\s*(\w+)\s*(?:,\s*(\d+)\s*)?\))?");
            string size = m.Groups[2].Value.ToLowerInvariant();
            switch (m.Groups[1].Value.ToLowerInvariant())
            {
                case "tinyint": c.Type = IntN; c.Size = 1; break;
                case "smallint": c.Type = IntN; c.Size = 2; break;
                case "int": c.Type = IntN; c.Size = 4; break;
                case "bigint":
                // An int identity column is rewritten to integer, so it is described here as
                // bigint, where SQL Server sends it as int.
                case "integer": c.Type = IntN; c.Size = 8; break;
                case "bit": c.Type = BitN; c.Size = 1; break;
                case "money":
                case "smallmoney": c.Type = MoneyN; c.Size = 8; break;
                case "float":
                case "real":
                case "double": c.Type = FloatN; c.Size = 8; break;
                case "datetime":
                case "smalldatetime":
                // A date column is sent as datetime, not as SQL Server's date type.
                case "date": c.Type = DateTimeN; c.Size = 8; break;
                case "numeric":
                case "decimal":
                    c.Type = DecimalN;
                    c.Precision = (byte)Math.Min(38, size.Length > 0 ? int.Parse(size) : 18);
                    c.Scale = (byte)(m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0);
                    c.Size = c.Precision <= 9 ? 5 : c.Precision <= 19 ? 9 : c.Precision <= 28 ? 13 : 17;
                    break;
                case "char":
                case "nchar": c.Type = NChar; c.Size = size.Length > 0 ? int.Parse(size) : 1; break;
                case "varchar":
                // char and varchar columns are sent as Unicode nchar and nvarchar, unlike SQL
                // Server, which sends them as non-Unicode types.
                case "nvarchar": c.Size = size.Length > 0 ? int.Parse(size) : 1; break;
                case "text":
                case "ntext": c.Type = NText; break;
                default: c.FromValues(rows, i); break;
            }
            int longest = 0;
            foreach (object[] row in rows)
            {
                row[i] = c.Convert(row[i]);
                if (row[i] is string)
                    longest = Math.Max(longest, ((string)row[i]).Length);
            }
            if (c.Type == NChar || c.Type == NVarChar)
            {
                // SQLite does not enforce declared lengths, so longer strings are stored and the
                // column size grows to fit them; SQL Server refuses them with a truncation error.
                // Past 4000 characters, nvarchar(max) included, the column is sent as ntext rather
                // than as nvarchar(max).
                c.Size = Math.Max(c.Size, longest);
                if (c.Size > 4000)
                    c.Type = NText;
            }
            return c;
        }

        /// <summary>
        /// A column with no declared type (an expression such as count(*)) takes the type of its values.
        /// </summary>
        void FromValues(List<object[]> rows, int i)
        {
            Size = 1;
            foreach (object[] row in rows)
            {
                object v = row[i];
                if (v is long || v is int || v is short || v is byte)
                {
                    long l = System.Convert.ToInt64(v);
                    if (Type != FloatN)
                    {
                        Type = IntN;
                        Size = l < int.MinValue || l > int.MaxValue || Size == 8 ? 8 : 4;
                    }
                }
                else if (v is double || v is float || v is decimal) { Type = FloatN; Size = 8; }
                else if (v is bool) { Type = BitN; Size = 1; }
                else if (v is DateTime) { Type = DateTimeN; Size = 8; }
                else if (!(v is DBNull) && v != null) { Type = NVarChar; Size = 1; return; }
            }
            if (Type == IntN && Size == 1)
                Size = 4;
        }

        object Convert(object v)
        {
            if (v == null || v is DBNull)
                return DBNull.Value;
            switch (Type)
            {
                case IntN:
                    long l = System.Convert.ToInt64(v, Inv);
                    long min = Size == 1 ? 0 : -(1L << (8 * Size - 1)), max = Size == 1 ? 255 : (1L << (8 * Size - 1)) - 1;
                    // SQLite stores a value outside the declared integer type, and it only fails
                    // here, when read, whereas SQL Server refuses it when it is written.
                    if (Size < 8 && (l < min || l > max))
                        throw new SqlError(8115, 16, "Arithmetic overflow error converting expression to an integer type.");
                    return l;
                case BitN: return v is bool ? (bool)v : System.Convert.ToInt64(v, Inv) != 0;
                case MoneyN: return Math.Round(System.Convert.ToDecimal(v, Inv), 4);
                case DecimalN: return Math.Round(System.Convert.ToDecimal(v, Inv), Scale);
                case FloatN: return System.Convert.ToDouble(v, Inv);
                case DateTimeN: return v is DateTime ? (DateTime)v : DateTime.Parse(System.Convert.ToString(v, Inv), Inv);
                default:
                    string s = v is DateTime ? ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.fff", Inv) : System.Convert.ToString(v, Inv);
                    return Type == NChar ? s.PadRight(Size) : s;
            }
        }
    }
}
