using UnityEngine;

namespace Logic
{
	/// <summary>
	/// Destroys its object once the given time has passed.
	/// </summary>
	public class Component_AutoKillTimer : MonoBehaviour
	{
		private float m_secondsLeft;

		public void Init(float seconds)
		{
			m_secondsLeft = seconds;
		}

		void Update()
		{
			m_secondsLeft -= Time.deltaTime;
			if (m_secondsLeft <= 0f)
			{
				Destroy(gameObject);
			}
		}
	}
}
