/*
 * Draws a countdown from m_secondsLeft and m_duration, which Update only reads, so other code must
 * lower them. Below zero it destroys itself or shows the skull and expired text, then stops
 * updating.
 */
using I2.Loc;
using UnityEngine;

public class ProgressMeter_TimeDown : MonoBehaviour
{
	public GameObject m_sprite_clock;

	public GameObject m_sprite_skull;

	public UILabel m_label_header;

	public UILabel m_label_timer;

	public UISlider m_meter;

	private bool m_expired;

	private TimeDownEndStateID m_endState = TimeDownEndStateID.ShowExpired;

	public float m_duration;

	public float m_secondsLeft;

	private void Update()
	{
		if (m_expired)
		{
			return;
		}
		if (m_secondsLeft < 0f)
		{
			m_expired = true;
			m_meter.value = 0f;
			if (m_endState == TimeDownEndStateID.DestroySelf)
			{
				Destroy(base.gameObject);
			}
			else
			{
				SetExpiredState();
			}
		}
		else
		{
			m_label_timer.text = m_secondsLeft <= 0f ? string.Empty : Timer.GetDisplayString(m_secondsLeft, false);
			m_meter.value = ProgressValue(m_secondsLeft, m_duration);
		}
	}

	private static float ProgressValue(float secondsLeft, float duration)
	{
		// A zero duration shows a full meter; otherwise 30 of 120 seconds gives 0.25.
		return duration != 0f ? secondsLeft / duration : 1f;
	}

	private void SetExpiredState()
	{
		m_label_header.text = ScriptLocalization.Script.Expired;
		m_label_timer.text = ScriptLocalization.Script.ContentsPerished;
		m_sprite_clock.SetActive(false);
		m_sprite_skull.SetActive(true);
	}
}
