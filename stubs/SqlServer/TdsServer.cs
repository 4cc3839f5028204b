// Part of the SQL Server stand-in: the TDS 7.4 side (PRELOGIN, LOGIN7, SQL batch, sp_executesql RPC).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public class TdsServer
    {
        private static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
        private readonly SqliteConnection db;

        public TdsServer(string schemaFile)
        {
            // The data lives in an in-memory SQLite database built from the schema file at each
            // start and lost when the process ends, unlike a SQL Server database, which persists.
            db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            db.CreateFunction("YEAR", (string d) => DatePart(d, 0, 4), true);
            db.CreateFunction("MONTH", (string d) => DatePart(d, 5, 2), true);
            db.CreateFunction("DAY", (string d) => DatePart(d, 8, 2), true);
            foreach (string statement in TSql.Translate(File.ReadAllText(schemaFile)))
            {
                using (SqliteCommand cmd = db.CreateCommand())
                {
                    cmd.CommandText = statement;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        private static int? DatePart(string date, int start, int length)
        {
            return date == null ? (int?)null : int.Parse(date.Substring(start, length));
        }

        // Listens on 127.0.0.1 (port 0: a free one) and returns the port.
        public int Start(int port)
        {
            // Loopback only: unlike a SQL Server instance, it takes no connections from other
            // machines.
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        Tokens reply = new Tokens();
                        switch (type)
                        {
                            case 0x12: Prelogin(reply); break;
                            // LOGIN7 is answered without being read, so any user name and password
                            // are accepted, where SQL Server checks them.
                            case 0x10: Login(reply); break;
                            case 0x01: Batch(message, reply); break;
                            case 0x03: Rpc(message, reply); break;
                            case 0x06: reply.Done(0xFD, 0x20, 0); break;
                            default: return;
                        }
                        Send(stream, reply.ToArray());
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            type = 0;
            while (true)
            {
                byte[] header = ReadExact(stream, 8);
                if (header == null)
                {
                    return null;
                }
                type = header[0];
                message.Write(ReadExact(stream, ((header[2] << 8) | header[3]) - 8));
                if ((header[1] & 0x01) != 0)
                {
                    return message.ToArray();
                }
            }
        }

        private static byte[] ReadExact(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }

        private static void Send(Stream stream, byte[] data)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(4096 - 8, data.Length - offset);
                bool last = offset + length == data.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[6] = packetId++;
                Buffer.BlockCopy(data, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            } while (offset < data.Length);
        }

        private static void Prelogin(Tokens reply)
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID (empty), MARS, terminator; then the data.
            byte[][] options = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                reply.Byte((byte)i);
                reply.UShortBigEndian(offset);
                reply.UShortBigEndian(options[i].Length);
                offset += options[i].Length;
            }
            reply.Byte(0xFF);
            foreach (byte[] option in options)
            {
                reply.Bytes(option);
            }
        }

        private static void Login(Tokens reply)
        {
            // The database is always reported under one fixed name, whatever the login asked for.
            reply.EnvChange(1, BVarChar("clinic_db"), BVarChar("master"));
            reply.EnvChange(7, new byte[] { 5, 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[] { 0 });
            Tokens ack = new Tokens();
            ack.Byte(1);
            ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            ack.Bytes(BVarChar("SQL Server stand-in"));
            ack.Bytes(new byte[] { 16, 0, 0, 0 });
            byte[] body = ack.ToArray();
            reply.Byte(0xAD);
            reply.UShort(body.Length);
            reply.Bytes(body);
            reply.EnvChange(4, BVarChar("4096"), BVarChar("4096"));
            reply.Done(0xFD, 0, 0);
        }

        private static byte[] BVarChar(string text)
        {
            byte[] chars = Encoding.Unicode.GetBytes(text);
            byte[] result = new byte[chars.Length + 1];
            result[0] = (byte)text.Length;
            chars.CopyTo(result, 1);
            return result;
        }

        private void Batch(byte[] message, Tokens reply)
        {
            int start = BitConverter.ToInt32(message, 0);
            string sql = Encoding.Unicode.GetString(message, start, message.Length - start);
            Execute(sql, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), reply, false);
        }

        private void Rpc(byte[] message, Tokens reply)
        {
            Reader r = new Reader(message, BitConverter.ToInt32(message, 0));
            if (r.UShort() != 0xFFFF || r.UShort() != 10)
            {
                // Only procedure id 10 (sp_executesql) is handled. Any other RPC throws, and the
                // IOException ends the connection in Serve, where SQL Server would run the named
                // procedure.
                throw new IOException("only sp_executesql is understood");
            }
            r.UShort();
            string sql = null;
            Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; !r.End; i++)
            {
                string name = r.Text(r.Byte());
                byte status = r.Byte();
                object value = r.Value();
                if (i == 0)
                {
                    sql = (string)value;
                }
                else if (i > 1 && (status & 0x02) == 0)
                {
                    // A value sent as 0x02 (default) is not supplied: as on SQL Server, the statement then fails.
                    parameters[name.StartsWith("@") ? name : "@" + name] = value;
                }
            }
            Execute(sql, parameters, reply, true);
        }

        private void Execute(string sql, Dictionary<string, object> parameters, Tokens reply, bool rpc)
        {
            byte done = rpc ? (byte)0xFF : (byte)0xFD;
            // One lock around the single connection runs every client's statements one at a time,
            // unlike SQL Server's concurrent sessions.
            lock (db)
            {
                try
                {
                    List<string> statements = TSql.Translate(sql);
                    for (int i = 0; i < statements.Count; i++)
                    {
                        ushort more = (ushort)(rpc || i < statements.Count - 1 ? 0x01 : 0x00);
                        using (SqliteCommand cmd = db.CreateCommand())
                        {
                            cmd.CommandText = statements[i];
                            foreach (string name in TSql.ParameterNames(statements[i]))
                            {
                                if (parameters.ContainsKey(name) && !cmd.Parameters.Contains(name))
                                {
                                    cmd.Parameters.AddWithValue(name, parameters[name] ?? DBNull.Value);
                                }
                            }
                            using (SqliteDataReader dr = cmd.ExecuteReader())
                            {
                                long count = dr.FieldCount == 0 ? Math.Max(dr.RecordsAffected, 0) : ResultSet(dr, reply);
                                reply.Done(done, (ushort)(0x10 | more), count);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    reply.Error(e.Message);
                    reply.Done(rpc ? (byte)0xFE : (byte)0xFD, 0x02, 0);
                    return;
                }
            }
            if (rpc)
            {
                reply.Byte(0x79);
                // The return status is always 0.
                reply.Int(0);
                reply.Done(0xFE, 0, 0);
            }
        }

        // Column types: SQLite's declared type where the column has one, else its values' type.
        private static int ResultSet(SqliteDataReader dr, Tokens reply)
        {
            List<object[]> rows = new List<object[]>();
            string[] types = null;
            while (dr.Read())
            {
                types = types ?? DeclaredTypes(dr);
                object[] row = new object[dr.FieldCount];
                dr.GetValues(row);
                rows.Add(row);
            }
            types = types ?? new string[dr.FieldCount];
            for (int i = 0; i < types.Length; i++)
            {
                if (types[i] == null)
                {
                    object first = rows.Find(x => x[i] != DBNull.Value)?[i];
                    // A column with no declared type gets a type guessed from its values: doubles
                    // give FLOAT, whole numbers that all fit in int give INT, and larger ones give
                    // BIGINT. SQL Server derives result types from the query.
                    types[i] = first is double ? "FLOAT" : first is long ? (rows.TrueForAll(x => !(x[i] is long) || (long)x[i] == (int)(long)x[i]) ? "INT" : "BIGINT") : "NVARCHAR";
                }
            }
            reply.Byte(0x81);
            reply.UShort(types.Length);
            for (int i = 0; i < types.Length; i++)
            {
                reply.Int(0);
                // Every column is flagged nullable, whatever the schema says, where SQL Server
                // reports each column's real nullability.
                reply.UShort(0x0001);
                reply.TypeInfo(types[i]);
                reply.Bytes(BVarChar(dr.GetName(i)));
            }
            foreach (object[] row in rows)
            {
                reply.Byte(0xD1);
                for (int i = 0; i < types.Length; i++)
                {
                    reply.Value(types[i], row[i]);
                }
            }
            return rows.Count;
        }

        // On a row, GetDataTypeName gives the declared type, or the value's storage class where there is none.
        private static string[] DeclaredTypes(SqliteDataReader dr)
        {
            string[] types = new string[dr.FieldCount];
            for (int i = 0; i < types.Length; i++)
            {
                string name = dr.GetDataTypeName(i).Split('(')[0].ToUpperInvariant();
                types[i] = name == "INTEGER" || name == "REAL" || name == "TEXT" || name == "BLOB" ? null : name;
            }
            return types;
        }

        private class Tokens
        {
            private readonly MemoryStream data = new MemoryStream();

            public byte[] ToArray() { return data.ToArray(); }
            public void Byte(byte b) { data.WriteByte(b); }
            public void Bytes(byte[] b) { data.Write(b, 0, b.Length); }
            public void UShort(int v) { Bytes(BitConverter.GetBytes((ushort)v)); }
            public void UShortBigEndian(int v) { Byte((byte)(v >> 8)); Byte((byte)v); }
            public void Int(int v) { Bytes(BitConverter.GetBytes(v)); }
            public void Long(long v) { Bytes(BitConverter.GetBytes(v)); }

            public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
            {
                Byte(0xE3);
                UShort(1 + newValue.Length + oldValue.Length);
                Byte(type);
                Bytes(newValue);
                Bytes(oldValue);
            }

            public void Done(byte token, ushort status, long count)
            {
                Byte(token);
                UShort(status);
                UShort(0);
                Long(count);
            }

            public void Error(string text)
            {
                Tokens body = new Tokens();
                // Every error goes out as number 50000, state 1, class 16 with SQLite's message,
                // not SQL Server's own error number and text.
                body.Int(50000);
                body.Byte(1);
                body.Byte(16);
                body.UShort(text.Length);
                body.Bytes(Encoding.Unicode.GetBytes(text));
                body.Bytes(BVarChar("stand-in"));
                body.Byte(0);
                body.Int(1);
                byte[] bytes = body.ToArray();
                Byte(0xAA);
                UShort(bytes.Length);
                Bytes(bytes);
            }

            public void TypeInfo(string type)
            {
                switch (type)
                {
                    case "INT": Byte(0x26); Byte(4); break;
                    case "BIGINT": Byte(0x26); Byte(8); break;
                    case "BIT": Byte(0x68); Byte(1); break;
                    case "DATETIME": case "DATE": Byte(0x6F); Byte(8); break;
                    // DECIMAL always goes out as precision 18, scale 2, with values rounded to two
                    // places in Value, where SQL Server uses the column's declared precision and
                    // scale.
                    case "DECIMAL": Byte(0x6A); Byte(17); Byte(18); Byte(2); break;
                    case "TIME": Byte(0x29); Byte(7); break;
                    case "FLOAT": Byte(0x6D); Byte(8); break;
                    // Text columns of any declared length go out as nvarchar(max), all with the
                    // same fixed collation bytes.
                    default: Byte(0xE7); UShort(0xFFFF); Bytes(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); break;
                }
            }

            public void Value(string type, object value)
            {
                bool isNull = value == null || value == DBNull.Value;
                switch (type)
                {
                    case "INT":
                        if (isNull) { Byte(0); } else { Byte(4); Int(Convert.ToInt32(value)); }
                        break;
                    case "BIGINT":
                        if (isNull) { Byte(0); } else { Byte(8); Long(Convert.ToInt64(value)); }
                        break;
                    case "BIT":
                        if (isNull) { Byte(0); } else { Byte(1); Byte((byte)(Convert.ToInt64(value) != 0 ? 1 : 0)); }
                        break;
                    case "DATETIME":
                    case "DATE":
                        if (isNull) { Byte(0); break; }
                        DateTime date = DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                        Byte(8);
                        Int((date.Date - BaseDate).Days);
                        Int((int)Math.Round(date.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond));
                        break;
                    case "DECIMAL":
                        if (isNull) { Byte(0); break; }
                        decimal number = Math.Round(Convert.ToDecimal(value, CultureInfo.InvariantCulture) * 100m);
                        Byte(17);
                        Byte((byte)(number < 0 ? 0 : 1));
                        byte[] magnitude = new System.Numerics.BigInteger(Math.Abs(number)).ToByteArray(true, false);
                        Array.Resize(ref magnitude, 16);
                        Bytes(magnitude);
                        break;
                    case "TIME":
                        if (isNull) { Byte(0); break; }
                        long ticks = TimeSpan.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture).Ticks;
                        Byte(5);
                        Bytes(BitConverter.GetBytes(ticks).AsSpan(0, 5).ToArray());
                        break;
                    case "FLOAT":
                        if (isNull) { Byte(0); } else { Byte(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(value))); }
                        break;
                    default:
                        if (isNull) { Long(-1); break; }
                        byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                        Long(text.Length);
                        if (text.Length > 0)
                        {
                            Int(text.Length);
                            Bytes(text);
                        }
                        Int(0);
                        break;
                }
            }
        }

        // Reads an RPC's parameters into the form that SQLite stores: DateTime and TimeSpan as text, decimal as double.
        private class Reader
        {
            private readonly byte[] data;
            private int pos;

            public Reader(byte[] data, int pos) { this.data = data; this.pos = pos; }
            public bool End { get { return pos >= data.Length; } }
            public byte Byte() { return data[pos++]; }
            public int UShort() { pos += 2; return BitConverter.ToUInt16(data, pos - 2); }
            public byte[] Bytes(int count) { pos += count; return data.AsSpan(pos - count, count).ToArray(); }
            public string Text(int chars) { return Encoding.Unicode.GetString(Bytes(chars * 2)); }

            public object Value()
            {
                byte type = Byte();
                switch (type)
                {
                    case 0x26:
                    case 0x68:
                        {
                            Byte();
                            byte length = Byte();
                            if (length == 0) return null;
                            byte[] b = Bytes(length);
                            Array.Resize(ref b, 8);
                            return BitConverter.ToInt64(b, 0);
                        }
                    case 0x6D:
                        {
                            Byte();
                            byte length = Byte();
                            if (length == 0) return null;
                            byte[] b = Bytes(length);
                            return length == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                        }
                    case 0x6F:
                        {
                            Byte();
                            if (Byte() == 0) return null;
                            int days = BitConverter.ToInt32(Bytes(4), 0);
                            uint time = BitConverter.ToUInt32(Bytes(4), 0);
                            DateTime date = BaseDate.AddDays(days).AddTicks((long)Math.Round(time * (double)TimeSpan.TicksPerSecond / 300.0));
                            return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                        }
                    case 0x6A:
                    case 0x6C:
                        {
                            Byte();
                            Byte();
                            byte scale = Byte();
                            byte length = Byte();
                            if (length == 0) return null;
                            bool positive = Byte() == 1;
                            decimal magnitude = (decimal)new System.Numerics.BigInteger(Bytes(length - 1), true, false);
                            for (int i = 0; i < scale; i++) magnitude /= 10;
                            return (double)(positive ? magnitude : -magnitude);
                        }
                    case 0x29:
                        {
                            byte scale = Byte();
                            byte length = Byte();
                            if (length == 0) return null;
                            byte[] b = Bytes(length);
                            Array.Resize(ref b, 8);
                            long units = BitConverter.ToInt64(b, 0);
                            for (int i = scale; i < 7; i++) units *= 10;
                            return new TimeSpan(units).ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);
                        }
                    case 0xE7:
                        {
                            int max = UShort();
                            Bytes(5);
                            if (max != 0xFFFF)
                            {
                                int length = UShort();
                                return length == 0xFFFF ? null : Encoding.Unicode.GetString(Bytes(length));
                            }
                            ulong total = BitConverter.ToUInt64(Bytes(8), 0);
                            if (total == ulong.MaxValue) return null;
                            MemoryStream text = new MemoryStream();
                            int chunk;
                            while ((chunk = BitConverter.ToInt32(Bytes(4), 0)) > 0)
                            {
                                text.Write(Bytes(chunk));
                            }
                            return Encoding.Unicode.GetString(text.ToArray());
                        }
                    default:
                        throw new IOException("parameter type 0x" + type.ToString("X2") + " is not understood");
                }
            }
        }
    }
}
