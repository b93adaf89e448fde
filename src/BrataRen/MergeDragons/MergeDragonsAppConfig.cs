/*
 * Serves the game's feature switches and tuning values as static members, drawing on three
 * sources. Some values are fixed in code. Some are read through GGServices.GetDB() by key, with a
 * default. Others are looked up in the "mdsettingsctx" context and fall back to a default when the
 * entry is null. Properties keep no backing state and re-read their source on every access, so a
 * change in the DB or context shows up on the next read. The two fields are the only stored
 * values.
 */
using UnityEngine;
using System;

using BrataRen.MergeDragons.BrataRen.Game.EggBank;

using BrataRen.Framework.Context;
using BrataRen.Framework.Diagnostics;

namespace BrataRen.MergeDragons
{
	public static class MergeDragonsAppConfig
	{
		/// <summary>
		/// Public and mutable, so any code can change it at runtime. Nothing in this class reads
		/// it.
		/// </summary>
		public	static bool		COMPLETE_TRANSACTIONS = true;
		/// <summary>
		/// Set once, when the class is first initialised, from the "child_mode_on" pref (1 means
		/// on, anything else or a missing key means off). Later pref changes are not seen unless
		/// this field is reassigned.
		/// </summary>
		public	static bool		CHILD_MODE_ON			=	(PlayerPrefs.GetInt("child_mode_on", 0) == 1);

		public const string	APPLICATION_ID_SERVOGRAM		= "YOUR_SERVOGRAM_APP_ID";
		public const string	APPLICATION_TOKEN_ADJUST		= "YOUR_ADJUST_APP_TOKEN";
		public const string	WELLEZO_APP_ID					= "YOUR_PUBLISHER_APP_ID";

		public static bool PREMIUM_LAND_ENABLED
		{
			get
			{
				return true;
			}
		}

		public static bool STARTER_PACK_ENABLED
		{
			get
			{
				return true;
			}
		}

		public static bool LOCAL_NOTIFICATIONS_ENABLED
		{
			get
			{
				return true;
			}
		}

		public static bool REWARDED_VIDEO_ENABLED
		{
			get
			{
				return true;
			}
		}

		public static bool	USE_EOS_FOR_EVENTS
		{
			get
			{
				// GetBool returns the given default (true here) when the key has no stored value.
				// The other DB-backed members below follow the same pattern.
				return GGServices.GetDB().GetBool("use_eos_for_events", true);
			}
		}

		public static bool ALARM_BONUSES_ENABLED
		{
			get
			{
				// The context entry is fetched twice: once for the null test and once for the
				// value. The unboxing cast needs the stored object to be exactly a boxed bool, or
				// it throws InvalidCastException.
				if (Context.GetInstance().GetData("mdsettingsctx", "abonus_enabled") != null)
					return (bool) Context.GetInstance().GetData("mdsettingsctx", "abonus_enabled");
				return false;
			}
		}
				
		public static ChaliceTestData CUSTOM_CHALICE_DATA
		{
			get
			{
				if (Context.GetInstance().GetData("mdsettingsctx", "chalice_data") != null)
					return (ChaliceTestData) Context.GetInstance().GetData("mdsettingsctx", "chalice_data");
				return null;
			}
		}
		
		public static bool RETENTION_CHESTS_ENABLED
		{
			get
			{
				return true;
			}
		}

		public static GGEggBankVariant EGG_BANK_DATA
		{
			get
			{
				// When the entry is missing, a fresh default variant is built on each access, so
				// changes a caller makes to that object are not kept.
				if (Context.GetInstance().GetData("mdsettingsctx", "egg_bank") != null)
					return (GGEggBankVariant) Context.GetInstance().GetData("mdsettingsctx", "egg_bank");

				return new GGEggBankVariant();
			}
		}

		public static bool DAILY_QUEST_ENABLED
		{
			get
			{
				return true;
			}
		}

