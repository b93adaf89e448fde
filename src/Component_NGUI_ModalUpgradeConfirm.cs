/*
 * Asks the player to confirm a paid upgrade. Init draws the from, to and bonus item icons with
 * their labels, stores the confirm and decline callbacks, shows the cost in red when unaffordable,
 * and shows the modal through the transition on the same GameObject. OnClick and OnClose each run
 * their callback, then hide.
 */
using UnityEngine;
using System;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;

public class Component_NGUI_ModalUpgradeConfirm : MonoBehaviour
{
    public Component_NGUI_DrawnObjectIcon FromItem;
    public Component_NGUI_DrawnObjectIcon ToItem;
    public UILabel FromDescription;
    public UILabel ToDescription;
    public Component_NGUI_DrawnObjectIcon BonusItem;
    public UILabel BonusDescription;
    public UILabel UpgradeCostLabel;

    private Action _onPurchaseConfirmed;
    private Action _onPurchaseDeclined;

    /// <summary>
    /// Both callbacks must be non-null, since OnClick and OnClose invoke them without checks.
    /// </summary>
    public void Init(MatchObjectDefinition fromDefinition, MatchObjectDefinition toDefinition, MatchObjectDefinition bonusItem, int bonusQuantity, int upgradeCost, Action onPurchaseConfirmed, Action onPurchaseDeclined)
    {
        DrawnObject.CreateIcon_ForNGUI(fromDefinition.PrefabName, FromItem, true);
        DrawnObject.CreateIcon_ForNGUI(toDefinition.PrefabName, ToItem, true);

        BonusDescription.text = string.Format("{0} x{1}", bonusItem.Name, bonusQuantity);
        DrawnObject.CreateIcon_ForNGUI(bonusItem.PrefabName, BonusItem, true);

        // Gives the name over the localized level text in parentheses, such as "Name" then "(level
        // label)".
        FromDescription.text = string.Format("{0}\n({1})",
            fromDefinition.Name,
            string.Format(I2.Loc.ScriptLocalization.Script.ObjectLevelLabel_WithNumber, fromDefinition.ItemLevel));
        ToDescription.text = string.Format("{0}\n({1})",
            toDefinition.Name,
            string.Format(I2.Loc.ScriptLocalization.Script.ObjectLevelLabel_WithNumber, toDefinition.ItemLevel));

        _onPurchaseConfirmed = onPurchaseConfirmed;
        _onPurchaseDeclined = onPurchaseDeclined;
        UpgradeCostLabel.text = upgradeCost.ToString();

        // Colours only the cost label; it doesn't block the confirm button.
        UpgradeCostLabel.color = Currencies.CanAfford(CurrencyID.Premium, upgradeCost) ? Color.white : Color.red;

        GetComponent<Component_NGUI_UITransition>().Show();
    }

    public void OnClick()
    {
        _onPurchaseConfirmed.Invoke();
        GetComponent<Component_NGUI_UITransition>().Hide();
    }

    public void OnClose()
    {
        _onPurchaseDeclined.Invoke();
        GetComponent<Component_NGUI_UITransition>().Hide();
    }

    /// <summary>
    /// Walks the object and all its children depth first, setting any SpriteRenderer colour to
    /// black.
    /// </summary>
    private void TurnGameObjectBlackRecursively(GameObject go)
    {
        var spriteRenderer = go.GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            spriteRenderer.color = Color.black;
        }

        for (int i = 0; i < go.transform.childCount; i++)
        {
            TurnGameObjectBlackRecursively(go.transform.GetChild(i).gameObject);
        }
    }
}
