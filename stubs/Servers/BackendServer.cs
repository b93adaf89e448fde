// Stand-in for the game's backend on 127.0.0.1: the GameSparks server (device and Facebook sign-in
// and the scripts that log-event requests run by event key, at /gs) and the save server that the
// game's sync manager sends its file commands to (/sync) and loads its game state from (/load). Not
// the real servers: it keeps in memory what it is sent (the cloud saves, the players' scores, names
// and profiles, the Facebook links) and answers from that. The cloud save's Facebook token is not
// checked (the request names the Facebook user); a Facebook sign-in finds its user among those a
// test puts here (PutFacebookUser), as Facebook would, and always switches the session to that
// user's own player. Every leaderboard ranks the players' highest posted scores, over one period.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    public class BackendServer : LoopbackServer
    {
        /// <summary>
        /// The cloud save of one Facebook user: file id to data, its metadata, the device that holds it
        /// and the device that wrote it last.
        /// </summary>
        public class CloudSave
        {
            public Dictionary<string, string> Data = new Dictionary<string, string>();
            public string Metadata, ActiveDevice, Writer;
        }

        /// <summary>
        /// The scripts that log-event requests run, by event key: each gets the player id and the
        /// request's attributes and returns the script's result ({status, type, data}).
        /// </summary>
        public readonly Dictionary<string, Func<string, JObject, JObject>> Events = new Dictionary<string, Func<string, JObject, JObject>>();

        private readonly object gate = new object();
        private readonly Dictionary<string, Dictionary<string, JObject>> files = new Dictionary<string, Dictionary<string, JObject>>();
        private readonly Dictionary<string, CloudSave> saves = new Dictionary<string, CloudSave>();
        private readonly Dictionary<string, string> facebookLinks = new Dictionary<string, string>();
        private readonly Dictionary<string, FacebookUser> facebookUsers = new Dictionary<string, FacebookUser>();
        private readonly Dictionary<string, string> facebookPlayers = new Dictionary<string, string>();
        private readonly Dictionary<string, string> facebookAccounts = new Dictionary<string, string>();
        private readonly Dictionary<string, JObject> profiles = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> scores = new Dictionary<string, JObject>();

        /// <summary>A Facebook user: id, name and the ids of their Facebook friends.</summary>
        public class FacebookUser
        {
            public string Id, Name;
            public string[] Friends;
        }

        /// <summary>Port 0 picks a free port. The server keeps its data across Stop and Start.</summary>
        public BackendServer(int port = 0) : base(port)
        {
            Events["syncDataWithFacebookAuth"] = SyncDataWithFacebookAuth;
            Events["isPlayerActive"] = IsPlayerActive;
            Events["uploadSaveData"] = UploadSaveData;
            Events["setScoreFromClient"] = SetScore;
            Events["getLeaderboard"] = GetLeaderboard;
            Events["setDisplayName"] = SetDisplayName;
            Events["getData"] = GetData;
            Events["connectWithFacebook"] = ConnectWithFacebook;
            Events["getGameFriends"] = GetGameFriends;
            Events["getPlayerCampData"] = GetPlayerCampData;
        }

        /// <summary>The sync file the player's game state holds on the server, as JSON; null when there is none.</summary>
        public string GetFile(string playerId, string fileId)
        {
            lock (gate) return files.TryGetValue(playerId, out var held) && held.TryGetValue(fileId, out var file) ? file.ToString(Formatting.None) : null;
        }

        /// <summary>A copy of the Facebook user's cloud save; null when there is none.</summary>
        public CloudSave GetCloudSave(string facebookId)
        {
            lock (gate) return saves.TryGetValue(facebookId, out var s) ? new CloudSave { Data = new Dictionary<string, string>(s.Data), Metadata = s.Metadata, ActiveDevice = s.ActiveDevice, Writer = s.Writer } : null;
        }

        public static JObject Ok(JObject data) { return new JObject { ["status"] = "ok", ["type"] = "ok", ["data"] = data ?? new JObject() }; }

        public static JObject Error(string type) { return new JObject { ["status"] = "error", ["type"] = type }; }

        /// <summary>A script's error: the request fails with it as its errors.</summary>
        public static JObject ScriptError(string key, string value) { return new JObject { ["error"] = new JObject { [key] = value } }; }

        /// <summary>Facebook's user of that access token (what a Facebook sign-in sends).</summary>
        public void PutFacebookUser(string accessToken, string id, string name, params string[] friends)
        {
            lock (gate) facebookUsers[accessToken] = new FacebookUser { Id = id, Name = name, Friends = friends };
        }

        /// <summary>The profile of the game's user (its display name, ids and segments), made at first use.</summary>
        private JObject Profile(string servogramUserID)
        {
            if (!profiles.TryGetValue(servogramUserID, out var profile))
                profiles[servogramUserID] = profile = new JObject { ["displayName"] = null, ["idMappings"] = new JObject { ["servogramUserID"] = servogramUserID }, ["segments"] = new JObject() };
            return profile;
        }

        /// <summary>A Facebook user as a friend: their game user, name and Facebook id.</summary>
        private JObject Friend(string facebookId)
        {
            return new JObject { ["id"] = facebookAccounts[facebookId], ["displayName"] = facebookUsers.Values.First(u => u.Id == facebookId).Name, ["socialUserID"] = facebookId, ["socialConnectionType"] = "facebook" };
        }

        /// <summary>The game users among the Facebook friends of the user that the game user connected.</summary>
        private string[] GameFriends(string servogramUserID)
        {
            var me = facebookUsers.Values.FirstOrDefault(u => facebookAccounts.TryGetValue(u.Id, out var account) && account == servogramUserID);
            return me == null ? new string[0] : me.Friends.Where(facebookAccounts.ContainsKey).ToArray();
        }

        /// <summary>The game user's score, with its status, name and custom data; the highest one posted counts.</summary>
        private JObject SetScore(string playerId, JObject request)
        {
            if (scores.TryGetValue((string)request["servogramUserID"], out var best) && (long)best["score"] > (long)request["score"])
            {
                return Ok(null);
            }
            scores[(string)request["servogramUserID"]] = new JObject { ["score"] = request["score"], ["statusID"] = request["statusID"], ["displayName"] = request["displayName"], ["data"] = request["data"] };
            return Ok(null);
        }

        /// <summary>
        /// The scores by rank, highest first: all of them, those of the caller's game friends and the
        /// caller (isSocial), or the caller's and the two above and below it (isAroundMeLeaderboard).
        /// </summary>
        private JObject GetLeaderboard(string playerId, JObject request)
        {
            string me = (string)request["servogramUserID"];
            bool social = (long)request["isSocial"] == 1;
            var friends = GameFriends(me).ToDictionary(f => facebookAccounts[f]);
            var ranked = scores.Where(s => !social || s.Key == me || friends.ContainsKey(s.Key)).OrderByDescending(s => (long)s.Value["score"]).ToList();
            int mine = ranked.FindIndex(s => s.Key == me);
            var entries = ranked.Select((s, i) =>
            {
                var entry = new JObject { ["rank"] = i + 1, ["score"] = s.Value["score"], ["statusID"] = s.Value["statusID"].ToString(), ["displayName"] = s.Value["displayName"], ["isCurrentUser"] = s.Key == me };
                if (friends.TryGetValue(s.Key, out var facebookId)) entry["socialUserData"] = Friend(facebookId);
                return entry;
            }).Where((e, i) => (long)request["isAroundMeLeaderboard"] == 0 || Math.Abs(i - mine) <= 2);
            return new JObject { ["status"] = "ok", ["type"] = "ok", ["data"] = new JArray(entries) };
        }

        /// <summary>Sets the game user's display name; a unique one is refused while another user has it.</summary>
        private JObject SetDisplayName(string playerId, JObject request)
        {
            string me = (string)request["servogramUserID"], name = (string)request["displayName"];
            if ((long)request["shouldBeUnique"] == 1 && profiles.Any(p => p.Key != me && string.Equals((string)p.Value["displayName"], name, StringComparison.OrdinalIgnoreCase)))
                return ScriptError("displayName", "TAKEN");
            Profile(me)["displayName"] = name;
            return Ok(null);
        }

        private JObject GetData(string playerId, JObject request)
        {
            return Ok(new JObject { ["playerData"] = Profile((string)request["servogramUserID"]) });
        }

        /// <summary>Links the Facebook user of the token to the game user, who is known by it from then on.</summary>
        private JObject ConnectWithFacebook(string playerId, JObject request)
        {
            if (!facebookUsers.TryGetValue((string)request["facebookUserAccessToken"], out var user)) return ScriptError("facebookUserAccessToken", "NOTAUTHORIZED");
            string me = (string)request["servogramUserID"];
            facebookAccounts[user.Id] = me;
            Profile(me)["idMappings"]["facebookUserID"] = user.Id;
            return Ok(new JObject { ["socialUserData"] = new JObject { ["socialConnectionType"] = "facebook", ["socialUserID"] = user.Id } });
        }

        /// <summary>The game users among the Facebook friends of the signed-in Facebook player.</summary>
        private JObject GetGameFriends(string playerId, JObject request)
        {
            string facebookId = facebookPlayers.FirstOrDefault(p => p.Value == playerId).Key;
            if (facebookId == null || !facebookAccounts.TryGetValue(facebookId, out var me)) return ScriptError("facebook", "NOT_CONNECTED");
            return Ok(new JObject { ["friends"] = new JArray(GameFriends(me).Select(Friend)) });
        }

        /// <summary>
        /// Links the Facebook user's cloud save to the calling device. A save that another device wrote
        /// is sent back, for the player to choose; the device that holds the save keeps it until a
        /// linked device uploads (having loaded the save, or over it).
        /// </summary>
        private JObject SyncDataWithFacebookAuth(string playerId, JObject request)
        {
            string facebookId = (string)request["facebookId"];
            if (string.IsNullOrEmpty(facebookId) || string.IsNullOrEmpty((string)request["accessToken"])) return Error("ERROR_FACEBOOK_AUTH");
            if (!saves.TryGetValue(facebookId, out var save)) saves[facebookId] = save = new CloudSave();
            var data = new JObject();
            if (save.Writer != playerId && save.Data.Count > 0)
            {
                data["save_data"] = JsonConvert.SerializeObject(save.Data);
                data["save_metadata"] = save.Metadata;
            }
            facebookLinks[playerId] = facebookId;
            return Ok(data);
        }

        private JObject IsPlayerActive(string playerId, JObject request)
        {
            bool active = facebookLinks.ContainsKey(playerId);
            return Ok(new JObject { ["isActive"] = active, ["reason"] = active ? string.Empty : "Another device uses this save, or none is linked" });
        }

        /// <summary>
        /// Stores the files sent: all of the save, or with isPartial only those it names. The linked
        /// device that uploads holds the save; one that held it before is no longer linked.
        /// </summary>
        private JObject UploadSaveData(string playerId, JObject request)
        {
            if (!facebookLinks.TryGetValue(playerId, out var facebookId)) return Error("ERROR_DEVICE_DEACTIVATED");
            var save = saves[facebookId];
            if (save.ActiveDevice != null && save.ActiveDevice != playerId) facebookLinks.Remove(save.ActiveDevice);
            save.ActiveDevice = playerId;
            if ((long)request["isPartial"] == 0) save.Data.Clear();
            foreach (var file in JsonConvert.DeserializeObject<Dictionary<string, string>>((string)request["data"])) save.Data[file.Key] = file.Value;
            save.Metadata = (string)request["metadata"];
            save.Writer = playerId;
            return Ok(null);
        }

        /// <summary>Another player's camp and dragons files from their game state, each gzipped JSON in Base64.</summary>
        private JObject GetPlayerCampData(string playerId, JObject request)
        {
            if (!files.TryGetValue((string)request["friendPlayerId"] ?? string.Empty, out var held) || !held.ContainsKey("Level_Home")) return Error("ERROR_NO_CAMP");
            return Ok(new JObject { ["home"] = Gzip(held["Level_Home"]), ["monsters"] = held.TryGetValue("_ownedMonsters", out var m) ? Gzip(m) : null });
        }

        private static string Gzip(JObject file)
        {
            var bytes = new MemoryStream();
            using (var gzip = new System.IO.Compression.GZipStream(bytes, System.IO.Compression.CompressionMode.Compress))
            {
                byte[] json = Encoding.UTF8.GetBytes(file.ToString(Formatting.None));
                gzip.Write(json, 0, json.Length);
            }
            return Convert.ToBase64String(bytes.ToArray());
        }

        /// <summary>Applies one sync command (save, patch, unsafe_patch, clear_file, or a sequence of them) to the player's files.</summary>
        private static void Apply(Dictionary<string, JObject> held, JObject command)
        {
            string action = (string)command["ActionID"];
            if (action == "sequence")
            {
                foreach (var item in ((JObject)command["items"]).Properties().OrderBy(p => int.Parse(p.Name))) Apply(held, (JObject)item.Value);
                return;
            }
            foreach (var pair in (JArray)command["data"])
            {
                string fileId = (string)pair["key"];
                var value = JObject.Parse((string)pair["value"]);
                switch (action)
                {
                    case "save": held[fileId] = value; break;
                    case "clear_file": held[fileId] = new JObject(); break;
                    case "patch":
                    case "unsafe_patch":
                        if (!held.TryGetValue(fileId, out var file)) held[fileId] = file = new JObject();
                        file.Merge(value, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                        break;
                    default: throw new InvalidDataException("Unknown command " + action);
                }
            }
        }

        protected override byte[] ErrorBody(Exception error)
        {
            return Encoding.UTF8.GetBytes(new JObject { ["status"] = "error", ["code"] = "INVALID_REQUEST", ["message"] = error.Message }.ToString(Formatting.None));
        }

        protected override void Handle(HttpListenerContext context)
        {
            Answer(context, 200, Encoding.UTF8.GetBytes(Respond(context).ToString(Formatting.None)), "application/json");
        }

        private JObject Respond(HttpListenerContext context)
        {
            JObject request = JObject.Parse(Body(context));
            lock (gate)
            {
                switch (context.Request.Url.AbsolutePath)
                {
                    case "/gs":
                        if ((string)request["@class"] == ".DeviceAuthenticationRequest")
                        {
                            string deviceId = (string)request["deviceId"];
                            if (string.IsNullOrEmpty(deviceId)) return new JObject { ["error"] = new JObject { ["deviceId"] = "REQUIRED" } };
                            return new JObject { ["@class"] = ".AuthenticationResponse", ["userId"] = deviceId, ["newPlayer"] = files.TryAdd(deviceId, new Dictionary<string, JObject>()) };
                        }
                        if ((string)request["@class"] == ".FacebookConnectRequest")
                        {
                            if (!facebookUsers.TryGetValue((string)request["accessToken"] ?? string.Empty, out var user)) return new JObject { ["error"] = new JObject { ["accessToken"] = "NOTAUTHORIZED" } };
                            if (!facebookPlayers.TryGetValue(user.Id, out var player)) facebookPlayers[user.Id] = player = Guid.NewGuid().ToString("N");
                            return new JObject { ["@class"] = ".AuthenticationResponse", ["userId"] = player, ["displayName"] = user.Name };
                        }
                        string playerId = (string)request["playerId"], eventKey = (string)request["eventKey"];
                        if (playerId == null) return new JObject { ["error"] = new JObject { ["authentication"] = "NOTAUTHORIZED" } };
                        if (eventKey == null || !Events.TryGetValue(eventKey, out var script)) return new JObject { ["error"] = new JObject { ["eventKey"] = "INVALID" } };
                        var result = script(playerId, request);
                        if (result["error"] != null) return new JObject { ["error"] = result["error"] };
                        return new JObject { ["@class"] = ".LogEventResponse", ["scriptData"] = new JObject { ["result"] = result } };
                    case "/sync":
                    case "/load":
                        string userId = (string)request["userId"];
                        if (!files.TryGetValue(userId, out var held)) files[userId] = held = new Dictionary<string, JObject>();
                        if (context.Request.Url.AbsolutePath == "/load") return new JObject { ["status"] = "ok", ["files"] = new JObject(held.Select(f => new JProperty(f.Key, f.Value.ToString(Formatting.None)))) };
                        Apply(held, (JObject)request["command"]);
                        return new JObject { ["status"] = "ok" };
                    default:
                        throw new InvalidDataException("No such path");
                }
            }
        }
    }
}
