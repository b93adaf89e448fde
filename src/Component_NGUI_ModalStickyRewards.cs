/*
 * Declares the fields for a two-wheel spin reward modal, standard and premium, with reward discs,
 * spin counts and a preview window. Its only behaviour is an Awake that logs an error saying
 * competition events are deprecated.
 */
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;


    public class Component_NGUI_ModalStickyRewards : MonoBehaviour
    {
        public Transform LeftButtonPosition;
        public Transform SpinButton;
        public Transform CollectButton;
        public Transform StandardWheel;
        public Transform PremiumWheel;
        public UILabel ButtonDescription;
        public UILabel Title;
        public Component_NGUI_StickyRewards_Item RewardItemPrefab;
        public Component_NGUI_StickyRewards_Item RewardItemPrefabPremium;
        public Transform StandardSpinnerContainer;
        public Transform PremiumSpinnerContainer;
        public GameObject PreviewWindow;
        public GameObject PreviewButton;
        public Transform RightTransform;
        public Transform CenterTransform;
        public Transform LeftTransform;
        public UILabel SpinnerCTA;
        private Component_NGUI_StickyRewards_Item[] rewardDiscsStandard;
        private Component_NGUI_StickyRewards_Item[] rewardDiscsPremium;

        private string[] standardRewards;
        private string[] premiumRewards;

        private bool _isLocked;
        private bool _isPremiumWheel;
        private int _numSpinsWheel1;
        private int _numSpinsWheel2;
        private float radius = 380;
        private int _result = -1;
        private int purchaseCost;
        private bool _isPreviewWindowActive;
        private bool _isSpinRigged;
        public Component_NGUI_UITransition m_transitioner;

        /// <summary>
        /// Logs the deprecation as an error whenever the modal is instantiated; nothing else is set
        /// up.
        /// </summary>
        private void Awake()
        {
            Debug.LogError("Competition events are deprecated!");
        }
    }
