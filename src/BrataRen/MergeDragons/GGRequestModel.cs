/*
 * Holds request data passed between two users: an abstract base keeps the sender, recipient and
 * request key, and friend and gift requests add their own fields. Each subclass offers two
 * constructors, one taking a sender user object and one taking only a sender id string.
 */
namespace BrataRen.MergeDragons
{
	public abstract class GGBaseRequestModel
	{
		public GGUserModel From;
		public GGUserModel To;
		public string RequestKey;

		protected GGBaseRequestModel(GGUserModel i_from, GGUserModel i_to, string i_requestKey)
		{
			From = i_from;
			To = i_to;
			RequestKey = i_requestKey;
		}
	}

	public class GGFriendRequestModel : GGBaseRequestModel
	{
		public string SenderId;
		public string FriendSource;
		public int FriendRequestStatus;

		public GGFriendRequestModel(GGUserModel i_from, GGUserModel i_to, string i_requestKey, string i_friendSource, int i_friendRequestStatus) 
			: base(i_from, i_to, i_requestKey)
		{
			FriendSource = i_friendSource;
			FriendRequestStatus = i_friendRequestStatus;
		}

		/// <summary>
		/// The sender is known only by id here, so the base gets null for From; the other
		/// constructor leaves SenderId null instead.
		/// </summary>
		public GGFriendRequestModel(string i_senderId, GGUserModel i_to, string i_requestKey, string i_friendSource, int i_friendRequestStatus)
				: base(null, i_to, i_requestKey)
		{
			SenderId = i_senderId;
			FriendSource = i_friendSource;
			FriendRequestStatus = i_friendRequestStatus;
		}
	}

	public class GGGiftRequestModel : GGBaseRequestModel
	{
		public string SenderID;
		public string GiftID;

		public GGGiftRequestModel(GGUserModel i_from, GGUserModel i_to, string i_requestKey, string i_giftID)
			: base(i_from, i_to, i_requestKey)
		{
			GiftID = i_giftID;
		}

		/// <summary>
		/// As with friend requests, From stays null and SenderID alone names the sender, while the
		/// other overload leaves SenderID null.
		/// </summary>
		public GGGiftRequestModel(string i_senderId, GGUserModel i_to, string i_requestKey, string i_giftID)
				: base(null, i_to, i_requestKey)
		{
			SenderID = i_senderId;
			GiftID = i_giftID;
		}
	}
}
