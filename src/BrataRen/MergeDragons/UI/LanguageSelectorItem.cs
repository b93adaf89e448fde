using UnityEngine;

namespace BrataRen.MergeDragons.UI
{
	/// <summary>
	/// One language in the language selector: its name in that language, and the highlight shown
	/// while it is chosen. A tap chooses it.
	/// </summary>
	public class LanguageSelectorItem : MonoBehaviour
	{
		public UILabel label_languageName;
		public GameObject selectionHighlight;

		public string LanguageCode { get; private set; }

		/// <summary>
		/// Shows the language of that name, as LanguageManager lists it.
		/// </summary>
		public void SetInfo(string languageName)
		{
			label_languageName.text = languageName;
			LanguageCode = LanguageManager.LocalizedLanguageNameToCode[languageName];
		}

		public void ShowSelectionHighlight()
		{
			selectionHighlight.SetActive(true);
		}

		public void HideSelectionHighlight()
		{
			selectionHighlight.SetActive(false);
		}

		public void OnTap()
		{
			GetComponentInParent<Modal_LanguageSelector>().Event_LanguageSelected(this);
		}
	}
}
