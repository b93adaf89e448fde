using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace BrataRen.Framework.Services.GameBackend.Social
{
    /// <summary>
    /// A player as a social network and the backend know them.
    /// </summary>
    public class SocialUser : ISocialUser
    {
        public SocialUser(string id, string name, bool isOnline, string avatarUrl = null, bool isInvited = false)
        {
            Id = id;
            Name = name;
            IsOnline = isOnline;
            AvatarUrl = avatarUrl;
            IsInvited = isInvited;
        }

        public String Id { get; set; }
        public String SocialNetworkUserId { get; set; }
        public String SocialNetworkType { get; set; }
        public bool IsOnline { get; set; }
        public String Name { get; set; }
        public String AvatarUrl { get; set; }
        public bool IsInvited { get; set; }
        public IDictionary<string, string> Data { get; set; }

        /// <summary>
        /// A friend as the backend describes one: its player id, display name, social network and
        /// id there.
        /// </summary>
        public static SocialUser GetSocialUserFromFriendData(GSData data)
        {
            return new SocialUser(data.GetString("id"), data.GetString("displayName"), data.GetBoolean("isOnline") == true, data.GetString("avatarUrl"))
            {
                SocialNetworkUserId = data.GetString("socialUserID"),
                SocialNetworkType = data.GetString("socialConnectionType")
            };
        }
    }
}
