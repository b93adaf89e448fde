using System;
using UnityEngine;
using GameSparks.Api.Responses;

namespace BrataRen.Framework.Services.GameBackend.PlayerProfile
{
	/// <summary>
	/// Results come only through the callbacks. Implementations report failures through onError and
	/// do not throw.
	/// </summary>
	public partial interface IPlayerProfileRemoteAdapter
	{
	}
}
