// Stand-in for the CRM server: the four endpoints that the game's CRM adapter posts to, on
// 127.0.0.1. Not the real server: it keeps in memory the promo codes that a test adds (product type
// and amount), which codes each player has used, the gifts waiting for each player, and each
// player's segments and attributes, and answers every request from what it holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    public class CRMServer : RestServer
    {
        public class Gift
        {
            public string Id, Product, Status = "WAITING";
            public int Amount;
        }

        private readonly Dictionary<string, KeyValuePair<string, int>> codes = new Dictionary<string, KeyValuePair<string, int>>();
        private readonly HashSet<string> usedCodes = new HashSet<string>();
        private readonly Dictionary<string, List<Gift>> gifts = new Dictionary<string, List<Gift>>();
        private readonly Dictionary<string, List<string>> segments = new Dictionary<string, List<string>>();
        private readonly Dictionary<string, JObject> attributes = new Dictionary<string, JObject>();

        /// <summary>Each request received, in order: its path, a space and the player's id.</summary>
        public readonly List<string> Requests = new List<string>();

        public CRMServer(int port = 0) : base(port) { }

        /// <summary>Adds a promo code of 8 letters and digits that grants the amount of the product; returns it.</summary>
        public string AddCode(string product, int amount)
        {
            string code = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            lock (codes) codes[code] = new KeyValuePair<string, int>(product, amount);
            return code;
        }

        /// <summary>Puts a gift of the product waiting for the player; returns its id.</summary>
        public string AddGift(string userId, string product, int amount)
        {
            var gift = new Gift { Id = Guid.NewGuid().ToString("N"), Product = product, Amount = amount };
            lock (codes) Find(gifts, userId).Add(gift);
            return gift.Id;
        }

        /// <summary>A copy of the player's gifts, with their status.</summary>
        public List<Gift> GetGifts(string userId)
        {
            lock (codes) return Find(gifts, userId).Select(g => new Gift { Id = g.Id, Product = g.Product, Amount = g.Amount, Status = g.Status }).ToList();
        }

        public void SetSegments(string userId, params string[] userSegments)
        {
            lock (codes) segments[userId] = userSegments.ToList();
        }

        private static T Find<T>(Dictionary<string, T> held, string userId) where T : new()
        {
            T value;
            if (!held.TryGetValue(userId ?? string.Empty, out value)) held[userId ?? string.Empty] = value = new T();
            return value;
        }

        protected override void Handle(HttpListenerContext context, string path, JObject request)
        {
            string userId = (string)request["userId"];
            var answer = new JObject();
            lock (codes)
            {
                lock (Requests) Requests.Add(path + " " + userId);
                switch (path)
                {
                    case "/code/redeem":
                        string code = (string)request["value"] ?? string.Empty;
                        KeyValuePair<string, int> granted;
                        if (!codes.TryGetValue(code, out granted))
                        {
                            Answer(context, 404, Error(404, "CODE_NOT_FOUND"));
                            return;
                        }
                        if (!usedCodes.Add(userId + "/" + code))
                        {
                            Answer(context, 409, Error(409, "CODE_ALREADY_USED"));
                            return;
                        }
                        answer["code"] = new JObject { ["code"] = code, ["product"] = granted.Key, ["amount"] = granted.Value, ["appId"] = request["appId"], ["platform"] = request["platform"] };
                        break;
                    case "/gift/redeem":
                        var held = Find(gifts, userId);
                        answer["gifts"] = new JArray(held.Select(g => new JObject { ["id"] = g.Id, ["product"] = g.Product, ["amount"] = g.Amount, ["status"] = g.Status }));
                        held.ForEach(g => g.Status = "REDEEMED");
                        break;
                    case "/user/segments":
                        answer["userSegments"] = new JArray(Find(segments, userId));
                        break;
                    case "/user/attributes":
                        answer["data"] = Find(attributes, userId).DeepClone();
                        break;
                    default:
                        Answer(context, 404, Error(404, "NOT_FOUND"));
                        return;
                }
            }
            answer["status"] = "ok";
            Answer(context, 200, answer);
        }

        private static JObject Error(int code, string message)
        {
            return new JObject { ["status"] = "error", ["error_code"] = code, ["error_message"] = message };
        }
    }
}
