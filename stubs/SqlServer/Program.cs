// A stand-in for SQL Server, not SQL Server: it speaks the TDS 7.4 that the site's System.Data.SqlClient sends
// (PRELOGIN without encryption, LOGIN7, SQL batches and RPC requests) and hands every request on to MariaDB.
// An RPC by procedure name becomes a CALL with the parameters in their order, sp_executesql runs its statement
// with its named parameters, a batch runs as it is. Any login is let in. One thread a connection.
// Usage: SqlServer PORT MARIADB_CONNECTION_STRING
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MySqlConnector;

/// <summary>
/// Nothing in the login is read, so its database, like its user and password, is ignored and every
/// request runs in the database named by the MariaDB connection string, where SQL Server would use
/// the database the login asks for.
/// </summary>
static class Program
{
    static string mariadb;

    static void Main(string[] args)
    {
        mariadb = args[1];
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            try
            {
                while (Receive(stream, out byte type) is byte[] message)
                    Send(stream, Answer(type, message));
            }
            catch (IOException) { }
        }
    }

    // reads one message, whatever the number of its packets; null at the end of the stream
    static byte[] Receive(Stream stream, out byte type)
    {
        var message = new MemoryStream();
        byte[] header = new byte[8];
        type = 0;
        do
        {
            if (!ReadFully(stream, header)) return null;
            type = header[0];
            byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
            if (!ReadFully(stream, body)) return null;
            message.Write(body);
        } while ((header[1] & 1) == 0);
        return message.ToArray();
    }

    static bool ReadFully(Stream stream, byte[] buffer)
    {
        for (int read = 0, n; read < buffer.Length; read += n)
            if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0) return false;
        return true;
    }

    // sends a tabular result in packets of 4096 bytes at the most
    static void Send(Stream stream, byte[] tokens)
    {
        int offset = 0;
        byte id = 1;
        do
        {
            int size = Math.Min(4096 - 8, tokens.Length - offset);
            bool last = offset + size == tokens.Length;
            stream.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((size + 8) >> 8), (byte)(size + 8), 0, 0, id++, 0 });
            stream.Write(tokens, offset, size);
            offset += size;
        } while (offset < tokens.Length);
    }

    static byte[] Answer(byte type, byte[] message)
    {
        var w = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
        switch (type)
        {
            case 0x12: // PRELOGIN: VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS (off)
                w.Write(new byte[] { 0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF,
                    16, 0, 0, 0, 0, 0, 2, 0, 0 });
                break;
            case 0x10: // LOGIN7: the default collation, then LOGINACK for TDS 7.4
                w.Write(new byte[] { 0xE3, 8, 0, 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 });
                string name = "SqlServer stand-in";
                w.Write((byte)0xAD);
                w.Write((ushort)(10 + 2 * name.Length));
                w.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)name.Length });
                w.Write(Encoding.Unicode.GetBytes(name));
                w.Write(new byte[] { 16, 0, 0, 0 });
                Done(w, 0, 0);
                break;
            default:
                Execute(w, type, message);
                break;
        }
        return ((MemoryStream)w.BaseStream).ToArray();
    }

    static void Execute(BinaryWriter w, byte type, byte[] message)
    {
        var r = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
        r.ReadBytes(r.ReadInt32() - 4); // ALL_HEADERS
        // A new MariaDB connection serves each request, so temporary tables, variables and open
        // transactions don't last from one batch to the next as they do on one SQL Server
        // connection.
        using var conn = new MySqlConnection(mariadb);
        using var cmd = conn.CreateCommand();
        try
        {
            if (type == 0x01) // SQL batch
                cmd.CommandText = Encoding.Unicode.GetString(message, (int)r.BaseStream.Position, message.Length - (int)r.BaseStream.Position);
            else if (type == 0x03) // RPC
                Rpc(r, cmd);
            else
                throw new NotSupportedException("TDS packet type " + type);
            conn.Open();
            using MySqlDataReader reader = cmd.ExecuteReader();
            do
            {
                if (reader.FieldCount == 0) continue;
                var columns = new Column[reader.FieldCount];
                w.Write((byte)0x81);
                w.Write((ushort)columns.Length);
                for (int i = 0; i < columns.Length; i++)
                {
                    // Only int, long, bool and DateTime columns keep a type of their own; any
                    // other, decimal or double among them, goes out as nvarchar text in the
                    // invariant culture, where SQL Server sends the column's own type.
                    columns[i] = ColumnOf(reader.GetFieldType(i));
                    w.Write(0); // user type
                    w.Write((ushort)1); // nullable
                    w.Write(columns[i].TypeInfo);
                    w.Write((byte)reader.GetName(i).Length);
                    w.Write(Encoding.Unicode.GetBytes(reader.GetName(i)));
                }
                ulong rows = 0;
                for (; reader.Read(); rows++)
                {
                    w.Write((byte)0xD1);
                    for (int i = 0; i < columns.Length; i++)
                        columns[i].Write(w, reader.GetValue(i));
                }
                Done(w, 0x11, rows);
            } while (reader.NextResult());
            Done(w, 0x10, (ulong)Math.Max(0, reader.RecordsAffected));
        }
        catch (Exception ex) when (ex is MySqlException || ex is NotSupportedException)
        {
            string text = ex.Message;
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + 2 * text.Length + 1 + 1 + 4));
            w.Write(ex is MySqlException my ? my.Number : 50000);
            w.Write(new byte[] { 1, 16 }); // state, class: an error
            w.Write((ushort)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
            w.Write(new byte[] { 0, 0, 0, 0, 0, 0 }); // no server or procedure name, line 0
            Done(w, 0x02, 0);
        }
    }

    // an RPC: a procedure by name becomes a CALL; sp_executesql (procedure id 10) runs its statement
    static void Rpc(BinaryReader r, MySqlCommand cmd)
    {
        ushort length = r.ReadUInt16();
        string proc = length == 0xFFFF ? (r.ReadUInt16() == 10 ? null : throw new NotSupportedException("procedure id"))
            : new string(r.ReadChars(length));
        r.ReadUInt16(); // option flags
        var names = new List<string>();
        for (int i = 0; r.BaseStream.Position < r.BaseStream.Length; i++)
        {
            string name = new string(r.ReadChars(r.ReadByte()));
            r.ReadByte(); // status
            object value = ReadValue(r);
            if (proc != null)
            {
                names.Add("@p" + i);
                cmd.Parameters.AddWithValue("@p" + i, value);
            }
            else if (i == 0)
                cmd.CommandText = (string)value;
            else if (i > 1) // after the statement and its parameters' declarations
                cmd.Parameters.AddWithValue(name, value);
        }
        if (proc != null)
            cmd.CommandText = "CALL `" + proc.Replace("`", "``") + "`(" + string.Join(", ", names) + ")";
    }

    static object ReadValue(BinaryReader r)
    {
        byte type = r.ReadByte();
        switch (type)
        {
            case 0x26: // INTN
            case 0x68: // BITN
                r.ReadByte();
                byte size = r.ReadByte();
                if (type == 0x68) return size == 0 ? DBNull.Value : r.ReadByte() != 0;
                return size switch { 0 => DBNull.Value, 1 => r.ReadByte(), 2 => r.ReadInt16(), 4 => r.ReadInt32(), _ => r.ReadInt64() };
            case 0xE7: // NVARCHAR, in PLP chunks when it is nvarchar(max)
                ushort max = r.ReadUInt16();
                r.ReadBytes(5); // collation
                if (max != 0xFFFF)
                {
                    ushort bytes = r.ReadUInt16();
                    return bytes == 0xFFFF ? DBNull.Value : Encoding.Unicode.GetString(r.ReadBytes(bytes));
                }
                if (r.ReadUInt64() == ulong.MaxValue) return DBNull.Value;
                var text = new MemoryStream();
                for (int chunk; (chunk = r.ReadInt32()) != 0;)
                    text.Write(r.ReadBytes(chunk));
                return Encoding.Unicode.GetString(text.ToArray());
            default:
                // Parameters of any other type, such as datetime or decimal, are refused here,
                // though SQL Server accepts them.
                throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
        }
    }

    static void Done(BinaryWriter w, ushort status, ulong rows)
    {
        w.Write((byte)0xFD);
        w.Write(status);
        w.Write((ushort)0);
        w.Write(rows);
    }

    // how a column of a .NET type goes out: its TYPE_INFO, and how a value is written
    record Column(byte[] TypeInfo, Action<BinaryWriter, object> WriteValue)
    {
        public void Write(BinaryWriter w, object value)
        {
            if (value is DBNull)
                w.Write(TypeInfo[0] == 0xE7 ? new byte[] { 0xFF, 0xFF } : new byte[] { 0 });
            else
                WriteValue(w, value);
        }
    }

    static Column ColumnOf(Type type)
    {
        if (type == typeof(int))
            return new Column(new byte[] { 0x26, 4 }, (w, v) => { w.Write((byte)4); w.Write((int)v); });
        if (type == typeof(long))
            return new Column(new byte[] { 0x26, 8 }, (w, v) => { w.Write((byte)8); w.Write((long)v); });
        if (type == typeof(bool))
            return new Column(new byte[] { 0x68, 1 }, (w, v) => { w.Write((byte)1); w.Write((bool)v); });
        if (type == typeof(DateTime))
            return new Column(new byte[] { 0x6F, 8 }, (w, v) =>
            {
                var time = (DateTime)v;
                w.Write((byte)8);
                w.Write((time.Date - new DateTime(1900, 1, 1)).Days);
                w.Write((uint)Math.Round(time.TimeOfDay.TotalMilliseconds * 0.3));
            });
        return new Column(new byte[] { 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34 }, (w, v) =>
        {
            byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
            w.Write((ushort)text.Length);
            w.Write(text);
        });
    }
}
