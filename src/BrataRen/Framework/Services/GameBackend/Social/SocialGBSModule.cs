/*
 * Social module of the game backend service; it chooses a social adapter in Awake from two context
 * settings and forwards connect, friend list and invite calls to it. Every forwarding method
 * checks for a missing adapter and reports it through onError, with a message naming the
 * operation. Otherwise the adapter's own callbacks are used unchanged. Destroy clears the adapter,
 * returning the module to its state before Awake.
 */
using System;
using BrataRen.Framework.Context;
using BrataRen.Framework.Services.GameBackend.Social;

namespace BrataRen.Framework.Services.GameBackend.Social
{
    public class SocialGBSModule : AbstractGameBackendServiceModule
    {
		#region Private Fields

		private ISocialRemoteAdapter adapter;

		#endregion

		#region Constructors

		public SocialGBSModule()
        {
        }

		#endregion

		#region GBS Module Methods

		public override void Awake()
        {
            string adapterType = Context.Context.GetInstance().GetData("ctx/gamebackend", "gameBackendAdapter") as string;
            // Both values are read with "as string", so a missing key reaches the factory as null.
            // The factory receives the service type first and the adapter type second.
            string SocialServiceType = Context.Context.GetInstance().GetData("ctx/gamebackend", "SOCIAL_SERVICE_TYPE") as string;
            adapter = SocialRemoteAdapterFactory.GetSocialAdapter(SocialServiceType,adapterType);

            status = EnumModuleStatus.AWAKE;

			if(logger != null)
			{
				logger.Info("GameBackendService Social module is awake!");
			}
		}

		public override void Start()
        {
            status = EnumModuleStatus.STARTED;

			if(logger != null)
			{
				logger.Info("GameBackendService Social module is started!");
			}
		}

		public override void Destroy()
        {
            // After this, the forwarding methods report that the Social Adapter is not set.
            adapter = null;
            
            status = EnumModuleStatus.DESTROYED;

			if(logger != null)
			{
				logger.Info("GameBackendService Social module is destroyed!");
			}
		}

        #endregion

		#region Social Module API Methods

        /// <summary>
        /// Reads the adapter directly, so this property is only usable while an adapter is set,
        /// between Awake and Destroy.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return adapter.IsConnected;
            }
        }

		public void Connect(Action<ISocialUser> onSuccess, Action<GameBackendServiceException> onError)
        {
            if(adapter == null)
            {
                onError(new GameBackendServiceException("[SocialGBSModule] Social Adapter is not set, so cannot connect user."));
                return;
            }

            adapter.Connect(onSuccess, onError);
		}

		public void RequestGameFriendList(Action<ISocialUser[]> onSuccess, Action<GameBackendServiceException> onError)
        {
            if(adapter == null)
            {
                onError(new GameBackendServiceException("[SocialGBSModule] Social Adapter is not set, so cannot request game friends list."));
                return;
            }

            adapter.RequestGameFriendList(onSuccess, onError);
        }

		public void AppInvite(System.Collections.Generic.Dictionary<string, object> options, Action<string[]> onSuccess, Action<GameBackendServiceException> onError)
        {
            if(adapter == null)
            {
                onError(new GameBackendServiceException("[SocialGBSModule] Social Adapter is not set, so cannot send app invite."));
                return;
            }

            adapter.AppInvite(options, onSuccess, onError);
		}

		#endregion
    }
}
