/*
 * Holds a key named for the social service type and the value "facebook".
 * SocialRemoteAdapterFactory compares against this value, and other types get no adapter.
 */
using UnityEngine;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.Social;
using BrataRen.Framework.Services.GameBackend.Social.Adapter.Facebook.GameSparks;
using BrataRen.Framework.Services.GameBackend.Social.Adapter.Facebook.Mock;

namespace BrataRen.Framework.Services.GameBackend.Social
{
	public static class SocialGBSModuleConsts
	{
		public const string SERVICE_TYPE = "SOCIAL_SERVICE_TYPE";
		public const string SERVICE_TYPE_FACEBOOK = "facebook";
	}
}
