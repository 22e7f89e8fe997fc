// Stand-in for SQL Server: one client connection speaking TDS 7.4 as the SqlClient of the program
// does: pre-login (no encryption), login (any user and password), SQL batches, sp_executesql
// requests, transaction-manager requests (begin, commit, rollback), attention and the reset of a
// pooled connection. Each connection has its own SQLite connection, so its temporary tables go
// with it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServer
{
    class TdsSession
    {
        const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        const ushort More = 0x01, Failed = 0x02, Counted = 0x10, Attention = 0x20;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // Latin1, case-insensitive, code page 1252
        static int lastSpid = 50;
        static long lastTransaction;

        readonly TcpClient client;
        readonly NetworkStream net;
        readonly Catalog catalog;
        readonly int spid = Interlocked.Increment(ref lastSpid);
        readonly MemoryStream output = new MemoryStream();
        readonly BinaryWriter w;
        int packetSize = 4096;
        string loginDatabase, database;
        SqliteConnection conn;
        long transaction;

        public TdsSession(TcpClient client, Catalog catalog)
        {
            this.client = client;
            this.catalog = catalog;
            net = client.GetStream();
            w = new BinaryWriter(output, Encoding.Unicode);
        }

        public void Run()
        {
            try
            {
                byte type, status;
                byte[] message;
                while (ReadMessage(out type, out status, out message))
                {
                    if (conn == null && type != 0x12 && type != 0x10)
                        break;
                    if ((status & 0x08) != 0 && conn != null)
                        Reset();
                    bool open = Serve(type, message);
                    Flush();
                    if (!open)
                        break;
                }
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is SocketException))
                    Console.Error.WriteLine("Connection {0} closed: {1}", spid, e.Message);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
                client.Close();
            }
        }

        bool Serve(byte type, byte[] message)
        {
            switch (type)
            {
                case 0x12: PreLogin(); return true;
                case 0x10: return Login(new Reader(message));
                case 0x01: Batch(new Reader(message)); return true;
                case 0x03: Rpc(new Reader(message)); return true;
                case 0x0E: TransactionRequest(new Reader(message)); return true;
                // Requests are served one at a time on this thread, so an attention is only read
                // after the request has finished. It is acknowledged but cancels nothing, unlike
                // SQL Server, which stops the running request.
                case 0x06: WriteDone(Done, Attention, 0, 0); return true;
                default: return false;
            }
        }

        /// <summary>
        /// A pooled connection taken again: its transaction and temporary tables go, its database is the login's.
        /// </summary>
        void Reset()
        {
            conn.Dispose();
            transaction = 0;
            database = loginDatabase;
            conn = catalog.Open(database);
            EnvChange(18, new byte[0], new byte[0]);
        }

        void PreLogin()
        {
            // The encryption option says encryption is not supported, so a client that requires
            // encryption cannot connect, while SQL Server offers TLS.
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Write((byte)i);
                w.Write(BigEndian((ushort)offset));
                w.Write(BigEndian((ushort)options[i].Length));
                offset += options[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (byte[] option in options)
                w.Write(option);
        }

        bool Login(Reader r)
        {
            int size = (int)r.U32At(8);
            if (size >= 512 && size <= 32767)
                packetSize = size;
            string user = r.StringAt(r.U16At(40), r.U16At(42));
            string db = r.StringAt(r.U16At(68), r.U16At(70));
            if (!catalog.Exists(db))
            {
                Message(0xAA, 4060, 11, string.Format("Cannot open database \"{0}\" requested by the login. The login failed.", db));
                Message(0xAA, 18456, 14, string.Format("Login failed for user '{0}'.", user));
                WriteDone(Done, Failed, 0, 0);
                return false;
            }
            loginDatabase = database = db;
            conn = catalog.Open(db);
            EnvChange(1, db, "master");
            EnvChange(7, Collation, new byte[0]);
            EnvChange(4, packetSize.ToString(), "4096");
            const string name = "Microsoft SQL Server";
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + name.Length * 2 + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarChar(name);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            WriteDone(Done, 0, 0, 0);
            return true;
        }

        void Batch(Reader r)
        {
            r.SkipAllHeaders();
            Execute(r.String(r.Remaining / 2), new List<KeyValuePair<string, object>>(), false);
        }

        void Rpc(Reader r)
        {
            List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>();
            string proc;
            try
            {
                r.SkipAllHeaders();
                int nameLength = r.U16();
                // Only sp_executesql is run, whether given by name or by its procedure id. Any
                // other procedure gets error 2812 below, where SQL Server would run it.
                proc = nameLength == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "") : r.String(nameLength);
                r.U16();
                while (r.Remaining > 0)
                {
                    string name = r.String(r.U8());
                    // Each parameter's status flags are skipped and no RETURNVALUE token is ever
                    // written, so output parameters get no value back, unlike SQL Server.
                    r.U8();
                    values.Add(new KeyValuePair<string, object>(name, r.Value()));
                }
            }
            catch (SqlError e)
            {
                Message(0xAA, e.Number, e.Class, e.Message);
                WriteDone(DoneProc, Failed, 0, 0);
                return;
            }
            if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || values.Count == 0 || !(values[0].Value is string))
            {
                Message(0xAA, 2812, 16, string.Format("Could not find stored procedure '{0}'.", proc));
                WriteDone(DoneProc, Failed, 0, 0);
                return;
            }
            // The second value, the parameter declarations, is not read, so parameters keep the
            // types they were sent in rather than being converted to the declared types as in SQL
            // Server.
            Execute((string)values[0].Value, values.GetRange(Math.Min(2, values.Count), values.Count - Math.Min(2, values.Count)), true);
        }

        void Execute(string sql, List<KeyValuePair<string, object>> parameters, bool inProc)
        {
            byte done = inProc ? DoneInProc : Done;
            ushort status = 0;
            try
            {
                List<Outcome> outcomes = Sql.Execute(catalog, database, conn, sql, parameters);
                for (int i = 0; i < outcomes.Count; i++)
                {
                    Outcome o = outcomes[i];
                    ushort more = inProc || i < outcomes.Count - 1 ? More : (ushort)0;
                    if (o.Info != null)
                        Message(0xAB, 0, 0, o.Info);
                    if (o.Columns != null)
                    {
                        ColumnMetadata(o.Columns);
                        foreach (object[] row in o.Rows)
                            Row(o.Columns, row);
                    }
                    WriteDone(done, (ushort)(more | (o.Count >= 0 ? Counted : 0)), o.Command, Math.Max(0, o.Count));
                }
            }
            catch (Exception e)
            {
                SqlError error = Sql.ToSqlError(e);
                Message(0xAA, error.Number, error.Class, error.Message);
                WriteDone(done, (ushort)(Failed | (inProc ? More : 0)), 0, 0);
                status = Failed;
            }
            if (inProc)
            {
                w.Write((byte)0x79);
                w.Write(status == 0 ? 0 : -6);
                WriteDone(DoneProc, status, 0, 0);
            }
        }

        void TransactionRequest(Reader r)
        {
            try
            {
                r.SkipAllHeaders();
                int request = r.U16();
                // Only begin, commit and rollback are served. The isolation level and name sent
                // with a begin are not read, so SQLite's plain begin is used, and savepoint
                // requests are refused.
                if (request == 5)
                    Begin();
                else if (request == 7 || request == 8)
                {
                    // The transaction name is read and dropped, so a rollback always ends the
                    // whole transaction rather than going back to a named savepoint.
                    r.String(r.U8());
                    byte flags = r.U8();
                    if (transaction == 0)
                        throw new SqlError(request == 7 ? 3902 : 3903, 16, string.Format("The {0} TRANSACTION request has no corresponding BEGIN TRANSACTION.", request == 7 ? "COMMIT" : "ROLLBACK"));
                    Sql.Script(conn, request == 7 ? "commit" : "rollback");
                    EnvChange((byte)(request == 7 ? 9 : 10), new byte[0], BitConverter.GetBytes(transaction));
                    transaction = 0;
                    if ((flags & 1) != 0)
                        Begin();
                }
                else
                    throw new SqlError(40000, 16, "Transaction manager request not supported.");
                WriteDone(Done, 0, 0, 0);
            }
            catch (Exception e)
            {
                SqlError error = Sql.ToSqlError(e);
                Message(0xAA, error.Number, error.Class, error.Message);
                WriteDone(Done, Failed, 0, 0);
            }
        }

        void Begin()
        {
            Sql.Script(conn, "begin");
            transaction = Interlocked.Increment(ref lastTransaction);
            EnvChange(8, BitConverter.GetBytes(transaction), new byte[0]);
        }

        bool ReadMessage(out byte type, out byte status, out byte[] message)
        {
            MemoryStream data = new MemoryStream();
            byte[] header = new byte[8];
            type = status = 0;
            for (bool first = true; ; first = false)
            {
                if (!ReadFull(header, first))
                {
                    message = null;
                    return false;
                }
                if (first)
                {
                    type = header[0];
                    status = header[1];
                }
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                ReadFull(body, false);
                data.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0)
                    break;
            }
            message = data.ToArray();
            return true;
        }

        bool ReadFull(byte[] buffer, bool endAllowed)
        {
            for (int got = 0; got < buffer.Length; )
            {
                int n = net.Read(buffer, got, buffer.Length - got);
                if (n == 0)
                {
                    if (got == 0 && endAllowed)
                        return false;
                    throw new IOException("connection closed");
                }
                got += n;
            }
            return true;
        }

        /// <summary>
        /// Sends what was written as the packets of one tabular-result message.
        /// </summary>
        void Flush()
        {
            w.Flush();
            byte[] data = output.ToArray();
            output.SetLength(0);
            int chunk = packetSize - 8;
            byte id = 1;
            for (int offset = 0; offset < data.Length; offset += chunk)
            {
                int n = Math.Min(chunk, data.Length - offset);
                byte[] packet = new byte[n + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(offset + n >= data.Length ? 1 : 0);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                packet[4] = (byte)(spid >> 8);
                packet[5] = (byte)spid;
                packet[6] = id++;
                Buffer.BlockCopy(data, offset, packet, 8, n);
                net.Write(packet, 0, packet.Length);
            }
        }

        static byte[] BigEndian(ushort value)
        {
            return new byte[] { (byte)(value >> 8), (byte)value };
        }

        void BVarChar(string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        void EnvChange(byte type, string newValue, string oldValue)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(3 + 2 * (newValue.Length + oldValue.Length)));
            w.Write(type);
            BVarChar(newValue);
            BVarChar(oldValue);
        }

        void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(3 + newValue.Length + oldValue.Length));
            w.Write(type);
            w.Write((byte)newValue.Length);
            w.Write(newValue);
            w.Write((byte)oldValue.Length);
            w.Write(oldValue);
        }

        /// <summary>
        /// An ERROR (0xAA) or INFO (0xAB) token.
        /// </summary>
        void Message(byte token, int number, byte cls, string text)
        {
            const string server = "127.0.0.1";
            w.Write(token);
            w.Write((ushort)(4 + 1 + 1 + 2 + 2 * text.Length + 1 + 2 * server.Length + 1 + 4));
            w.Write(number);
            // The state is always 1, the procedure name empty and the line number 1, where SQL
            // Server reports the line of the failing statement.
            w.Write((byte)1);
            w.Write(cls);
            w.Write((ushort)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
            BVarChar(server);
            w.Write((byte)0);
            w.Write(1);
        }

        void WriteDone(byte token, ushort status, byte command, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write((ushort)command);
            w.Write(count);
        }

        void ColumnMetadata(Column[] columns)
        {
            w.Write((byte)0x81);
            w.Write((ushort)columns.Length);
            foreach (Column c in columns)
            {
                w.Write(0);
                // Every column is flagged only as nullable, whatever the table declares, with no
                // identity or key flags; SQL Server sends each column's real flags.
                w.Write((ushort)0x0001);
                w.Write(c.Type);
                switch (c.Type)
                {
                    case Column.DecimalN:
                        w.Write((byte)c.Size);
                        w.Write(c.Precision);
                        w.Write(c.Scale);
                        break;
                    case Column.NChar:
                    case Column.NVarChar:
                        w.Write((ushort)(c.Size * 2));
                        w.Write(Collation);
                        break;
                    case Column.NText:
                        w.Write(0x7FFFFFFE);
                        w.Write(Collation);
                        w.Write((byte)0);
                        break;
                    default:
                        w.Write((byte)c.Size);
                        break;
                }
                BVarChar(c.Name);
            }
        }

        void Row(Column[] columns, object[] row)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < columns.Length; i++)
            {
                Column c = columns[i];
                object v = row[i];
                if (v is DBNull)
                {
                    if (c.Type == Column.NChar || c.Type == Column.NVarChar)
                        w.Write((ushort)0xFFFF);
                    else
                        w.Write((byte)0);
                    continue;
                }
                switch (c.Type)
                {
                    case Column.IntN:
                        w.Write((byte)c.Size);
                        w.Write(BitConverter.GetBytes((long)v), 0, c.Size);
                        break;
                    case Column.BitN:
                        w.Write((byte)1);
                        w.Write((bool)v);
                        break;
                    case Column.MoneyN:
                        long money = (long)((decimal)v * 10000);
                        w.Write((byte)8);
                        w.Write((int)(money >> 32));
                        w.Write((uint)money);
                        break;
                    case Column.FloatN:
                        w.Write((byte)8);
                        w.Write((double)v);
                        break;
                    case Column.DateTimeN:
                        DateTime t = (DateTime)v;
                        w.Write((byte)8);
                        w.Write((t.Date - new DateTime(1900, 1, 1)).Days);
                        w.Write((uint)Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3));
                        break;
                    case Column.DecimalN:
                        decimal d = (decimal)v;
                        for (int s = 0; s < c.Scale; s++)
                            d *= 10;
                        int[] bits = decimal.GetBits(decimal.Truncate(Math.Abs(d)));
                        byte[] magnitude = new byte[16];
                        Buffer.BlockCopy(bits, 0, magnitude, 0, 12);
                        w.Write((byte)c.Size);
                        w.Write((byte)(d < 0 ? 0 : 1));
                        w.Write(magnitude, 0, c.Size - 1);
                        break;
                    case Column.NText:
                        byte[] text = Encoding.Unicode.GetBytes((string)v);
                        w.Write((byte)16);
                        w.Write(new byte[16 + 8]);
                        w.Write(text.Length);
                        w.Write(text);
                        break;
                    default:
                        byte[] chars = Encoding.Unicode.GetBytes((string)v);
                        w.Write((ushort)chars.Length);
                        w.Write(chars);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Reads the little-endian fields of a client message, and the typed parameter values of a request.
    /// </summary>
    class Reader
    {
        static readonly Encoding Ansi = Encoding.GetEncoding(1252);
        readonly byte[] data;
        int pos;

        public Reader(byte[] data)
        {
            this.data = data;
        }

        public int Remaining { get { return data.Length - pos; } }

        byte[] Take(int n)
        {
            if (n < 0 || pos + n > data.Length)
                throw new SqlError(4002, 16, "The incoming tabular data stream (TDS) protocol stream is incorrect.");
            byte[] b = new byte[n];
            Buffer.BlockCopy(data, pos, b, 0, n);
            pos += n;
            return b;
        }

        public byte U8() { return Take(1)[0]; }
        public int U16() { return BitConverter.ToUInt16(Take(2), 0); }
        public uint U32() { return BitConverter.ToUInt32(Take(4), 0); }
        public int U16At(int offset) { return BitConverter.ToUInt16(data, offset); }
        public uint U32At(int offset) { return BitConverter.ToUInt32(data, offset); }
        public string String(int chars) { return Encoding.Unicode.GetString(Take(chars * 2)); }
        public string StringAt(int offset, int chars) { return Encoding.Unicode.GetString(data, offset, chars * 2); }

        public void SkipAllHeaders()
        {
            Take((int)BitConverter.ToUInt32(data, pos));
        }

        /// <summary>
        /// TYPE_INFO followed by the value, for the types the program's parameters are sent as.
        /// </summary>
        public object Value()
        {
            byte type = U8();
            switch (type)
            {
                case 0x30: return (long)U8();
                case 0x32: return U8() != 0;
                case 0x34: return (long)BitConverter.ToInt16(Take(2), 0);
                case 0x38: return (long)BitConverter.ToInt32(Take(4), 0);
                case 0x7F: return BitConverter.ToInt64(Take(8), 0);
                case 0x3E: return BitConverter.ToDouble(Take(8), 0);
                case 0x3C: return Money(Take(8));
                case 0x3D: return DateTimeOf(Take(8));
                case 0x26: // INTN
                case 0x68: // BITN
                case 0x6D: // FLTN
                case 0x6E: // MONEYN
                case 0x6F: // DATETIMN
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                    U8();
                    byte scale = 0;
                    if (type == 0x6A || type == 0x6C)
                    {
                        U8();
                        scale = U8();
                    }
                    byte[] b = Take(U8());
                    if (b.Length == 0)
                        return DBNull.Value;
                    switch (type)
                    {
                        case 0x26: return b.Length == 1 ? b[0] : b.Length == 2 ? BitConverter.ToInt16(b, 0) : b.Length == 4 ? BitConverter.ToInt32(b, 0) : BitConverter.ToInt64(b, 0);
                        case 0x68: return b[0] != 0;
                        case 0x6D: return b.Length == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                        case 0x6E: return b.Length == 4 ? BitConverter.ToInt32(b, 0) / 10000m : Money(b);
                        case 0x6F: return b.Length == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2)) : DateTimeOf(b);
                        default:
                            byte[] m = new byte[16];
                            Buffer.BlockCopy(b, 1, m, 0, Math.Min(12, b.Length - 1));
                            decimal d = new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), b[0] == 0, scale);
                            return d;
                    }
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                case 0xA7: // BIGVARCHR
                case 0xAF: // BIGCHAR
                case 0xA5: // BIGVARBIN
                case 0xAD: // BIGBINARY
                    int max = U16();
                    // The parameter's collation is skipped, so varchar and text values are always
                    // read as code page 1252, whatever collation the client names.
                    if (type != 0xA5 && type != 0xAD)
                        Take(5);
                    byte[] bytes = max == 0xFFFF ? Plp() : ShortBytes();
                    return bytes == null ? DBNull.Value : Decode(type, bytes);
                case 0x23: // TEXT
                case 0x63: // NTEXT
                    U32();
                    Take(5);
                    uint length = U32();
                    return length == 0xFFFFFFFF ? DBNull.Value : Decode(type, Take((int)length));
                default:
                    // Other parameter types, such as uniqueidentifier, date or datetime2, are
                    // refused here, where SQL Server accepts them.
                    throw new SqlError(8016, 16, string.Format("Parameter type 0x{0:X2} is not supported by this server.", type));
            }
        }

        byte[] ShortBytes()
        {
            int n = U16();
            return n == 0xFFFF ? null : Take(n);
        }

        byte[] Plp()
        {
            ulong total = BitConverter.ToUInt64(Take(8), 0);
            if (total == ulong.MaxValue)
                return null;
            MemoryStream ms = new MemoryStream();
            for (uint n = U32(); n != 0; n = U32())
                ms.Write(Take((int)n), 0, (int)n);
            return ms.ToArray();
        }

        static object Decode(byte type, byte[] bytes)
        {
            if (type == 0xA5 || type == 0xAD)
                return bytes;
            return (type == 0xE7 || type == 0xEF || type == 0x63 ? Encoding.Unicode : Ansi).GetString(bytes);
        }

        static decimal Money(byte[] b)
        {
            return (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
        }

        static DateTime DateTimeOf(byte[] b)
        {
            return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
        }
    }
}
