using System;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	public enum InfoTextColorID
	{
		White,
		Green
	}

	public enum TextTypeID
	{
		Text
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
			return FinishCreation(CreateGameObject(i_color), i_text, TextTypeID.Text, i_position, 1f, 0f, 0f);
		}

		/// <summary>
		/// The text's object with its label in the colour; FinishCreation sets it going.
		/// </summary>
		public static GameObject CreateGameObject(InfoTextColorID i_color)
		{
			var textObject = new GameObject("FloatingText");
			textObject.AddComponent<UILabel>().color = i_color == InfoTextColorID.Green ? Color.green : Color.white;
			return textObject;
		}

		public static void InitTextToggler(GameObject i_textObject, string i_text)
		{
			i_textObject.GetComponent<UILabel>().text = i_text;
		}

		/// <summary>
		/// Shows the text at the position (moved by the offsets) and at the scale, and sets it rising.
		/// </summary>
		public static FloatingText FinishCreation(GameObject i_textObject, string i_text, TextTypeID i_type, Vector3 i_position, float i_scale, float i_offsetX, float i_offsetY)
		{
			i_textObject.transform.position = i_position + new Vector3(i_offsetX, i_offsetY, 0f);
			i_textObject.transform.localScale = Vector3.one * i_scale;
			i_textObject.GetComponent<UILabel>().text = i_text;
			if (Time.time >= s_mutedUntil && Singleton<AudioManager>.Exists)
			{
				Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_FloatingTextPop, 1f);
			}
			return i_textObject.AddComponent<FloatingText>();
		}

		/// <summary>
		/// Puts the text over a widget of the screen.
		/// </summary>
		public FloatingText OverUI(UIWidget i_widget)
		{
			transform.position = i_widget.transform.position;
			return this;
		}

		public FloatingText Reparent(GameObject i_parent)
		{
			transform.SetParent(i_parent.transform);
			return this;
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
