/*
 * Keeps the last awakened button in a static field, so other code can show it again without a
 * reference. Tapping it shows the chest room's transition.
 */
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory
{
	/// <summary>
	/// The HUD's button to the victory chest room.
	/// </summary>
	public class Component_NGUI_LevelLootWorldButton : MonoBehaviour
	{
		private static Component_NGUI_LevelLootWorldButton s_instance;

		public Component_NGUI_UITransition chestRoom;

		void Awake()
		{
			s_instance = this;
		}

		public static void ShowIfHidden()
		{
			// Does nothing before any button has woken, or while it is already active.
			if (s_instance != null && !s_instance.gameObject.activeSelf)
			{
				s_instance.gameObject.SetActive(true);
			}
		}

		public void OnTapped()
		{
			chestRoom.Show();
		}
	}
}
