/*
 * Builds the adapter for a pairing of social network and backend. Only the "facebook" type is
 * handled; any other type is logged and returns null, so callers must check for null.
 */
using System;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.GameBackend.Social;
using BrataRen.Framework.Services.GameBackend.Social.Adapter.Facebook.GameSparks;
using BrataRen.Framework.Services.GameBackend.Social.Adapter.Facebook.Mock;

namespace BrataRen.Framework.Services.GameBackend.Social
{
	public static class SocialRemoteAdapterFactory
	{
		public static ISocialRemoteAdapter GetSocialAdapter (String socialType, String adapterType = null)
		{
			if (SocialGBSModuleConsts.SERVICE_TYPE_FACEBOOK == socialType) {
				if ("Gamesparks" == adapterType) {
					// The GameSparks adapter wraps the registered Facebook service, so without
					// that service this returns null rather than falling back to the mock.
					if (!ServiceLocator.Instance.HasService<BrataRen.Framework.Services.SocialNetwork.Facebook.IFacebook>()) {
						GameBackendService.Log ("Facebook services required for Social integrations. Please initialize Facebook first.");
						return null;
					}
                    return new GameSparksFacebookRemoteAdapter(ServiceLocator.Instance.GetService<BrataRen.Framework.Services.SocialNetwork.Facebook.IFacebook>());
                }

				// Any adapter type other than "Gamesparks", null included, gets the mock.
				GameBackendService.LogMock("[SocialRemoteAdapterFactory] Using the mock adapter for the Facebook social adapter.");
				return new MockFacebookRemoteAdapter();
			}
			
			GameBackendService.Log ("Social network type " + socialType + " is not supported!");
			return null;
		}
	}
}
