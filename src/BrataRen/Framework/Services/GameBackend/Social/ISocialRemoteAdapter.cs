/*
 * Contract for a social network backend: connect and receive the current user, fetch friends who
 * play the game, and send app invites. Each call answers through a success or an error callback.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.GameBackend.Social
{
	public interface ISocialRemoteAdapter
	{
		bool IsConnected {
			get;
		}
		
		void Connect (
			Action<ISocialUser> onSuccess,
			Action<GameBackendServiceException> onError);

        void RequestGameFriendList (
			Action<ISocialUser[]> onSuccess,
			Action<GameBackendServiceException> onError);

		void AppInvite (
			Dictionary<string, object> options,
			Action<string[]> onSuccess,
			Action<GameBackendServiceException> onError);
	}
}
