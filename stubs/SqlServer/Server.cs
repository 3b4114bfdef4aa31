// Stands in for the company's server (its SQL Server and the log upload address); it is not the real one.
// Server: starts and stops the TDS listener (Tds.cs) and the log upload listener, and owns the SQLite file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Mono.Data.Sqlite;

namespace SqlServerStub
{
    public class Server
    {
        public string DatabasePath { get; }
        public string UploadsFolder { get; }

        readonly IPAddress tdsHost;
        readonly int tdsPort;
        readonly string uploadUrl;
        readonly string seedPath;
        internal readonly object DbLock = new object();
        readonly List<TcpClient> clients = new List<TcpClient>();
        TcpListener tds;
        HttpListener http;

        public Server(string dataFolder)
        {
            Directory.CreateDirectory(dataFolder);
            DatabasePath = Path.GetFullPath(Path.Combine(dataFolder, "server.db3"));
            UploadsFolder = Path.GetFullPath(Path.Combine(dataFolder, "uploads"));
            Directory.CreateDirectory(UploadsFolder);
            var strings = XDocument.Load(FindFile("Strings.xml")).Root.Elements("string")
                .ToDictionary(e => (string)e.Attribute("name"), e => e.Value.Trim());
            var hp = strings["server"].Split(',');
            tdsHost = IPAddress.Parse(hp[0]);
            tdsPort = int.Parse(hp[1]);
            uploadUrl = strings["URLNOTIFIC"];
            seedPath = FindFile("seed.sql");
        }

        // The files are looked for beside this assembly, then in the application's folder.
        static string FindFile(string name)
        {
            foreach (var dir in new[] { Path.GetDirectoryName(typeof(Server).Assembly.Location), AppDomain.CurrentDomain.BaseDirectory })
                if (File.Exists(Path.Combine(dir, name))) return Path.Combine(dir, name);
            throw new FileNotFoundException(name + " not found beside the server", name);
        }

        public static void Main(string[] args)
        {
            var s = new Server(args.Length > 0 ? args[0] : "./server-data");
            s.Start();
            Console.WriteLine("[server] TDS {0}:{1}, HTTP {2}", s.tdsHost, s.tdsPort, s.uploadUrl);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Recreates the database from seed.sql, then starts both listeners.</summary>
        public void Start()
        {
            // Every Start deletes the SQLite file and rebuilds it from seed.sql, so rows written
            // in an earlier run are lost, unlike SQL Server, which keeps its databases across
            // restarts.
            CreateDatabase();
            StartTds();
            StartHttp();
        }

        public void Stop()
        {
            StopTds();
            StopHttp();
        }

        void CreateDatabase()
        {
            lock (DbLock)
            {
                File.Delete(DatabasePath);
                File.Delete(DatabasePath + "-journal");
                using (var c = OpenDb())
                using (var cmd = c.CreateCommand())
                {
                    cmd.CommandText = File.ReadAllText(seedPath, Encoding.UTF8);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        internal SqliteConnection OpenDb()
        {
            var c = new SqliteConnection("Data Source=" + DatabasePath);
            c.Open();
            using (var cmd = c.CreateCommand())
            {
                cmd.CommandText = "PRAGMA busy_timeout = 5000";
                cmd.ExecuteNonQuery();
            }
            return c;
        }

        /// <summary>Starts the TDS listener; creates the database only if there is none yet.</summary>
        public void StartTds()
        {
            if (tds != null) return;
            if (!File.Exists(DatabasePath)) CreateDatabase();
            var l = new TcpListener(tdsHost, tdsPort);
            l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            l.Start();
            tds = l;
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient c;
                    try { c = l.AcceptTcpClient(); } catch { return; }
                    lock (clients) clients.Add(c);
                    new Thread(() =>
                    {
                        try { new TdsSession(this, c.GetStream()).Run(); }
                        catch (Exception) { }
                        finally { lock (clients) clients.Remove(c); c.Close(); }
                    }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>Stops listening and closes every open client connection.</summary>
        public void StopTds()
        {
            if (tds == null) return;
            tds.Stop();
            tds = null;
            lock (clients)
            {
                foreach (var c in clients) c.Close();
                clients.Clear();
            }
        }

        public void StartHttp()
        {
            if (http != null) return;
            var h = new HttpListener();
            h.Prefixes.Add(uploadUrl);
            h.Start();
            http = h;
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx;
                    try { ctx = h.GetContext(); } catch { return; }
                    try { HandleUpload(ctx); }
                    catch (Exception e) { Reply(ctx, 500, e.Message); }
                }
            }) { IsBackground = true }.Start();
        }

        public void StopHttp()
        {
            if (http == null) return;
            http.Close();
            http = null;
        }

        // Takes WebClient.UploadFile's multipart/form-data POST and saves the file's bytes. The body is
        // read as ISO-8859-1, which maps every byte to one char, so the search is binary-safe.
        void HandleUpload(HttpListenerContext ctx)
        {
            var m = Regex.Match(ctx.Request.ContentType ?? "", "boundary=\"?([^\";]+)\"?");
            if (ctx.Request.HttpMethod != "POST" || !m.Success) { Reply(ctx, 400, "multipart/form-data POST expected"); return; }
            var latin1 = Encoding.GetEncoding(28591);
            string body = new StreamReader(ctx.Request.InputStream, latin1).ReadToEnd();
            int start = body.IndexOf("--" + m.Groups[1].Value, StringComparison.Ordinal);
            int headEnd = start < 0 ? -1 : body.IndexOf("\r\n\r\n", start, StringComparison.Ordinal);
            int dataEnd = headEnd < 0 ? -1 : body.IndexOf("\r\n--" + m.Groups[1].Value, headEnd + 4, StringComparison.Ordinal);
            var fm = Regex.Match(headEnd < 0 ? "" : body.Substring(start, headEnd - start), "filename=\"([^\"]*)\"");
            if (!fm.Success || dataEnd < 0) { Reply(ctx, 400, "no file part"); return; }
            string name = Encoding.UTF8.GetString(latin1.GetBytes(fm.Groups[1].Value)).Split('/', '\\').Last();
            if (name.Trim('.').Length == 0) { Reply(ctx, 400, "bad file name"); return; }
            var bytes = latin1.GetBytes(body.Substring(headEnd + 4, dataEnd - headEnd - 4));
            File.WriteAllBytes(Path.Combine(UploadsFolder, name), bytes);
            Reply(ctx, 200, "OK " + name + " " + bytes.Length + " bytes");
        }

        static void Reply(HttpListenerContext ctx, int status, string text)
        {
            try
            {
                var b = Encoding.UTF8.GetBytes(text);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "text/plain; charset=utf-8";
                ctx.Response.ContentLength64 = b.Length;
                ctx.Response.OutputStream.Write(b, 0, b.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }
    }
}
