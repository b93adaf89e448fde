using System;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	public enum InfoTextColorID
	{
		White,
		Green
	}

	public enum TextAppearLocationID
	{
		Above,
		Right
	}

	/// <summary>
	/// A label that rises from a point for a moment and then goes; its complete callbacks run when it
	/// goes. A new text pops with a sound unless MuteFor has silenced texts for a while.
	/// </summary>
	public class FloatingText : MonoBehaviour
	{
		private const float k_duration = 1f;
		private const float k_riseSpeed = 1f;
		private static float s_mutedUntil = -1f;

		private float m_elapsed;
		private Action m_onComplete;

		public static FloatingText CreateInfoText(string i_text, InfoTextColorID i_color, DrawnObject i_target, TextAppearLocationID i_location)
		{
			Vector3 offset = i_location == TextAppearLocationID.Right ? Vector3.right : Vector3.up;
			return create(i_text, i_color, i_target.transform.position + offset);
		}

		public static FloatingText CreateCelebrationText(Vector3 i_position)
		{
			return create(I2.Loc.ScriptLocalization.Get("Script/Celebration"), InfoTextColorID.Green, i_position);
		}

		public static FloatingText CreateEventCurrencyAtLocation(Vector3 i_position, int i_amount)
		{
			return create("+" + i_amount, InfoTextColorID.White, i_position);
		}

		/// <summary>
		/// Texts created in the next seconds make no sound.
		/// </summary>
		public static void MuteFor(float i_seconds)
		{
			s_mutedUntil = Time.time + i_seconds;
		}

		public FloatingText AddCompleteCallback(Action i_callback)
		{
			m_onComplete += i_callback;
			return this;
		}

		private static FloatingText create(string i_text, InfoTextColorID i_color, Vector3 i_position)
		{
			var textObject = new GameObject("FloatingText");
			textObject.transform.position = i_position;
			UILabel label = textObject.AddComponent<UILabel>();
			label.text = i_text;
			label.color = i_color == InfoTextColorID.Green ? Color.green : Color.white;
			if (Time.time >= s_mutedUntil && Singleton<AudioManager>.Exists)
			{
				Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_FloatingTextPop, 1f);
			}
			return textObject.AddComponent<FloatingText>();
		}

		private void Update()
		{
			m_elapsed += Time.deltaTime;
			transform.position = transform.position + Vector3.up * (k_riseSpeed * Time.deltaTime);
			if (m_elapsed >= k_duration)
			{
				Action onComplete = m_onComplete;
				m_onComplete = null;
				Destroy(gameObject);
				if (onComplete != null)
				{
					onComplete();
				}
			}
		}
	}
}
