/*
 * Item cell in the dragon book list. The controller fills it through Init and the Set methods, and
 * its public OnInfo, OnMerge and OnRename forward to the callbacks stored by Init. The icon is
 * created lazily when a prefab name is set, scaled by the object's visible level, and stripped of
 * shadows. Each frame the icon is shown only while the cell's x lies between camera edges recorded
 * in Awake.
 */
using System;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

namespace BrataRen.MergeDragons.DragonBook
{
    public class DragonBookItemView : MonoBehaviour
    {

		public RarityID breedRarity;
		public GameObject frameGold;
		public GameObject frameSilver;


        [SerializeField] UILabel nameLabel;
        [SerializeField] UILabel levelLabel;
        [SerializeField] UILabel dragonPowerLabel;
        [SerializeField] GameObject mergeButton;
        [SerializeField] UILabel mergeButtonLabel;
        [SerializeField] GameObject levelContainer;
        [SerializeField] GameObject renameContainer;
        [SerializeField] GameObject dragonPowerContainer;
        [SerializeField] Component_NGUI_DrawnObjectIcon icon;

        Action<DragonBookItemView> infoCallback;
        Action<DragonBookItemView> mergeCallback;
        Action<DragonBookItemView> renameCallback;

        public ulong id { get; private set; }

        string iconName;

        const float k_LEVEL_1_SCALE = 0.6f;
        const float k_LEVEL_2_SCALE = 0.8f;
        const float k_LEVEL_3_SCALE = 1f;
        const float k_LEVEL_4_SCALE = 1.2f;
        bool _iconLoaded = false;

        /// <summary>
        /// The icon stays hidden until LoadIcon has run and the cell is within the horizontal
        /// bounds checked in Update.
        /// </summary>
        void Awake()
        {
            icon.gameObject.SetActive(false);

            // The edges are read once here, so later camera movement does not change the bounds.
            var viewPos = UICamera.mainCamera.GetWorldCorners();
            _leftEdge = viewPos[0].x; // bottom left corner
            _rightEdge = viewPos[2].x; // top right corner

        }

        void Update()
        {
            // SetActive is called only when the wanted visibility differs from the current one.
            var show = _iconLoaded && IsInViewport();
            if( icon.gameObject.activeSelf != show )
                icon.gameObject.SetActive( show );

        }

        float _leftEdge;
        float _rightEdge;

        /// <summary>
        /// Checks only the cell's pivot x, strictly between the two edges. Vertical position is not
        /// checked.
        /// </summary>
        bool IsInViewport() {

            var x = transform.position.x;

            return x > _leftEdge && x < _rightEdge;
        }
        
        void OnDestroy()
        {
            // Dropping the callbacks releases the controller handlers held by this view.
            infoCallback = null;
            mergeCallback = null;
            renameCallback = null;
        }


        public void Init(ulong id, Action<DragonBookItemView> infoCallback, Action<DragonBookItemView> mergeCallback, Action<DragonBookItemView> renameCallback)
        {
            this.id = id;
            this.infoCallback = infoCallback;
            this.mergeCallback = mergeCallback;
            this.renameCallback = renameCallback;
        }

		/// <summary>
		/// Rare turns on the silver frame and Premium or Event the gold one. Any other rarity, such
		/// as Common, turns both frames off.
		/// </summary>
		public void SetRarityFrame( RarityID rarity)
		{
			switch( rarity ) 
			{
			case RarityID.Rare:
				frameSilver.SetActive(true);
				break;
			
			case RarityID.Premium:
			case RarityID.Event:
				frameGold.SetActive(true);
				break;

			default:
				frameGold.SetActive(false);
				frameSilver.SetActive(false);
				break;
			}
		}

        

        /// <summary>
        /// The icon loads only when the name changes and ShouldLoadIcon passes. A cell that already
        /// holds a drawn object keeps it.
        /// </summary>
        public void SetIcon(string name, DragonBookItem.Type type)
        {
            if (iconName != name)
            {
                iconName = name;

                if (ShouldLoadIcon())
                {
                    LoadIcon(iconName, type);
                }
            }
        }

