using UnityEngine;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.Core;

/// <summary>
/// This small script can be used to create a popup list of all available languages from which the user can choose.
/// It's useful to have in your game's options.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour, IModalDialog
{
	UIPopupList mList;

    void Awake()
    {
        mList = GetComponent<UIPopupList>();
    }

	void Start ()
	{
        // Picking an entry writes it straight to Localization.language, which switches the game's
        // text language.
        EventDelegate.Add(mList.onChange, () => Localization.language = UIPopupList.current.value);
	}

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        if (mList != null && Localization.knownLanguages != null)
        {
            // Cleared first so calling this again does not list any language twice.
            mList.Clear();

            //Populate the list with known languages
            for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
            {
                mList.items.Add(Localization.knownLanguages[i]);
            }

            //Choose the current one
            mList.value = Localization.language;
        }
    }
}
