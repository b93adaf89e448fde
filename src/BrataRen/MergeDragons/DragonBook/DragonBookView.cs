/*
 * Shows the dragon book dialog as a passive view. InitFromDefinition creates a
 * DragonBookController once, passes it this view, and calls Show each time; the controller then
 * builds and fills the UI through the public methods. Tabs and items are made from prefabs inside
 * grid containers, and items are destroyed and rebuilt on each RefreshItems. The view keeps the
 * focused tab in activeTab. While enabled, it counts itself as a back-button handler and runs the
 * gyroscope reflection on the frame chosen by UpdateGyroTextures.
 */
using UnityEngine;
using BrataRen.MergeDragons.Components;

namespace BrataRen.MergeDragons.DragonBook
{
	public class DragonBookView : MonoBehaviour, IModalDialog
	{
		[SerializeField]
		private GameObject tabPrefab;

		[SerializeField]
		private GameObject itemPrefab;

		[SerializeField]
		private GameObject tabContainer;

		[SerializeField]
		private GameObject contentContainer;

		[SerializeField]
		private UISprite stripSprite;

		[SerializeField]
		private UIGrid tabGrid;

		[SerializeField]
		private UIGrid contentGrid;

		[SerializeField]
		private UILabel titleLabel;

		[SerializeField]
		private UILabel discoveriesLabel;

		[SerializeField]
		private UILabel dragonPowerLabel;

		[SerializeField]
		private UIScrollView tabScrollView;
		
		[SerializeField]
		private UIScrollView contentScrollView;
		
		private DragonBookTabView[] tabs;

		private DragonBookItemView[] items;

		private DragonBookTabView activeTab;

		private DragonBookController _controller;

		#region ModalDialog calls:

		#region Unity Callbacks:

		void OnEnable()
		{
			Game.NumAndroidBackButtonHandlersShowing++;
			GetComponent<GyroReflectionOffsetController>().EnableGyroscope();
		}

		void OnDisable()
		{
			// Undoes the count added in OnEnable, clamped at zero so an unmatched disable cannot
			// drive it negative.
			Game.NumAndroidBackButtonHandlersShowing = Mathf.Max(Game.NumAndroidBackButtonHandlersShowing - 1, 0);
			GetComponent<GyroReflectionOffsetController>().DisableGyroscope();
		}
		#endregion
		public void InitFromDefinition(ModalDialogDefinition definition)
		{
			if (_controller == null)
			{
				_controller = new DragonBookController(this);
			}
			
			_controller.Show();
		}

		void Update()
		{
			if ( Game.AndroidBackButtonOrESCPressed() )
			{
				ConsoleCommands.TEST_SimulateAndroidBackButtonPress = false;
				
				// Closing goes through the transition's Hide, the same path OnClose uses, rather
				// than disabling the object directly.
				GetComponent<Component_NGUI_UITransition>().Hide();
			}
		}
		#endregion

		#region Public API

		public DragonBookTabView[] InitTabs(int tabCount)
		{
			return InstantiateTabs(tabCount);
		}

		/// <summary>
		/// Old items are torn down before new ones are made, so item references from an earlier
		/// call point to destroyed objects afterwards.
		/// </summary>
		public DragonBookItemView[] RefreshItems(int itemCount)
		{
			ClearItems();

			return InstantiateItems(itemCount);
		}
		
		public void SetStats(int dragonPower, int discovered)
		{
			// Each label reads as a localized caption, a colon and the number, such as "caption:
			// 120".
			this.dragonPowerLabel.text = string.Format("{0}: {1}", I2.Loc.ScriptLocalization.Script.TotalDragonPower, dragonPower.ToString());
			this.discoveriesLabel.text = string.Format("{0}: {1}", I2.Loc.ScriptLocalization.Script.DragonBook_Discoveries, discovered.ToString());
		}

		public void SetStrip(string name)
		{
			this.stripSprite.spriteName = name;
		}

		/// <summary>
		/// Returns the tab that is active after the call. A call on the active tab, or on a tab in
		/// any state but Unfocused, changes nothing; otherwise the old tab is unfocused and the new
		/// one focused. With A focused, SwitchTab(B) on an Unfocused B makes B active, and a second
		/// SwitchTab(B) returns B untouched.
		/// </summary>
		public DragonBookTabView SwitchTab(DragonBookTabView tabView)
		{
			if (this.activeTab == tabView)
			{
				return this.activeTab;
			}

			if (tabView.state != DragonBookTabView.State.Unfocused)
			{
				return this.activeTab;
			}

			if (this.activeTab != null)
			{
				this.activeTab.SetState(DragonBookTabView.State.Unfocused);
			}
			
			this.activeTab = tabView;
			this.activeTab.SetState(DragonBookTabView.State.Focused);

			return this.activeTab;
		}

