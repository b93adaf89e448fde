/*
 * Manages progression dupe cases, which are glass cases that hold a copy of an object behind a
 * countdown. CreateCase rolls the object's dupe chance and swoops a case sized to the object onto
 * the board, storing the object's prefab as the case's loot. When a case is created,
 * OnProgressionDupeCaseCreation starts or resumes a timer keyed by the case ID, shows the loot as
 * an icon inside the glass and attaches a countdown meter. On expiry the case is destroyed and
 * marked expired in the DB. A bought case is instead shattered over a short coroutine and replaced
 * by its loot.
 */
using UnityEngine;
using Logic;
using BrataRen.MergeDragons;

public class GGProgressionDupeController : Singleton<GGProgressionDupeController>
{
    public string GetDupeId(DrawnObject drawnObject)
    {
        // This ID is the key for the DB status, the timer and the purchase record, so all three
        // must use this same string.
        return drawnObject.Definition.PrefabName + drawnObject.GUID_String;
    }

    public void StartTimer(DrawnObject drawnObject)
    {
        var duid = GetDupeId(drawnObject);
        // The CREATED status is stored before the timer starts.
        GGServices.GetDB().SetInt(duid, (int)EnumProgressionDupeStatus.CREATED);
        // The duration is picked by area at start: the home duration in a home area, the event
        // duration otherwise.
        GGServices.GetTimerService().AddTimer(new TimerData(duid, System.DateTime.UtcNow,
            Game.InAHomeArea ? MergeDragonsAppConfig.PROGRESSION_HOME_DUPE_DURATION : MergeDragonsAppConfig.PROGRESSION_EVENT_DUPE_DURATION));
        AddListener(drawnObject);
    }

    public void StopTimer(string timerId)
    {
        // An empty ID is ignored instead of being passed to the timer service.
        if (!string.IsNullOrEmpty(timerId))
        {
            GGServices.GetTimerService().StopTimer(timerId);
        }
    }

    public void AddListener(DrawnObject obj)
    {
        var timerId = GetDupeId(obj);

        // Sets the bar once straight away; a missing timer sets both values to 0.
        UpdateObjectTimerBar(obj, GGServices.GetTimerService().GetTimer(timerId));

        // On each timer callback the timer is read again, the bar is updated, and the case is
        // destroyed once the timer reports EXPIRED while the object still exists.
        GGServices.GetTimerService().AddListener(timerId, (i_timerID, i_duration, i_remaining, i_timerStatus) =>
        {
            var timerData = GGServices.GetTimerService().GetTimer(timerId);
            UpdateObjectTimerBar(obj, timerData);
            if (timerData.Status == EnumTimerStatus.EXPIRED && obj != null && obj.gameObject != null)
            {
                DestroyDupeCase(obj, i_timerID, timerData);
            }
        });
    }

    private void UpdateObjectTimerBar(DrawnObject obj, TimerData timerData)
    {
        // Any missing piece in the chain from bar to slider to countdown component leaves the bar
        // untouched.
        if (obj.GetProgressBar() == null) { return; }
        if (obj.GetProgressBar().ProgressBarSlider == null) { return; }
        var progMeterTimeDown = obj.GetProgressBar().ProgressBarSlider.GetComponent<ProgressMeter_TimeDown>();
        if (progMeterTimeDown == null) { return; }

        progMeterTimeDown.m_duration = timerData != null ? (float)timerData.Duration : 0;
        progMeterTimeDown.m_secondsLeft = timerData != null ? (float)timerData.RemainingTime : 0;
    }

    private void DestroyDupeCase(DrawnObject obj, string id, TimerData timerData)
    {
        // A Unity object that is already destroyed compares equal to null, so a second expiry call
        // returns here.
        if (obj == null || obj.gameObject == null)
        {
            return;
        }
        // The analytics event is sent before the object is destroyed, because the loot lookup
        // reads the object's loot bundle.
        GGAnalyticsHelper.SendProgressionDupeEvent("expire", MatchObjectDefinition.Definitions[GetLoot(obj)], 0, timerData.RemainingTime, -1);
        Globals.CreateFromPrefabAt("ParticleRoot_EarthImpact", new Vector3(obj.transform.position.x, obj.transform.position.y, obj.GetProperZDepth() - 0.5f));
        obj.DestroyDrawnObject();
        // The status is stored as EXPIRED before the timer is stopped.
        GGServices.GetDB().SetInt(id, (int)EnumProgressionDupeStatus.EXPIRED);
        StopTimer(id);
    }

