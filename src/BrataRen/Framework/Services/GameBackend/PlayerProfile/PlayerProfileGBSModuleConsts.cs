/*
 * Holds the backend event names and attribute keys for player profile calls: setDisplayName, with
 * its displayName and shouldBeUnique keys, and getData, which has no keys here.
 */
using System;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.PlayerProfile;
using BrataRen.Framework.Context;

namespace BrataRen.Framework.Services.GameBackend.PlayerProfile
{
	public static class PlayerProfileGBSModuleConsts
	{
		public static class GSEvent
		{
			public const String SET_DISPLAY_NAME = "setDisplayName";
            public const String SET_DISPLAY_NAME__ATTR__DISPLAY_NAME_KEY = "displayName";
            public const String SET_DISPLAY_NAME__ATTR__SHOULD_BE_UNIQUE_KEY = "shouldBeUnique";
			public const String GET_DATA = "getData";
		}
	}
}
