// The common part of the server stand-ins: an HTTP listener on 127.0.0.1 that hands each request to
// the server's Handle; a request that throws is answered 400 with the server's error body.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Stubs.Servers
{
    public abstract class LoopbackServer : IDisposable
    {
        HttpListener listener;

        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port; } }

        /// <summary>Port 0 picks a free port. The server keeps its data across Stop and Start.</summary>
        protected LoopbackServer(int port)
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

        /// <summary>Starts listening, unless it already does.</summary>
        public void Start()
        {
            if (listener != null) return;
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

        protected abstract void Handle(HttpListenerContext context);

        protected abstract byte[] ErrorBody(Exception error);

        async Task Serve(HttpListener running)
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await running.GetContextAsync(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception e) { Answer(context, 400, ErrorBody(e)); }
            }
        }

        /// <summary>The request's body, as text.</summary>
        protected static string Body(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) return reader.ReadToEnd();
        }

        protected static void Answer(HttpListenerContext context, int code, byte[] bytes, string contentType = null)
        {
            context.Response.StatusCode = code;
            context.Response.KeepAlive = false;
            if (contentType != null) context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
