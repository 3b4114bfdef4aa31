// Stands in for the company's server (its SQL Server and the log upload address); it is not the real one.
// TdsSession: just enough of the TDS protocol ([MS-TDS], 7.4, no encryption) for Mono's System.Data.SqlClient.
using System;
using System.Collections.Generic;
using Prms = System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>;
using System.IO;
using System.Text;

namespace SqlServerStub
{
    class TdsSession
    {
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly DateTime Epoch = new DateTime(1900, 1, 1);
        readonly Server server;
        readonly Stream net;
        int packetSize = 4096;
        byte packetId;

        public TdsSession(Server server, Stream net) { this.server = server; this.net = net; }

        public void Run()
        {
            while (ReadMessage(out byte type, out byte[] data))
            {
                var w = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                switch (type)
                {
                    case 0x12: PreLogin(w); break;
                    case 0x10: Login(data, w); break;
                    case 0x01: Batch(data, w); break;
                    case 0x03: Rpc(data, w); break;
                    // The attention is only acknowledged: each request has already run to its end
                    // before the next message is read, so nothing is cancelled, unlike SQL Server,
                    // which stops the running batch.
                    case 0x06: Done(w, 0x20, 0); break; // attention: acknowledge
                    default: WriteError(w, "Unsupported TDS message type " + type); break;
                }
                Send(((MemoryStream)w.BaseStream).ToArray());
            }
        }

        // A message may span several packets; the EOM status bit marks the last one.
        bool ReadMessage(out byte type, out byte[] data)
        {
            var ms = new MemoryStream();
            type = 0; data = null;
            while (true)
            {
                byte[] h = ReadExact(8);
                if (h == null) return false;
                type = h[0];
                byte[] body = ReadExact(((h[2] << 8) | h[3]) - 8);
                if (body == null) return false;
                ms.Write(body, 0, body.Length);
                if ((h[1] & 0x01) != 0) break;
            }
            data = ms.ToArray();
            return true;
        }

        byte[] ReadExact(int n)
        {
            var b = new byte[n];
            for (int got = 0; got < n;)
            {
                int r = net.Read(b, got, n - got);
                if (r <= 0) return null;
                got += r;
            }
            return b;
        }

        void Send(byte[] payload)
        {
            int max = packetSize - 8, off = 0;
            do
            {
                int n = Math.Min(max, payload.Length - off);
                bool last = off + n >= payload.Length;
                var p = new byte[n + 8];
                p[0] = 0x04; p[1] = (byte)(last ? 1 : 0);
                p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
                p[6] = ++packetId;
                Array.Copy(payload, off, p, 8, n);
                net.Write(p, 0, p.Length);
                off += n;
            } while (off < payload.Length);
            net.Flush();
        }

