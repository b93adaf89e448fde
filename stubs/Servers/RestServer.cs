// Base of the stand-ins for the game's REST servers on 127.0.0.1: hands each request's path and JSON
// body to the server's Handle; answers are JSON objects stamped with the server's time, as the
// game's REST responses carry it. Not a real server.
using System;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    public abstract class RestServer : LoopbackServer
    {
        protected RestServer(int port) : base(port) { }

        /// <summary>Answers one request: its path and its JSON body.</summary>
        protected abstract void Handle(HttpListenerContext context, string path, JObject request);

        protected override void Handle(HttpListenerContext context)
        {
            JObject request = JObject.Parse(Body(context));
            Handle(context, context.Request.Url.AbsolutePath, request);
        }

        protected override byte[] ErrorBody(Exception error) { return Stamped(new JObject { ["status"] = "error" }); }

        protected static void Answer(HttpListenerContext context, int code, JObject body)
        {
            Answer(context, code, Stamped(body), "application/json");
        }

        static byte[] Stamped(JObject body)
        {
            body["responseTimestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            return Encoding.UTF8.GetBytes(body.ToString());
        }
    }
}
