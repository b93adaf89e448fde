// Stand-in for the asset server (the CDN at AssetBundleUtility's endpoint) on 127.0.0.1: a plain file
// server. GET /some/path answers the file at that path under Folder (an asset map's version, the map,
// the bundles), or 404 when there is none. Not the real server.
using System;
using System.IO;
using System.Net;

namespace Stubs.Servers
{
    public class AssetServer : LoopbackServer
    {
        /// <summary>The folder served; null serves nothing.</summary>
        public string Folder { get; set; }

        public AssetServer(string folder, int port = 0) : base(port)
        {
            Folder = folder;
        }

        protected override void Handle(HttpListenerContext context)
        {
            string path = Folder == null ? null : Path.GetFullPath(Path.Combine(Folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
            byte[] bytes = path != null && path.StartsWith(Path.GetFullPath(Folder)) && File.Exists(path) ? File.ReadAllBytes(path) : null;
            Answer(context, bytes == null ? 404 : 200, bytes ?? new byte[0]);
        }

        protected override byte[] ErrorBody(Exception error) { return new byte[0]; }
    }
}