		public static bool TIMED_BUNDLE_CHESTS_ENABLED
		{
			get
			{
				if (Context.GetInstance().GetData("mdsettingsctx", "timed_bundle_chests_enabled") != null)
					return (bool) Context.GetInstance().GetData("mdsettingsctx", "timed_bundle_chests_enabled");
				return false;
			}
		}

		public static int PREMIUM_TIMED_BUNDLE_CHESTS_STATE
		{
			get
			{
				// The stored object must be a boxed int. A boxed long or float would fail the
				// unboxing cast.
				if (Context.GetInstance().GetData("mdsettingsctx", "premium_timed_bundle_chests_state") != null)
					return (int) Context.GetInstance().GetData("mdsettingsctx", "premium_timed_bundle_chests_state");
				return 0;
			}
		}

		public static int	RV_CHALICE_REWARD
		{
			get
			{
				return GGServices.GetDB().GetInt("rv_chalice_reward", 1);
			}
		}
		
		public static int	RV_CHALICE_COOLDOWN
		{
			get
			{
				// Defaults to -1 when the DB has no value, which differs from the positive
				// defaults of the neighbouring chalice settings.
				return GGServices.GetDB().GetInt("rv_chalice_cooldown", -1);
			}
		}
		
		public static int	RV_CHALICE_DAILY_THRESHOLD
		{
			get
			{
				return GGServices.GetDB().GetInt("rv_chalice_daily_limit", 2);
			}
		}
		
		public static int	RV_DRAGON_SLEEP_COOLDOWN
		{
			get
			{
				// The default 24 * 60 evaluates to 1440.
				return GGServices.GetDB().GetInt("rv_dragon_sleep_cooldown", 24 * 60);
			}
		}
		
		public static int	RV_DRAGON_SLEEP_DAILY_THRESHOLD
		{
			get
			{
				return GGServices.GetDB().GetInt("rv_dragon_sleep_limit", 2);
			}
		}
		
		public static string FRIENDS_INVITE_URL
		{
			get
			{
				return GGServices.GetDB().GetString("friends_invite_url", "http://invites.example/invite");
			}
		}

		public static bool	CHALLENGE_LEVELS_ENABLED
		{
			get
			{
				return true;
			}
		}

		public static bool CHALLENGE_LEVELS_OPTIONAL
		{
            get
            {
				if (Context.GetInstance().GetData("mdsettingsctx", "challenge_levels_optional") != null)
					return (bool) Context.GetInstance().GetData("mdsettingsctx", "challenge_levels_optional");
				return false;
            }
		}

		public static int PREMIUM_LAND_2_STATE
		{
			get
			{
				// Only when the backend reports it is available is the time window checked.
				// Otherwise the state stays 2.
				if (GGServices.GetGameBackendService().IsAvailable == true)
				{
					DateTime now = System.DateTime.UtcNow;
					// Shifts UtcNow by RemoteLocalTimeDelta seconds, so the window test uses the
					// adjusted time rather than the raw device clock.
					now = now.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta);
                    DateTime premiumLand2Begin = new DateTime(2018, 7, 31, 10, 0, 0, 0, DateTimeKind.Utc);
					DateTime premiumLand2End = new DateTime(2018, 8, 9, 10, 0, 0, 0, DateTimeKind.Utc);

					// Both bounds are strict, so a time exactly equal to either end returns 2, not
					// 3.
					if (premiumLand2Begin < now && now < premiumLand2End)
						return 3;
				}
				return 2;
			}
		}
		
