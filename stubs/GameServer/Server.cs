// Stand-in for the game's server: HTTP on 127.0.0.1, reads GET queries and POST forms (url-encoded or multipart) and hands them to Store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    public sealed class Server
    {
        private HttpListener listener;
        private Thread loop;

        /// <summary>The in-memory state every request reads and writes.</summary>
        public Store State { get; } = new Store();

        public int Port { get; private set; }

        /// <summary>Listens on 127.0.0.1:port (0 picks a free port) and returns the bound port.</summary>
        public int Start(int port)
        {
            // Port 0 is first turned into a free port by briefly binding a TcpListener, since the
            // HttpListener prefix takes a concrete number.
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Port = port;
            loop = new Thread(Accept) { IsBackground = true, Name = "GameServer" };
            loop.Start();
            return port;
        }

        public void Stop()
        {
            var l = listener;
            listener = null;
            if (l != null)
            {
                try { l.Stop(); l.Close(); } catch (Exception) { }
            }
            loop?.Join(2000);
        }

        private void Accept()
        {
            var l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); }
                catch (Exception) { break; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            int status = 200;
            string reply;
            try
            {
                var form = ReadFields(ctx.Request);
                string path = ctx.Request.Url.AbsolutePath;
                // Only the last path segment chooses the reply, so
                // "/System/X/firstScriptAndroid.php" and "/firstScriptAndroid.php" get the same
                // answer.
                string file = path.Substring(path.LastIndexOf('/') + 1);
                // Requests run on thread-pool threads, and Store has no locking of its own, so it
                // is only touched under this lock and requests are answered one at a time.
                lock (State)
                {
                    reply = State.Answer(file, form);
                }
                if (reply == null)
                {
                    status = 404;
                    reply = "unknown path " + path;
                }
            }
            catch (Exception e)
            {
                status = 500;
                reply = e.GetType().Name + ": " + e.Message;
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "text/plain; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        /// <summary>Query string fields, then form fields of a POST (a field in both takes the form's value).</summary>
        private static Dictionary<string, string> ReadFields(HttpListenerRequest req)
        {
            // Field names ignore case, so "deviceid" and "DeviceID" are one field.
            var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string query = req.Url.Query;
            if (query.StartsWith("?"))
            {
                ParseUrlEncoded(query.Substring(1), fields);
            }
            if (!req.HasEntityBody)
            {
                return fields;
            }
            byte[] body;
            using (var ms = new MemoryStream())
            {
                req.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string type = req.ContentType ?? string.Empty;
            int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && b >= 0)
            {
                ParseMultipart(body, type.Substring(b + 9).Trim('"', ' '), fields);
            }
            else
            {
                ParseUrlEncoded(Encoding.UTF8.GetString(body), fields);
            }
            return fields;
        }

        private static void ParseUrlEncoded(string text, Dictionary<string, string> fields)
        {
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int eq = pair.IndexOf('=');
                // A bare token (firstScript.php?DEVICE) is kept under the empty name.
                string name = eq < 0 ? string.Empty : Decode(pair.Substring(0, eq));
                string value = Decode(eq < 0 ? pair : pair.Substring(eq + 1));
                fields[name] = value;
            }
        }

        private static string Decode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        private static void ParseMultipart(byte[] body, string boundary, Dictionary<string, string> fields)
        {
            // Latin-1 keeps one char per byte, so the parts can be cut by index and re-read as UTF-8.
            string all = Encoding.Latin1.GetString(body);
            foreach (string part in all.Split("--" + boundary))
            {
                int head = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (head < 0)
                {
                    continue;
                }
                string headers = part.Substring(0, head);
                int n = headers.IndexOf("name=\"", StringComparison.OrdinalIgnoreCase);
                if (n < 0)
                {
                    continue;
                }
                n += 6;
                string name = headers.Substring(n, headers.IndexOf('"', n) - n);
                string value = part.Substring(head + 4);
                if (value.EndsWith("\r\n"))
                {
                    value = value.Substring(0, value.Length - 2);
                }
                fields[name] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(value));
            }
        }
    }
}
