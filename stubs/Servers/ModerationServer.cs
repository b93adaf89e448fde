// Stand-in for the moderation ("Velvinex") server: the three user endpoints that the game's
// VelvinexAdapter posts to, on 127.0.0.1. Not the real server: it keeps the reports it is sent and
// each user's state in memory, and only a test's SetUserState gives a warning or a ban.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    public class ModerationServer : IDisposable
    {
        public class Report
        {
            public string ReporterUserId, ReportedUserId, ReasonId, ReasonText, Language;
        }

        public class UserState
        {
            public string State = "CLEAR", IncidentTag, ReasonId;
            public long? ExpireTimestamp;
            public bool IsInformed;
        }

        /// <summary>Every report received, in order.</summary>
        public readonly List<Report> Reports = new List<Report>();

        private readonly Dictionary<string, UserState> users = new Dictionary<string, UserState>();
        private HttpListener listener;

        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port; } }

        /// <summary>Port 0 picks a free port. The server keeps its data across Stop and Start.</summary>
        public ModerationServer(int port = 0)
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

        /// <summary>Gives the user a new incident (or CLEAR); the player has not been informed of it yet.</summary>
        public void SetUserState(string userId, string state, string incidentTag, long? expireTimestamp, string reasonId)
        {
            lock (users) users[userId] = new UserState { State = state, IncidentTag = incidentTag, ExpireTimestamp = expireTimestamp, ReasonId = reasonId };
        }

        /// <summary>A copy of what the server holds for the user; CLEAR when it holds nothing.</summary>
        public UserState GetUserState(string userId)
        {
            lock (users) { var u = Find(userId); return new UserState { State = u.State, IncidentTag = u.IncidentTag, ExpireTimestamp = u.ExpireTimestamp, ReasonId = u.ReasonId, IsInformed = u.IsInformed }; }
        }

        private UserState Find(string userId)
        {
            UserState u;
            return userId != null && users.TryGetValue(userId, out u) ? u : new UserState();
        }

        private async Task Serve(HttpListener running)
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await running.GetContextAsync(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception) { Answer(context, 400, new JObject { ["status"] = "error" }); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            JObject request;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) request = JObject.Parse(reader.ReadToEnd());
            string userId = (string)request["userId"];
            var answer = new JObject();
            lock (users)
            {
                switch (context.Request.Url.AbsolutePath)
                {
                    case "/user/report":
                        lock (Reports) Reports.Add(new Report
                        {
                            ReporterUserId = userId,
                            ReportedUserId = (string)request["reportedUserId"],
                            ReasonId = (string)request["reportingReasonId"],
                            ReasonText = (string)request["reportingReason"],
                            Language = (string)request["language"],
                        });
                        break;
                    case "/user/get-state":
                        var held = Find(userId);
                        answer["state"] = held.State;
                        answer["incidentTag"] = held.IncidentTag;
                        answer["expireTimestamp"] = held.ExpireTimestamp;
                        answer["reasonId"] = held.ReasonId;
                        answer["isInformed"] = held.IsInformed;
                        break;
                    case "/user/informed":
                        var user = Find(userId);
                        string tag = (string)request["incidentTag"];
                        answer["previousState"] = user.State;
                        if (tag != null && tag == user.IncidentTag) user.IsInformed = true;
                        answer["newState"] = user.State;
                        answer["incidentTag"] = tag;
                        answer["expireTimestamp"] = user.ExpireTimestamp;
                        break;
                    default:
                        Answer(context, 404, new JObject { ["status"] = "error" });
                        return;
                }
            }
            answer["status"] = "ok";
            Answer(context, 200, answer);
        }

        private static void Answer(HttpListenerContext context, int code, JObject body)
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
