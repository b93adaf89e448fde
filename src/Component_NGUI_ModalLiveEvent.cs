using System.Linq;
using BrataRen.MergeDragons.Components;
using UnityEngine;

/// <summary>
/// The base of the live event's end screens: a title, the event's rewards, and a progress bar split
/// into one part a reward tier, filled to the progress made.
/// </summary>
public class Component_NGUI_ModalLiveEvent : MonoBehaviour, IModalDialog
{
	public UILabel titleLabel;
	public UISprite resourceIcon;
	public UILabel rewardsLabel;
	public UIWidget progressContainer;
	public UISprite progressFill;
	public UILabel progressLabel;

	protected global::Component_NGUI_UITransition transitioner;
	protected float progressFullWidth;
	protected float dividerDistance;

	protected virtual void Awake()
	{
		transitioner = GetComponent<global::Component_NGUI_UITransition>();
	}

	public virtual void InitFromDefinition(ModalDialogDefinition definition)
	{
	}

	/// <summary>
	/// One part of the bar a tier, all of the same width.
	/// </summary>
	protected void InitProgressDividers(int[] i_tierThresholds, bool i_cumulative)
	{
		dividerDistance = progressFullWidth / i_tierThresholds.Length;
	}

	/// <summary>
	/// The tiers' rewards by name, in order.
	/// </summary>
	protected void InitRewards(string[] i_rewardIds, bool i_animate, bool i_showCollected)
	{
		rewardsLabel.text = string.Join(", ", i_rewardIds.Select(id => MatchObjectDefinition.Definitions[id].Name));
	}

	/// <summary>
	/// Fills the bar to the tier reached and the part of it made: i_progress of i_needed points.
	/// </summary>
	protected void SetProgress(int i_tier, int i_progress, int i_needed)
	{
		progressFill.width = Mathf.FloorToInt(dividerDistance * (i_tier + (float)i_progress / i_needed));
		progressLabel.text = i_progress + "/" + i_needed;
	}
}
