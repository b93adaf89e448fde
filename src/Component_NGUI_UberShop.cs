using UnityEngine;

/// <summary>
/// The store's screen on the HUD. Closing it brings back the CRM offer that waited behind it.
/// </summary>
public class Component_NGUI_UberShop : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void CloseShopClicked()
	{
		gameObject.SetActive(false);
		Singleton<InLevel_UIEventHandler>.Instance.ModalCRMOffer.CloseShopClicked();
	}
}
