/*
 * SetDragonNamePopupDefinition carries whether this is the first dragon, the dragon itself and an
 * optional callback. InitFromDefinition reads these to fill the header, icon and input defaults.
 * Okay wraps the entered name in quotes and checks it for profanity; an accepted name is set on
 * the dragon. The callback gets the name, or null on close or rejection.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using I2.Loc;
using UnityEngine;

public class SetDragonNamePopupDefinition : ModalDialogDefinition
{
    public bool IsFirstDragon ;
    public Monster Dragon;
    public System.Action<string> Callback;

    /// <summary>
    /// The base call names "ModalSetDragonName" as this definition's popup.
    /// </summary>
    public SetDragonNamePopupDefinition(bool isFirstDragon, Monster dragon, System.Action<string> callback = null) : base("ModalSetDragonName")
    {
        IsFirstDragon = isFirstDragon;
        Dragon = dragon;
        Callback = callback;
    }
}

public class Modal_SetDragonName : MonoBehaviour, IModalDialog
{
    /// <summary>
    /// The placeholder is read from localization on every access, so it follows the current
    /// language.
    /// </summary>
    public static string k_NO_NAME_FLAG
    {
        get
        {
            return ScriptLocalization.Script.TapToSetName;
        }
    }
        
	// header labels
	public UILabel Header;
	public UILabel FirstDragonLabel;

	// the text above the input box
	public UILabel NameInputText;
	// the textbox itself
	public UIInput Input;

	// the transitioner
	public Component_NGUI_UITransition Transitioner;

	// dragon specific, don't need for every modal.
	public Component_NGUI_DrawnObjectIcon DragonIconObj;

	// internal
	private Monster _currentDragon;
    private System.Action<string> _callback;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        // Any other definition type is ignored, and the modal is left unfilled.
        var setDragonPopupDef = definition as SetDragonNamePopupDefinition;
        if (setDragonPopupDef == null)
            return;

        if (setDragonPopupDef.Dragon == null || !setDragonPopupDef.Dragon.Verify())
        {
            GuiManager.ErrorMessage("Trying to rename a dragon, but the dragon is either null or destroyed.");
            return;
        }
        
        Header.text = setDragonPopupDef.IsFirstDragon ? ScriptLocalization.Script.FirstDragon_Header : ScriptLocalization.Dialogs.Modal_RenameDragon_Header;
        FirstDragonLabel.gameObject.SetActive(setDragonPopupDef.IsFirstDragon);

        _currentDragon = setDragonPopupDef.Dragon;
        _callback = setDragonPopupDef.Callback;
        DrawnObject.CreateIcon_ForNGUI(_currentDragon.Definition.PrefabName, DragonIconObj, true);

        ResetInputDefaults();
    }

	public void ResetInputDefaults()
	{
		string displayText;

		// The placeholder is used when the dragon is missing, fails Verify or has an empty name;
		// otherwise its first name is shown.
		if (_currentDragon == null || !_currentDragon.Verify() || _currentDragon.name == string.Empty)
		{
			displayText = k_NO_NAME_FLAG;
		}
		else
		{
			displayText = _currentDragon.FirstName;
		}

		// The label, the input value and the input's default text all get the same text.
		NameInputText.text = displayText;
		Input.value = displayText;
		Input.defaultText = displayText;
	}

	public void Event_OkayPressed()
	{
		if (_currentDragon == null || !_currentDragon.Verify())
		{
			return;
		}

		string enteredText = NameInputText.text;

		// Add quotes around the entered name
		if (enteredText != string.Empty)
		{
			// A missing opening or closing quote is added with a plain quote, so Ember becomes
			// "Ember". A name already wrapped in typographic quotes is left unchanged.
			if (!enteredText.StartsWith("\"") && !enteredText.StartsWith("„") && !enteredText.StartsWith("“") && !enteredText.StartsWith("”"))
				enteredText = "\"" + enteredText;
		}
		if (enteredText != string.Empty)
		{
			if (!enteredText.EndsWith("\"") && !enteredText.EndsWith("“") && !enteredText.EndsWith("”"))
				enteredText = enteredText + "\"";
		}
        
		bool isProfane = ProfanityCheck.IsProfane(enteredText);
		if (isProfane)
		{
			ResetInputDefaults();
			Transitioner.Hide();
            ProfanityCheck.ShowNameNotAllowedModal(enteredText);

			// The dialog is gone, so the callback is told that no name was set, as on close.
			enteredText = null;
		}
		else
		{
			// The dragon's visible label is updated only while it is selected; the name itself is
			// always stored.
			if (_currentDragon.Selected)
			{
				_currentDragon.SetLabel(enteredText);
			}

			_currentDragon.FirstName = enteredText;
			Transitioner.Hide();
		}

        // A rejected name reaches this point as null, so the callback never sees it.
        if (_callback == null)
            return;

        _callback(enteredText);
	}

	/// <summary>
	/// Closing hands the callback null, the same as a rejected name.
	/// </summary>
	public void Event_ClosePressed()
	{
		Transitioner.Hide();

        if (_callback == null)
            return;

        _callback(null);
    }
}
