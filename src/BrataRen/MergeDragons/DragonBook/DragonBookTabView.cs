/*
 * Tab for one breed in the dragon book. The controller sets its id and tap callback through Init,
 * fills its badges, labels and border, and moves it between Focused, Unfocused and Undiscovered
 * with SetState, which shows the matching containers. Its breed icon is created only when a name
 * is set, the tab is not Undiscovered and it is active in the hierarchy. SetIcon, SetState and
 * OnEnable each retry the load, so an icon skipped while hidden or undiscovered appears later.
 */
using System;
using UnityEngine;

namespace BrataRen.MergeDragons.DragonBook
{
    public class DragonBookTabView : MonoBehaviour
    {
        /// <summary>
        /// Dragon power text is dark green on the focused tab and light green otherwise.
        /// </summary>
        static readonly Color focusedDPColor = new Color(0f, 0.41f, 0f);
        static readonly Color unfocusedDPColor = new Color(0.56f, 0.92f, 0.59f);

        [SerializeField] GameObject activeContainer;
        [SerializeField] GameObject inactiveContainer;
        [SerializeField] GameObject undiscoveredContainer;
        [SerializeField] GameObject newBadge;
        [SerializeField] GameObject eventBadge;
        [SerializeField] GameObject dpContainer;
        [SerializeField] GameObject mergeIndicator;

        [SerializeField] UISprite border;
        [SerializeField] UISprite background;
        [SerializeField] Component_NGUI_DrawnObjectIcon icon;
        [SerializeField] UILabel breedName;
        [SerializeField] UILabel dpAmount;
        [SerializeField] UILabel itemCount;

        string iconName;

        public enum State
        {
            Focused,
            Unfocused,
            Undiscovered
        }
        Action<DragonBookTabView> tapCallback;

        public string id { get; private set; }
        /// <summary>
        /// Until SetState runs, this holds Focused, the enum's first value, so ShouldLoadIcon does
        /// not block on it.
        /// </summary>
        public State state { get; private set; }

        void Awake()
        {
            icon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Loads an icon that was skipped while the tab was inactive, unless one is already drawn.
        /// </summary>
        void OnEnable()
        {
            if (ShouldLoadIcon() && !icon.HasDrawnObject)
            {
                LoadIcon(iconName);
            }
        }

        void OnDestroy()
        {
            tapCallback = null;
        }

        public void Init(string id, Action<DragonBookTabView> tapCallback)
        {
            this.id = id;
            this.tapCallback = tapCallback;
        }

        public void SetNewBadge(bool hasNew)
        {
            newBadge.SetActive(hasNew);
        }

        public void SetEventBadge( bool isEvent )
        {
            eventBadge.SetActive( isEvent );
        }

        public void SetBorder( string name )
        {
            // The same sprite name is used for both the border and the background.
            border.spriteName = name;
            background.spriteName = name;
        }

        public void SetBreed(string localizedBreed, Color color)
        {
            breedName.text = localizedBreed;
            breedName.color = color;
        }

        public void SetItemCount(int numberOfItemsInTab)
        {
            // For example, 3 items gives "x3".
            itemCount.text = "x" + numberOfItemsInTab;
        }

        public void SetDragonPower(int dragonPower)
        {
            dpAmount.text = dragonPower.ToString();
        }

        public void SetState(State state)
        {
            this.state = state;

            // Exactly one of the three state containers is active. Undiscovered also hides the
            // dragon power and breed name, and the item count shows only on Unfocused tabs.
            activeContainer.SetActive(state == State.Focused);
            inactiveContainer.SetActive(state == State.Unfocused);
            undiscoveredContainer.SetActive(state == State.Undiscovered);
            dpContainer.SetActive(state != State.Undiscovered);
            dpAmount.color = state == State.Focused ? focusedDPColor : unfocusedDPColor;
            breedName.gameObject.SetActive(state != State.Undiscovered);
            itemCount.gameObject.SetActive(state == State.Unfocused);

            // A tab leaving Undiscovered gets its icon here.
            if (ShouldLoadIcon())
            {
                LoadIcon(iconName);
            }
        }

        public void SetIcon(string name)
        {
            if (iconName != name)
            {
                iconName = name;

                if (ShouldLoadIcon())
                {
                    LoadIcon(iconName);
                }
            }
        }

        public void SetIsMergeable( bool value ) {

            mergeIndicator.SetActive( value );
        }

        /// <summary>
        /// Does nothing before Init or after OnDestroy, when the callback is null.
        /// </summary>
        public void OnTap()
        {
            if (tapCallback != null)
                tapCallback(this);
        }

        bool ShouldLoadIcon()
        {
            return !string.IsNullOrEmpty(iconName) && state != State.Undiscovered && gameObject.activeInHierarchy;
        }

        void LoadIcon(string prefabName)
        {
            if (!string.IsNullOrEmpty(prefabName))
            {
                // The icon object hidden in Awake is activated here before the icon is created.
                if (!icon.gameObject.activeSelf)
                {
                    icon.gameObject.SetActive(true);
                }

                DrawnObject.CreateIcon_ForNGUI(prefabName, icon, true);
            }
        }
    }
}
