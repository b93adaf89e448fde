/*
 * Shows a count pip and an optional new-item sash on a shop button. The sash starts hidden, and
 * both places that touch it first check that it is assigned.
 */
using UnityEngine;

public class Component_NGUI_ShopButton : MonoBehaviour
{
	public GameObject Button_Pip;
	public UILabel Button_PipCount;
	public GameObject NewItemSash;

	void Awake()
	{
		if (NewItemSash != null)
		{
			NewItemSash.SetActive(false);
		}
	}
	
	public void SetPipStatus(int count)
	{
		// A count of zero hides the pip, and the count text is only written when the pip is shown.
		if (count == 0)
		{
			Button_Pip.SetActive(false);
		}
		else
		{
			Button_Pip.SetActive(true);
			Button_PipCount.text = count.ToString();
		}
	}
	
	public void SetNewItemStatus(bool isNewItemAvailable)
	{
		if (NewItemSash != null)
		{
			NewItemSash.SetActive(isNewItemAvailable);
		}
	}
}
