/*
 * Holds one player's social profile, with identity strings, display names, a picture URL and
 * numeric stats, all filled in at once by the public constructor.
 */
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class GGSocialPlayer
    {
        public string PlayerID;
        public string PlayerTag;
        public string PlayerName;
        public string CampName;
        public string ProfilePictureURL;
        public int DragonPower;
        public int DragonsDiscovered;
        public int Score;
        public int StarCount;
        public string BestLevelID;
        /// <summary>
        /// Being readonly, this flag can only be set in the constructor; callers that leave out the
        /// last argument get false.
        /// </summary>
        public readonly bool IsOwnProfile;

        /// <summary>
        /// Private, so outside code has to pass every value except the own-profile flag through the
        /// public constructor.
        /// </summary>
        private GGSocialPlayer() { }
        /// <summary>
        /// Copies each argument straight into its field without checks, so null strings or negative
        /// counts are kept as given.
        /// </summary>
        public GGSocialPlayer( string i_playerID,
                                string i_playerTag,
                                string i_playerName,
                                string i_campName,
                                string i_profilePictureURL,
                                int i_dragonPower,
                                int i_dragonsDiscovered,
                                int i_score,
                                int i_starCount,
                                string i_bestLevelID,
                                bool i_isOwnProfile = false)
        {
            PlayerID = i_playerID;
            PlayerTag = i_playerTag;
            PlayerName = i_playerName;
            CampName = i_campName;
            ProfilePictureURL = i_profilePictureURL;
            DragonPower = i_dragonPower;
            DragonsDiscovered = i_dragonsDiscovered;
            Score = i_score;
            StarCount = i_starCount;
            BestLevelID = i_bestLevelID;
            IsOwnProfile = i_isOwnProfile;
        }
    }
}
