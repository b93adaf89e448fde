using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An enemy on the board; every enemy is in Enemies until it is destroyed (after the frame it
/// starts dying in).
/// </summary>
public class Enemy : MonoBehaviour
{
	public static readonly List<Enemy> Enemies = new List<Enemy>();

	public DeathReasonID? m_deathReason;

	void Awake()
	{
		Enemies.Add(this);
	}

	void OnDestroy()
	{
		Enemies.Remove(this);
	}

	/// <summary>
	/// Starts the enemy's death unless it is dying already.
	/// </summary>
	public bool TrySetToDying(DeathReasonID i_reason)
	{
		if (m_deathReason != null)
		{
			return false;
		}
		m_deathReason = i_reason;
		Destroy(gameObject);
		return true;
	}
}
