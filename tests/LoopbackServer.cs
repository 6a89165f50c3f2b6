using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using Xunit;

namespace RALTEVEX.Tests
{
    /// <summary>
    /// Tests that rewrite a shipped config file (NetConfig.xml, ...) run in this collection, never
    /// beside another test.
    /// </summary>
    [CollectionDefinition("NetConfig", DisableParallelization = true)]
    public class NetConfigCollection { }

    /// <summary>
    /// Plays a server on 127.0.0.1 (free port): each path gets the reply the test gives, every
    /// request is recorded. Unknown paths get 404.
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        public class Request
        {
            public string Method;
            public string Path;
            public NameValueCollection Headers;
            public byte[] Body;
            public string Text { get { return Encoding.UTF8.GetString(Body); } }
        }

        private class Reply
        {
            public string Body;
            public int Status;
            public bool Gzip;
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Reply> replies = new Dictionary<string, Reply>();
        private readonly List<Request> requests = new List<Request>();

        /// <summary>"http://127.0.0.1:port/"</summary>
        public string BaseUrl { get; private set; }

        public LoopbackServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        /// <summary>Canned reply for a path such as "/appm/phar!pharLogin.ft".</summary>
        public LoopbackServer On(string path, string body, int status = 200, bool gzip = false)
        {
            lock (replies) { replies[path] = new Reply { Body = body, Status = status, Gzip = gzip }; }
            return this;
        }

        public List<Request> Requests
        {
            get { lock (requests) { return new List<Request>(requests); } }
        }

        private void OnContext(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = listener.EndGetContext(ar);
                listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return; // stopped
            }
            MemoryStream body = new MemoryStream();
            ctx.Request.InputStream.CopyTo(body);
            string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
            lock (requests)
            {
                requests.Add(new Request { Method = ctx.Request.HttpMethod, Path = path, Headers = new NameValueCollection(ctx.Request.Headers), Body = body.ToArray() });
            }
            Reply reply;
            lock (replies)
            {
                if (!replies.TryGetValue(path, out reply)) { reply = new Reply { Body = "", Status = 404 }; }
            }
            byte[] data = Encoding.UTF8.GetBytes(reply.Body);
            if (reply.Gzip)
            {
                MemoryStream zipped = new MemoryStream();
                using (GZipStream gz = new GZipStream(zipped, CompressionMode.Compress, true)) { gz.Write(data, 0, data.Length); }
                data = zipped.ToArray();
                ctx.Response.AddHeader("Content-Encoding", "gzip");
            }
            ctx.Response.StatusCode = reply.Status;
            ctx.Response.ContentType = "application/json;charset=UTF-8";
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }

        /// <summary>
        /// Sets a key of a config file in the test output (BaseDirectory + file) and gives its
        /// former value back on Dispose (in any order with other keys).
        /// </summary>
        public static IDisposable SetConfig(string file, string key, string value)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + file;
            DateTime time = File.GetLastWriteTimeUtc(path); // kept, so the build's PreserveNewest copy still sees the file as old
            string old = WriteConfig(file, key, value);
            return new Restore(() => { WriteConfig(file, key, old); File.SetLastWriteTimeUtc(path, time); });
        }

        /// <summary>Writes one key, gives its former value; the file's other keys stay as they are.</summary>
        private static string WriteConfig(string file, string key, string value)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + file;
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNode node = doc.DocumentElement.GetElementsByTagName(key)[0];
            string old = node.InnerText;
            node.InnerText = value;
            // written beside and swapped in, so a reader never sees a half-written file
            doc.Save(path + ".tmp");
            File.Replace(path + ".tmp", path, null);
            return old;
        }

        private class Restore : IDisposable
        {
            private Action action;
            public Restore(Action action) { this.action = action; }
            public void Dispose() { if (action != null) { action(); action = null; } }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
