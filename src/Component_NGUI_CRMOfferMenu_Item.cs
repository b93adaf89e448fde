/*
 * Fills one offer-menu row with an item's icon and a "name xcount" description, for example "Name
 * x3". When the id has no definition, the raw id is used as the name.
 */
using UnityEngine;

public class Component_NGUI_CRMOfferMenu_Item : MonoBehaviour
{
    public Component_NGUI_DrawnObjectIcon itemIcon;
    public UILabel m_itemName;
    public UILabel m_itemLevel;
    public UILabel m_itemDesc;

    public UILabel m_cost;

    private DrawnObject m_itemDrawnObject;

    public void SetInfo(string itemId, int count)
    {
        string name = MatchObjectDefinition.Definitions.ContainsKey(itemId) ? MatchObjectDefinition.Definitions[itemId].Name : itemId;
        m_itemDesc.text = name + " x" + count;
        m_itemDrawnObject = DrawnObject.CreateIcon_ForNGUI(itemId, this.itemIcon, true);
        this.itemIcon.enabled = true;
    }
}
