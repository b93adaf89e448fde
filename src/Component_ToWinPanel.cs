using UnityEngine;

/// <summary>
/// This script, when attached to one of the game's info panels, controls the
/// animation and contents of the "to win" widget displayed at the bottom of
/// the screen during gameplay.
/// </summary>
public class Component_ToWinPanel : MonoBehaviour
{
    //====================
    //Members
    //====================
    //Set in inspector
    public Component_NGUI_DrawnObjectIcon   m_drawnIcon_winObject;
    public UILabel m_label_count;
    public UILabel m_label_objectName;
    public Component_NGUI_UITransition m_transitioner = null;

    //Members: state / init
    private bool m_initialized = false;

    //====================
    //Functions
    //====================
    public void Show()
    {
        // Every Show dismisses the win-goal help arrow, not just the first.
        BouncingArrow.Disable(HelpArrowTypeID.LevelWinGoal);

        TryInit();
        m_transitioner.Show();
    }

    public void Hide()
    {
        m_transitioner.HideWithParams(true);
    }

    private void TryInit()
    {
        //Only init once
        if (m_initialized) return;
        // The flag is set before the win-condition check, so a level with no win objective logs
        // the error only once.
        m_initialized = true;

        //No win condition panel on free play mode
        if (!Game.Instance.CurrentLevel.Data.HasWinCondition)
        {
            gameObject.SetActive(false);
            GuiManager.ErrorMessage("To Win info panel trying to show, but this level has no win objective.");
            return;
        }

        var iconObject = DrawnObject.CreateIcon_ForNGUI(Game.Instance.CurrentLevel.Data.LevelCompletion_PrefabName, m_drawnIcon_winObject, 
            false, true, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);

        // Being icons are mirrored by negating X scale. The positive-scale check stops an already
        // mirrored icon from flipping back.
        if (iconObject.IsABeing && (iconObject.transform.localScale.x > 0.0f))
        {
                iconObject.transform.localScale = new Vector3(-1.0f * iconObject.transform.localScale.x, iconObject.transform.localScale.y, iconObject.transform.localScale.z);
        }

        m_label_count.text = Game.Instance.CurrentLevel.Data.LevelCompletion_PrefabAmount.ToString();
        // Indexes definitions by the level's completion prefab name, the same name used for the
        // icon, so that name must have a definition.
        m_label_objectName.text = MatchObjectDefinition.Definitions[Game.Instance.CurrentLevel.Data.LevelCompletion_PrefabName].Name;
    }
}
