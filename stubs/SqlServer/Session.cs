// Stands in for Microsoft SQL Server: one client connection, from pre-login to the requests it sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    public sealed class Session
    {
        static int nextSpid = 51;
        readonly TcpClient client;
        readonly Stream s;
        readonly string path, defaultDb;
        readonly int spid = Interlocked.Increment(ref nextSpid);
        Engine engine;
        int version = 0x74000004, packetSize = 4096;
        long transaction;
        bool resetAck;

        public Session(TcpClient client, string path, string defaultDb) => (this.client, this.path, this.defaultDb, s) = (client, path, defaultDb, client.GetStream());

        bool Tds72 => (uint)version >= 0x72090002;

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte[] msg = Tds.ReadMessage(s, out byte type, out byte status);
                    if (msg == null) { break; }
                    if ((status & 0x18) != 0 && engine != null)
                    {
                        engine.Reset();   // RESETCONNECTION: the pool hands the connection to a new user
                        resetAck = true;
                    }
                    switch (type)
                    {
                        case 18: PreLogin(); break;
                        case 16: Login(msg); break;
                        case 1: Batch(msg); break;
                        case 3: Rpc(msg); break;
                        case 14: TransactionManager(msg); break;
                        case 7: BulkLoad(msg); break;
                        // An attention is only acknowledged, with a DONE carrying the attention
                        // bit 0x20. Unlike SQL Server, nothing is cancelled, because each request
                        // has already been answered before the next message is read.
                        case 6: var w = new TdsWriter(version); w.Done(0xFD, 0x20, 0); Send(w); break;
                        default: throw new InvalidDataException("TDS message type " + type + " is not supported");
                    }
                }
            }
            catch (IOException) { }
            catch (Exception ex) { Console.Error.WriteLine("[spid " + spid + "] connection closed: " + ex.Message); }
            finally
            {
                engine?.Dispose();
                client.Dispose();
            }
        }

        void Send(TdsWriter w) => Tds.WriteMessage(s, 4, w.ToArray(), packetSize, spid);

        void PreLogin()
        {
            // VERSION 15.0.2000, ENCRYPTION NOT_SUP (no TLS at all), INSTOPT, THREADID (empty), MARS off.
            var options = new (byte Token, byte[] Data)[] { (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, new byte[0]), (4, new byte[] { 0 }) };
            var ms = new MemoryStream();
            int offset = options.Length * 5 + 1;
            foreach (var (token, data) in options)
            {
                ms.Write(new[] { token, (byte)(offset >> 8), (byte)offset, (byte)(data.Length >> 8), (byte)data.Length });
                offset += data.Length;
            }
            ms.WriteByte(0xFF);
            foreach (var o in options) { ms.Write(o.Data); }
            Tds.WriteMessage(s, 4, ms.ToArray(), packetSize, 0);
        }

        void Login(byte[] msg)
        {
            // No credentials are checked. The user name and password in the login record are never
            // read, so every login succeeds, whereas SQL Server authenticates them.
            version = BitConverter.ToInt32(msg, 4);
            int requested = BitConverter.ToInt32(msg, 8);
            int off = BitConverter.ToUInt16(msg, 68), cch = BitConverter.ToUInt16(msg, 70);
            string database = cch > 0 ? Encoding.Unicode.GetString(msg, off, cch * 2) : defaultDb;
            Engine.Databases.TryAdd(database, database);
            engine = new Engine(path, database, spid);
            var w = new TdsWriter(version);
            w.EnvChange(1, database, "master");
            w.EnvChange(7, TdsWriter.Collation, new byte[0]);
            w.LoginAck();
            int size = requested <= 0 ? 4096 : Math.Clamp(requested, 512, 32767);
            w.EnvChange(4, size.ToString(), "4096");
            w.Done(0xFD, 0, 0);
            Send(w);
            packetSize = size;
        }

        TdsReader Request(byte[] msg)
        {
            var r = new TdsReader(msg);
            if (Tds72 && msg.Length >= 4)
            {
                r.Pos = BitConverter.ToInt32(msg, 0);   // ALL_HEADERS (transaction descriptor, notifications, trace): not needed
            }
            return r;
        }

        void Batch(byte[] msg)
        {
            var r = Request(msg);
            string sql = Encoding.Unicode.GetString(msg, r.Pos, msg.Length - r.Pos);
            Respond(results => engine.Execute(sql, null, results));
        }

        void Rpc(byte[] msg)
        {
            var r = Request(msg);
            var w = Start();
            while (!r.End)
            {
                int nameLength = r.UShort();
                string proc = nameLength == 0xFFFF ? (r.UShort() == 10 ? "sp_executesql" : "sp_by_id") : r.Chars(nameLength);
                r.UShort();
                var args = new List<(string Name, object Value)>();
                SqlError error = null;
                try
                {
                    while (!r.End && !(r.B[r.Pos] == 0xFF || r.B[r.Pos] == 0xFE || (!Tds72 && r.B[r.Pos] == 0x80)))
                    {
                        string name = r.BVarChar();
                        r.Byte();
                        var ti = r.ReadTypeInfo();
                        args.Add((name.Length == 0 ? null : name.ToLowerInvariant(), r.ReadValue(ti)));
                    }
                }
                catch (NotSupportedException ex)
                {
                    error = new SqlError(8016, ex.Message);
                    r.Pos = r.B.Length;
                }
                bool more = !r.End;
                if (more) { r.Pos++; }
                var results = new List<StmtResult>();
                try
                {
                    if (error != null) { throw error; }
                    proc = proc.Substring(proc.LastIndexOf('.') + 1).Trim('[', ']').ToLowerInvariant();
                    engine.Call(proc, args, results);
                    Write(w, results, true);
                    // The return status is always 0 and no output parameter values are sent back,
                    // whereas SQL Server returns the procedure's status and its output parameters.
                    w.ReturnStatus(0);
                    w.Done(0xFE, more ? 1 : 0, 0);
                }
                catch (Exception ex) { Fail(ref w, ex, true, more); }
            }
            Send(w);
        }

        void TransactionManager(byte[] msg)
        {
            var r = Request(msg);
            int request = r.UShort();
            Respond(results =>
            {
                switch (request)
                {
                    case 5: engine.Execute("BEGIN TRANSACTION", null, results); break;
                    case 7: case 8:
                        // A savepoint name is read and dropped, so rolling back to a savepoint
                        // rolls back the whole transaction, unlike SQL Server.
                        r.BVarChar();
                        bool begin = !r.End && (r.Byte() & 1) != 0;
                        engine.Execute(request == 7 ? "COMMIT TRANSACTION" : "ROLLBACK TRANSACTION", null, results);
                        if (begin) { engine.Execute("BEGIN TRANSACTION", null, results); }
                        break;
                    // A savepoint request is answered as done but creates no savepoint.
                    case 9: break;
                    default: throw new SqlError(8509, "Distributed transactions are not supported by the stand-in.");
                }
            });
        }

        void BulkLoad(byte[] msg)
        {
            var r = new TdsReader(msg);
            var names = new List<string>();
            var types = new List<TypeInfo>();
            var rows = new List<object[]>();
            Respond(results =>
            {
                while (!r.End)
                {
                    byte token = r.Byte();
                    if (token == 0x81)
                    {
                        int n = r.UShort();
                        for (int k = 0; k < n && n != 0xFFFF; k++)
                        {
                            r.Pos += Tds72 ? 6 : 4;
                            var ti = r.ReadTypeInfo();
                            if (ti.Type is 0x22 or 0x23 or 0x63)
                            {
                                for (int parts = Tds72 ? r.Byte() : 1; parts > 0; parts--) { r.UsVarChar(); }
                            }
                            types.Add(ti);
                            names.Add(r.BVarChar());
                        }
                    }
                    else if (token == 0xD1)
                    {
                        var row = new object[types.Count];
                        for (int k = 0; k < row.Length; k++) { row[k] = r.ReadValue(types[k]); }
                        rows.Add(row);
                    }
                    else
                    {
                        break;   // DONE
                    }
                }
                results.Add(new StmtResult { Count = engine.BulkInsert(names, rows) });
            });
        }

        TdsWriter Start()
        {
            var w = new TdsWriter(version);
            if (resetAck)
            {
                w.EnvChange(18, new byte[0], new byte[0]);
                resetAck = false;
            }
            return w;
        }

        void Respond(Action<List<StmtResult>> work)
        {
            var w = Start();
            var results = new List<StmtResult>();
            try
            {
                work(results);
                Write(w, results, false);
                w.EndWithLastDone();
            }
            catch (Exception ex) { Fail(ref w, ex, false, false); }
            Send(w);
        }

        void Fail(ref TdsWriter w, Exception ex, bool rpc, bool more)
        {
            var e = ex as SqlError ?? new SqlError(ex is FormatException or InvalidCastException or OverflowException ? 245 : 50000, ex.Message);
            if (ex is not SqlError)
            {
                w = Start();   // a value that did not convert may have left a half-written row: answer with the error alone
                Console.Error.WriteLine("[spid " + spid + "] " + ex);
            }
            w.Error(e.Number, e.Message);
            w.Done(rpc ? (byte)0xFE : (byte)0xFD, 0x02 | (more ? 1 : 0), 0);
        }

        void Write(TdsWriter w, List<StmtResult> results, bool rpc)
        {
            foreach (var r in results)
            {
                if (r.Env == 8)
                {
                    w.EnvChange(8, BitConverter.GetBytes(++transaction), new byte[0]);
                    continue;
                }
                if (r.Env != 0)
                {
                    w.EnvChange(r.Env, new byte[0], BitConverter.GetBytes(transaction));
                    continue;
                }
                if (r.Columns != null)
                {
                    w.ColMetadata(r.Columns);
                    r.Rows.ForEach(row => w.Row(r.Columns, row));
                }
                w.Done(rpc ? (byte)0xFF : (byte)0xFD, 0x01 | (r.Count >= 0 && !engine.NoCount ? 0x10 : 0) | (engine.TranCount > 0 ? 0x04 : 0), Math.Max(r.Count, 0), r.Columns != null ? 0xC1 : 0);
            }
        }
    }
}