    public void OnProgressionDupeCaseCreation(DrawnObject obj)
    {
        var id = GetDupeId(obj);
        var timerData = GGServices.GetTimerService().GetTimer(id);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_DupeAppears);
        // An existing timer means a case that was seen before. If it is still running, its
        // listener is restored if missing, and its icon and meter are rebuilt.
        if (timerData != null)
        {
            if (timerData.Status == EnumTimerStatus.STARTED)
            {
                if (!GGServices.GetTimerService().HasListener(id))
                {
                    AddListener(obj);
                }
                CreateDupeIcon(obj);
                AttachProgressMeterTimer(obj, timerData);
            }
            else if (timerData.Status == EnumTimerStatus.EXPIRED)
            {
                // An expired case survives only if its ID has a purchase record.
                bool hasPurchasedDupe = ShopSaveManager.HasPurchasedProgressionDupe(id);
                if (!hasPurchasedDupe)
                {
                    DestroyDupeCase(obj, id, timerData);
                }
            }
        }
        else
        {
            // A case with no timer is new: StartTimer also adds the listener, and the timer is
            // read again afterwards so the analytics event gets its remaining time.
            StartTimer(obj);
            CreateDupeIcon(obj);
            timerData = GGServices.GetTimerService().GetTimer(id);
            AttachProgressMeterTimer(obj, timerData);
            GGAnalyticsHelper.SendProgressionDupeEvent("visible", MatchObjectDefinition.Definitions[GetLoot(obj)], 0, timerData.RemainingTime, -1);
        }
    }

    private void CreateDupeIcon(DrawnObject jar)
    {
        var itemDefName = GetLoot(jar);
        DrawnObject dupeObject = DrawnObject.Create(itemDefName, null, -0.5f);
        dupeObject.InitAsDrawOnly();
        dupeObject.SetRootPosition(jar.DrawnCenter.x, jar.DrawnCenter.y);

        var jarRenderer = jar.GetComponent<Renderer>();
        var iconRenderer = dupeObject.GetComponent<Renderer>();

        // The icon is limited to 85% of the case height. For a case 2 units tall the limit is 1.7,
        // so a 2.0-tall icon shrinks until its largest side is 1.7.
        var jarHeight = jarRenderer.bounds.size.y * 0.85f;
        var existingDupeHeight = iconRenderer.bounds.size.y;
        if (existingDupeHeight > jarHeight)
        {
            Globals.SetLocalScaleToXOnLargestSide(dupeObject.gameObject, jarHeight);
        }

        // The icon is parented to the case so it moves with it. The skull prefab sits 0.35 off
        // centre on x.
        dupeObject.Root.transform.parent = jar.transform;
        if (dupeObject.Definition.PrefabName == "Hero_DragonSkull")
        {
            dupeObject.SetLocalRootPosition(0.35f, 0, 0.01f);
        }
        else
        {
            dupeObject.SetLocalRootPosition(0, 0, 0.01f);
        }

        // Bounds are read after scaling and placement so the gap uses the icon's final size.
        var iconBounds = iconRenderer.bounds;
        var jarBounds = jarRenderer.bounds;

        // Moves the icon down by 75% of the gap between its bottom and the case bottom, so it sits low
        // inside the glass.
        var gapBelowIcon = (iconBounds.min.y) - (jarBounds.min.y);
        // For example, a 0.4 gap moves the icon down by 0.3.
        var newY = dupeObject.Y - (gapBelowIcon * 0.75f);
        dupeObject.SetRootPosition(dupeObject.X, newY, dupeObject.Z);

        // The icon's 2D colliders are switched off so it takes no physics hits of its own.
        foreach (var col in dupeObject.GetComponents<Collider2D>())
        {
            col.enabled = false;
        }
    }

    public void OnProgressionDupeCasePurchasedCreation(DrawnObject obj)
    {
        // Only the cracks' z is reset to 0; x and y are kept.
        obj.GetComponent<ProgressionDupe>().cracks.transform.localPosition = new Vector3(obj.GetComponent<ProgressionDupe>().cracks.transform.localPosition.x, obj.GetComponent<ProgressionDupe>().cracks.transform.localPosition.y, 0);
        // A bought case drops its countdown meter before the icon is added.
        obj.DetachProgressBar();
        CreateDupeIcon(obj);
        obj.ShowConfirmationPopup();
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_DupeGlassCracks_1);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_DupeGlassCracks_2);
    }

    static void AttachProgressMeterTimer(DrawnObject obj, TimerData timerData)
    {
        obj.AttachProgressBar("NGUI_InWorld_TimedownMeter_Dupe");
    }

    public string GetPrefabForWidthAndHeight(MatchObjectDefinition definition, bool purchased = false)
    {
        // For a 2x3 definition this gives "ProgressionDupe_Case_2x3", or
        // "ProgressionDupe_Case_Purchased_2x3" when purchased.
        return "ProgressionDupe_Case" + "_" + (purchased ? "Purchased_" : string.Empty) + definition.WidthInTiles + "x" + definition.HeightInTiles;
    }

    public void CreateCase(DrawnObject mainNewObject)
    {
        // The console flag forces a case and skips the chance roll.
        if (ConsoleCommands.TEST_ALWAYS_PROGRESSION_DUPE == false && ShouldDupe(mainNewObject) == false)
        {
            return;
        }

        // When the board is too full for the object's prefab, no case is created.
        if (Singleton<Board>.Instance.BoardTooFullFor(mainNewObject.Definition.PrefabName) == false)
        {
            DrawnObject.CreateAndSwoopAndSetCustomLootBundle(GetPrefabForWidthAndHeight(mainNewObject.Definition), mainNewObject.DrawnCenter, mainNewObject.Definition.PrefabName, null, false, -0.5f);
        }
    }

    private static bool ShouldDupe(DrawnObject mainNewObject)
    {
        // Both checks use the current area: the definition must have a dupe chance there, and the
        // roll must succeed.
        return mainNewObject.Definition.HasDupeChance(Game.InAnEventArea) && Globals.Chance(mainNewObject.Definition.GetDupeChance(Game.InAnEventArea));
    }

    static string GetLoot(DrawnObject obj)
    {
        // Shows an error and returns null when there is no loot bundle or no prefab loot.
        if (obj.CustomLootBundle == null || obj.CustomLootBundle.HasPrefabLoot == false)
        {
            GuiManager.ErrorMessage("Tried to obtain prefab from loot bundle but it was empty.");
            return null;
        }
        return obj.CustomLootBundle.PrefabLoot[0];
    }

    public void CustomCall_ProgressionDupeDialogOpen(DrawnObject drawnObject)
    {
        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> CustomCall_ProgressionDupeDialogOpen : " + drawnObject.Definition.PrefabName + " -- " + drawnObject.CustomLootBundle.HasLoot);
        var id = GetDupeId(drawnObject);
        bool hasPurchasedDupe = ShopSaveManager.HasPurchasedProgressionDupe(id);
        // A bought case, or one whose timer is missing or expired, opens no offer.
        if (hasPurchasedDupe == false)
        {
            var timerData = GGServices.GetTimerService().GetTimer(id);
            if (timerData != null && timerData.Status != EnumTimerStatus.EXPIRED)
            {
                Singleton<InLevel_UIEventHandler>.Instance.ShowProgressionDupeOffer(drawnObject, GetLoot(drawnObject));
                GGAnalyticsHelper.SendProgressionDupeEvent("click", MatchObjectDefinition.Definitions[GetLoot(drawnObject)], 0, timerData.RemainingTime, -1);
            }
        }
    }

    public void CustomCall_ProgressionDupePurchasedTap(DrawnObject obj)
    {
        StartCoroutine(AwardDupe(obj));
    }

    /// <summary>
    /// Plays the shatter sequence: effects start, the shatter sound plays at 0.8 s, and at 1.0 s
    /// the particles are detached and the glass and cracks are hidden. At 1.75 s the case is
    /// replaced by its loot, which flashes white. After each wait the sequence stops if the level
    /// changed or the object is gone.
    /// </summary>
    System.Collections.IEnumerator AwardDupe(DrawnObject obj)
    {
        foreach (var ps in obj.GetComponentsInChildren<ParticleSystem>())
        {
            ps.transform.localScale = Vector3.one;
            ps.Play();
        }

        obj.GetComponent<ProgressionDupe>().explosionParent.transform.localScale = Vector3.one;

        var initialLevel = Game.Instance.CurrentLevel;

        yield return new WaitForSeconds(0.8f);
        if (initialLevel != Game.Instance.CurrentLevel || obj == null)
        {
            yield break;
        }

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_DupeGlassShatters);

        yield return new WaitForSeconds(0.2f);
        if (initialLevel != Game.Instance.CurrentLevel || obj == null)
        {
            yield break;
        }

        foreach (var ps in obj.GetComponentsInChildren<ParticleSystem>())
        {
            // The particles are unparented and auto-destroyed after 3 seconds, so they keep
            // playing after the case is replaced.
            ps.transform.parent = null;
            var killScript = ps.gameObject.AddComponent<Component_AutoKillTimer>();
            killScript.Init(3f);
            ps.transform.localScale = Vector3.one;
        }
        obj.GetComponent<ProgressionDupe>().glass.enabled = false;
        obj.GetComponent<ProgressionDupe>().cracks.enabled = false;

        yield return new WaitForSeconds(0.75f);
        if (initialLevel != Game.Instance.CurrentLevel || obj == null)
        {
            yield break;
        }

        DrawnObject purchased = obj.DestroyAndReplaceWith(MatchObjectDefinition.Definitions[GetLoot(obj)]);
        Flasher.FlashWhite(purchased);
    }
}
