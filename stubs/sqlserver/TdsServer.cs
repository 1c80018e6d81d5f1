// Stand-in for SQL Server: a small TDS 7.4 server that runs what SqlClient sends in PostgreSQL (through Npgsql).
// It serves only what the form calls: SQL batches, stored procedures with output parameters and transactions.
// Usage: TdsServer [port] [PostgreSQL connection string without Database]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Npgsql;

namespace TdsServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
            string pgConn = args.Length > 1 ? args[1] : "Host=127.0.0.1;Port=5433;Username=postgres";
            // Statements go to PostgreSQL as they are split here.
            AppContext.SetSwitch("Npgsql.EnableSqlRewriting", false);

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);

            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() =>
                {
                    using (client)
                    using (Session session = new Session(client.GetStream(), pgConn))
                    {
                        try
                        {
                            session.Run();
                        }
                        catch (Exception ex)
                        {
                            Console.Error.WriteLine(ex);
                        }
                    }
                });
            }
        }
    }

    // One client connection: TDS messages in, tokens out; one PostgreSQL session behind it.
    class Session : IDisposable
    {
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly Regex Quoted = new Regex(@"\G('[^']*'|""[^""]*""|--[^\n]*|/\*.*?\*/|(\$\w*\$).*?\2)", RegexOptions.Singleline);

        readonly Stream net;
        readonly string pgConn;
        readonly List<string> notices = new List<string>();
        NpgsqlConnection pg;
        MemoryStream output;
        BinaryWriter w;
        long tranId;
        byte packetId;

        public Session(Stream net, string pgConn)
        {
            this.net = net;
            this.pgConn = pgConn;
        }

        public void Run()
        {
            byte type;
            byte[] msg;
            while (ReadMessage(out type, out msg))
            {
                output = new MemoryStream();
                w = new BinaryWriter(output);
                int headers = msg.Length >= 4 ? BitConverter.ToInt32(msg, 0) : 0;
                switch (type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: Login(msg); break;
                    case 0x01: Batch(Encoding.Unicode.GetString(msg, headers, msg.Length - headers)); break;
                    case 0x03: Rpc(msg, headers); break;
                    case 0x0E: TransactionManager(BitConverter.ToUInt16(msg, headers)); break;
                    default:
                        // Attention (cancel) messages also get this error reply, whereas SQL
                        // Server stops the running request and acknowledges it.
                        Message(0xAA, "The SQL Server stand-in does not serve TDS message type " + type, 16, 0);
                        Done(0x02, 0);
                        break;
                }
                Send();
            }
        }

        bool ReadMessage(out byte type, out byte[] msg)
        {
            MemoryStream body = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadExactly(header))
                {
                    msg = null;
                    return false;
                }
                type = header[0];
                byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadExactly(data))
                {
                    msg = null;
                    return false;
                }
                body.Write(data, 0, data.Length);
            }
            while ((header[1] & 0x01) == 0);
            msg = body.ToArray();
            return true;
        }

        bool ReadExactly(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = net.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                    return false;
                read += n;
            }
            return true;
        }

        // Splits the reply into packets of the smallest size a client takes (4096 bytes).
        void Send()
        {
            byte[] data = output.ToArray();
            int offset = 0;
            do
            {
                int n = Math.Min(4096 - 8, data.Length - offset);
                bool last = offset + n == data.Length;
                int length = n + 8;
                net.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)(length >> 8), (byte)length, 0, 0, packetId++, 0 }, 0, 8);
                net.Write(data, offset, n);
                offset += n;
            }
            while (offset < data.Length);
            net.Flush();
        }

        // Encryption: not supported, so no TLS is needed.
        void PreLogin()
        {
            byte[][] options = { new byte[] { 15, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Write((byte)i);
                WriteBigEndian((ushort)offset);
                WriteBigEndian((ushort)options[i].Length);
                offset += options[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (byte[] option in options)
                w.Write(option);
        }

        void Login(byte[] msg)
        {
            // Only the database name is read here; user name and password are not checked, unlike
            // SQL Server, which rejects unknown logins.
            string database = Encoding.Unicode.GetString(msg, BitConverter.ToUInt16(msg, 68), BitConverter.ToUInt16(msg, 70) * 2);
            try
            {
                pg = new NpgsqlConnection(pgConn + ";Database=" + database);
                pg.Notice += (sender, e) => notices.Add(e.Notice.MessageText);
                pg.Open();
            }
            catch (Exception ex)
            {
                Message(0xAA, ex.Message, 14, 0);
                Done(0x02, 0);
                return;
            }

            Token(0xE3, t =>
            {
                t.Write((byte)1);
                BVarChar(t, database);
                BVarChar(t, "");
            });
            Token(0xE3, t =>
            {
                t.Write((byte)7);
                t.Write((byte)Collation.Length);
                t.Write(Collation);
                t.Write((byte)0);
            });
            Token(0xAD, t =>
            {
                t.Write((byte)1);
                t.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                BVarChar(t, "SQL Server stand-in");
                t.Write(new byte[] { 15, 0, 0, 0 });
            });
            Done(0, 0);
        }

        // The statements go to PostgreSQL one by one, so that an error's position can be found in the batch's text.
        void Batch(string sql)
        {
            // Every nvarchar, including those inside string literals, becomes varchar; SQL Server
            // keeps nvarchar as a Unicode type of its own.
            sql = Regex.Replace(sql, @"\bnvarchar\b", "varchar", RegexOptions.IgnoreCase);
            int count = 0;
            // Each statement runs on its own, so the statements before a failing one have already
            // run; SQL Server compiles the whole batch before running it.
            foreach (KeyValuePair<int, string> statement in Statements(sql))
            {
                try
                {
                    using (NpgsqlCommand command = new NpgsqlCommand(statement.Value, pg))
                    using (NpgsqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.FieldCount > 0)
                            Rows(reader);
                        reader.Close();
                        count += Math.Max(reader.RecordsAffected, 0);
                    }
                }
                catch (PostgresException ex)
                {
                    Error(ex, sql, statement.Key);
                    return;
                }
            }
            Notices();
            Done(0x10, count);
        }

        // The batch's statements that are not blank, with their offsets: split at semicolons outside quotes and comments.
        static IEnumerable<KeyValuePair<int, string>> Statements(string sql)
        {
            int start = 0;
            for (int i = 0; i <= sql.Length; i++)
            {
                Match quoted = Quoted.Match(sql, i);
                if (quoted.Success)
                {
                    i += quoted.Length - 1;
                }
                else if (i == sql.Length || sql[i] == ';')
                {
                    if (!string.IsNullOrWhiteSpace(sql.Substring(start, i - start)))
                        yield return new KeyValuePair<int, string>(start, sql.Substring(start, i - start));
                    start = i + 1;
                }
            }
        }

        void Rows(NpgsqlDataReader reader)
        {
            Token(0x81, null);
            w.Write((ushort)reader.FieldCount);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                w.Write(0);
                w.Write((ushort)1);
                TypeInfo(reader.GetFieldType(i));
                BVarChar(w, reader.GetName(i));
            }
            int count = 0;
            while (reader.Read())
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < reader.FieldCount; i++)
                    Value(reader, i);
                count++;
            }
            Done(0x11, count);
        }

        // Output parameters of a stored procedure: the OUT columns of the PostgreSQL function of that name.
        void Rpc(byte[] msg, int pos)
        {
            int nameLength = BitConverter.ToUInt16(msg, pos);
            string name = Encoding.Unicode.GetString(msg, pos + 2, nameLength * 2).Replace("[", "").Replace("]", "");
            pos += 2 + nameLength * 2 + 2;

            List<string> outputs = new List<string>();
            while (pos < msg.Length)
            {
                string parameter = Encoding.Unicode.GetString(msg, pos + 1, msg[pos] * 2);
                pos += 1 + msg[pos] * 2;
                byte status = msg[pos++];
                // Only nvarchar parameters are accepted; SQL Server takes parameters of any type.
                if (msg[pos] != 0xE7)
                {
                    Message(0xAA, "The SQL Server stand-in takes only nvarchar parameters", 16, 0);
                    Done(0x02, 0);
                    return;
                }
                bool plp = BitConverter.ToUInt16(msg, pos + 1) == 0xFFFF;
                pos += 1 + 2 + Collation.Length;
                if (plp)
                {
                    long length = BitConverter.ToInt64(msg, pos);
                    pos += 8;
                    for (int chunk; length != -1 && (chunk = BitConverter.ToInt32(msg, pos)) != 0; pos += chunk)
                        pos += 4;
                    pos += length == -1 ? 0 : 4;
                }
                else
                {
                    int length = BitConverter.ToUInt16(msg, pos);
                    pos += 2 + (length == 0xFFFF ? 0 : length);
                }
                if ((status & 0x01) != 0)
                    outputs.Add(parameter);
            }

            try
            {
                // The function is called with no arguments, so parameter values are skipped
                // unread. Outputs come from the first row's columns whose names match the
                // parameter names without the @, ignoring case.
                using (NpgsqlCommand command = new NpgsqlCommand("SELECT * FROM " + name + "()", pg))
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    bool row = reader.Read();
                    for (int i = 0; i < outputs.Count; i++)
                    {
                        int column = Enumerable.Range(0, reader.FieldCount).FirstOrDefault(c => string.Equals(reader.GetName(c), outputs[i].TrimStart('@'), StringComparison.OrdinalIgnoreCase), -1);
                        // An output parameter without a matching column gets no value, and so does
                        // every one when no row comes back, whereas SQL Server returns each output
                        // parameter.
                        if (!row || column < 0)
                            continue;
                        Token(0xAC, null);
                        w.Write((ushort)i);
                        BVarChar(w, outputs[i]);
                        w.Write((byte)0x01);
                        w.Write(0);
                        w.Write((ushort)1);
                        TypeInfo(reader.GetFieldType(column));
                        Value(reader, column);
                    }
                }
                Notices();
                Done(0, 0);
            }
            catch (PostgresException ex)
            {
                Error(ex, null, 0);
            }
        }

        void TransactionManager(ushort request)
        {
            string[] commands = { "BEGIN", null, "COMMIT", "ROLLBACK" };
            // Only begin (5), commit (7) and rollback (8) are served; promote (6) and save (9),
            // which SQL Server serves, get an error.
            string sql = request >= 5 && request <= 8 ? commands[request - 5] : null;
            if (sql == null)
            {
                Message(0xAA, "The SQL Server stand-in does not serve transaction request " + request, 16, 0);
                Done(0x02, 0);
                return;
            }
            try
            {
                using (NpgsqlCommand command = new NpgsqlCommand(sql, pg))
                    command.ExecuteNonQuery();
            }
            catch (PostgresException ex)
            {
                Error(ex, null, 0);
                return;
            }
            // Descriptors are a per-connection counter starting at 1; commit and rollback report
            // the last begun one as the old descriptor.
            long begun = request == 5 ? ++tranId : 0;
            Token(0xE3, t =>
            {
                t.Write((byte)(request == 5 ? 8 : request == 7 ? 9 : 10));
                foreach (long id in new[] { begun, begun == 0 ? tranId : 0 })
                {
                    t.Write((byte)(id == 0 ? 0 : 8));
                    if (id != 0)
                        t.Write(id);
                }
            });
            Done(0, 0);
        }

        // PostgreSQL's error as a SQL error; its line is that of the error's position in the batch, where it has one.
        void Error(PostgresException ex, string sql, int statementStart)
        {
            int line = 0;
            if (sql != null && ex.Position > 0)
                line = sql.Take(statementStart + ex.Position - 1).Count(c => c == '\n') + 1;
            Notices();
            Message(0xAA, ex.MessageText, 16, line);
            Done(0x02, 0);
        }

        void Notices()
        {
            foreach (string notice in notices)
                Message(0xAB, notice, 0, 0);
            notices.Clear();
        }

        void Message(byte token, string text, byte severity, int line)
        {
            Token(token, t =>
            {
                // Every message has number 50000 and state 1, login failures included, where SQL
                // Server sends each error's own number and state.
                t.Write(50000);
                t.Write((byte)1);
                t.Write(severity);
                t.Write((ushort)text.Length);
                t.Write(Encoding.Unicode.GetBytes(text));
                BVarChar(t, "127.0.0.1");
                BVarChar(t, "");
                t.Write(line);
            });
        }

        void Done(ushort status, long count)
        {
            w.Write((byte)0xFD);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(count);
        }

        // Integer columns as int (bigint as bigint), all others as nvarchar(max) text.
        void TypeInfo(Type type)
        {
            // Columns are described only as int (smallint included), bigint or nvarchar(max); SQL
            // Server describes each column with its real type.
            if (type == typeof(int) || type == typeof(short) || type == typeof(long))
            {
                w.Write((byte)0x26);
                w.Write((byte)(type == typeof(long) ? 8 : 4));
            }
            else
            {
                w.Write((byte)0xE7);
                w.Write((ushort)0xFFFF);
                w.Write(Collation);
            }
        }

        void Value(NpgsqlDataReader reader, int i)
        {
            Type type = reader.GetFieldType(i);
            bool isNull = reader.IsDBNull(i);
            if (type == typeof(long))
            {
                w.Write((byte)(isNull ? 0 : 8));
                if (!isNull)
                    w.Write(reader.GetInt64(i));
            }
            else if (type == typeof(int) || type == typeof(short))
            {
                w.Write((byte)(isNull ? 0 : 4));
                if (!isNull)
                    w.Write(Convert.ToInt32(reader.GetValue(i)));
            }
            else if (isNull)
            {
                w.Write(-1L);
            }
            else
            {
                byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture));
                w.Write((long)text.Length);
                if (text.Length > 0)
                {
                    w.Write(text.Length);
                    w.Write(text);
                }
                w.Write(0);
            }
        }

        // A token with a 2-byte length before its body; with no body, only the token byte.
        void Token(byte token, Action<BinaryWriter> body)
        {
            w.Write(token);
            if (body == null)
                return;
            MemoryStream ms = new MemoryStream();
            body(new BinaryWriter(ms));
            w.Write((ushort)ms.Length);
            w.Write(ms.ToArray());
        }

        static void BVarChar(BinaryWriter t, string text)
        {
            t.Write((byte)text.Length);
            t.Write(Encoding.Unicode.GetBytes(text));
        }

        void WriteBigEndian(ushort value)
        {
            w.Write((byte)(value >> 8));
            w.Write((byte)value);
        }

        public void Dispose()
        {
            if (pg != null)
                pg.Dispose();
        }
    }
}
