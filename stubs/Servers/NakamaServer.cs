// Stand-in for the game's Nakama server, on 127.0.0.1: the REST calls the Nakama client makes for
// what the game uses (device sign-in, account, friends, notifications, users, Facebook link) and the
// game's server functions (RPCs). Not the real server: it keeps accounts, profiles and tags, friend
// states, notifications, saves, gifts and invites in memory and answers from what it holds.
// Usernames are the account ids. A Facebook token is checked with the Facebook sign-in stand-in:
// only the logged-in user's token is good.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    public class NakamaServer : LoopbackServer
    {
        public const int GIFT_LIMIT = 5, INVITE_LIMIT = 4, GIFT_CODE = 10, REQUEST_CODE = -2, ACCEPTED_CODE = -3;
        const int FRIEND = 0, SENT = 1, RECEIVED = 2, BLOCKED = 3;

        public class Account
        {
            public string Id, DisplayName, AvatarUrl, FacebookId;
            public readonly List<string> Devices = new List<string>();
            public JObject Metadata = new JObject();
            public readonly Dictionary<string, int> Edges = new Dictionary<string, int>();
            public readonly List<JObject> Notifications = new List<JObject>();
            public readonly Dictionary<string, string> Saves = new Dictionary<string, string>();
            public readonly List<string> GiftRecipients = new List<string>();
            public long GiftReset, InviteReset;
            public int InvitesSent, RewardsClaimed;
        }

        public readonly string ServerKey = "defaultkey";
        readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        readonly byte[] secret = Guid.NewGuid().ToByteArray();
        long notificationCount;

        public NakamaServer(int port = 0) : base(port)
        {
        }

        /// <summary>The account signed in from the device, if any.</summary>
        public Account FindByDevice(string deviceId)
        {
            lock (accounts) return accounts.Values.FirstOrDefault(a => a.Devices.Contains(deviceId));
        }

        public Account Find(string id)
        {
            lock (accounts) return id != null && accounts.TryGetValue(id, out var a) ? a : null;
        }

        static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

        protected override void Handle(HttpListenerContext context)
        {
            string body = Body(context);
            JToken answer;
            try
            {
                lock (accounts) answer = Handle(context.Request, body);
            }
            catch (ApiError e)
            {
                Answer(context, e.Http, Json(new JObject { ["code"] = e.Code, ["message"] = e.Message }), "application/json");
                return;
            }
            Answer(context, 200, Json(answer ?? new JObject()), "application/json");
        }

        protected override byte[] ErrorBody(Exception error) { return Json(new JObject { ["code"] = 13, ["message"] = error.Message }); }

        static byte[] Json(JToken body) { return Encoding.UTF8.GetBytes(body.ToString(Formatting.None)); }

        class ApiError : Exception
        {
            public readonly int Http, Code;
            public ApiError(int http, int code, string message) : base(message) { Http = http; Code = code; }
        }

        JToken Handle(HttpListenerRequest request, string body)
        {
            string path = request.Url.AbsolutePath, method = request.HttpMethod;
            // This stub takes the device id as it comes and always makes an account for a new
            // device. Nakama instead rejects an id outside 10 to 128 bytes, and it reads the
            // create and username query parameters, which this stub ignores.
            if (path == "/v2/account/authenticate/device")
            {
                if (request.Headers["Authorization"] != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(ServerKey + ":")))
                    throw new ApiError(401, 16, "Server key invalid");
                string deviceId = (string)JObject.Parse(body)["id"];
                var account = accounts.Values.FirstOrDefault(a => a.Devices.Contains(deviceId));
                bool created = account == null;
                if (created)
                {
                    account = new Account { Id = Guid.NewGuid().ToString() };
                    account.Devices.Add(deviceId);
                    accounts[account.Id] = account;
                }
                // The refresh token here is the same session token, with the same one-day expiry.
                // Nakama issues a separate refresh token, signed with its own key and given its
                // own expiry.
                return new JObject { ["created"] = created, ["token"] = Token(account.Id), ["refresh_token"] = Token(account.Id) };
            }

            var me = Authenticated(request);
            // This stub drops the caller from the requested ids and usernames. Nakama's user
            // lookup returns the caller too when asked for.
            var ids = (request.QueryString.GetValues("ids") ?? new string[0]).Concat(request.QueryString.GetValues("usernames") ?? new string[0])
                .Select(Find).Where(a => a != null && a != me).ToList();
            switch (method + " " + path)
            {
                case "GET /v2/account":
                    return new JObject { ["user"] = User(me), ["devices"] = new JArray(me.Devices.Select(d => new JObject { ["id"] = d })) };
                case "GET /v2/user":
                    return new JObject { ["users"] = new JArray(ids.Select(User)) };
                case "GET /v2/friend":
                    int limit = int.TryParse(request.QueryString["limit"], out var l) ? l : 100;
                    // The cursor here is the plain decimal offset of the next page. Nakama's
                    // friend cursor is an opaque string that clients cannot read this way.
                    int offset = int.TryParse(request.QueryString["cursor"], out var c) ? c : 0;
                    var edges = me.Edges.Where(e => request.QueryString["state"] == null || e.Value.ToString() == request.QueryString["state"]).ToList();
                    var page = new JObject { ["friends"] = new JArray(edges.Skip(offset).Take(limit).Select(e => new JObject { ["user"] = User(accounts[e.Key]), ["state"] = e.Value })) };
                    if (offset + limit < edges.Count) page["cursor"] = (offset + limit).ToString();
                    return page;
                case "POST /v2/friend":
                    foreach (var other in ids) AddFriend(me, other);
                    return null;
                case "DELETE /v2/friend":
                    foreach (var other in ids)
                    {
                        me.Edges.Remove(other.Id);
                        if (other.Edges.TryGetValue(me.Id, out var state) && state != BLOCKED) other.Edges.Remove(me.Id);
                    }
                    return null;
                case "POST /v2/friend/block":
                    foreach (var other in ids)
                    {
                        me.Edges[other.Id] = BLOCKED;
                        if (other.Edges.TryGetValue(me.Id, out var state) && state != BLOCKED) other.Edges.Remove(me.Id);
                    }
                    return null;
                case "GET /v2/notification":
                    long after = long.TryParse(request.QueryString["cacheable_cursor"], out var a) ? a : 0;
                    int count = int.TryParse(request.QueryString["limit"], out var n) ? n : 100;
                    var notes = me.Notifications.Where(o => (long)o["seq"] > after).Take(count).ToList();
                    return new JObject
                    {
                        ["notifications"] = new JArray(notes.Select(o => { var copy = (JObject)o.DeepClone(); copy.Remove("seq"); return copy; })),
                        ["cacheable_cursor"] = notes.Count > 0 ? ((long)notes.Last()["seq"]).ToString() : request.QueryString["cacheable_cursor"],
                    };
                case "DELETE /v2/notification":
                    var gone = request.QueryString.GetValues("ids") ?? new string[0];
                    me.Notifications.RemoveAll(o => gone.Contains((string)o["id"]));
                    return null;
                // The sync query parameter is ignored here. In Nakama, it imports the player's
                // Facebook friends while linking.
                case "POST /v2/account/link/facebook":
                    string facebookId = FacebookIdOf((string)JObject.Parse(body)["token"]);
                    var holder = accounts.Values.FirstOrDefault(o => o.FacebookId == facebookId);
                    if (holder != null && holder != me) throw new ApiError(409, 6, "Facebook ID is already in use.");
                    me.FacebookId = facebookId;
                    return null;
            }
            if (!path.StartsWith("/v2/rpc/")) throw new ApiError(404, 5, "Not found");
            // A GET call runs the function with an empty object, and its payload query parameter
            // is ignored. Nakama passes that parameter to the function.
            var payload = method == "POST" ? JObject.Parse(JsonConvert.DeserializeObject<string>(body)) : new JObject();
            var result = Rpc(me, path.Substring("/v2/rpc/".Length), payload);
            return new JObject { ["id"] = path.Substring("/v2/rpc/".Length), ["payload"] = result.ToString(Formatting.None) };
        }

        /// <summary>A game server function: its answer is {status_code, payload}.</summary>
        JObject Rpc(Account me, string id, JObject request)
        {
            int status = 0;
            JToken payload = null;
            switch (id)
            {
                case "set_servogram_id":
                    me.Metadata["servogram_id"] = request["servogram_id"];
                    status = 1;
                    break;
                case "get_metadata":
                    payload = new JObject
                    {
                        ["gifts"] = Gifts(me),
                        ["invite"] = new JObject { ["rewards_claimed"] = me.RewardsClaimed, ["invites_sent"] = me.InvitesSent, ["reset_timestamp"] = me.InviteReset },
                    };
                    break;
                case "create_profile":
                    me.DisplayName = (string)request["display_name"];
                    me.AvatarUrl = (string)request["avatar_url"];
                    if (me.Metadata["tag"] == null) me.Metadata["tag"] = NewTag();
                    payload = new JObject { ["tag"] = me.Metadata["tag"] };
                    break;
                case "update_account":
                    me.DisplayName = (string)request["display_name"];
                    me.AvatarUrl = (string)request["avatar_url"];
                    break;
                case "update_user_stats":
                    foreach (var stat in new[] { "best_level", "dragon_power", "dragons_discovered", "score", "stars" }) me.Metadata[stat] = request[stat];
                    break;
                case "find_random_suggestions":
                    payload = new JObject
                    {
                        ["users"] = new JArray(accounts.Values.Where(o => o != me && o.Metadata["tag"] != null && !me.Edges.ContainsKey(o.Id) && !o.Edges.ContainsKey(me.Id))
                            .OrderBy(o => Guid.NewGuid()).Take(10).Select(RpcUser)),
                    };
                    break;
                case "find_user_by_tag":
                    var found = accounts.Values.FirstOrDefault(o => o != me && (string)o.Metadata["tag"] == (string)request["tag"]);
                    if (found == null || (found.Edges.TryGetValue(me.Id, out var theirs) && theirs == BLOCKED)) status = 5;
                    else payload = new JObject { ["user"] = new JArray(RpcUser(found)) };
                    break;
                case "get_pending_invites":
                    payload = new JObject { ["users"] = new JArray(me.Edges.Where(e => e.Value == RECEIVED).Select(e => e.Key)) };
                    break;
                case "send_gift":
                    var to = Find((string)request["user_id"]);
                    Gifts(me);
                    if (to == null || !me.Edges.TryGetValue(to.Id, out var edge) || edge != FRIEND) status = 4;
                    else if (me.GiftRecipients.Contains(to.Id)) status = 3;
                    else if (me.GiftRecipients.Count >= GIFT_LIMIT) status = 2;
                    else
                    {
                        if (me.GiftRecipients.Count == 0) me.GiftReset = Now() + 24 * 3600 * 1000L;
                        me.GiftRecipients.Add(to.Id);
                        Notify(to, me, GIFT_CODE, "You received a gift", new JObject { ["gift_id"] = request["gift_id"] });
                    }
                    payload = Gifts(me);
                    break;
                case "friend_visit":
                    var friend = Find((string)request["userId"]);
                    bool visible = friend != null && me.Edges.TryGetValue(friend.Id, out var state) && state == FRIEND && friend.Saves.ContainsKey("Level_Home");
                    status = visible ? 1 : 0;
                    if (visible) payload = new JObject { ["Level_Home"] = friend.Saves["Level_Home"], ["_ownedMonsters"] = friend.Saves.TryGetValue("_ownedMonsters", out var d) ? d : null };
                    break;
                case "save_upload":
                    foreach (var entry in (JObject)request["data"]) me.Saves[entry.Key] = (string)entry.Value;
                    status = 1;
                    break;
                case "save_download":
                    payload = new JObject(request["keys"].Select(k => (string)k).Where(me.Saves.ContainsKey).Select(k => new JProperty(k, me.Saves[k])));
                    status = 1;
                    break;
                case "send_social_network_invite":
                    if (Now() >= me.InviteReset) { me.InvitesSent = 0; me.InviteReset = Now() + 24 * 3600 * 1000L; }
                    if (me.InvitesSent < INVITE_LIMIT) me.InvitesSent++;
                    else status = 2;
                    payload = new JObject { ["timestamp"] = me.InviteReset };
                    break;
                case "claim_social_reward":
                    if (me.InvitesSent >= INVITE_LIMIT) { me.InvitesSent = 0; me.RewardsClaimed++; }
                    else status = 2;
                    break;
                case "unlink_facebook":
                    me.FacebookId = null;
                    break;
                case "hijack_facebook_link":
                    string hijacked = FacebookIdOf((string)request["fb_token"]);
                    foreach (var other in accounts.Values.Where(o => o.FacebookId == hijacked)) other.FacebookId = null;
                    break;
                case "set_as_secondary_device":
                    var primary = request["tag"] != null ? accounts.Values.FirstOrDefault(o => (string)o.Metadata["tag"] == (string)request["tag"])
                        : request["token"] == null ? null : accounts.Values.FirstOrDefault(o => o.FacebookId == FacebookIdOf((string)request["token"]));
                    if (primary == null) status = request["token"] != null ? -4 : 5;
                    else if (primary != me)
                    {
                        primary.Devices.AddRange(me.Devices);
                        me.Devices.Clear();
                    }
                    break;
                default:
                    throw new ApiError(404, 5, "RPC function not found");
            }
            return new JObject { ["status_code"] = status, ["payload"] = payload };
        }

        /// <summary>
        /// Adding a player who asked first makes both friends; otherwise it sends them a request.
        /// A player who blocked the sender gets nothing.
        /// </summary>
        void AddFriend(Account me, Account other)
        {
            other.Edges.TryGetValue(me.Id, out var theirs);
            if (other.Edges.ContainsKey(me.Id) && theirs == BLOCKED) return;
            if (me.Edges.TryGetValue(other.Id, out var mine) && mine == RECEIVED)
            {
                me.Edges[other.Id] = other.Edges[me.Id] = FRIEND;
                Notify(other, me, ACCEPTED_CODE, me.Id + " accepted your friend request", new JObject { ["username"] = me.Id });
            }
            else if (!me.Edges.ContainsKey(other.Id))
            {
                me.Edges[other.Id] = SENT;
                other.Edges[me.Id] = RECEIVED;
                Notify(other, me, REQUEST_CODE, me.Id + " wants to add you as a friend", new JObject { ["username"] = me.Id });
            }
        }

        void Notify(Account to, Account from, int code, string subject, JObject content)
        {
            long seq = ++notificationCount;
            to.Notifications.Add(new JObject
            {
                ["id"] = "n" + seq, ["subject"] = subject, ["content"] = content.ToString(Formatting.None), ["code"] = code,
                ["sender_id"] = from.Id, ["persistent"] = true, ["create_time"] = DateTime.UtcNow.ToString("o"), ["seq"] = seq,
            });
        }

        /// <summary>The gifts sent this period; a period ends a day after its first gift.</summary>
        JObject Gifts(Account me)
        {
            if (me.GiftReset != 0 && Now() >= me.GiftReset) { me.GiftRecipients.Clear(); me.GiftReset = 0; }
            return new JObject { ["recipients"] = new JArray(me.GiftRecipients), ["reset_timestamp"] = me.GiftReset };
        }

        string NewTag()
        {
            const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            var random = new Random();
            string tag;
            do tag = new string(Enumerable.Range(0, 8).Select(_ => letters[random.Next(letters.Length)]).ToArray());
            while (accounts.Values.Any(o => (string)o.Metadata["tag"] == tag));
            return tag;
        }

        /// <summary>An account as the REST API gives it: fields with no value are left out.</summary>
        static JObject User(Account a)
        {
            var user = new JObject { ["id"] = a.Id, ["username"] = a.Id, ["metadata"] = a.Metadata.ToString(Formatting.None) };
            if (a.DisplayName != null) user["display_name"] = a.DisplayName;
            if (a.AvatarUrl != null) user["avatar_url"] = a.AvatarUrl;
            if (a.FacebookId != null) user["facebook_id"] = a.FacebookId;
            return user;
        }

        static string FacebookIdOf(string token)
        {
            if (token == null || token != Stubs.Sdk.FacebookSdk.AccessToken) throw new ApiError(401, 16, "Facebook token invalid");
            return Stubs.Sdk.FacebookSdk.UserId;
        }

        static JObject RpcUser(Account a)
        {
            return new JObject { ["id"] = a.Id, ["display_name"] = a.DisplayName, ["avatar_url"] = a.AvatarUrl, ["metadata"] = a.Metadata.DeepClone() };
        }

        /// <summary>A session token the client can read: a JWT signed with the server's secret.</summary>
        string Token(string userId)
        {
            string head = Base64Url("{\"alg\":\"HS256\",\"typ\":\"JWT\"}");
            string body = Base64Url(new JObject { ["uid"] = userId, ["usn"] = userId, ["exp"] = DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeSeconds() }.ToString(Formatting.None));
            return head + "." + body + "." + Sign(head + "." + body);
        }

        Account Authenticated(HttpListenerRequest request)
        {
            var parts = (request.Headers["Authorization"] ?? string.Empty).Replace("Bearer ", string.Empty).Split('.');
            if (parts.Length == 3 && Sign(parts[0] + "." + parts[1]) == parts[2])
            {
                var claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(parts[1].Replace('-', '+').Replace('_', '/').PadRight((parts[1].Length + 3) / 4 * 4, '='))));
                var account = Find((string)claims["uid"]);
                if (account != null && (long)claims["exp"] > DateTimeOffset.UtcNow.ToUnixTimeSeconds()) return account;
            }
            throw new ApiError(401, 16, "Auth token invalid");
        }

        string Sign(string text)
        {
            using (var hmac = new HMACSHA256(secret)) return Base64Url(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        static string Base64Url(string text) { return Base64Url(Encoding.UTF8.GetBytes(text)); }
        static string Base64Url(byte[] bytes) { return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_'); }
    }
}
