/*
 * Wraps a Nakama client and session into friend, notification, gift, invite and profile operations
 * for the game. Each method reads the client and session from the GGNakamaSession given to the
 * constructor. It then either calls a named server RPC, whose reply is a JSON envelope of
 * status_code and payload, or calls a built-in Nakama friends or notifications API directly.
 * Results reach callers through a callback from an async void method or through a returned Task,
 * and most methods catch exceptions, log them and report failure instead of throwing. The only
 * state kept between calls is the notification paging cursor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nakama;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace BrataRen.MergeDragons.BrataRen.Friends
{
    public class GGNakamaFriends
    {
        /// <summary>
        /// Envelope that RPC replies are deserialized into; the code treats status_code 0 as
        /// success and reads the result out of payload, whose shape depends on which RPC was
        /// called.
        /// </summary>
        public struct Response
        {
            public int status_code;
            public JToken payload;
        }

        /// <summary>
        /// Bodies sent to RPCs, serialized with Newtonsoft, so each field name becomes the JSON key
        /// the server receives.
        /// </summary>
        public sealed class Request
        {
            public struct CreateProfile
            {
                public string servogram_id;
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
        /// Shapes read out of Response.payload with ToObject; Newtonsoft matches JSON keys to these
        /// field names, so renaming a field leaves it at its default instead of failing.
        /// </summary>
        public sealed class Payload
        {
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
            }


            /// <summary>
            /// Result of get_metadata, grouping gift and invite counters that each carry their own
            /// reset_timestamp; this class only carries these values to the caller.
            /// </summary>
            public struct Metadata
            {
                public Gifts gifts;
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

            public struct Gift
            {
                public string gift_id;
            }

            public struct Invite
            {
                public long timestamp;
            }

            /// <summary>
            /// Sent to update_user_stats through Unity's JsonUtility rather than Newtonsoft, which
            /// writes these public fields under their own names.
            /// </summary>
            public struct Stats
            {
                public string best_level;
                public int dragon_power;
                public int dragons_discovered;
                public int score;
                public int stars;
                public string servogram_id;
            }

            /// <summary>
            /// Reply shape of create_profile; only the tag is read.
            /// </summary>
            public struct UpdateInfoResponse
            {
                public string tag;
            }
        }

        /// <summary>
        /// Shared connection holder; every method reads client and session from it at the moment of
        /// the call rather than caching them.
        /// </summary>
        private GGNakamaSession _session;
        /// <summary>
        /// Paging cursor for GetNotifications; it starts null, so the first call lists from the
        /// beginning, and each successful call replaces it so the next call continues after the
        /// page just returned.
        /// </summary>
        private string _notificationCursor;

        public GGNakamaFriends(GGNakamaSession session)
        {
            _session = session;
        }

        /// <summary>
        /// Sends the three profile fields to create_profile; status_code is not checked, and
        /// success is decided only by a non-empty tag in the payload, which is handed to the
        /// callback. A missing tag shows an error message and reports (false, null); any exception,
        /// including one from reading the payload, is logged and also reports (false, null).
        /// </summary>
        public async void CreateProfile(string displayName, string avatarUrl, string servogramId, Action<bool, string> callback)
        {
            try
            {
                var payload = new Request.CreateProfile
                {
                    servogram_id = servogramId,
                    display_name = displayName,
                    avatar_url = avatarUrl,
                };
                var response = await _session.client.RpcAsync(_session.session, "create_profile", JsonConvert.SerializeObject(payload));
                var responseObj = JsonConvert.DeserializeObject<Response>(response.Payload);
                var payloadObj = responseObj.payload.ToObject<Payload.UpdateInfoResponse>();
                
                if (!string.IsNullOrEmpty(payloadObj.tag))
                {
                    callback?.Invoke(true, payloadObj.tag);                    
                }
                else
                {
                    GuiManager.ErrorMessage("[Friends] Failed to update_account: missing tag");
                    callback?.Invoke(false, null);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("[Nakama] create profile failed: " + ex);
                callback?.Invoke(false, null);
            }
        }


        /// <summary>
        /// Unlike the other methods this has no catch, so network, deserialization or payload
        /// errors propagate to whoever awaits it; the default assigned first is replaced whenever
        /// the call succeeds.
        /// </summary>
        public async Task<Payload.Metadata> GetMetadata()
        {
            Payload.Metadata metadata = default;
            var response = await _session.client.RpcAsync(_session.session, "get_metadata");
            var responseObj = JsonConvert.DeserializeObject<Response>(response.Payload);
            metadata = responseObj.payload.ToObject<Payload.Metadata>();
            return metadata;
        }


        /// <summary>
        /// The reply is never read, so the callback gets true whenever the RPC completes without
        /// throwing, whatever status_code the server returned.
        /// </summary>
        public async void UpdateStats(Payload.Stats stats, Action<bool> callback)
        {
            try
            {
                var payload = JsonUtility.ToJson(stats);
                await _session.client.RpcAsync(_session.session, "update_user_stats", payload);
                callback?.Invoke(true);
            }
            catch (Exception ex)
            {
                Debug.LogError("[Nakama] update stats failed: " + ex);
                callback?.Invoke(false);
            }
        }

        /// <summary>
        /// The inner catch handles RPC and parsing failures by showing an error message to the
        /// user; the outer catch only sees exceptions raised outside it, such as while building the
        /// request. Success means the reply carried status_code 0.
        /// </summary>
        public async void UpdateInfo(string displayName, string avatarUrl, Action<bool> callback)
        {
            try
            {
                Request.UpdateInfo request = new Request.UpdateInfo
                {
                    display_name = displayName,
                    avatar_url = avatarUrl
                };

                try
                {
                    var response = await _session.client.RpcAsync(_session.session, "update_account", JsonConvert.SerializeObject(request));
                    var responseObj = JsonConvert.DeserializeObject<Response>(response.Payload);

                    callback?.Invoke(responseObj.status_code == 0);
                }
                catch (Exception ex)
                {
                    GuiManager.ErrorMessage(ex, "[Friends] Failed to update_account: " + ex.Message);
                    callback?.Invoke(false);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("[Nakama] update info failed: " + ex);
                callback?.Invoke(false);
            }
        }

        /// <summary>
        /// Sends no body; the callback gets true only for status_code 0.
        /// </summary>
        public async void ClaimSocialReward(Action<bool> callback)
        {
            try
            {
                var response = await _session.client.RpcAsync(_session.session, "claim_social_reward");
                var responseObj = JsonConvert.DeserializeObject<Response>(response.Payload);
                callback?.Invoke(responseObj.status_code == 0);
            }
            catch (Exception ex)
            {
                Debug.LogError("[Nakama] claim social reward failed: " + ex);
                callback?.Invoke(false);
            }
        }

        /// <summary>
        /// The timestamp is read from the payload before status_code is looked at, so a non-zero
        /// code still passes along whatever timestamp was parsed. Any exception, including a
        /// payload that can't be read, yields (false, 0) without logging.
        /// </summary>
        public async void SendSocialNetworkInvite(Action<bool, long> callback)
        {
            try
            {
                var response = await _session.client.RpcAsync(_session.session, "send_social_network_invite");
                var responseObj = JsonConvert.DeserializeObject<Response>(response.Payload);

                var payloadObj = responseObj.payload.ToObject<Payload.Invite>();
                var latestTimestamp = payloadObj.timestamp;
                callback?.Invoke(responseObj.status_code == 0, latestTimestamp);
            }
            catch (Exception)
            {
                callback?.Invoke(false, 0);
            }
        }

        /// <summary>
        /// Adds the friend first and deletes the invite notification second. If adding throws, the
        /// notification is kept; if only the deletion throws, the result is false even though the
        /// friend was already added.
        /// </summary>
        public async Task<bool> AcceptInvitation(string username, string notificationId)
        {
            try
            {
                await _session.client.AddFriendsAsync(_session.session, new[] { username });
                await _session.client.DeleteNotificationsAsync(_session.session, new[] { notificationId });
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogError("[Nakama] accept invitation failed: " + ex);
                return false;
            }
        }

        /// <summary>
        /// The notification is deleted only after the block or delete call succeeds, in the same
        /// order as AcceptInvitation, so a failed relationship change leaves the message in place.
        /// </summary>
        public async Task<bool> DeclineInvitation(string tag, string notificationId, bool block)
        {
            try
            {
                // NOTE: this method is called in two cases - decline accepting and message deletion request
                // if the case is not block -> this the case of deleting of message and should delete the relationship too
                // in the block case the relationship must be blocked

                if (block)
                {
                    await _session.client.BlockFriendsAsync(_session.session, usernames: new[] { tag });
                }
                else
                {
                    await _session.client.DeleteFriendsAsync(_session.session, usernames: new[] { tag });
                }

                await _session.client.DeleteNotificationsAsync(_session.session, new[] { notificationId });
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogError("[Nakama] decline invitation failed: " + ex);
                return false;
            }
        }


        /// <summary>
        /// Fetches at most 10 notifications starting at the stored cursor. For example, the first
        /// call with a null cursor gets up to 10 and stores the returned cursor, and the second
        /// call starts from there. On failure the cursor is left unchanged, so a retry asks for the
        /// same page.
        /// </summary>
        public async void GetNotifications(Action<bool, IApiNotification[]> callback)
        {
            try
            {
                var apiResult = await _session.client.ListNotificationsAsync(_session.session, 10, _notificationCursor);
                _notificationCursor = apiResult.CacheableCursor;

                callback?.Invoke(true, apiResult.Notifications.ToArray());
            }
            catch (Exception ex)
            {
                Debug.LogError("[Nakama] get notifications failed: " + ex);
                callback?.Invoke(false, null);
            }
        }

        /// <summary>
        /// Deletes all the given notification ids in one request; the single flag covers the whole
        /// batch.
        /// </summary>
        public async void ConsumeNotification(IEnumerable<string> ids, Action<bool> callback)
        {
            try
            {
                await _session.client.DeleteNotificationsAsync(_session.session, ids);
                callback?.Invoke(true);
            }
            catch (Exception ex)
            {
                Debug.LogError("[Nakama] consume notification failed: " + ex);
                callback?.Invoke(false);
            }
        }

        /// <summary>
        /// A zero status with no users key, or a payload that isn't a JSON object, yields true and
        /// an empty array. A non-zero status yields false and null, so callers must tell empty from
        /// failed by the flag and not by the array.
        /// </summary>
        public async void FindSuggestions(Action<bool, GGUserModel[]> callback)
        {
            try
            {
                var response = await _session.client.RpcAsync(_session.session, "find_random_suggestions");
                var responseObj = JsonConvert.DeserializeObject<Response>(response.Payload);
                if (responseObj.status_code == 0)
                {
                    var JsonObj = responseObj.payload as JObject;
                    // Each raw user is converted through GGUserModel.FromNakamaUser, the same
                    // conversion FindUser applies to its single result.
                    var users = JsonObj != null && JsonObj.TryGetValue("users", out var usersObj)
                        ? usersObj.ToObject<Payload.User[]>().Select(GGUserModel.FromNakamaUser<GGUserModel>).ToArray()
                        : new GGUserModel[0];
                    callback?.Invoke(true, users);
                }
                else
                {
                    Debug.LogError("[Nakama] find suggestions returned code=" + responseObj.status_code);
                    callback?.Invoke(false, null);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("[Nakama] find suggestions failed: " + ex);
                callback?.Invoke(false, null);
            }
        }

        /// <summary>
        /// The anonymous object serializes to a body whose only key is tag. On status 0 it takes
        /// the first element of payload.user; a missing key or an empty array throws, and the catch
        /// then reports (false, null).
        /// </summary>
        public async void FindUser(string tag, Action<bool, GGUserModel> callback)
        {
            try
            {
                var response = await _session.client.RpcAsync(_session.session, "find_user_by_tag", JsonConvert.SerializeObject(new { tag }));
                var responseObj = JsonConvert.DeserializeObject<Response>(response.Payload);
                if (responseObj.status_code == 0)
                {
                    var user = responseObj.payload["user"][0].ToObject<Payload.User>();
                    callback?.Invoke(true, GGUserModel.FromNakamaUser<GGUserModel>(user));
                }
                else
                {
                    callback?.Invoke(false, null);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("[Nakama] find user failed: " + ex);
                callback?.Invoke(false, null);
            }
        }

        /// <summary>
        /// Lists friends with the client's default arguments and returns null on failure, so
        /// callers must check for null rather than expect an empty array.
        /// </summary>
        public async Task<IApiFriend[]> GetFriends()
        {
            try
            {
                var list = await _session.client.ListFriendsAsync(_session.session);
                return list.Friends.ToArray();
            }
            catch (Exception ex)
            {
                Debug.LogError("[Nakama] get friends failed: " + ex);
                return null;                
            }            
        }

        /// <summary>
        /// Sends the single id in a one-element array; the flag only reflects whether the call
        /// threw.
        /// </summary>
        public async void AddFriend(string userId, Action<bool> callback)
        {
            try
            {
                await _session.client.AddFriendsAsync(_session.session, new[] { userId });
                callback?.Invoke(true);
            }
            catch (Exception ex)
            {
                Debug.LogError("[Nakama] add friend failed: " + ex);
                callback?.Invoke(false);
            }
        }

        /// <summary>
        /// Task-returning counterpart to the callback-based AddFriend; true means the delete call
        /// completed.
        /// </summary>
        public async Task<bool> RemoveFriend(string userId)
        {
            try
            {
                await _session.client.DeleteFriendsAsync(_session.session, new[] { userId });
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogError("[Nakama] remove friend failed: " + ex);
                return false;
            }
        }

        /// <summary>
        /// Sends one id to the block API; the flag only reflects whether the call threw.
        /// </summary>
        public async void BlockUser(string userId, Action<bool> callback)
        {
            try
            {
                await _session.client.BlockFriendsAsync(_session.session, new[] { userId });
                callback?.Invoke(true);
            }
            catch (Exception ex)
            {
                Debug.LogError("[Nakama] block user failed: " + ex);
                callback?.Invoke(false);
            }
        }

        public async void UnblockUser(string userId, Action<bool> callback)
        {
            try
            {
                // This is the same delete call RemoveFriend makes, so after an unblock no
                // relationship of any kind remains with that user.
                await _session.client.DeleteFriendsAsync(_session.session, new[] { userId }); // It looks like there is no direct unblock
                callback?.Invoke(true);
            }
            catch (Exception ex)
            {
                Debug.LogError("[Nakama] unblock user failed: " + ex);
                callback?.Invoke(false);
                return;
            }            
        }

        /// <summary>
        /// Passes the raw envelope to the callback so the caller can inspect status_code and
        /// payload. On an exception it builds one with status_code -1 and a null payload, a code
        /// distinct from the 0 success value.
        /// </summary>
        public async void SendGift(string toUserId, string giftId, Action<Response> callback)
        {
            try
            {
                var response = await _session.client.RpcAsync(_session.session, "send_gift", JsonConvert.SerializeObject(new { user_id = toUserId, gift_id = giftId }));
                var responseObj = JsonConvert.DeserializeObject<Response>(response.Payload);
                callback?.Invoke(responseObj);
            }
            catch (Exception ex)
            {
                Debug.LogError("[Nakama] send gift failed: " + ex);
                callback?.Invoke(new Response { status_code = -1 });
            }
        }

        public async void ConsumeGifts(List<string> giftUids, Action<bool> callback)
        {
            try
            {
                // NOTE: consuming now is deleting
                await _session.client.DeleteNotificationsAsync(_session.session, giftUids);
                callback?.Invoke(true);
            }
            catch (Exception ex)
            {
                Debug.LogError("[Nakama] consume gifts failed: " + ex);
                callback?.Invoke(false);
            }
        }

        
        /// <summary>
        /// Keys the result by each returned user's Id, so ids the server doesn't return are simply
        /// absent and repeated ids collapse into one entry. For example, asking for [a, b, a] when
        /// only a exists gives a single entry keyed a. Failure returns an empty dictionary without
        /// logging, indistinguishable from finding no one.
        /// </summary>
        public async Task<Dictionary<string, GGUserModel>> FindUsers(IEnumerable<string> ids)
        {
            try
            {
                var users = await _session.client.GetUsersAsync(_session.session, ids);
                var result = new Dictionary<string, GGUserModel>();
                foreach (var user in users.Users)
                {
                    result[user.Id] = GGUserModel.FromApiUser<GGUserModel>(user);
                }
                return result;
            }
            catch (Exception)
            {
                return new Dictionary<string, GGUserModel>();
            }
        }

        /// <summary>
        /// The callback gets null on failure and also when the users array is missing or empty, so
        /// a non-null result holds at least one id.
        /// </summary>
        public async void GetPendingInvites(Action<string[]> callback)
        {
            try
            {
                var response = await _session.client.RpcAsync(_session.session, "get_pending_invites");
                var responseObj = JsonConvert.DeserializeObject<Response>(response.Payload);
                var payloadObj = responseObj.payload as JObject;
                if (payloadObj != null && payloadObj.TryGetValue("users", out var usersArr) && usersArr.HasValues)
                {
                    var ids = usersArr.ToObject<string[]>();
                    callback?.Invoke(ids);
                }
                else
                {
                    callback?.Invoke(null);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("[Nakama] get pending invites failed: " + ex);
                callback?.Invoke(null);
            }
        }
        
        /// <summary>
        /// Calls to this method are removed at compile time unless the ADHOC symbol is defined, and
        /// in such builds the message argument is not evaluated either.
        /// </summary>
        [System.Diagnostics.Conditional("ADHOC")]
        void Log(string message)
        {
            Debug.Log(String.Format("[Nakama] {0}", message));
        }
    }
}
