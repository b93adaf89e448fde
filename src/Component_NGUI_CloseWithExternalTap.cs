/*
 * Closes the menu it sits on when the Android back button or ESC is pressed, or when a tap lands
 * outside the menu. It first runs Event_ToCallWhenHideIsActivated, then plays the menu's
 * UITransition hide or deactivates the object. While enabled, it counts itself in
 * Game.NumAndroidBackButtonHandlersShowing.
 */
using UnityEngine;
using System;


public class Component_NGUI_CloseWithExternalTap : MonoBehaviour
{
    /// <summary>
    /// Skips the first Update after each enable, so the input that opened the menu doesn't close it
    /// at once.
    /// </summary>
    bool _justCreated = true;

    private Component_NGUI_UITransition m_uiTransition;

    public Action Event_ToCallWhenHideIsActivated;

    void OnEnable()
    {
        Game.NumAndroidBackButtonHandlersShowing++;
        _justCreated = true;
        m_uiTransition = GetComponent<Component_NGUI_UITransition>();
    }

    void OnDisable()
    {
        // The guard keeps the shared counter from going below zero.
        if (Game.NumAndroidBackButtonHandlersShowing > 0)
            Game.NumAndroidBackButtonHandlersShowing--;
    }

    void Update()
    {
        if (_justCreated)
        {
            _justCreated = false;
            return;
        }

        if (Game.AndroidBackButtonOrESCPressed())
        {
            ConsoleCommands.TEST_SimulateAndroidBackButtonPress = false; // Use this so it doesn't cascade through all menues if it's currently being simulated
            Hide();
        }
        else if (InputManager.InputJustPressed(KeyInputID.MainAction))
        {
            GameObject touchedObject = InputManager.NGUI_TouchedObject;


            // A tap that hit no NGUI object counts as outside.
            if (touchedObject == null)
            {
                Hide();
                return;
            }

            // Taps inside this object's hierarchy are ignored; only taps elsewhere can close it.
            if (!touchedObject.transform.IsChildOf(gameObject.transform))
            {
                // If there's an NGUI modal component or a parent with an NGUI modal component, don't hide.  Just return.
                if (touchedObject.GetComponent<Component_NGUI_IsModal>() != null ||
                    touchedObject.transform.parent != null && touchedObject.transform.parent.gameObject.GetComponent<Component_NGUI_IsModal>() != null)
                {
                    return;
                }

                Hide();
                return;
            }


        }
    }

    void Hide()
    {
        if (Event_ToCallWhenHideIsActivated != null)
        {
            Event_ToCallWhenHideIsActivated();
        }
        if (m_uiTransition != null)
        {
            m_uiTransition.Hide();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }



}
