/*
 * Holds the clips that screens pass to the play calls, one public field per sound. Every request
 * funnels into two empty methods: Play(clip, volume) and PlayAt(clip, position, volume).
 * Play(clip) and the bundle overload forward to Play(clip, volume) at volume 1. PlayAt(clip,
 * source) reads the source's position and forwards to PlayAt at volume 1. The static
 * PlayDialogClosedSound reaches the shared Instance, so that instance must exist before any static
 * call.
 */
using UnityEngine;

/// <summary>
/// The game's sounds. Playing them is the engine's audio, which this build does not have: the
/// calls are taken and nothing is heard.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
	/// <summary>
	/// Each field is read only when a caller passes it to a Play method; PlayDialogClosedSound is
	/// the only member here that reads one itself.
	/// </summary>
	public AudioClip SFX_DialogClosed;
	public AudioClip SFX_OpenSpecialMenu;
	public AudioClip SFX_Friend_ShowHideFriend;
	public AudioClip SFX_Friend_TextEntryCharacter;
	public AudioClip SFX_Friend_Profile_SelectPortrait;
	public AudioClip SFX_Friend_Profile_ProfanityFound;
	public AudioClip SFX_Friend_Profile_Save;
	public AudioClip SFX_Friend_MapToggleGroupExpand;
	public AudioClip SFX_Friend_CollectGift;
	public AudioClip SFX_Friend_AcceptFriend;
	public AudioClip SFX_Friend_SocialDragonGet;
	public AudioClip SFX_Friend_SocialDragonProgress;
	public AudioClip SFX_Points_MeterTickUp_Bonus;
	public AudioClip SFX_Celebrate_FirstDragon;
	public AudioClip SFX_Celebrate_FirstDragon_NameComplete;
	public AudioClip SFX_PremiumPurchased;
	public AudioClip SFX_BuyFromShop;
	public AudioClip SFX_Bundle_ModularPointsBanked;
	public AudioClip SFX_Moon_GaugeUp;
	public AudioClip SFX_Moon_RewardObtained;
	public AudioClip SFX_FloatingTextPop;
	public AudioClip SFX_Moon_GachaHit;
	public AudioClip SFX_OptionToggleOn;
	public AudioClip SFX_OptionToggleOff;
	public AudioClip SFX_MediumCelebration_4;
	public AudioClip ConfirmEggDecision;
	public AudioClip OpenedEggBank;
	public AudioClip BuyingEggBankContents;
	public AudioClip SFX_VictoryChest_UnlockNow;
	public AudioClip SFX_DupeAppears;
	public AudioClip SFX_DupeGlassCracks_1;
	public AudioClip SFX_DupeGlassCracks_2;
	public AudioClip SFX_DupeGlassShatters;
	public AudioClip SFX_ButtonClick1;
	public AudioClip SFX_SpendLow;
	public AudioClip SFX_SpendHigh;
	public AudioClip SFX_SpendEpic;
	public AudioClip SFX_LockInFreeRewards;
	public AudioClip SFX_Appear_HighLevelObject;
	public AudioClip SFX_Appear_HeroObject;
	public AudioClip SFX_Challenge_DoubleReward;
	public AudioClip SFX_Kala_TapGiveButton;
	public AudioClip SFX_ObjectGrowsOrMiscAppears;

	public static void PlayDialogClosedSound()
	{
		// Goes through Instance twice, once for the clip field and once for the call, both on the
		// same singleton.
		Instance.Play(Instance.SFX_DialogClosed, 1f);
	}

	public void Play(AudioClip clip, float volume)
	{
	}

	public void Play(AudioClip clip)
	{
		// A volume of 1 is used whenever the caller gives none.
		Play(clip, 1f);
	}

	/// <summary>
	/// A clip of a bundle, played the way the bundle is set to play.
	/// </summary>
	public void Play(AudioClip clip, BundlePlayTypeID playType)
	{
		// playType is not read, so every bundle clip plays exactly as Play(clip) would, at volume
		// 1.
		Play(clip, 1f);
	}

	public void PlayAt(AudioClip clip, Vector3 position, float volume)
	{
	}

	public void PlayAt(AudioClip clip, GameObject source)
	{
		// source must be non-null; its position is read once, at the moment of the call.
		PlayAt(clip, source.transform.position, 1f);
	}
}