        public void SetName(string name)
        {
            nameLabel.text = string.IsNullOrEmpty(name) ? Modal_SetDragonName.k_NO_NAME_FLAG : name;
        }

        public void SetTexts(string name, int level, int dragonPower, int mergeCount)
        {
            nameLabel.text = string.IsNullOrEmpty(name) ? Modal_SetDragonName.k_NO_NAME_FLAG : name;
            levelLabel.text = string.Format(ScriptLocalization.Script.ObjectLevelLabel_WithNumber, level);
            dragonPowerLabel.text = dragonPower.ToString();
            // The label text is a literal, not localized; for example, mergeCount 5 gives "Merge
            // 5!".
            mergeButtonLabel.text = "Merge " + mergeCount + "!";
        }

        public void SetRenameVisibility(bool isVisible)
        {
            renameContainer.SetActive(isVisible);
        }

        public void SetLevelVisibility(bool isVisible)
        {
            levelContainer.SetActive(isVisible);
        }

        /// <summary>
        /// The merge button and the dragon power container are toggled opposite to each other. A
        /// later SetDragonPowerVisibility call can override the container.
        /// </summary>
        public void SetMergeButtonVisibility(bool isVisible)
        {
            dragonPowerContainer.SetActive(!isVisible);
            mergeButton.SetActive(isVisible);
        }

        public void SetDragonPowerVisibility(bool isVisible)
        {
            dragonPowerContainer.SetActive(isVisible);
        }

        bool ShouldLoadIcon()
        {
            return !string.IsNullOrEmpty(iconName) && !icon.HasDrawnObject;
        }

        void LoadIcon(string prefabName, DragonBookItem.Type type)
        {
            if (!string.IsNullOrEmpty(prefabName))
            {
                // Set before the icon is created, so Update may show the icon from the next frame.
                _iconLoaded = true;

                var isEgg = type == DragonBookItem.Type.Egg;
                var iconObj = DrawnObject.CreateIcon_ForNGUI(prefabName, icon, isEgg);
                SetDragonScaleBasedOnLevel(iconObj);
                RemoveShadows(iconObj);
            }
        }

        void RemoveShadows(DrawnObject iconObj)
        {
            // Looks two levels above the icon object, including inactive children, and turns off
            // every ShadowCompanion found there.
            var shadows = iconObj.transform.parent.parent.gameObject.GetComponentsInChildren<ShadowCompanion>(true);

            for (int i = 0; i < shadows.Length; i++)
            {
                shadows[i].TurnOffShadow();
            }
        }

        /// <summary>
        /// Levels 2 and 8 scale to 0.8, 3 and 9 to 1, and 4 and 10 to 1.2. Any other level, such as
        /// 1, 5 or 7, uses 0.6.
        /// </summary>
        void SetDragonScaleBasedOnLevel(DrawnObject iconObj)
        {
            var level = iconObj.Definition.VisibleLevel;

            if (level == 2 || level == 8)
            {
                icon.SetIconScale(k_LEVEL_2_SCALE);
            }
            else if (level == 3 || level == 9)
            {
                icon.SetIconScale(k_LEVEL_3_SCALE);
            }
            else if (level == 4 || level == 10)
            {
                icon.SetIconScale(k_LEVEL_4_SCALE);
            }
            else
            {
                icon.SetIconScale(k_LEVEL_1_SCALE);
            }
        }

        /// <summary>
        /// Does nothing before Init or after OnDestroy, when the callback is null.
        /// </summary>
        public void OnInfo()
        {
            if (infoCallback != null)
                infoCallback(this);
        }

        public void OnMerge()
        {
            if (mergeCallback != null)
                mergeCallback(this);
        }

        public void OnRename()
        {
            if (renameCallback != null)
                renameCallback(this);
        }


    }


}
