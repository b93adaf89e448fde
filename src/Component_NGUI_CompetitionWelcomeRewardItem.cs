/*
 * Fills one competition reward row with the reward's icon, name and "X<count>" text.
 * InitForEventOver also styles the header with a tier sprite, an arrow sprite and a localized tier
 * label, all chosen by level.
 */
using I2.Loc;

public class Component_NGUI_CompetitionWelcomeRewardItem : UnityEngine.MonoBehaviour
{

    public Component_NGUI_DrawnObjectIcon rewardIcon;
    public UILabel rewardDescription;
    public UILabel itemCountText;
    public UILabel HeaderLabel;
    public UISprite HeaderSprite;
    public UISprite HeaderArrow;

    /// <summary>
    /// Indexed by tier level, from 0 for Diamond to 4 for Bronze, matching the switch below.
    /// </summary>
    private string[] headerSpriteIds = new string[] { "Diamond", "Platinum", "Gold", "Silver", "Bronze"};

    public void InitForEventOver(string rewardId, int itemCount, int position, int level)
    {
        // Out-of-range levels are clamped so the array index stays valid; 7 becomes 4 (Bronze) and
        // -1 becomes 0 (Diamond).
        level = UnityEngine.Mathf.Clamp(level, 0, headerSpriteIds.Length - 1);
        HeaderSprite.spriteName = "LeaderboardTierLabel" + headerSpriteIds[level];
        // Level 2, for example, gives the sprites "LeaderboardTierLabelGold" and
        // "LeaderboardTierLabelGoldPoint".
        HeaderArrow.spriteName = "LeaderboardTierLabel" + headerSpriteIds[level] + "Point";

        string headerText = string.Empty;
        switch (level) {
            case 4:
                headerText = ScriptLocalization.Script.Competition_Dec_2017_Tier_Bronze;
                break;
            case 3:
                headerText = ScriptLocalization.Script.Competition_Dec_2017_Tier_Silver;
                break;
            case 2:
                headerText = ScriptLocalization.Script.Competition_Dec_2017_Tier_Gold;
                break;
            case 1:
                headerText = ScriptLocalization.Script.Competition_Dec_2017_Tier_Platinum;
                break;
            case 0:
                headerText = ScriptLocalization.Script.Competition_Dec_2017_Tier_Diamond;
                break;
            default:
                headerText = ScriptLocalization.Script.Competition_Dec_2017_Tier_Bronze;
                break;
        }

        HeaderLabel.text = headerText;

        DrawnObject.CreateIcon_ForNGUI(rewardId, this.rewardIcon);
        this.rewardIcon.enabled = true;
        var def = MatchObjectDefinition.Definitions[rewardId];
        this.rewardDescription.text = def.Name;
        // An itemCount of 3 shows "X3".
        this.itemCountText.text = string.Format("X{0}", itemCount);
    }

    public void Init(string rewardId, int itemCount, bool isHighlighted)
    {
        // Fills the same icon, name and count fields with no header styling.
        DrawnObject.CreateIcon_ForNGUI(rewardId, this.rewardIcon);
        this.rewardIcon.enabled = true;
        var def = MatchObjectDefinition.Definitions[rewardId];
        this.rewardDescription.text = def.Name;
        this.itemCountText.text = string.Format("X{0}", itemCount);
    }

}
