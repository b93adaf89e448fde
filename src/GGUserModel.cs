using System.Collections.Generic;
using BrataRen.MergeDragons.BrataRen.Friends;
using Newtonsoft.Json;

/// <summary>
/// A player of the friends service, as the friend lists and the moderation screens show it.
/// </summary>
public class GGUserModel
{
	public string Id;
	public string ServogramId;
	public string Name;
	public string Tag;
	public bool IsBlocked;
	public bool Disabled;

	public string CampName;
	public string ProfilePicUrl;
	public string BestLevelId;
	public int DragonPower;
	public int DragonsDiscovered;
	public int Score;
	public int StarCount;

	/// <summary>
	/// A server account: its display name is the camp name, its metadata (JSON text) the tag and stats.
	/// </summary>
	public static T FromApiUser<T>(Nakama.IApiUser i_user) where T : GGUserModel, new()
	{
		var metadata = string.IsNullOrEmpty(i_user.Metadata) ? default(GGNakamaFriendApi.Payload.UserMetadata)
			: JsonConvert.DeserializeObject<GGNakamaFriendApi.Payload.UserMetadata>(i_user.Metadata);
		return create<T>(i_user.Id, i_user.DisplayName, i_user.AvatarUrl, metadata);
	}

	/// <summary>
	/// A user as the game's server functions send it.
	/// </summary>
	public static T FromNakamaUser<T>(GGNakamaFriendApi.Payload.User i_user) where T : GGUserModel, new()
	{
		return create<T>(i_user.id, i_user.display_name, i_user.avatar_url, i_user.metadata);
	}

	private static T create<T>(string i_id, string i_name, string i_pictureUrl, GGNakamaFriendApi.Payload.UserMetadata i_metadata) where T : GGUserModel, new()
	{
		return new T
		{
			Id = i_id,
			Name = i_name,
			CampName = i_name,
			ProfilePicUrl = i_pictureUrl,
			Tag = i_metadata.tag,
			ServogramId = i_metadata.servogram_id,
			BestLevelId = i_metadata.best_level,
			DragonPower = i_metadata.dragon_power,
			DragonsDiscovered = i_metadata.dragons_discovered,
			Score = i_metadata.score,
			StarCount = i_metadata.stars,
			Disabled = i_metadata.disabled,
		};
	}

	/// <summary>
	/// Someone on the friend list. ProfileType 1 is a friend that came with the game.
	/// </summary>
	public class Friend : GGUserModel
	{
		public int ProfileType;
		public bool IsHidden;

		public Friend()
		{
		}

		public Friend(GGUserModel i_user)
		{
			Id = i_user.Id;
			ServogramId = i_user.ServogramId;
			Name = i_user.Name;
			Tag = i_user.Tag;
			IsBlocked = i_user.IsBlocked;
			Disabled = i_user.Disabled;
			CampName = i_user.CampName;
			ProfilePicUrl = i_user.ProfilePicUrl;
			BestLevelId = i_user.BestLevelId;
			DragonPower = i_user.DragonPower;
			DragonsDiscovered = i_user.DragonsDiscovered;
			Score = i_user.Score;
			StarCount = i_user.StarCount;
		}
	}

	/// <summary>
	/// The signed-in player, with the gifts sent and the social invites of the current period.
	/// </summary>
	public class Player : GGUserModel
	{
		public List<string> GiftRecipients = new List<string>();
		public long GiftResetTimestamp;
		public int InvitesSent;
		public long InviteResetTimestamp;
		public int RewardsClaimed;

		/// <summary>
		/// One gift goes to each recipient of the period.
		/// </summary>
		public int GiftsSent
		{
			get { return GiftRecipients.Count; }
		}

		/// <summary>
		/// The profile exists on the server once it has given the player a tag.
		/// </summary>
		public bool IsCreated()
		{
			return !string.IsNullOrEmpty(Tag);
		}

		public GGNakamaFriendApi.Payload.Stats GetStats()
		{
			return new GGNakamaFriendApi.Payload.Stats
			{
				best_level = BestLevelId,
				dragon_power = DragonPower,
				dragons_discovered = DragonsDiscovered,
				score = Score,
				stars = StarCount,
			};
		}
	}
}
