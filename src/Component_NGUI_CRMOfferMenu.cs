/*
 * Drives the shared CRM offer menu through static state. TriggerMenu looks up the menu object, its
 * transition and its first UIGrid, rebuilds one scroll item per offer from the offer service, and
 * shows the menu. HideMenu destroys the items and hides the menu. The item list, menu and grid are
 * static, so every call works on the same menu, and SceneChangeCleanup empties the list. While the
 * menu's GameObject is enabled, a coroutine compares the listed items with the service's offers
 * each second and rebuilds the whole list when one has gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Component_NGUI_CRMOfferMenu : MonoBehaviour
{
    /// <summary>
    /// Holds the live scroll items, one per offer in service order; the list is rebuilt as a whole
    /// rather than patched.
    /// </summary>
    public static List<Component_NGUI_CRMShopMenuScrollItem> NGUI_MenuItems = new List<Component_NGUI_CRMShopMenuScrollItem>();
    public static GameObject s_menu = null;
    public static Component_NGUI_UITransition s_menuTransitionScript = null;
    public static UIGrid s_grid = null;
    public static UISprite s_spriteBackground = null;

    public UISprite Sprite_Background;
    public UISprite Sprite_Backdrop;

    /// <summary>
    /// Records whether the shop was open, or was named as the opener, when the menu was triggered,
    /// so HideMenu can reopen the shop afterwards.
    /// </summary>
    static private bool isRevealedViaShop = false;

    Coroutine checkCoroutine;

    void Awake()
    {
        // Hands the close handler to the sibling close-on-tap component, so the back button or an
        // outside tap runs HideMenu and its item cleanup and shop restore.
        GetComponent<Component_NGUI_CloseWithExternalTap>().Event_ToCallWhenHideIsActivated = HideMenuViaCloseButton;
    }

    void OnDestroy()
    {
        GetComponent<Component_NGUI_CloseWithExternalTap>().Event_ToCallWhenHideIsActivated = null;
    }

    void OnEnable()
    {
        // Stored so OnDisable can stop this exact coroutine; a new one starts each time the menu
        // is enabled.
        checkCoroutine = StartCoroutine(CheckActiveOffers());
    }

    void OnDisable()
    {
        if (checkCoroutine == null)
            return;

        StopCoroutine(checkCoroutine);
        checkCoroutine = null;
    }

    IEnumerator CheckActiveOffers()
    {
        while (true) {
            yield return new WaitForSeconds(1);
            // Scans from the end; the first item whose offer the service no longer lists triggers
            // a full rebuild, and the break stops the scan because the list was just replaced.
            for (int i = NGUI_MenuItems.Count - 1; i >= 0; i--)
            {
                if (NGUI_MenuItems[i] != null)
                {
                    if (!BrataRen.MergeDragons.GGServices.GetCRMOfferService().GetOffers().Contains(NGUI_MenuItems[i].m_offer))
                    {
                        DestroyAllMenuItems();
                        AddAllMenuItems();
                        break;
                    }
                }
            }
        }
    }


    public static void SceneChangeCleanup()
    {
        if (NGUI_MenuItems.Count > 0)
        {
            NGUI_MenuItems.Clear();
            NGUI_MenuItems = new List<Component_NGUI_CRMShopMenuScrollItem>();           
        }
    }

    public static void TriggerMenu(bool isRevealedFromShop = false)
    {
        // Recomputed on every call; the in-level shop is only consulted outside the world map.
        isRevealedViaShop = ((!Game.InWorld) && Singleton<InLevel_UIEventHandler>.Instance.UberShop.gameObject.activeInHierarchy) || isRevealedFromShop;

        // The menu, transition and grid are resolved only while s_menu is still null; later calls
        // reuse the cached references.
        if (s_menu == null)
        {
            s_menu = (Game.InWorld) ? Singleton<WorldMap_UIEventHandler>.Instance.CRMOffer_Menu : Singleton<InLevel_UIEventHandler>.Instance.CRMOffer_Menu;

            if (s_menu == null)
            {
                GuiManager.ErrorMessage("Had a problem instantiating the Dragon Gem menu.");
                return;
            }

            s_menuTransitionScript = s_menu.GetComponent<Component_NGUI_UITransition>();
            UIGrid[] grids = s_menu.GetComponentsInChildren<UIGrid>(true);
            if (grids.Length > 0)
            {
                s_grid = grids[0];
            }
            else
            {
                GuiManager.ErrorMessage("Had a problem grabbing the UI grid from the Premium menu.");
                return;
            }

            if (s_menuTransitionScript == null || s_grid == null)
            {
                GuiManager.ErrorMessage("Could not find the UI Transition component on the Premium menu.");
                return;
            }
        }
        // Items are rebuilt from the current offers on every trigger, so reopening never shows
        // stale rows.
        DestroyAllMenuItems();
        AddAllMenuItems();
        // With no offers AddAllMenuItems has closed the menu already, so it stays closed.
        if (NGUI_MenuItems.Count == 0)
        {
            return;
        }
        s_menuTransitionScript.Show();

        // NOW PLAY A SOUND
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OpenSpecialMenu, 1);

        // forcefully close the shop menu, since its backdrop will cover the menu otherwise
        if ((!Game.InWorld) && Singleton<InLevel_UIEventHandler>.Instance.UberShop.gameObject.activeInHierarchy)
        {
            Singleton<InLevel_UIEventHandler>.Instance.UberShop.CloseShopClicked();
        }
    }

    public static void HideMenu()
    {
        DestroyAllMenuItems();
        s_menuTransitionScript.Hide();
        if (isRevealedViaShop)
        {
            Singleton<InLevel_UIEventHandler>.Instance.UberShop.Show();
        }
    }

    public void HideMenuViaCloseButton() {
        Component_NGUI_CRMOfferMenu.HideMenu();
    }

    static void AddAllMenuItems()
    {
        List<BrataRen.MergeDragons.MDCRMOffer> offers = BrataRen.MergeDragons.GGServices.GetCRMOfferService().GetOffers();
        foreach(BrataRen.MergeDragons.MDCRMOffer o in offers)
        {
            GameObject item = NGUITools.AddChild(s_grid.gameObject, PrefabDB.GetPrefab("NGUI_CRM_Shop_Menu_Scroll_Item"));
            Component_NGUI_CRMShopMenuScrollItem comp = item.GetComponent<Component_NGUI_CRMShopMenuScrollItem>();
            comp.SetInfo(o);
            NGUI_MenuItems.Add(comp);
        }
        // With no offers the menu closes (and TriggerMenu does not show it).
        if (offers.Count == 0)
        {
            HideMenu();
        }
        
    }

    static void DestroyAllMenuItems()
    {

        // Entries already destroyed elsewhere compare equal to null under Unity's object rules and
        // are skipped.
        for (int i = NGUI_MenuItems.Count - 1; i >= 0; i--)
        {
            if (NGUI_MenuItems[i] != null)
            {
                Object.Destroy(NGUI_MenuItems[i].gameObject);
            }
        }
        NGUI_MenuItems.Clear();
        s_grid.enabled = true;
    }


}
