// Stand-in for the game's REST server (staging.*.example): answers each request with a file of its
// data folder and records what was sent. Not the real server; the README tells how it answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
    public class ReceivedFile
    {
        public string FileName, ContentType;
        public byte[] Data;
    }

    public class ReceivedRequest
    {
        public string Method, Path, Query, Authorization;
        public Dictionary<string, string> Form = new Dictionary<string, string>();
        public Dictionary<string, ReceivedFile> Files = new Dictionary<string, ReceivedFile>();
        public int StatusCode;
        public string AnsweredWith; // the data file sent, null for a 404

        public override string ToString() =>
            $"{Method} {Path} query={Query} auth={Authorization ?? ""} form: " + string.Join(" ",
                Form.Select(f => $"{f.Key}={f.Value}").Concat(Files.Select(f =>
                    $"{f.Key}=<{f.Value.FileName}, {f.Value.Data.Length} bytes, {f.Value.ContentType}>")))
            + $" -> {StatusCode} {AnsweredWith}";
    }

    public class StubServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly List<ReceivedRequest> requests = new List<ReceivedRequest>();
        public string DataFolder { get; }
        public int Port { get; }
        public string Url => "http://127.0.0.1:" + Port;
        /// <summary>When true, requests are not printed to standard output.</summary>
        public bool Quiet { get; set; }

        /// <summary>A snapshot of the requests received so far, oldest first.</summary>
        public List<ReceivedRequest> Requests { get { lock (requests) return new List<ReceivedRequest>(requests); } }

        public StubServer(string dataFolder, int port = 0)
        {
            DataFolder = Path.TrimEndingDirectorySeparator(Path.GetFullPath(dataFolder));
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener.Prefixes.Add(Url + "/");
        }

        /// <summary>The data/ folder shipped with this project: next to the executable, else in the source folder.</summary>
        public static string ShippedDataFolder
        {
            get
            {
                string built = Path.Combine(AppContext.BaseDirectory, "data");
                return Directory.Exists(Path.Combine(built, "restapi")) ? built : Path.Combine(SourceFolder(), "data");
            }
        }
        static string SourceFolder([CallerFilePath] string file = "") => Path.GetDirectoryName(file);

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await listener.GetContextAsync(); } catch { break; }
                    _ = Task.Run(() => Handle(ctx));
                }
            });
        }

        public void Stop() { if (listener.IsListening) listener.Stop(); }
        public void Dispose() { Stop(); listener.Close(); }

        void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            var r = new ReceivedRequest
            {
                Method = req.HttpMethod,
                Path = Uri.UnescapeDataString(req.Url.AbsolutePath),
                Query = req.Url.Query.TrimStart('?'),
                Authorization = req.Headers["Authorization"],
            };
            byte[] body;
            try
            {
                if (req.HasEntityBody) ReadForm(req, r);
                string file = Lookup(r.Path);
                body = file == null ? Encoding.UTF8.GetBytes("Not found: " + r.Path) : File.ReadAllBytes(file);
                r.StatusCode = file == null ? 404 : 200;
                r.AnsweredWith = file == null ? null : Path.GetRelativePath(DataFolder, file);
                ctx.Response.ContentType = file == null ? "text/plain" : ContentType(file, body);
            }
            catch (Exception e)
            {
                body = Encoding.UTF8.GetBytes(e.Message);
                r.StatusCode = 500;
                r.AnsweredWith = e.Message;
            }
            // recorded before answering, so a client that has its answer finds its request in Requests
            lock (requests) requests.Add(r);
            if (!Quiet) Console.WriteLine(r);
            try
            {
                ctx.Response.StatusCode = r.StatusCode;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch { ctx.Response.Abort(); }
        }

        /// <summary>data/P; else the nearest of P, its parent, its parent's parent... with ".json" added.</summary>
        string Lookup(string path)
        {
            string rel = path.Trim('/');
            string Full(string p) => Path.GetFullPath(Path.Combine(DataFolder, p));
            bool Inside(string f) => f.StartsWith(DataFolder + Path.DirectorySeparatorChar);
            string exact = Full(rel);
            if (rel != "" && Inside(exact) && File.Exists(exact)) return exact;
            for (; rel != ""; rel = Path.GetDirectoryName(rel) ?? "")
            {
                string f = Full(rel + ".json");
                if (Inside(f) && File.Exists(f)) return f;
            }
            return null;
        }

        static string ContentType(string file, byte[] body)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".json": return "application/json";
                case ".png": return "image/png";
                case ".html": return "text/html";
                // an extension-less page (data/payment/pay) is still a page
                case "": return body.Length > 0 && body[0] == '<' ? "text/html" : "application/octet-stream";
                default: return "application/octet-stream";
            }
        }

        static void ReadForm(HttpListenerRequest req, ReceivedRequest r)
        {
            byte[] body;
            using (var ms = new MemoryStream()) { req.InputStream.CopyTo(ms); body = ms.ToArray(); }
            string type = req.ContentType ?? "";
            if (type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
            {
                foreach (string pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] kv = pair.Split('=', 2);
                    r.Form[Decode(kv[0])] = kv.Length > 1 ? Decode(kv[1]) : "";
                }
            }
            else if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                string boundary = Param(type, "boundary");
                if (boundary == null) return;
                // Latin-1 maps each byte to one char, so binary parts survive the string split.
                string text = Encoding.Latin1.GetString(body);
                foreach (string part in text.Split("--" + boundary))
                {
                    int headEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    if (headEnd < 0) continue;
                    string head = part.Substring(0, headEnd), content = part.Substring(headEnd + 4);
                    if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
                    string disposition = head.Split("\r\n").FirstOrDefault(l => l.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase)) ?? "";
                    string name = Param(disposition, "name"), fileName = Param(disposition, "filename");
                    if (name == null) continue;
                    if (fileName == null)
                        r.Form[name] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(content));
                    else
                    {
                        string ct = head.Split("\r\n").FirstOrDefault(l => l.StartsWith("Content-Type", StringComparison.OrdinalIgnoreCase));
                        r.Files[name] = new ReceivedFile
                        {
                            FileName = fileName,
                            ContentType = ct?.Substring(ct.IndexOf(':') + 1).Trim() ?? "",
                            Data = Encoding.Latin1.GetBytes(content),
                        };
                    }
                }
            }
        }

        static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        /// <summary>The value of `key=value` or `key="value"` in a header such as Content-Type or Content-Disposition.</summary>
        static string Param(string header, string key)
        {
            foreach (string p in header.Split(';'))
            {
                string[] kv = p.Trim().Split('=', 2);
                if (kv.Length == 2 && kv[0].Trim().Equals(key, StringComparison.OrdinalIgnoreCase)) return kv[1].Trim().Trim('"');
            }
            return null;
        }
    }
}