		public static bool BABY_DRAGON_PACK_2_ENABLED
		{
			get
			{
				// Needs both an available backend and a non-null DB. If either is missing, the
				// result is false.
				if ((GGServices.GetGameBackendService().IsAvailable == true) && GGServices.GetDB() != null)
				{
					DateTime now = System.DateTime.UtcNow;
					now = now.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta);
					DateTime eventEnd = new DateTime(2018, 9, 25, 23, 59, 59, 0, DateTimeKind.Utc);

					// True only while the adjusted time is before the fixed end and the DB flag is
					// set. Its default is false.
					return (now < eventEnd) && GGServices.GetDB().GetBool("baby_dragon_pack_two_enabled", false);
				}
				return false;
			}
		}

		public static bool MANUAL_WAKE_SLEEP_ENABLED
		{
			get
			{
				if (Context.GetInstance().GetData("mdsettingsctx", "dragon_sleep_manual_control_enabled") != null)
					return (bool) Context.GetInstance().GetData("mdsettingsctx", "dragon_sleep_manual_control_enabled");
				return false;
			}
		}

		public static int PREMIUM_SHOP_2_STATE
		{
			get
			{
				return 1;
			}
		}
		
		public static bool	CHALLENGE_LEVEL_VERSION_2_ACTIVE
		{
			get
			{
				// Since the variant is fixed at 1, this is always true at present.
				return (CHALLENGE_LEVEL_VERSION_2_VARIANT != 0);
			}
		}
		
		public static int	CHALLENGE_LEVEL_VERSION_2_VARIANT
		{
			get
			{
				return 1;
			}
		}
		
		public static ChallengeLevelV2VariantID CHALLENGE_LEVEL_VARIANT
		{
			get
			{
				 // With the variant at 1, this casts 1 - 1 = 0 to ChallengeLevelV2VariantID. The
				 // Variant2_Normal branch is reached only if the variant returns 0.
				 return (CHALLENGE_LEVEL_VERSION_2_ACTIVE) ?
					(ChallengeLevelV2VariantID) (CHALLENGE_LEVEL_VERSION_2_VARIANT - 1) :
					ChallengeLevelV2VariantID.Variant2_Normal;
			}
		}

		public static int PURPLE_STARS_AB_TEST
		{
			get
			{
				if (Context.GetInstance().GetData("mdsettingsctx", "purple_star_drop_rate") != null)
					return (int) Context.GetInstance().GetData("mdsettingsctx", "purple_star_drop_rate");
				return 0;
			}
		}
		
		public static bool IN_PEPPE_TEST
		{
			get
			{
				if (Context.GetInstance().GetData("mdsettingsctx", "peppe_enabled") != null)
					return (bool) Context.GetInstance().GetData("mdsettingsctx", "peppe_enabled");
				return false;
			}
		}
		
		public	static bool PEPPE_ENABLED
		{	
			get
			{
				// Checks player for null before reading isPeppeEnabled, so this returns false
				// before a player exists. Game.Instance itself is dereferenced without a check.
				return ((Game.Instance.player != null) && (Game.Instance.player.isPeppeEnabled));
			}
		}

		public	static bool ASSET_BUNDLE_ENABLED
		{	
			get
			{
                return GGServices.GetDB().GetBool("asset_bundle_enabled", false);
			}
		}
		
		public static bool PROGRESS_LOSS_DETECTION_ENABLED
		{	
			get
			{
                return GGServices.GetDB().GetBool("ploss_detection_enabled", true);
			}
		}
		
		public static bool MINUTE_TRACKING_ENABLED
		{
			get
			{
                return GGServices.GetDB().GetBool("minute_tracking_enabled", true);
			}
		}
		
		public static bool LOOT_BOX_INFO_ENABLED
		{
			get
			{
				// The key and default come from MDConsts, so renaming the field there changes
				// which stored value is read.
				return GGServices.GetDB().GetBool(MDConsts.LOOT_BOX_INFO_ENABLED_FIELD, false);
			}
		}
		
		public static bool UPDATE_OPTIMISATION_ENABLED
		{
			get
			{
				return GGServices.GetDB().GetBool(MDConsts.UPDATE_OPTIMISATION_ENABLED, true);
			}
		}

		public static int FRIENDS_NOTIFICATIONS_POLLING_INTERVAL
		{
			get
			{
				// Both the key and the fallback interval are defined in MDConsts, not here.
				return GGServices.GetDB().GetInt(MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD, MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_DEFAULT);
			}
		}
		
		public static bool UPLOAD_CAMP_TO_NAKAMA_ENABLED
		{
			get
			{
				return GGServices.GetDB().GetBool(MDConsts.UPLOAD_CAMP_TO_NAKAMA, false);
			}
		}
		
		public static bool FRIEND_REPORTING_ENABLED
		{
			get
			{
				return GGServices.GetDB().GetBool(MDConsts.REPORTING_ENABLED, true);
			}
		}
		
		public static bool CRM_SERVER_ATTRIBUTES_ENABLED
		{
			get
			{
				// Read straight from MDConsts rather than the DB or the context, so it does not
				// follow remote settings unless MDConsts itself changes.
				return MDConsts.crmUseServerAttributes;
			}
		}

		public static bool IN_BUNDLE_TEST
		{
			get
			{
				if (Context.GetInstance().GetData("mdsettingsctx", "download_asset_bundles") != null)
					return (bool) Context.GetInstance().GetData("mdsettingsctx", "download_asset_bundles");
				return false;
			}
		}
		
		public static bool REMOTE_TIMED_BUNDLES_ENABLED
		{
			get
			{
				if (Context.GetInstance().GetData("mdsettingsctx", "remote_bundles_enabled") != null)
					return (bool) Context.GetInstance().GetData("mdsettingsctx", "remote_bundles_enabled");
				return false;
			}
		}

		public static float LOCKED_CHEST_APPEARANCE_MULTIPLIER
		{
			get
			{
				if (Context.GetInstance().GetData("mdsettingsctx", "locked_chest_appearance") != null)
					return (float) Context.GetInstance().GetData("mdsettingsctx", "locked_chest_appearance");
				return 1f;
			}
		}

		public static float LOCKED_CHEST_FREQUENCY_MULTIPLIER
		{
			get
			{
				if (Context.GetInstance().GetData("mdsettingsctx", "locked_chest_frequency") != null)
					return (float) Context.GetInstance().GetData("mdsettingsctx", "locked_chest_frequency");
				return 1f;
			}
		}
		
		public static float LOCKED_CHEST_TIER_CONST
		{
			get
			{
				if (Context.GetInstance().GetData("mdsettingsctx", "locked_chest_tier") != null)
					return (float) Context.GetInstance().GetData("mdsettingsctx", "locked_chest_tier");
				// The int literal 2 is converted implicitly to 2f, the default when no tier entry
				// exists.
				return 2;
			}
		}

        public static int KALA_REFRESH_TIME
        {
            get
            {
                if (Context.GetInstance().GetData("mdsettingsctx", "kala_refresh_time") != null)
                    return (int)Context.GetInstance().GetData("mdsettingsctx", "kala_refresh_time");
                return 24;
            }
        }

		public static int AUTO_SAVE_INTERVAL
		{
			get
			{
				var persistencyService = GGServices.GetDB();

				// Unlike most DB reads above, these three tolerate GGServices.GetDB() returning
				// null. In that case, and when the key is absent, they give the same default (300
				// here).
				return (persistencyService != null) ? persistencyService.GetInt("autoSaveInterval", 300) : 300;
			}
		}

		public static int PROGRESSION_HOME_DUPE_DURATION
		{
			get
			{
				var persistencyService = GGServices.GetDB();

				// Defaults to 3600 with or without the DB.
				return (persistencyService != null) ? persistencyService.GetInt("progressionDupeDurationHome", 3600) : 3600;
			}
		}

		public static int PROGRESSION_EVENT_DUPE_DURATION
		{
			get
			{
				var persistencyService = GGServices.GetDB();

				// Defaults to 600, a sixth of the home value of 3600, and applies when the DB or
				// the key is missing.
				return (persistencyService != null) ? persistencyService.GetInt("progressionDupeDurationEvent", 600) : 600;
			}
		}
	}
}
