/*
 * Wraps the game's friend, gift, invite and profile features around the Nakama client and session
 * held by the shared session object. Each method makes one of two kinds of call: a server RPC by
 * name with a JSON body, or one of the client's built-in friend and notification calls. RPC
 * replies are parsed into Response, and its raw payload token is then converted into the matching
 * nested Payload struct. Results come back either through a callback (the async void methods) or
 * as an awaited Task. Failures are mostly caught, logged and turned into false, null or an error
 * code, but GetMetadata lets exceptions reach its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Nakama;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrataRen.MergeDragons.BrataRen.Friends
{
    public class GGNakamaFriendApi
    {
        /// <summary>
        /// Shared with other APIs. Client and session are read on every call rather than cached, so
        /// a session refreshed on this object is picked up by the next request.
        /// </summary>
        private GGNakamaSessionApi _sessionApi;

        public GGNakamaFriendApi(GGNakamaSessionApi sessionApi)
        {
            _sessionApi = sessionApi;
        }

        /// <summary>
        /// Success is judged by the reply carrying a non-empty tag, not by status_code. The tag is
        /// handed to the callback. A null payload makes ToObject throw, which lands in the catch
        /// and reports false with a null tag.
        /// </summary>
        public async void CreateProfile(string displayName, string avatarUrl, Action<bool, string> callback)
        {
            try
            {
                var request = new GGNakamaFriendApi.Request.CreateProfile
                {
                    display_name = displayName,
                    avatar_url = avatarUrl
                };

                var rpcResult = await _sessionApi.client.RpcAsync(_sessionApi.session, "create_profile", JsonConvert.SerializeObject(request));
                var response = JsonConvert.DeserializeObject<GGNakamaFriendApi.Response>(rpcResult.Payload);

                var payload = response.payload.ToObject<GGNakamaFriendApi.Payload.UpdateInfoResponse>();

                if (!string.IsNullOrEmpty(payload.tag))
                    callback?.Invoke(true, payload.tag);
                else
                {
                    GuiManager.ErrorMessage("[Friends] Failed to update_account: missing tag");
                    callback?.Invoke(false, null);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("[Nakama] create profile failed: " + e);
                callback?.Invoke(false, null);
            }
        }

        /// <summary>
        /// Has no try block, so a failed RPC or a malformed reply throws to the awaiting caller
        /// instead of returning a default.
        /// </summary>
        public async Task<GGNakamaFriendApi.Payload.Metadata> GetMetadata()
        {
            var rpcResult = await _sessionApi.client.RpcAsync(_sessionApi.session, "get_metadata");
            var response = JsonConvert.DeserializeObject<GGNakamaFriendApi.Response>(rpcResult.Payload);
            return response.payload.ToObject<GGNakamaFriendApi.Payload.Metadata>();
        }

        /// <summary>
        /// Serialized with Unity's JsonUtility, which writes the public fields of Stats under their
        /// own names. The RPC reply is never read, so the callback reports true whenever the call
        /// itself does not throw.
        /// </summary>
        public async void UpdateStats(GGNakamaFriendApi.Payload.Stats stats, Action<bool> callback)
        {
            try
            {
                var json = UnityEngine.JsonUtility.ToJson(stats);
                await _sessionApi.client.RpcAsync(_sessionApi.session, "update_user_stats", json);
                callback?.Invoke(true);
            }
            catch (Exception e)
            {
                Debug.LogError("[Nakama] update stats failed: " + e);
                callback?.Invoke(false);
            }
        }

        /// <summary>
        /// The inner catch covers the RPC and parsing, shows an on-screen error and reports false.
        /// The outer catch logs anything thrown outside it. Success requires status_code 0 in the
        /// reply.
        /// </summary>
        public async void UpdateInfo(string displayName, string avatarUrl, Action<bool> callback)
        {
            try
            {
                var request = new GGNakamaFriendApi.Request.UpdateInfo
                {
                    display_name = displayName,
                    avatar_url = avatarUrl
                };

                try
                {
                    var rpcResult = await _sessionApi.client.RpcAsync(_sessionApi.session, "update_account", JsonConvert.SerializeObject(request));
                    var response = JsonConvert.DeserializeObject<GGNakamaFriendApi.Response>(rpcResult.Payload);

                    // A reply with a nonzero status reports false without any logging or on-screen
                    // message.
                    callback?.Invoke(response.status_code == 0);
                }
                catch(Exception e)
                {
                    GuiManager.ErrorMessage(e, "[Friends] Failed to update_account: " + e.Message);
                    callback?.Invoke(false);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("[Nakama] update info failed: " + e);
                callback?.Invoke(false);
            }
        }

        /// <summary>
        /// True only when the server answers with status_code 0. A thrown call or a bad reply
        /// reports false.
        /// </summary>
        public async void ClaimSocialReward(Action<bool> callback)
        {
            try
            {
                var rpcResult = await _sessionApi.client.RpcAsync(_sessionApi.session, "claim_social_reward");
                var response = JsonConvert.DeserializeObject<GGNakamaFriendApi.Response>(rpcResult.Payload);
                callback?.Invoke(response.status_code == 0);
            }
            catch (Exception e)
            {
                Debug.LogError("[Nakama] claim social reward failed: " + e);
                callback?.Invoke(false);
            }
        }
        
        /// <summary>
        /// The timestamp is read before the status is checked, so a nonzero status still passes
        /// along whatever timestamp the payload held. On any exception the callback gets false and
        /// 0.
        /// </summary>
        public async void SendSocialNetworkInvite(Action<bool, long> callback)
        {
            try
            {
                var rpcResult = await _sessionApi.client.RpcAsync(_sessionApi.session, "send_social_network_invite");
                var response = JsonConvert.DeserializeObject<GGNakamaFriendApi.Response>(rpcResult.Payload);
                var payload = response.payload.ToObject<GGNakamaFriendApi.Payload.Invite>();
                var timestamp = payload.timestamp;

                callback?.Invoke(response.status_code == 0, timestamp);
            }
            catch (Exception)
            {
                callback?.Invoke(false,  0);
            }
        }
        
        /// <summary>
        /// The friend add runs before the notification is deleted. If the add fails, the invitation
        /// notification stays and can be acted on again. If the add succeeds but the deletion
        /// fails, this returns false even though the friendship request already went through.
        /// </summary>
        public async Task<bool> AcceptInvitation(string username, string notificationId)
        {
            try
            {
                await _sessionApi.client.AddFriendsAsync(_sessionApi.session, new[] {username});
                await _sessionApi.client.DeleteNotificationsAsync(_sessionApi.session, new[] {notificationId});
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("[Nakama] accept invitation failed: " + e);
                return false;
            }
        }
        
        /// <summary>
        /// The notification is deleted only after the block or delete succeeds, so a failed first
        /// step leaves the invitation in place.
        /// </summary>
        public async Task<bool> DeclineInvitation(string userId, string notificationId, bool block)
        {
            try
            {
                // The caller passes the sender's user id, so it goes in the ids, as in BlockUser
                // and RemoveFriend.
                if (block)
                    await _sessionApi.client.BlockFriendsAsync(_sessionApi.session, new[] {userId});
                else
                    await _sessionApi.client.DeleteFriendsAsync(_sessionApi.session, new[] {userId});
                
                await _sessionApi.client.DeleteNotificationsAsync(_sessionApi.session, new[] {notificationId});
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("[Nakama] decline invitation failed: " + e);
                return false;
            }
        }

        /// <summary>
        /// CacheableCursor is returned so the caller can pass it back as cursor to fetch the next
        /// page. On failure, success is false and both cursor and notifications are null, so
        /// callers must check success before reading the array.
        /// </summary>
        public async Task<NotificationResponse> GetNotifications(int limit, string cursor)
        {
            try
            {
                var response = await _sessionApi.client.ListNotificationsAsync(_sessionApi.session, limit, cursor);
                var result = new NotificationResponse()
                {
                    success = true,
                    cursor = response.CacheableCursor,
                    notifications = response.Notifications.ToArray(),
                };

                return result;
            }
            catch (Exception e)
            {
                Debug.LogError("[Nakama] get notifications failed: " + e);
                var result = new NotificationResponse()
                {
                    success = false,
                    cursor = null,
                    notifications = null,
                };

                return result;
            }
        }

        /// <summary>
        /// Deletes the notifications with these ids in one call. Returns true once the call
        /// completes without throwing.
        /// </summary>
        public async Task<bool> ConsumeNotifications(IEnumerable<string> ids)
        {
            try
            {
                await _sessionApi.client.DeleteNotificationsAsync(_sessionApi.session, ids);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("[Nakama] consume notification failed: " + e);
                return false;
            }
        }

        /// <summary>
        /// Only status_code 0 counts as success. The payload must be a JSON object with a "users"
        /// array, and each entry is converted through Payload.User into the game's user model.
        /// </summary>
        public async void FindSuggestions(Action<bool, GGUserModel[]> callback)
        {
            try
            {
                var rpcResult = await _sessionApi.client.RpcAsync(_sessionApi.session, "find_random_suggestions");
                var response = JsonConvert.DeserializeObject<Response>(rpcResult.Payload);

                switch (response.status_code)
                {
                    case 0:
                    {
                        // The "as" cast yields null for a missing or non-object payload. That
                        // case, like a missing "users" key, reports success with an empty array
                        // rather than failure.
                        var payload = response.payload as JObject;
                        if (payload != null && payload.TryGetValue("users", out var user))
                        {
                            var users = user.ToObject<Payload.User[]>();
                            var result = users
                                .Select(GGUserModel.FromNakamaUser<GGUserModel>)
                                .ToArray();
                            callback?.Invoke(true, result);
                        }
                        else
                            callback?.Invoke(true, new GGUserModel[0]);
                        break;
                    }
                    default:
                        Debug.LogError($"[Nakama] find suggestions returned code={response.status_code}");
                        callback?.Invoke(false, null);
                        break;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("[Nakama] find suggestions failed: " + e);
                callback?.Invoke(false, null);
            }
        }

        /// <summary>
        /// Looks users up by id only; the username and social id lists are passed as null. Returns
        /// null on failure, so callers must tell that apart from an empty array.
        /// </summary>
        public async Task<IApiUser[]> GetUsers(IEnumerable<string> ids)
        {
            try
            {
                var results = await _sessionApi.client.GetUsersAsync(_sessionApi.session, ids, null, null);
                return results.Users.ToArray();
            }
            catch (Exception e)
            {
                Debug.LogError($"[Nakama] get user failed: {e}");
                return null;
            }
        }

        /// <summary>
        /// A null tag is sent as an empty string so the request body always has a string field.
        /// </summary>
        public async void FindUser(string tag, Action<bool, GGUserModel> callback)
        {
            try
            {
                var rpcResult = await _sessionApi.client.RpcAsync(_sessionApi.session, "find_user_by_tag", JsonConvert.SerializeObject(new { tag = tag ?? string.Empty }));
                var response = JsonConvert.DeserializeObject<Response>(rpcResult.Payload);

                switch (response.status_code)
                {
                    case 0:
                    {
                        // Takes the first entry of the "user" array. A missing key or an empty
                        // array throws here, and the catch turns that into false with a null user.
                        var user = response.payload["user"][0].ToObject<Payload.User>();
                        callback?.Invoke(true, GGUserModel.FromNakamaUser<GGUserModel>(user));
                        break;
                    }
                    // A nonzero status reports false without logging, unlike a thrown exception.
                    default:
                        callback?.Invoke(false, null);
                        break;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("[Nakama] find user failed: " + e);
                callback?.Invoke(false, null);
            }
        }

        public async Task<IApiFriend[]> GetFriends()
        {
            try
            {
                // Returns null on failure, so callers must tell that apart from an empty friends
                // list. Every state, and the server's largest page (the client asks for one by default).
                var friends = await _sessionApi.client.ListFriendsAsync(_sessionApi.session, null, 1000);
                return friends.Friends.ToArray();
            }
            catch (Exception e)
            {
                Debug.LogError("[Nakama] get friends failed: " + e);
                return null;
            }
        }
        
        /// <summary>
        /// Sends the id as a friend request. The callback reflects only whether the call threw.
        /// </summary>
        public async void AddFriend(string userId, Action<bool> callback)
        {
            try
            {
                await _sessionApi.client.AddFriendsAsync(_sessionApi.session, new[] {userId});
                callback?.Invoke(true);
            }
            catch (Exception e)
            {
                Debug.LogError("[Nakama] add friend failed: " + e);
                callback?.Invoke(false);
            }
        }
        
        /// <summary>
        /// Returns true once the relationship is deleted. Returns false and logs if the call
        /// throws.
        /// </summary>
        public async Task<bool> RemoveFriend(string userId)
        {
            try
            {
                await _sessionApi.client.DeleteFriendsAsync(_sessionApi.session, new[] { userId });
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("[Nakama] remove friend failed: " + e);
                return false;
            }
        }
        
        public async void BlockUser(string userId, Action<bool> callback)
        {
            try
            {
                await _sessionApi.client.BlockFriendsAsync(_sessionApi.session, new[] { userId });
                callback?.Invoke(true);
            }
            catch (Exception e)
            {
                Debug.LogError("[Nakama] block user failed: " + e);
                callback?.Invoke(false);
            }
        }
        
        /// <summary>
        /// Uses the same delete call as RemoveFriend. Deleting the relationship is what lifts a
        /// block, so afterwards no relationship of any kind remains between the two users.
        /// </summary>
        public async void UnblockUser(string userId, Action<bool> callback)
        {
            try
            {
                await _sessionApi.client.DeleteFriendsAsync(_sessionApi.session, new[] { userId });
                callback?.Invoke(true);
            }
            catch (Exception e)
            {
                Debug.LogError("[Nakama] unblock user failed: " + e);
                callback?.Invoke(false);
            }
        }
        
        /// <summary>
        /// The callback always gets a Response. Thrown calls are reported as status_code -1 with a
        /// null payload, so callers read the outcome from status_code rather than from a separate
        /// flag.
        /// </summary>
        public async void SendGift(string toUserId, string giftId, Action<Response> callback)
        {
            try
            {
                var rpcResult = await _sessionApi.client.RpcAsync(_sessionApi.session, "send_gift", "{\"user_id\":\"" + toUserId + "\", \"gift_id\":\"" + giftId + "\"}");
                var response = JsonConvert.DeserializeObject<Response>(rpcResult.Payload);
                callback?.Invoke(response);
            }
            catch (Exception e)
            {
                Debug.LogError("[Nakama] send gift failed: " + e);
                callback?.Invoke(new Response{status_code = -1});
            }
        }
        
        /// <summary>
        /// Gifts are held as notifications, so consuming them means deleting those notifications by
        /// id.
        /// </summary>
        public async void ConsumeGifts(List<string> giftUids, Action<bool> callback)
        {
            try
            {
                await _sessionApi.client.DeleteNotificationsAsync(_sessionApi.session, giftUids);
                callback?.Invoke(true);
            }
            catch (Exception e)
            {
                Debug.LogError("[Nakama] consume gifts failed: " + e);
                callback?.Invoke(false);
            }
        }

        /// <summary>
        /// A successful reply's payload is converted into VisitData. Any other outcome, including
        /// an exception, yields success false with a default data value.
        /// </summary>
        public async Task<VisitResponse> VisitFriend(string userId)
        {
            try
            {
                var rpcResult = await _sessionApi.client.RpcAsync(_sessionApi.session, "friend_visit", "{\"userId\": \"" + userId + "\"}");
                var response = JsonConvert.DeserializeObject<Response>(rpcResult.Payload);

                if (response.status_code != 1)
                    return new VisitResponse { success = false };
                
                var visitData = response.payload.ToObject<VisitData>();
                
                return new VisitResponse
                {
                    success = true,
                    data = visitData,
                };
            }
            catch (Exception e)
            {
                Debug.LogError("[Nakama] visit friend failed: " + e);
                return new VisitResponse {success = false};
            }
        }

        /// <summary>
        /// Calls to this method, along with the building of their argument strings, are compiled
        /// only when the ADHOC symbol is defined. In other builds nothing is logged.
        /// </summary>
        [System.Diagnostics.Conditional("ADHOC")]
        private void Log(string message)
        {
            Debug.Log(string.Format("[Nakama] {0}", message));
        }

        /// <summary>
        /// Request bodies serialized with Newtonsoft. The field names are the JSON keys the RPCs
        /// receive.
        /// </summary>
        public sealed class Request
        {
            public struct CreateProfile
            {
                public string display_name;
                public string avatar_url;
            }

            public struct UpdateInfo
            {
                public string display_name;
                public string avatar_url;
            }
        }

        /// <summary>
        /// Shapes that RPC reply payloads are converted into. The field names must match the JSON
        /// keys, and keys absent from a reply leave their fields at default values.
        /// </summary>
        public sealed class Payload
        {
            public struct Gift
            {
                public string gift_id;
            }

            public struct Invite
            {
                public long timestamp;
            }

            public struct Metadata
            {
                public Gifts gifts;
                /// <summary>
                /// Inside Metadata the name Invite resolves to the nested Metadata.Invite (counts
                /// and reset time), not to Payload.Invite, which holds only a timestamp.
                /// </summary>
                public Invite invite;

                public struct Gifts
                {
                    public string[] recipients;
                    public long reset_timestamp;
                }

                public struct Invite
                {
                    public int rewards_claimed;
                    public int invites_sent;
                    public long reset_timestamp;
                }
            }

            /// <summary>
            /// Sent through JsonUtility rather than Newtonsoft, so only public fields of
            /// serializable types are written. All of these fields qualify.
            /// </summary>
            public struct Stats
            {
                public string best_level;
                public int dragon_power;
                public int dragons_discovered;
                public int score;
                public int stars;
            }

            public struct UpdateInfoResponse
            {
                public string tag;

            }

            /// <summary>
            /// Per-user shape read from suggestion and tag-search replies. It is then turned into
            /// the game's user model.
            /// </summary>
            public struct User
            {
                public string id;
                public string display_name;
                public string avatar_url;
                public UserMetadata metadata;
            }

            public struct UserMetadata
            {
                public string tag;
                public string best_level;
                public string servogram_id;
                public int dragon_power;
                public int dragons_discovered;
                public int score;
                public int stars;
                public bool disabled;
            }
        }

        public struct NotificationResponse
        {
            public bool success;
            public string cursor;
            public IApiNotification[] notifications;
        }

        /// <summary>
        /// Common envelope for every RPC reply. The payload stays as a raw JToken so each method
        /// can convert it to its own shape, or index into it, after checking status_code.
        /// </summary>
        public struct Response
        {
            public int status_code;
            public JToken payload;
        }

        /// <summary>
        /// The JsonProperty attributes map the reply's keys onto these fields. Both arrive as
        /// strings, so any structure inside them is left to the caller to parse.
        /// </summary>
        public struct VisitData
        {
            [JsonProperty("Level_Home")]
            public string camp;
            
            [JsonProperty("_ownedMonsters")]
            public string dragons;
        }
        
        /// <summary>
        /// When success is false, data holds its default value of null strings.
        /// </summary>
        public struct VisitResponse
        {
            public bool success;
            public GGNakamaFriendApi.VisitData data;
        }
    }
}
