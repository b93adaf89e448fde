// Base of the stand-ins for the game's REST servers on 127.0.0.1: listens on a port (a free one
// by default) and hands each request to the server's Handle; answers are JSON objects stamped with
// the server's time, as the game's REST responses carry it. Not a real server.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    public abstract class RestServer : IDisposable
    {
        private HttpListener listener;

        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port; } }

        /// <summary>Port 0 picks a free port. The server keeps its data across Stop and Start.</summary>
        protected RestServer(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
        }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            var running = listener;
            Task.Run(() => Serve(running));
        }

        public void Stop()
        {
            listener?.Close();
            listener = null;
        }

        public void Dispose() { Stop(); }

        /// <summary>Answers one request: its path and its JSON body.</summary>
        protected abstract void Handle(HttpListenerContext context, string path, JObject request);

        private async Task Serve(HttpListener running)
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await running.GetContextAsync(); }
                catch (Exception) { return; }
                try
                {
                    JObject request;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) request = JObject.Parse(reader.ReadToEnd());
                    Handle(context, context.Request.Url.AbsolutePath, request);
                }
                catch (Exception) { Answer(context, 400, new JObject { ["status"] = "error" }); }
            }
        }

        protected static void Answer(HttpListenerContext context, int code, JObject body)
        {
            body["responseTimestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString());
            context.Response.StatusCode = code;
            context.Response.KeepAlive = false;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
