/*
 * Stands in for the remote profile backend without any network call: it keeps the display name in
 * memory and answers every request synchronously. Setting the name always succeeds and never calls
 * onError. Reading the profile returns that name with a fixed country, fixed ID mappings and one
 * fixed segment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.Core;

namespace BrataRen.Framework.Services.GameBackend.PlayerProfile
{    
	public class MockPlayerProfileRemoteAdapter : IPlayerProfileRemoteAdapter
	{
        /// <summary>
        /// Name reported until SetDisplayName is called; it lives only as long as this instance.
        /// </summary>
        private string _displayName = "You";

        public void SetDisplayName(string displayName, Action onSuccess, Action<GameBackendServiceException> onError)
        {
            _displayName = displayName;
            onSuccess();
        }

        /// <summary>
        /// The uniqueness flag is ignored, so any name is accepted.
        /// </summary>
        public void SetDisplayName(string displayName, bool shouldBeUnique, Action onSuccess, Action<GameBackendServiceException> onError)
        {
            _displayName = displayName;
            onSuccess();
        }

        public void GetPlayerProfileData(Action<PlayerProfileData> onSuccess, Action<GameBackendServiceException> onError)
        {
            onSuccess(
                new PlayerProfileData(
                    _displayName,
                    "TR",
                    new Dictionary<string, string>() { {"servogramUserID", "00000000000000000000000000000001"}, {"facebookUserID", "00000000"} },
                    new Dictionary<string, string>() { {"D1", "D1"} }
                )
            );
        }
    }
}
