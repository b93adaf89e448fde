/*
 * States of an event fetch: not started, running, done, failed, failed on backend authentication,
 * or failed loading a bundle.
 */
using UnityEngine;
using BrataRen.Framework.Context;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.Leaderboard;
using BrataRen.Framework.Services.GameBackend.Social;

namespace BrataRen.MergeDragons
{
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
