using System;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The friends service as the screens use it.
	/// </summary>
	public interface ISocialModuleFriendService
	{
		void BlockPlayer(GGUserModel i_player, Action i_onSuccess, Action i_onError);
		void HijackFacebookLink(Action<bool> callback);
	}
}