        // PRELOGIN answer: VERSION, ENCRYPTION = NOT_SUP, INSTOPT, THREADID, MARS.
        void PreLogin(BinaryWriter w)
        {
            var opts = new[] { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            int off = opts.Length * 5 + 1;
            for (int i = 0; i < opts.Length; i++)
            {
                w.Write((byte)i); WriteBE(w, off); WriteBE(w, opts[i].Length);
                off += opts[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (var o in opts) w.Write(o);
        }

        void Login(byte[] d, BinaryWriter w)
        {
            // The user name and password in the login record are never read, so any login
            // succeeds, unlike SQL Server, which rejects bad credentials with an error.
            packetSize = Math.Max(512, Math.Min(32767, BitConverter.ToInt32(d, 8)));
            string db = Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, 68), BitConverter.ToUInt16(d, 70) * 2);
            EnvChange(w, 1, BVarChar(db), BVarChar(""));
            EnvChange(w, 7, Prefixed(Collation), new byte[] { 0 });
            Token(w, 0xAD, t => { t.Write((byte)1); t.Write(new byte[] { 0x74, 0, 0, 4 }); t.Write(BVarChar("Microsoft SQL Server")); t.Write(new byte[] { 15, 0, 0x07, 0xD0 }); });
            EnvChange(w, 4, BVarChar(packetSize.ToString()), BVarChar("4096"));
            Done(w, 0, 0);
        }

        void Batch(byte[] d, BinaryWriter w)
        {
            int hdr = BitConverter.ToInt32(d, 0);
            string sql = Encoding.Unicode.GetString(d, hdr, d.Length - hdr);
            WriteOutcome(w, () => new SqlExecutor(server).Execute(sql, new Prms()));
        }

        void Rpc(byte[] d, BinaryWriter w)
        {
            var r = new Reader(d) { Pos = BitConverter.ToInt32(d, 0) };
            int nameLen = r.U16();
            string proc = nameLen == 0xFFFF ? null : r.Str(nameLen);
            int procId = proc == null ? r.U16() : 0;
            r.U16(); // option flags
            var prms = new Prms();
            while (r.Pos < d.Length && d[r.Pos] != 0xFF && d[r.Pos] != 0xFE)
            {
                string name = r.Str(r.U8());
                r.U8(); // status flags
                prms.Add(SqlExecutor.Param(name, r.Value()));
            }
            WriteOutcome(w, () =>
            {
                var ex = new SqlExecutor(server);
                if (proc != null) return ex.CallProcedure(proc, prms);
                // Only sp_executesql is handled by id; SQL Server's other system procedures, such
                // as sp_prepexec, come back as errors in this stub.
                if (procId != 10) throw new SqlStubException("Unsupported RPC procedure id " + procId);
                // sp_executesql: statement, declarations, then the named values.
                return ex.Execute(prms[0].Value as string ?? "", prms.GetRange(Math.Min(2, prms.Count), Math.Max(0, prms.Count - 2)));
            });
        }

        void WriteOutcome(BinaryWriter w, Func<Result> run)
        {
            Result res;
            try { res = run(); }
            catch (Exception e) { WriteError(w, e.Message.Replace("\r\n", ": ").Replace('\n', ' ')); return; }
            if (res.Names == null) { Done(w, 0x10, res.Affected); return; }
            // COLMETADATA
            w.Write((byte)0x81); w.Write((ushort)res.Names.Length);
            for (int i = 0; i < res.Names.Length; i++)
            {
                w.Write(0); w.Write((ushort)0x0001); // user type, flags: nullable
                switch (res.Kinds[i])
                {
                    case 'I': w.Write((byte)0x26); w.Write((byte)4); break;
                    case 'L': w.Write((byte)0x26); w.Write((byte)8); break;
                    case 'D': w.Write((byte)0x6F); w.Write((byte)8); break;
                    default: w.Write((byte)0xE7); w.Write((ushort)8000); w.Write(Collation); break;
                }
                w.Write(BVarChar(res.Names[i].Length > 128 ? res.Names[i].Substring(0, 128) : res.Names[i]));
            }
            foreach (var row in res.Rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < row.Length; i++) WriteValue(w, res.Kinds[i], row[i]);
            }
            Done(w, 0x10, res.Rows.Count);
        }

