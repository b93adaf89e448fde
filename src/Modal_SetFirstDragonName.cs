/*
 * Naming dialog for the first dragon. ShowFor checks the dragon, draws its icon, plays a
 * celebration sound, resets the input and shows the panel. On OK, the typed name is wrapped in
 * quotes and checked for profanity. A profane name hides the panel, shows a notice, and reopens
 * the panel when the notice is dismissed. An accepted name is stored as the dragon's first name,
 * followed by a sound and fireworks.
 */
using UnityEngine;

public class Modal_SetFirstDragonName : MonoBehaviour
{
    /// <summary>
    /// Localized placeholder text shown when there is no usable dragon name.
    /// </summary>
    public static string k_NO_NAME_FLAG
    {
        get { return I2.Loc.ScriptLocalization.Script.TapToSetName; }
    }

    public UILabel       m_nameInputText    = null;
    public UIInput       m_input            = null;
    public Component_NGUI_UITransition
                         m_transitioner     = null;
    public Component_NGUI_DrawnObjectIcon
                         m_dragonIconObj    = null;

    private Monster m_currentDragon = null;

    public void ShowFor( Monster dragon )
    {
        m_currentDragon = dragon;
        // A null dragon or a failed Verify leaves m_currentDragon null, so later OK presses return
        // early.
        if ( m_currentDragon == null || !m_currentDragon.Verify() )
        {
            m_currentDragon = null;
            GuiManager.ErrorMessage("Trying to rename a dragon, but the dragon is either null or destroyed.");
            return;
        }
        DrawnObject.CreateIcon_ForNGUI( m_currentDragon.Definition.PrefabName, m_dragonIconObj, true );

        Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_Celebrate_FirstDragon, 1f );

        ResetInputDefaults();
        m_transitioner.Show();
    }

    public void ResetInputDefaults()
    {
        string name;

        // Falls back to the placeholder when there is no valid dragon or its object name is empty;
        // otherwise the dragon's FirstName is shown.
        if ( m_currentDragon == null
          || !m_currentDragon.Verify()
          || m_currentDragon.name == string.Empty )
        {
            name = k_NO_NAME_FLAG;
        }
        else
        {
            name = m_currentDragon.FirstName;
        }

        m_nameInputText.text = name;
        m_input.value = name;
        m_input.defaultText = name;
    }

    // Event *****************************
    public void Event_OkayPressed()
    {
        if ( m_currentDragon == null
          || !m_currentDragon.Verify() )
        {
            return;
        }
        // The name is read from the label, not from m_input.value.
        var characters = m_nameInputText.text;

        // Quote all names
        if (characters != string.Empty && !characters.StartsWith("\"") && !characters.StartsWith("„") && !characters.StartsWith("“") && !characters.StartsWith("”"))
        {
            characters = '\"' + characters;
        }
        if (characters != string.Empty && !characters.EndsWith("\"") && !characters.EndsWith("“") && !characters.EndsWith("”"))
        {
            characters += '\"';
        }

        // The profanity check runs on the quoted name
        var isProfane = ProfanityCheck.IsProfane(characters);

        if (isProfane)
        {
            // The input is reset before hiding, so the reopened panel shows the placeholder or the
            // dragon's current name.
            ResetInputDefaults();
            m_transitioner.Hide();
            ProfanityCheck.ShowNameNotAllowedModal(characters, () => { m_transitioner.Show(); return; });
            return;
        }

        // A selected dragon's on-screen label is updated immediately along with its stored name.
        if ( m_currentDragon.Selected )
        {
            m_currentDragon.SetLabel( characters );
        }

        m_currentDragon.FirstName = characters;
        m_transitioner.Hide();

        Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_Celebrate_FirstDragon_NameComplete, 1f );
        Singleton<Globals>.Instance.PlayFireworks( 1 );
    }

    public void Event_ClosePressed()
    {
        m_transitioner.Hide();
    }
}
