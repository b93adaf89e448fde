/*
 * Fills one reward row from an object definition. An enabled row gets a green check and a name in
 * its rarity colour, while a disabled row gets a red X and grey text. The tier turns on elite or
 * exalted stars, and on disabled rows it also shows the matching tier-only label. All of these
 * objects are only switched on here and never switched off.
 */
using UnityEngine;
using I2.Loc;

public class Component_NGUI_RewardScrollItem : MonoBehaviour {

	public UnityEngine.GameObject 														m_redX;
	public UnityEngine.GameObject 														m_greenCheck;
	public UILabel 																		m_eliteOnly;
	public UILabel 																		m_exaltedOnly;
	public UIButton																		m_button;

	public Component_NGUI_DrawnObjectIcon												m_drawnRewardItemIcon;

	public UILabel 																		m_itemName;
	public UILabel 																		m_itemLevel;
	public UILabel 																		m_itemDesc;
	public UILabel 																		m_rarity;

	public UnityEngine.GameObject 														m_eliteStars;
	public UnityEngine.GameObject 														m_exaltedStars;

    public void SetInfo(MatchObjectDefinition def, RewardTierID tier, bool enabled)
    {
        m_button.isEnabled = enabled;

        if (enabled)
        {
            m_greenCheck.SetActive(true);
        }
        else
        {
            m_redX.SetActive(true);
        }

        DrawnObject.CreateIcon_ForNGUI(def.PrefabName, m_drawnRewardItemIcon, true);
        
        m_itemName.text = def.Name;
        m_itemName.color = enabled ? def.Rarity.TextColor : Color.grey;

        // A disabled row drops the name's label effect entirely, while an enabled row keeps its
        // existing effect style and only takes the rarity shadow colour.
        if (!enabled)
            m_itemName.effectStyle = UILabel.Effect.None;
        else
            m_itemName.effectColor = def.Rarity.TextShadowColor;

        // For example, a visible level of 3 gives the localized level label, a space and "3". The
        // text is empty when the definition has no visible level.
        m_itemLevel.text = def.HasVisibleLevel ? ScriptLocalization.Script.ObjectLevelLabel + " " + def.VisibleLevel : string.Empty;
        if (!enabled)
        {
            m_itemLevel.color = Color.grey;
        }

        m_itemDesc.text = def.DescriptionShort_Base;
        
        if (!enabled)
        {
            m_itemDesc.color = Color.grey;
        }

        def.Rarity.FormatRarityLabel(m_rarity, def.Rarity.Name);

        if (tier == RewardTierID.Elite)
        {
            m_eliteStars.SetActive(true);
        }
        else if (tier == RewardTierID.Exalted)
        {
            m_exaltedStars.SetActive(true);
        }

        // The tier-only label appears only when the row is disabled; for example, an Exalted tier
        // with enabled false shows both the exalted stars and the exalted-only label.
        if (tier == RewardTierID.Elite && !enabled)
        {
            m_eliteOnly.gameObject.SetActive(true);           
        }
        else if (tier == RewardTierID.Exalted && !enabled)
        {
            m_exaltedOnly.gameObject.SetActive(true);
        }
    }
}
