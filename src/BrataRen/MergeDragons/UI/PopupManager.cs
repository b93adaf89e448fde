using System.Collections.Generic;
using BrataRen.MergeDragons.Components;
using UnityEngine;

namespace BrataRen.MergeDragons.UI
{
	public enum PopupAdditionMode
	{
		/// <summary>
		/// Shows the popup on top; those under it stay in the queue and come back when it closes.
		/// </summary>
		STACK,
		/// <summary>
		/// Closes the popup on top (unless it persists) and shows this one in its place.
		/// </summary>
		REPLACE
	}

	/// <summary>
	/// The game's popups. The queue's last entry is the one on screen. A popup that closes while on
	/// top leaves the queue and the one under it shows again; a popup hidden while another is on top
	/// stays queued until RemoveFromQueue takes it out. Show without a mode stacks the popup.
	/// </summary>
	public static class PopupManager
	{
		private class Entry
		{
			public ModalDialogDefinition definition;
			public GameObject popup;
		}

		private static readonly List<Entry> queue = new List<Entry>();

		public static void Show(string i_popupName)
		{
			Show(ModalDialogDefinition.Create(i_popupName));
		}

		public static void Show(string i_popupName, PopupAdditionMode i_mode)
		{
			Show(ModalDialogDefinition.Create(i_popupName), i_mode);
		}

		public static void Show(ModalDialogDefinition i_definition)
		{
			Show(i_definition, PopupAdditionMode.STACK);
		}

		public static void Show(ModalDialogDefinition i_definition, PopupAdditionMode i_mode)
		{
			if (i_mode == PopupAdditionMode.REPLACE && queue.Count > 0 && !queue[queue.Count - 1].definition.Persist)
			{
				close(queue[queue.Count - 1]);
			}
			queue.Add(new Entry { definition = i_definition });
			showTop();
		}

		public static void RemoveFromQueue(string i_popupName)
		{
			foreach (Entry entry in queue.FindAll(e => e.definition.PopupName == i_popupName))
			{
				close(entry);
			}
		}

		/// <summary>
		/// Called by a popup's transition when it hides.
		/// </summary>
		internal static void OnHidden(GameObject i_popup)
		{
			if (queue.Count > 0 && queue[queue.Count - 1].popup == i_popup)
			{
				close(queue[queue.Count - 1]);
				showTop();
			}
		}

		private static void close(Entry i_entry)
		{
			queue.Remove(i_entry);
			if (i_entry.popup != null)
			{
				Object.Destroy(i_entry.popup);
			}
		}

		private static void showTop()
		{
			if (queue.Count == 0)
			{
				return;
			}
			Entry top = queue[queue.Count - 1];
			if (top.popup == null)
			{
				GameObject prefab = Resources.Load<GameObject>(top.definition.PopupName);
				if (prefab == null)
				{
					Debug.LogError("No popup named " + top.definition.PopupName);
					queue.Remove(top);
					showTop();
					return;
				}
				top.popup = Object.Instantiate(prefab);
				top.popup.name = top.definition.PopupName;
				foreach (IModalDialog dialog in top.popup.GetComponents<IModalDialog>())
				{
					dialog.InitFromDefinition(top.definition);
				}
			}
			Component_NGUI_UITransition transition = top.popup.GetComponent<Component_NGUI_UITransition>();
			if (transition != null)
			{
				transition.Show();
			}
			else
			{
				top.popup.SetActive(true);
			}
		}
	}
}
