/*
 * Drives the look of the daily chest each frame from GGDailyChestsManager. The chest and large
 * flames show while it is unlocked, and the small flames show while it is locked. A progress meter
 * and its label show either the time left or a prompt to collect. Start attaches the meter, so the
 * meter update does nothing until Start has run. A click passes the chest's drawn object to the
 * manager to collect.
 */
using UnityEngine;

public class GGDailyChestView : MonoBehaviour
{
    [SerializeField]
    private GameObject Chest;

    [SerializeField]
    private GameObject LeftFlameLarge;

    [SerializeField]
    private GameObject RightFlameLarge;

    [SerializeField]
    private GameObject LeftFlameSmall;

    [SerializeField]
    private GameObject RightFlameSmall;
    private Component_ProgressMeterRider progressMeterRider;
    private Component_ProgressMeter meter;

    private void Start()
    {
        var drawnObject = GetComponentInChildren<DrawnObject>();
        // Attaches the in-world meter to the chest, offset by -1.9 from it.
        meter = drawnObject.AttachProgressBar("NGUI_InWorld_ProgressMeter_AlarmBonus", false, -1.9f, Chest);
        progressMeterRider = meter.ProgressBar.GetComponent<Component_ProgressMeterRider>();
    }

    /// <summary>
    /// A tap on the chest collects it once it is unlocked.
    /// </summary>
    private void OnClick()
    {
        BrataRen.MergeDragons.GGDailyChestsManager.CollectDailyChest(GetComponentInChildren<DrawnObject>());
    }

    private void Update()
    {
        Chest.SetActive(BrataRen.MergeDragons.GGDailyChestsManager.IsDailyChestUnlocked());
        LeftFlameLarge.SetActive(BrataRen.MergeDragons.GGDailyChestsManager.IsDailyChestUnlocked());
        RightFlameLarge.SetActive(BrataRen.MergeDragons.GGDailyChestsManager.IsDailyChestUnlocked());
        LeftFlameSmall.SetActive(!BrataRen.MergeDragons.GGDailyChestsManager.IsDailyChestUnlocked());
        RightFlameSmall.SetActive(!BrataRen.MergeDragons.GGDailyChestsManager.IsDailyChestUnlocked());
        UpdateProgressMeter();
    }

    private void UpdateProgressMeter()
    {
        if (meter == null) return;
        // Total seconds of the remaining TimeSpan; this becomes negative once the unlock time has
        // passed.
        var totalSecondsLeft = (float)BrataRen.MergeDragons.GGDailyChestsManager.GetTimeUntilDailyChestUnlocked().TotalSeconds;
        var fractionOfTimeLeft = BrataRen.MergeDragons.GGDailyChestsManager.GetFractionOfTimeLeft();
        // A negative fraction is clamped to 0 so the slider never goes below empty.
        fractionOfTimeLeft = Mathf.Max(0f, fractionOfTimeLeft);

        // The slider is written, and made active, only when its value has changed.
        if (!Mathf.Approximately(meter.ProgressBarSlider.value, fractionOfTimeLeft))
        {
            meter.ProgressBarSlider.gameObject.SetActive(true);
            meter.ProgressBarSlider.value = fractionOfTimeLeft;
        }
        if (progressMeterRider != null)
        {
            // Past the unlock time the label asks to collect and numbers the next chest; with 4
            // chests collected it shows "(#5)".
            if (totalSecondsLeft < 0)
            {
                var cnt = BrataRen.MergeDragons.GGDailyChestsManager.GetTotalChestsCollected() + 1;
                progressMeterRider.OptionalLabel_1.text = I2.Loc.ScriptLocalization.Script.Chest_Room_Collect + " (#" + cnt + ")";
            }
            else
            {
                // Before unlock, the localized label shows a countdown of the remaining seconds.
                progressMeterRider.OptionalLabel_1.text = string.Format(I2.Loc.ScriptLocalization.Script.Event_Camp_Side_Button_Before, Timer.GetDisplayString(totalSecondsLeft));
            }
        }
    }
}
