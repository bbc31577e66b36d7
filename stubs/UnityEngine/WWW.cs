// Stand-in for UnityEngine (Unity engine), headless: WWW and WWWForm over real HTTP (HttpClient); GAME_SERVER redirects every URL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
    }

    public sealed class WWW : IDisposable
    {
        /// <summary>
        /// The client gives up after 20 seconds, and the request then ends with the error "Request
        /// timeout"; Unity's WWW sets no time limit of its own.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        volatile bool done;
        string err;
        byte[] body = new byte[0];

        public bool isDone => done;
        public string error => done ? err : null;
        public string text => done ? Encoding.UTF8.GetString(body).TrimStart('\uFEFF') : "";

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            string target = Redirect(url);
            // With no game server set, the request is already done with this error when the
            // constructor returns, while Unity's WWW would start fetching the given URL.
            if (target == null) { Fail("Cannot resolve destination host"); return; }
            var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
            if (postData != null)
            {
                req.Content = new ByteArrayContent(postData);
                string type = headers != null && headers.TryGetValue("Content-Type", out string t) ? t : "application/x-www-form-urlencoded";
                req.Content.Headers.TryAddWithoutValidation("Content-Type", type);
            }
            if (headers != null)
                foreach (var h in headers.Where(h => h.Key != "Content-Type")) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
            System.Threading.Interlocked.Increment(ref inFlight);
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage res = await client.SendAsync(req))
                    {
                        byte[] b = await res.Content.ReadAsByteArrayAsync();
                        body = b;
                        err = res.IsSuccessStatusCode ? null : (int)res.StatusCode + " " + res.ReasonPhrase;
                    }
                }
                catch (Exception e) { err = e is TaskCanceledException ? "Request timeout" : e.InnerException?.Message ?? e.Message; }
                done = true;
                System.Threading.Interlocked.Decrement(ref inFlight);
            });
        }

        // A frame takes real time while a request is out (as on a device), so the code's frame-counted time-outs mean seconds.
        static int inFlight;
        internal static void Pace()
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (inFlight > 0 && clock.Elapsed.TotalSeconds < Time.deltaTime) System.Threading.Thread.Sleep(1);
        }

        void Fail(string message) { err = message; done = true; }

        // Scheme, host and port of the URL are replaced by Engine.GameServer (GAME_SERVER); unset: no network.
        static string Redirect(string url)
        {
            string server = Engine.GameServer;
            if (string.IsNullOrEmpty(server)) return null;
            string rest = url;
            int scheme = url.IndexOf("://", StringComparison.Ordinal);
            if (scheme >= 0)
            {
                int slash = url.IndexOf('/', scheme + 3);
                rest = slash >= 0 ? url.Substring(slash) : "/";
            }
            if (!rest.StartsWith("/")) rest = "/" + rest;
            return server.TrimEnd('/') + rest;
        }

        /// <summary>
        /// Dispose does nothing here, so a running request goes on to its end; Unity's WWW aborts a
        /// download still in progress when disposed.
        /// </summary>
        public void Dispose() { }

        const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";

        // Unity's form escaping: space as '+', reserved and non-ASCII bytes as %xx (lower-case hex).
        public static string EscapeURL(string s)
        {
            if (s == null) return null;
            var b = new StringBuilder();
            foreach (byte c in Encoding.UTF8.GetBytes(s))
            {
                if (c == ' ') b.Append('+');
                else if (c < 32 || c > 126 || forbidden.IndexOf((char)c) >= 0) b.Append('%').Append(c.ToString("x2"));
                else b.Append((char)c);
            }
            return b.ToString();
        }

        public static string UnEscapeURL(string s)
        {
            Encoding e = Encoding.UTF8;
            if (s == null) return null;
            var bytes = new List<byte>();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '+') bytes.Add((byte)' ');
                else if (c == '%' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2])) { bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16)); i += 2; }
                else bytes.AddRange(e.GetBytes(c.ToString()));
            }
            return e.GetString(bytes.ToArray());
        }
    }
}