        static void WriteValue(BinaryWriter w, char kind, object v)
        {
            bool nul = v == null || v is DBNull;
            switch (kind)
            {
                case 'I': if (nul) w.Write((byte)0); else { w.Write((byte)4); w.Write(Convert.ToInt32(v)); } break;
                case 'L': if (nul) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToInt64(v)); } break;
                case 'D':
                    if (nul) { w.Write((byte)0); break; }
                    var dt = (DateTime)v;
                    int ticks = (int)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3);
                    int days = (dt.Date - Epoch).Days;
                    if (ticks >= 300 * 86400) { ticks = 0; days++; }
                    w.Write((byte)8); w.Write(days); w.Write(ticks);
                    break;
                default:
                    if (nul) { w.Write((ushort)0xFFFF); break; }
                    string s = v.ToString();
                    // Text longer than 4000 characters is cut off, whereas SQL Server returns an
                    // nvarchar(max) value in full.
                    if (s.Length > 4000) s = s.Substring(0, 4000);
                    w.Write((ushort)(s.Length * 2)); w.Write(Encoding.Unicode.GetBytes(s));
                    break;
            }
        }

        static void WriteError(BinaryWriter w, string msg)
        {
            Token(w, 0xAA, t =>
            {
                // Every error goes out as number 50000, state 1, class 16, whereas SQL Server
                // gives each error its own number, such as 2812 for a missing stored procedure.
                t.Write(50000); t.Write((byte)1); t.Write((byte)16); // number, state, class
                t.Write((ushort)msg.Length); t.Write(Encoding.Unicode.GetBytes(msg));
                t.Write(BVarChar("SqlServerStub")); t.Write(BVarChar("")); t.Write(1);
            });
            Done(w, 0x02, 0);
        }

        static void Done(BinaryWriter w, int status, long count)
        {
            w.Write((byte)0xFD); w.Write((ushort)status); w.Write((ushort)0); w.Write(count);
        }

        static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue) =>
            Token(w, 0xE3, t => { t.Write(type); t.Write(newValue); t.Write(oldValue); });

        // A token with a USHORT length before its body.
        static void Token(BinaryWriter w, byte type, Action<BinaryWriter> body)
        {
            var ms = new MemoryStream();
            body(new BinaryWriter(ms));
            w.Write(type); w.Write((ushort)ms.Length); w.Write(ms.ToArray());
        }

        static byte[] BVarChar(string s)
        {
            var b = new byte[1 + s.Length * 2];
            b[0] = (byte)s.Length;
            Encoding.Unicode.GetBytes(s, 0, s.Length, b, 1);
            return b;
        }

        static byte[] Prefixed(byte[] data)
        {
            var b = new byte[data.Length + 1];
            b[0] = (byte)data.Length;
            data.CopyTo(b, 1);
            return b;
        }

        static void WriteBE(BinaryWriter w, int v) { w.Write((byte)(v >> 8)); w.Write((byte)v); }

        // Reads RPC parameter values: NVARCHAR/NCHAR (incl. PLP for MAX), NTEXT, integers and NULL.
        class Reader
        {
            readonly byte[] d;
            public int Pos;
            public Reader(byte[] d) { this.d = d; }
            public int U8() => d[Pos++];
            public int U16() { Pos += 2; return BitConverter.ToUInt16(d, Pos - 2); }
            int I32() { Pos += 4; return BitConverter.ToInt32(d, Pos - 4); }
            long I64() { Pos += 8; return BitConverter.ToInt64(d, Pos - 8); }
            public string Str(int chars) { Pos += chars * 2; return Encoding.Unicode.GetString(d, Pos - chars * 2, chars * 2); }
            object Text(int bytes) => bytes < 0 ? (object)DBNull.Value : Str(bytes / 2);

            public object Value()
            {
                int t = U8(), n;
                switch (t)
                {
                    case 0xE7: case 0xEF: // NVARCHAR, NCHAR: max length, collation, value
                        n = U16(); Pos += 5;
                        if (n != 0xFFFF) return Text((n = U16()) == 0xFFFF ? -1 : n);
                        if (I64() == -1) return DBNull.Value; // PLP: total length, then chunks up to a 0 length
                        var sb = new StringBuilder();
                        while ((n = I32()) != 0) sb.Append(Str(n / 2));
                        return sb.ToString();
                    case 0x63: I32(); Pos += 5; return Text(I32()); // NTEXT
                    case 0x26: // INTN
                        U8();
                        n = U8();
                        return n == 0 ? DBNull.Value : n == 1 ? U8() : n == 2 ? (short)U16() : n == 4 ? I32() : (object)I64();
                    case 0x38: return I32();
                    case 0x7F: return I64();
                    case 0x1F: return DBNull.Value;
                    default: throw new SqlStubException("Unsupported parameter type 0x" + t.ToString("X2"));
                }
            }
        }
    }
}
