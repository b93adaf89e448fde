/*
 * Drives a popup that takes an eight-character promo code and asks the CRM service to redeem it.
 * Show resets the input, status label and buttons to their starting state and plays the open
 * transition. The OK handler locks the input and swaps OK for Close. It then checks the code
 * locally and only after that calls the service, whose success or failure callback writes the
 * status text. Closing just plays the hide transition, so Show must run again before the popup is
 * usable.
 */
using UnityEngine;
using I2.Loc;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.CRMService;
using BrataRen.MergeDragons;

namespace BrataRen.MergeDragons.Components
{
    public class Modal_CRMCodeRedeemPopup : MonoBehaviour
    {
        public UIInput CodeInputField;
        public UILabel StatusLabel;
        public UIButton OKButton;
        public UIButton CloseButton;
        public Component_NGUI_UITransition m_transitioner;

        public void Show()
        {
            gameObject.SetActive(true);
            CodeInputField.value = string.Empty;
            StatusLabel.gameObject.SetActive(false);
            OKButton.enabled = true;
            OKButton.gameObject.SetActive(true);
            CloseButton.gameObject.SetActive(false);
            CodeInputField.enabled = true;
            m_transitioner.Show();
        }

        public void OnClick_OKButton()
        {
            // Input and OK are disabled before validation, so even a rejected code leaves only the
            // Close button; retrying needs a fresh Show.
            OKButton.enabled = false;
            OKButton.gameObject.SetActive(false);
            CloseButton.gameObject.SetActive(true);
            CodeInputField.enabled = false;
            string code = CodeInputField.value;
            // Rejects null, empty, any length other than 8, and any character outside ASCII
            // letters and digits; "AB12CD34" passes, "AB12-D34" fails. A rejection reuses the
            // purchase-failure title as the status text.
            if (string.IsNullOrEmpty(code) || code.Length != 8 || !System.Text.RegularExpressions.Regex.IsMatch(code, "^[a-zA-Z0-9]+$"))
            {
                StatusLabel.text = ScriptLocalization.Script.Dialog_Purchase_Fail_Title;
                StatusLabel.gameObject.SetActive(true);
                return;
            }
            ICRMService serv = ServiceLocator.Instance.GetService<ICRMService>();
            // Both callbacks only set the status label and leave the buttons alone, so Close stays
            // the only action after the request.
            serv.RedeemPromoCode(code, () =>
                {
                    StatusLabel.text = ScriptLocalization.Script.SuccessExclamation;
                    StatusLabel.gameObject.SetActive(true);
                }, () =>
                {
                    StatusLabel.text = ScriptLocalization.Script.Dialog_Purchase_Fail_Title;
                    StatusLabel.gameObject.SetActive(true);
                }
            );
        }

        public void OnClick_CloseButton()
        {
            Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> OnClick_CloseButton");
            m_transitioner.Hide();
        }
    }

}
