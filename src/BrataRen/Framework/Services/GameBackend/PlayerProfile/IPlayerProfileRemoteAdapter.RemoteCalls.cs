using System;

namespace BrataRen.Framework.Services.GameBackend.PlayerProfile
{
	/// <summary>
	/// Remote calls for the player profile. Results arrive only through the callbacks.
	/// </summary>
	public partial interface IPlayerProfileRemoteAdapter
	{
		/// <summary>
		/// Sets the display name.
		/// </summary>
		/// <param name="displayName">Display name.</param>
		/// <param name="onSuccess">On success callback method.</param>
		/// <param name="onError">On error callback method.</param>
		void SetDisplayName (
            String displayName,
            Action onSuccess,
            Action<GameBackendServiceException> onError);

        /// <summary>
        /// Sets the display name and determines whether or not it should be unique.
        /// </summary>
		/// <param name="displayName">Display name.</param>
        /// <param name="shouldBeUnique">If set to <c>true</c> should be unique.</param>
        /// <param name="onSuccess">On success callback method.</param>
        /// <param name="onError">On error callback method.</param>
        void SetDisplayName(
            String displayName,
            bool shouldBeUnique,
            Action onSuccess,
            Action<GameBackendServiceException> onError);
			
		/// <summary>
		/// Gets the player profile data.
		/// </summary>
		/// <param name="onSuccess">On success callback method.</param>
		/// <param name="onError">On error callback method.</param>
		void GetPlayerProfileData(
			Action<PlayerProfileData> onSuccess,
			Action<GameBackendServiceException> onError);

	}
}
