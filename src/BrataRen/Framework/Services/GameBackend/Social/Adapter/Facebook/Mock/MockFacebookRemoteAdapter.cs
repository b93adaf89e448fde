using System;

namespace BrataRen.Framework.Services.GameBackend.Social.Adapter.Facebook.Mock
{
	public class MockFacebookRemoteAdapter : ISocialRemoteAdapter
	{
        #region Internal State

        public bool IsConnected {get; private set;}

        #endregion

        #region ISocialNetworkAdapter implementation

        public void Connect(Action<ISocialUser> onSuccess, Action<GameBackendServiceException> onError)
        {
            IsConnected = true;

            onSuccess(new SocialUser("1", "Player 1", true, "http://lorempixel.com/120/120/people/?1"));
        }

        /// <summary>
        /// Returns the same list whether or not Connect has been called; only the first friend gets
        /// the extra true argument.
        /// </summary>
        public void RequestGameFriendList(Action<ISocialUser[]> onSuccess, Action<GameBackendServiceException> onError)
        {
            onSuccess(new ISocialUser[]
            {
                new SocialUser("2", "Player 2", true, "http://lorempixel.com/120/120/people/?2", true),
                new SocialUser("3", "Player 4", true, "http://lorempixel.com/120/120/people/?3"),
                new SocialUser("4", "Player 4", true, "http://lorempixel.com/120/120/people/?4")
            });
        }

        /// <summary>
        /// Only logs the call; neither callback is invoked.
        /// </summary>
        public void AppInvite(System.Collections.Generic.Dictionary<string, object> options, Action<string[]> onSuccess, Action<GameBackendServiceException> onError)
        {
            GameBackendService.Log("Social Mock Adapter AppInvite() invoked.");
        }

        #endregion
	}
}
