// Stand-in for NGUI's widgets: plain holders of what the game sets and reads. Nothing is drawn.
// A click is OnClick(), as NGUI's input sends it; the view data (Resources) wires a clickable or an
// input to its screen's handler the way a prefab's event delegates do.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public float alpha = 1f;
    public int width = 100;
    public int height = 100;
    public int depth;

    /// <summary>Places the widget's rect: its centre and size, in the parent's units.</summary>
    public void SetRect(float x, float y, float w, float h)
    {
        width = Mathf.RoundToInt(w);
        height = Mathf.RoundToInt(h);
        transform.localPosition = new Vector3(x + w * 0.5f, y + h * 0.5f, transform.localPosition.z);
    }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }
    public string text = string.Empty;
    public Effect effectStyle;
    public Color effectColor = Color.black;
    public void ResizeCollider() { }
}

public class UIRect : MonoBehaviour
{
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
        public void Set(float relative, float absolute) { this.relative = relative; this.absolute = (int)absolute; }
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint();
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public void ResetAnchors() { }
    public void UpdateAnchors() { }
}

public class UISprite : UIWidget
{
    public string spriteName;
    public float fillAmount = 1f;
    public UIAtlas atlas;
}

/// <summary>A sprite sheet; its sprites are not drawn here.</summary>
public class UIAtlas : MonoBehaviour { }

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIPanel : UIRect
{
    public float alpha = 1f;
    public int depth;
}

public class UISlider : UIWidget
{
    public float value;
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 1280;
}

/// <summary>A method to call on a target, as NGUI's event delegates hold.</summary>
public class EventDelegate
{
    public MonoBehaviour target;
    public string methodName;
    readonly Action callback;

    public EventDelegate(Action call) { callback = call; }
    public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

    internal void Execute(object arg)
    {
        if (callback != null) callback();
        else if (target != null) target.SendMessage(methodName, arg);
    }

    public static EventDelegate Add(List<EventDelegate> list, Action call)
    {
        var d = new EventDelegate(call);
        list.Add(d);
        return d;
    }

    public static void Execute(List<EventDelegate> list, object arg = null)
    {
        if (list == null) return;
        foreach (var d in list.ToArray()) d.Execute(arg);
    }
}

public class UIButtonColor : UIWidget
{
    public enum State { Normal, Hover, Pressed, Disabled }
    public State state { get; private set; } = State.Normal;
    public void SetState(State s, bool immediate) { state = s; }
}

[RequireComponent(typeof(BoxCollider))]
public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public MonoBehaviour clickTarget;
    public string clickMethod;
    public string normalSprite;

    public bool isEnabled
    {
        get { var c = GetComponent<Collider>(); return enabled && (c == null || c.enabled); }
        set { var c = GetComponent<Collider>(); if (c != null) c.enabled = value; SetState(value ? State.Normal : State.Disabled, true); }
    }

    /// <summary>A tap on the button: nothing happens while it is disabled.</summary>
    public void OnClick()
    {
        if (!isEnabled || !gameObject.activeInHierarchy) return;
        EngineLoop.Begin();
        EventDelegate.Execute(onClick);
        if (clickTarget != null) clickTarget.SendMessage(clickMethod);
    }
}

public class UIToggle : UIWidget
{
    static readonly List<UIToggle> active = new List<UIToggle>();

    public bool value;
    /// <summary>Of the active toggles that share a group other than 0, turning one on turns the others off.</summary>
    public int group;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public MonoBehaviour clickTarget;
    public string clickMethod;

    void OnEnable() { active.Add(this); }
    void OnDisable() { active.Remove(this); }

    public void Set(bool state)
    {
        if (value == state) return;
        value = state;
        if (state && group != 0)
            foreach (var other in active.ToArray()) if (other != this && other.group == group) other.Set(false);
        EventDelegate.Execute(onChange);
    }

    public void OnClick()
    {
        if (!gameObject.activeInHierarchy) return;
        EngineLoop.Begin();
        Set(true);
        if (clickTarget != null) clickTarget.SendMessage(clickMethod);
    }
}

public class UIInput : UIWidget
{
    public UILabel label;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public MonoBehaviour changeTarget;
    public string changeMethod;
    string _value = string.Empty;

    /// <summary>Setting the text, as typing does, shows it in the input's label (its own, or the label under it) and tells the onChange handlers.</summary>
    public string value
    {
        get { return _value; }
        set
        {
            if (_value == (value ?? string.Empty)) return;
            _value = value ?? string.Empty;
            if (label == null) label = GetComponentInChildren<UILabel>(true);
            if (label != null) label.text = _value;
            EventDelegate.Execute(onChange, _value);
            if (changeTarget != null) changeTarget.SendMessage(changeMethod, _value);
        }
    }

    public string defaultText = string.Empty;
    public int characterLimit;

    public void UpdateLabel() { if (label != null) label.text = _value; }
}

/// <summary>A drop-down list: choosing an entry (setting value) tells the onChange handlers, with the list as current.</summary>
public class UIPopupList : UIWidget
{
    public static UIPopupList current;
    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    string _value;

    public string value
    {
        get { return _value; }
        set
        {
            if (_value == value) return;
            _value = value;
            var previous = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = previous;
        }
    }

    public void Clear() { items.Clear(); }
}

public class UIGrid : UIWidget
{
    public void Reposition() { }
}

public class UIScrollView : UIWidget
{
    public void SetDragAmount(float x, float y, bool updateScrollbars) { }
    public void ResetPosition() { }
}

/// <summary>
/// NGUI's input camera; its main camera is the scene's first camera, made on demand. Tap is a touch
/// on the screen, as a user gives it: the object under it (a widget or a camp object; null: none)
/// takes the click, and during the next frame the touch is down over it.
/// </summary>
public class UICamera : MonoBehaviour
{
    public static GameObject hoveredObject { get; private set; }
    internal static int touchFrame = -1;

    public static void Tap(GameObject touched)
    {
        EngineLoop.Begin();
        hoveredObject = touched;
        touchFrame = Time.frameCount;
        if (touched != null) touched.SendMessage("OnClick");
    }

    public static Camera mainCamera
    {
        get { return UnityEngine.Object.FindObjectOfType<Camera>() ?? new GameObject("UICamera").AddComponent<Camera>(); }
    }
}

public static class NGUITools
{
    /// <summary>The screen's size in pixels.</summary>
    public static Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }

    /// <summary>A new instance of the prefab, placed under the parent.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        return UnityEngine.Object.Instantiate(prefab, parent.transform);
    }

    /// <summary>The screen's corners in world space, centred on the origin: bottom left, top left, top right, bottom right.</summary>
    public static Vector3[] GetWorldCorners(this Camera cam)
    {
        float w = Screen.width / 2f, h = Screen.height / 2f;
        return new[] { new Vector3(-w, -h, 0f), new Vector3(-w, h, 0f), new Vector3(w, h, 0f), new Vector3(w, -h, 0f) };
    }
}
