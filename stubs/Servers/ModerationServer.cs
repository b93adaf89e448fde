// Stand-in for the moderation ("Velvinex") server: the three user endpoints that the game's
// VelvinexAdapter posts to, on 127.0.0.1. Not the real server: it keeps the reports it is sent and
// each user's state in memory, and only a test's SetUserState gives a warning or a ban.
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    public class ModerationServer : RestServer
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

        public ModerationServer(int port = 0) : base(port) { }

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

        protected override void Handle(HttpListenerContext context, string path, JObject request)
        {
            string userId = (string)request["userId"];
            var answer = new JObject();
            lock (users)
            {
                switch (path)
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
    }
}
