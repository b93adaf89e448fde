/*
 * Shows one selectable reason row in a report list. Init sets the localized label and the toggle's
 * starting state. A click hands the raw reason string back to the callback, so Init must run
 * first.
 */
using System;
using UnityEngine;
using I2.Loc;

public class Component_NGUI_FriendReportReason : MonoBehaviour
{
        public UILabel reasonLabel;

        private Action<string> _onReportReasonClicked;
        private string _reason;

        public void Init(bool selectedByDefault, string reason, string localizationKey, Action<string> onReportReasonClicked)
        {
            _reason = reason;
            _onReportReasonClicked = onReportReasonClicked;
            reasonLabel.text = ScriptLocalization.Get(localizationKey);
            
            GetComponent<UIToggle>().Set(selectedByDefault);
        }

        public void OnReasonClicked()
        {
            _onReportReasonClicked.Invoke(_reason);
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ShowHideFriend, 1f);
        }
}
