/*
 * Player profile module of the game backend service; it picks a remote adapter during Awake and
 * then forwards profile calls to it. The adapter type comes from the context data, so
 * configuration decides between the GameSparks and mock adapters through the factory. Each public
 * call first checks that an adapter is set and that the authentication module reports a signed-in
 * user. Either failure is reported through the error callback instead of being thrown.
 */
using System;
using BrataRen.Framework.Context;

namespace BrataRen.Framework.Services.GameBackend.PlayerProfile
{
    public class PlayerProfileGBSModule : AbstractGameBackendServiceModule
    {
		#region Private Fields

		private IPlayerProfileRemoteAdapter adapter;

		#endregion

		#region Constructors

		public PlayerProfileGBSModule()
        {
        }

		#endregion

		#region GBS Module Methods

		public override void Awake()
        {
            // The "as string" cast yields null when the key is missing or is not a string, and the
            // factory then falls back to the mock adapter.
            string adapterType = Context.Context.GetInstance().GetData("ctx/gamebackend", "gameBackendAdapter") as string;
            adapter = PlayerProfileRemoteAdapterFactory.GetPlayerProfileAdapter(adapterType);

            status = EnumModuleStatus.AWAKE;

			if(logger != null)
			{
				logger.Info("GameBackendService Player Profile module is awake!");
			}
		}

		public override void Start()
        {
            status = EnumModuleStatus.STARTED;

			if(logger != null)
			{
				logger.Info("GameBackendService Player Profile module is started!");
			}
		}

		public override void Destroy()
        {
            // Dropping the adapter makes every later API call fail fast with the "adapter is not
            // set" error.
            adapter = null;
            
            status = EnumModuleStatus.DESTROYED;

			if(logger != null)
			{
				logger.Info("GameBackendService Player Profile module is destroyed!");
			}
		}
		#endregion

		public void SetDisplayName(string i_displayName, Action i_onSuccess, Action<GameBackendServiceException> i_onError)
		{
			if(adapter == null)
			{
				i_onError(new GameBackendServiceException("Player Profile module adapter is not set."));
				return;
			}

			// This is the module-level check; the GameSparks adapter still checks its own session
			// state after it.
			if(!GameBackend.AuthenticationModule.IsAuthenticated)
			{
				i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
				return;
			}

			// Callbacks are handed through unchanged, so the caller receives the adapter's own
			// success and error calls.
			adapter.SetDisplayName(i_displayName, i_onSuccess, i_onError);
		}

		public void SetDisplayName(string i_displayName, bool i_shouldBeUnique, Action i_onSuccess, Action<GameBackendServiceException> i_onError)
		{
			if(adapter == null)
			{
				i_onError(new GameBackendServiceException("Player Profile module adapter is not set."));
				return;
			}

			if(!GameBackend.AuthenticationModule.IsAuthenticated)
			{
				i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
				return;
			}

			adapter.SetDisplayName(i_displayName, i_shouldBeUnique, i_onSuccess, i_onError);
		}

		public void GetPlayerProfileData(Action<PlayerProfileData> i_onSuccess, Action<GameBackendServiceException> i_onError)
		{
			if(adapter == null)
			{
				i_onError(new GameBackendServiceException("Player Profile module adapter is not set."));
				return;
			}

			if(!GameBackend.AuthenticationModule.IsAuthenticated)
			{
				i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
				return;
			}

			adapter.GetPlayerProfileData(i_onSuccess, i_onError);
		}
    }
}
