using UnityEngine;

/// <summary>
/// The game's sounds. Playing them is the engine's audio, which this build does not have: the
/// calls are taken and nothing is heard.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
	public AudioClip SFX_DialogClosed;
	public AudioClip SFX_Friend_ShowHideFriend;
	public AudioClip SFX_Points_MeterTickUp_Bonus;
	public AudioClip SFX_Celebrate_FirstDragon;
	public AudioClip SFX_Celebrate_FirstDragon_NameComplete;

	public static void PlayDialogClosedSound()
	{
		Instance.Play(Instance.SFX_DialogClosed, 1f);
	}

	public void Play(AudioClip clip, float volume)
	{
	}

	public void PlayAt(AudioClip clip, Vector3 position, float volume)
	{
	}
}
