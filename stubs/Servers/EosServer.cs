// Stand-in for the EOS experiment server on 127.0.0.1: answers the assignments request (POST
// .../assignments) that WellezoEOSAdapter and the CRM's EOS service send, and serves files (GET
// /files/<name>), such as the images that a live event's data names. Not the real server: it holds
// the experiments and variants that a test's or the host's SetVariant puts there, and assigns each
// requested experiment the first variant whose conditions the request's attributes meet; an
// experiment with no such variant gets the error PLATFORM_NOT_FOUND.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    public class EosServer : LoopbackServer
    {
        class Variant
        {
            public string Experiment, Name;
            public JObject Variables, When;
        }

        readonly List<Variant> variants = new List<Variant>();
        readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        /// <summary>The body of every assignments request received, in order.</summary>
        public readonly List<JObject> Requests = new List<JObject>();

        /// <summary>The Authorization header of each of those requests, in the same order.</summary>
        public readonly List<string> Authorizations = new List<string>();

        public EosServer(int port = 0) : base(port) { }

        /// <summary>
        /// Puts a variant of the experiment, replacing one of the same name: its variables (an object,
        /// or null for none) and the attribute values a request must carry to be assigned it (null: any).
        /// </summary>
        public void SetVariant(string experiment, string variant, object variables, IDictionary<string, object> when = null)
        {
            lock (variants)
            {
                variants.RemoveAll(v => v.Experiment == experiment && v.Name == variant);
                variants.Add(new Variant
                {
                    Experiment = experiment, Name = variant,
                    Variables = variables == null ? null : JObject.FromObject(variables),
                    When = when == null ? new JObject() : JObject.FromObject(when),
                });
            }
        }

        /// <summary>Forgets the experiment's variants, or every experiment's when none is named.</summary>
        public void RemoveExperiment(string experiment = null)
        {
            lock (variants) variants.RemoveAll(v => experiment == null || v.Experiment == experiment);
        }

        /// <summary>Serves the bytes at /files/name; returns that URL.</summary>
        public string PutFile(string name, byte[] bytes)
        {
            lock (files) files[name] = bytes;
            return Url + "/files/" + name;
        }

        protected override byte[] ErrorBody(Exception error)
        {
            return Encoding.UTF8.GetBytes(new JObject { ["errorCode"] = 400, ["errorMessage"] = error.Message }.ToString());
        }

        protected override void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            if (context.Request.HttpMethod == "GET" && path.StartsWith("/files/"))
            {
                byte[] bytes;
                lock (files) files.TryGetValue(path.Substring("/files/".Length), out bytes);
                Answer(context, bytes == null ? 404 : 200, bytes ?? new byte[0]);
                return;
            }
            if (!path.EndsWith("/assignments"))
            {
                Answer(context, 404, Encoding.UTF8.GetBytes(new JObject { ["errorCode"] = 404, ["errorMessage"] = "NOT_FOUND" }.ToString()));
                return;
            }
            JObject request = JObject.Parse(Body(context));
            lock (Requests) { Requests.Add(request); Authorizations.Add(context.Request.Headers["Authorization"]); }
            var attributes = request["attributes"] as JObject ?? new JObject();
            var data = new JArray();
            foreach (var assignment in request["assignments"] ?? new JArray())
            {
                string experiment = (string)assignment["experiment"];
                Variant chosen;
                lock (variants) chosen = variants.FirstOrDefault(v => v.Experiment == experiment &&
                    v.When.Properties().All(p => JToken.DeepEquals(attributes[p.Name], p.Value)));
                data.Add(chosen == null
                    ? new JObject { ["experiment"] = experiment, ["error"] = new JObject { ["code"] = "PLATFORM_NOT_FOUND" } }
                    : new JObject { ["experiment"] = experiment, ["variant"] = chosen.Name, ["variables"] = chosen.Variables });
            }
            Answer(context, 200, Encoding.UTF8.GetBytes(new JObject { ["data"] = data }.ToString()));
        }
    }
}
