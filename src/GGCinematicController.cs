using UnityEngine;

/// <summary>
/// The camera's cinematic moments (the HUD steps aside while the camera shows something). The
/// framing is drawn by the engine, which this build does not have: only whether one plays is kept.
/// </summary>
public class GGCinematicController : MonoBehaviour
{
	public bool Playing { get; private set; }

	/// <summary>
	/// Starts a cinematic from the camera's position; false while one already plays.
	/// </summary>
	public bool TryStartCinematic(Vector3 i_from)
	{
		if (Playing)
		{
			return false;
		}
		Playing = true;
		return true;
	}

	public void EndCinematic()
	{
		Playing = false;
	}
}
