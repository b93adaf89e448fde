using System;
using UnityEngine;
using GameSparks.Api.Responses;

namespace BrataRen.Framework.Services.GameBackend.PlayerProfile
{
	/// <summary>
	/// Results come only through the callbacks. Implementations report failures through onError and
	/// do not throw.
	/// </summary>
	public interface IPlayerProfileRemoteAdapter
	{
		void SetDisplayName(string displayName, Action onSuccess, Action<GameBackendServiceException> onError);
		void SetDisplayName(string displayName, bool shouldBeUnique, Action onSuccess, Action<GameBackendServiceException> onError);

		void GetPlayerProfileData(Action<PlayerProfileData> onSuccess, Action<GameBackendServiceException> onError);
	}
}
