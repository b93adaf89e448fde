/*
 * Attaches a label to a drawn object by spawning a floating text prefab and placing it just above
 * the object's combined bounds. Create must run first, because it sets the owner and the text
 * toggler that Text, SetPosition, Destroy and saving all rely on. Reading or writing Text without
 * a toggler reports an error, and a read then returns an empty string.
 */
using UnityEngine;

/// <summary>
/// Holds a reference to a text object and keeps it positioned above a drawn object.
/// </summary>
public class Component_ObjectLabel : MonoBehaviour
{

    /// <summary>
    /// Gap in world units above the owner's top; for example, a bounds max y of 1.2 places the text
    /// at 1.25.
    /// </summary>
    public const float k_verticalSpacer = .05f;
    Localization_TextObjectToggler m_textObjectToggler = null;
 
    public DrawnObject m_owner;

    public string Text
    {
        get
        {
            if (m_textObjectToggler == null)
            {
                GuiManager.ErrorMessage("Null Text Object Toggler in Component_ObjectLabel for text");
                return string.Empty;
            }
            return m_textObjectToggler.GetText();
        }
        set
        {
            if (m_textObjectToggler == null)
            {
                GuiManager.ErrorMessage("Null Text Object Toggler in Component_ObjectLabel for text: " + value);
            }
            else
            {
                m_textObjectToggler.SetText(value, string.Empty, string.Empty);
            }
        }
    }  

    void Update()
    {
    }

    public void SetPosition()
    {
        GameObject text = m_textObjectToggler.gameObject;
        Bounds ourBounds = Globals.GetTotalBounds(m_owner.Root);
        float offsetY = ourBounds.max.y + k_verticalSpacer;
        text.transform.position = new Vector3(m_owner.X, offsetY, m_owner.Z);        
        // Parenting after the world position is set keeps the text at that spot and then moves it
        // with the owner's animation target.
        text.transform.parent = m_owner.LocalPositionAnimTarget.transform;
    }

    public static Component_ObjectLabel Create(DrawnObject drawnObject, string newLabel)
    {
        Component_ObjectLabel thisScript = drawnObject.gameObject.AddComponent<Component_ObjectLabel>();
        thisScript.m_owner = drawnObject;

        GameObject text = Globals.CreateFromPrefab("FloatingTextPro_ObjectLabel1");        
        thisScript.m_textObjectToggler = text.GetComponentInChildren<Localization_TextObjectToggler>();
        thisScript.SetLabel(newLabel);
        thisScript.SetPosition();
        return thisScript;
    }
    
    public void SetLabel(string newLabel)
    {
        Text = newLabel;
    }

    public void Destroy()
    {
        // The text object sits outside this component, so it is destroyed first; removing only the
        // component would leave it behind.
        Destroy(m_textObjectToggler.gameObject);
        Destroy(this);
    }

    public SaveData_ObjectLabelComponent GetSaveDataObject()
    {
        return new SaveData_ObjectLabelComponent()
        {
            m_labelText = Text
        };
    }
}
