// Stand-in for the asset server (the CDN at AssetBundleUtility's endpoint) on 127.0.0.1: a plain file
// server. GET /some/path answers the file at that path under Folder (an asset map's version, the map,
// the bundles), or 404 when there is none. Not the real server.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Stubs.Servers
{
    public class AssetServer : IDisposable
    {
        HttpListener listener;

        /// <summary>The folder served; null serves nothing.</summary>
        public string Folder { get; set; }
        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port; } }

        /// <summary>Port 0 picks a free port.</summary>
        public AssetServer(string folder, int port = 0)
        {
            Folder = folder;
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

        async Task Serve(HttpListener running)
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await running.GetContextAsync(); }
                catch (Exception) { return; }
                string path = Folder == null ? null : Path.GetFullPath(Path.Combine(Folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
                byte[] bytes = path != null && path.StartsWith(Path.GetFullPath(Folder)) && File.Exists(path) ? File.ReadAllBytes(path) : null;
                context.Response.StatusCode = bytes == null ? 404 : 200;
                context.Response.KeepAlive = false;
                context.Response.ContentLength64 = bytes?.Length ?? 0;
                if (bytes != null) context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
