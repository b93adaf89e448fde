using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using BrataRen.Framework.Context;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.Services.AssetBundle;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.AssetBundle;
using BrataRen.Framework.Services.Cooldown;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.Leaderboard;
using BrataRen.Framework.Utils;
using BrataRen.MergeDragons.Events.Services.Adapters;
using BrataRen.MergeDragons.Member.Services.Adapters;
using BrataRen.Framework.Services.GameBackend.PlayerProfile;
using BrataRen.Framework.Services.GameBackend.Social;
using BrataRen.Framework.Services.GameBackend.Messages;
using BrataRen.Framework.Services.GameBackend.Economy;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Fetch states for events data. BackendAuthError and BundleFailed are kept apart from the
    /// generic Error state.
    /// </summary>
    public enum EventFetchStatus
	{
		NotInitialized,
		InProgress,
		Success,
		Error,
		BackendAuthError,
		BundleFailed
	}
}