		public DragonBookItemView[] GetItems()
		{
			return this.items;
		}

		/// <summary>
		/// Linear search by id that returns null when nothing matches; it needs RefreshItems to
		/// have filled items first.
		/// </summary>
		public DragonBookItemView GetItem(ulong guid)
		{
			for (int i = 0; i < this.items.Length; i++)
			{
				if (this.items[i].id == guid)
				{
					return this.items[i];
				}
			}

			return null;
		}

		public DragonBookTabView GetTab(string id)
		{
			for (int i = 0; i < this.tabs.Length; i++)
			{
				if (this.tabs[i].id == id)
				{
					return this.tabs[i];
				}
			}

			return null;
		}

		/// <summary>
		/// There is no bounds check, so an index outside the tabs array throws
		/// IndexOutOfRangeException.
		/// </summary>
		public DragonBookTabView GetTab(int index)
		{
			return this.tabs[index];
		}
		
		public DragonBookTabView[] GetTabs()
		{
			return this.tabs;
		}

		public DragonBookTabView GetActiveTab()
		{
			return this.activeTab;
		}
		#endregion
		
		private void OnDestroy()
		{
			_controller.Destroy();
		}

		public void OnClose()
		{
			GetComponent<Component_NGUI_UITransition>().Hide();
		}

		public void UpdateGyroTextures(DragonBookItemView view)
		{
			SetFrameObjects(GetRarityFrameObject(view));
		}

		/// <summary>
		/// Rare breeds use the silver frame, and Premium and Event breeds the gold one. Any other
		/// rarity gives null, which leaves the gyro textures as they were.
		/// </summary>
		private static GameObject GetRarityFrameObject(DragonBookItemView view)
		{
			switch(view.breedRarity)
			{
				case RarityID.Rare:
					return view.frameSilver;
				case RarityID.Premium:
				case RarityID.Event:
					return view.frameGold;
				default:
					return null;
			}
		}

		private void SetFrameObjects(GameObject gameObject)
		{
			if (gameObject == null)
			{
				return;
			}
			
			// Each direct child of the frame object becomes one texture for the gyro reflection
			// controller.
			GameObject[] frames = new GameObject[gameObject.transform.childCount];
			for (int i = 0; i < frames.Length; i++)
			{
				frames[i] = gameObject.transform.GetChild(i).gameObject;
			}

			GetComponent<GyroReflectionOffsetController>().InitTextures(frames);
		}

		private void ClearItems()
		{
			if (this.items == null)
			{
				return;
			}
			
			for (int i = 0; i < this.items.Length; i++)
			{
				// Destroy takes effect only at the end of the frame, so each item is deactivated
				// first to vanish at once.
				this.items[i].gameObject.SetActive(false);
				GameObject.Destroy(this.items[i].gameObject);
			}

			this.items = null;
		}
		
		private DragonBookTabView[] InstantiateTabs(int count)
		{
			this.tabs = new DragonBookTabView[count];

			for (int i = 0; i < count; i++)
			{
				GameObject tab = GameObject.Instantiate(this.tabPrefab);

				tab.transform.SetParent(this.tabContainer.transform);
				// SetParent keeps the world transform, so scale is reset to one to match the
				// container's local space.
				tab.transform.localScale = Vector3.one;

				this.tabs[i] = tab.GetComponent<DragonBookTabView>();
			}
			
			this.tabGrid.enabled = true;

			return this.tabs;
		}

		private DragonBookItemView[] InstantiateItems(int count)
		{
			this.items = new DragonBookItemView[count];

			for (int i = 0; i < this.items.Length; i++)
			{
				GameObject item = GameObject.Instantiate(this.itemPrefab);
				
				item.transform.SetParent(this.contentContainer.transform);
				item.transform.localScale = Vector3.one;

				this.items[i] = item.GetComponent<DragonBookItemView>();
			}
			
			this.contentGrid.enabled = true;
			// Lays the new items out now and moves the scroll view back to its start, so a
			// refreshed list opens at the top.
			this.contentGrid.Reposition();
			this.contentScrollView.SetDragAmount(0, 0, false);

			return this.items;
		}
	}
}
