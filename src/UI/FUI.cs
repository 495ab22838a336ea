/*
 * Wraps NGUI and Unity so that each widget is built on its own child GameObject. FUITool makes
 * empty children, anchors and tweens; FUILabel, FUISprite and FUIButton each put NGUI components
 * on such a child, and FUI adds positioned shortcuts. Input goes from NGUI messages into one
 * FUIListener per GameObject. It keeps a list of handlers and calls those whose event type
 * matches, passing its owner, or else its GameObject, as the first argument. Positions are local
 * to the parent, in a 1280 x 720 layout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// obj is the sender and arg the value given when the handler was added; isPress is a boxed bool
/// for OnPress and null otherwise.
/// </summary>
public delegate void FUIEventHandler(object obj, object arg, object isPress);

public enum FEventType
{
    OnPress,
    OnClick,
    OnUpdate,
}

/* Hands NGUI's OnPress and OnClick messages, and a tick once a second, to the handlers added:
   OnPress passes the bool, OnClick and OnUpdate pass null. */
public class FUIListener : MonoBehaviour
{
    /// <summary>
    /// FUIButton.AddEvent sets this to the button; when it is null, the GameObject itself is
    /// passed. One owner serves every handler on the listener.
    /// </summary>
    public object owner;
    private List<(FEventType type, FUIEventHandler handler, object arg)> events = new List<(FEventType, FUIEventHandler, object)>();
    /// <summary>
    /// Starts at Awake's time, so the first tick comes one second after the listener wakes.
    /// </summary>
    private float lastTick;

    void Awake()
    {
        lastTick = Time.time;
    }

    public void Add(FEventType type, FUIEventHandler handler, object arg)
    {
        events.Add((type, handler, arg));
    }

    void OnPress(bool isPressed)
    {
        Fire(FEventType.OnPress, isPressed);
    }

    void OnClick()
    {
        Fire(FEventType.OnClick, null);
    }

    void Update()
    {
        if (Time.time - lastTick < 1f)
            return;
        // Adding exactly 1, rather than resetting to the current time, keeps ticks on whole
        // seconds after Awake, and after a long frame it catches up one tick per frame. Say
        // lastTick is 0: at time 2.5 it fires and becomes 1, at 2.52 it fires again and becomes 2,
        // and at 2.54 it waits.
        lastTick += 1f;
        Fire(FEventType.OnUpdate, null);
    }

    private void Fire(FEventType type, object isPress)
    {
        // Looping over a copy lets a handler add events while firing without changing the list
        // under the loop; an event added now first fires on the next message.
        foreach (var e in events.ToArray())
        {
            if (e.type == type)
                e.handler(owner ?? gameObject, e.arg, isPress);
        }
    }
}

public struct FVector2
{
    public float x, y;

    public FVector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }
}

/* A widget's size and place: width and height (0: its own size), then x and y. */
public struct FVector4
{
    public float width, height, x, y;

    public FVector4(float width, float height, float x, float y)
    {
        this.width = width;
        this.height = height;
        this.x = x;
        this.y = y;
    }
}

public class FUILabel
{
    public GameObject GameObj;
    private UILabel label;

    public FUILabel(GameObject parent, string text, int fontId)
    {
        GameObj = FUITool.AddEmptyObject(parent, "label");
        label = GameObj.AddComponent<UILabel>();
        label.text = text;
    }

    /// <summary>
    /// Runs the basic constructor first, so the label exists before pivot and position are set.
    /// </summary>
    public FUILabel(GameObject parent, string text, int fontId, UIWidget.Pivot pivot, FVector2 pos) : this(parent, text, fontId)
    {
        label.pivot = pivot;
        LocalPosition = new Vector3(pos.x, pos.y);
    }

    public string text
    {
        get { return label.text; }
        set { label.text = value; }
    }

    public Vector3 LocalPosition
    {
        set { GameObj.transform.localPosition = value; }
    }
}

/* A sprite is its id: the art is not shipped. */
public class FUISprite
{
    public GameObject GameObj;
    private UISprite sprite;

    /// <summary>
    /// The sprite name is the id as text, so id 3072 looks up a sprite named "3072".
    /// </summary>
    public static FUISprite Create(GameObject parent, int id, UIWidget.Pivot pivot)
    {
        var s = new FUISprite { GameObj = FUITool.AddEmptyObject(parent, "sprite") };
        s.sprite = s.GameObj.AddComponent<UISprite>();
        s.sprite.spriteName = id.ToString();
        s.sprite.pivot = pivot;
        return s;
    }

    public Transform transform
    {
        get { return GameObj.transform; }
    }

    public bool Active
    {
        set { GameObj.SetActive(value); }
    }

    public Vector3 LocalPosition
    {
        set { GameObj.transform.localPosition = value; }
    }

    public Vector3 LocalScal
    {
        set { GameObj.transform.localScale = value; }
    }

    public UISprite.Type Type
    {
        set { sprite.type = value; }
    }

    public UISprite.FillDirection FillDirection
    {
        set { sprite.fillDirection = value; }
    }

    public float FillAmount
    {
        set { sprite.fillAmount = value; }
    }
}

/* A button named after its text: a back sprite, an optional top sprite, a label and a collider. */
public class FUIButton
{
    public GameObject GameObj;
    public FUISprite BackSprite;
    public FUISprite TopSprite;
    public FUILabel Label;
    public BoxCollider BoxCollider;

    public FUIButton(GameObject parent, int backId, string text, int fontId)
    {
        // The child takes the button text as its name. The back sprite is made before the label,
        // and the collider goes on the button's own GameObject, where the listener also sits.
        GameObj = FUITool.AddEmptyObject(parent, text);
        BackSprite = FUISprite.Create(GameObj, backId, UIWidget.Pivot.Center);
        Label = new FUILabel(GameObj, text, fontId);
        BoxCollider = GameObj.AddComponent<BoxCollider>();
    }

    public FUIButton(GameObject parent, int backId, int topId, string text, int fontId) : this(parent, backId, text, fontId)
    {
        // TopSprite stays null unless this constructor is used; it is added after the label, so it
        // comes later in the child list.
        TopSprite = FUISprite.Create(GameObj, topId, UIWidget.Pivot.Center);
    }

    public Transform transform
    {
        get { return GameObj.transform; }
    }

    public Vector3 LocalPosition
    {
        set { GameObj.transform.localPosition = value; }
    }

    public void AddEvent(FEventType type, FUIEventHandler handler, object arg = null)
    {
        // Reuses the GameObject's listener if there is one; setting owner here makes every handler
        // on it receive this button as obj.
        FUITool.AddEvent(GameObj, type, handler, arg).owner = this;
    }
}

public class FUIScrollGroup
{
    public enum STYLE
    {
        HORIZONTAL,
    }

    public GameObject GameObj;

    public FUIScrollGroup(GameObject parent, Vector2 pos, Vector4 clip, Vector2 spacing, STYLE style, bool isDrag)
    {
        GameObj = FUITool.AddEmptyObject(parent, "scroll group");
        GameObj.transform.localPosition = new Vector3(pos.x, pos.y);
    }

    public void AddObject(GameObject go)
    {
        // Reparents the object under the group and leaves its local position as it was.
        go.transform.parent = GameObj.transform;
    }
}

public static class FUI
{
    public static FUILabel Label(GameObject parent, string text, int fontId, UIWidget.Pivot pivot, FVector2 pos)
    {
        return new FUILabel(parent, text, fontId, pivot, pos);
    }

    public static FUISprite SpriteWithId(GameObject parent, int id, UIWidget.Pivot pivot, FVector4 rect)
    {
        FUISprite sprite = FUISprite.Create(parent, id, pivot);
        sprite.LocalPosition = new Vector3(rect.x, rect.y);
        // Scales only when both width and height are positive. A rect of (0, 0, 50, 20) just moves
        // the sprite to (50, 20) at its own size, while (2, 2, 0, 0) doubles it at the origin.
        if (rect.width > 0 && rect.height > 0)
            sprite.LocalScal = new Vector3(rect.width, rect.height, 1);
        return sprite;
    }

    public static FUISprite OneSpriteButtonWidthId(GameObject parent, int id, FVector4 rect)
    {
        FUISprite sprite = SpriteWithId(parent, id, UIWidget.Pivot.Center, rect);
        // The collider on the sprite's own object lets it take touches like a button; handlers
        // still have to be added with FUITool.AddEvent.
        sprite.GameObj.AddComponent<BoxCollider>();
        return sprite;
    }
}

public static class FUITool
{
    public enum EUIAnimation
    {
        MagnifyBlinkZero,
        MagnifyBlinkAlphaZero,
        ScaleAndTrembling,
        reImage,
    }

    private const float ScreenWidth = 1280f;
    private const float ScreenHeight = 720f;
    private static Camera uiCamera;

    public static Camera UICamera
    {
        get
        {
            // Made on first read; Unity's == also counts a destroyed camera as null, so a new one
            // is made then.
            if (uiCamera == null)
                uiCamera = new GameObject("UI Camera").AddComponent<Camera>();
            return uiCamera;
        }
    }

    public static GameObject AddEmptyObject(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    public static FUIListener AddEvent(GameObject go, FEventType type, FUIEventHandler handler, object arg)
    {
        // Keeps at most one FUIListener per GameObject, so later calls add to the same list.
        FUIListener listener = go.GetComponent<FUIListener>() ?? go.AddComponent<FUIListener>();
        listener.Add(type, handler, arg);
        return listener;
    }

    /* The UI is laid out for 1280 x 720; the scale fits it to the screen. */
    public static float GetScreenScal()
    {
        return 1f;
    }

    public static Vector3 GetAnchorPos(UIAnchor.Side side, float scal)
    {
        string name = side.ToString();
        // Goes by the side's name: TopLeft gives (-640, 360), Bottom gives (0, -360) and Center
        // gives (0, 0), each then multiplied by scal.
        float x = name.Contains("Left") ? -ScreenWidth / 2 : name.Contains("Right") ? ScreenWidth / 2 : 0;
        float y = name.Contains("Top") ? ScreenHeight / 2 : name.Contains("Bottom") ? -ScreenHeight / 2 : 0;
        return new Vector3(x * scal, y * scal);
    }

    public static GameObject MakeAnchor(UIAnchor.Side side, GameObject parent, float scal)
    {
        GameObject go = AddEmptyObject(parent, side.ToString());
        go.AddComponent<UIAnchor>().side = side;
        // The child is named after its side and placed at GetAnchorPos with the same scale.
        go.transform.localPosition = GetAnchorPos(side, scal);
        return go;
    }

    /* Plays for 0.3 s, then calls back; ScaleAndTrembling brings a parked panel in to its place. */
    public static void UIAnimation(Transform t, uint anim, Action<UITweener, object> callback = null, object arg = null)
    {
        // Only ScaleAndTrembling moves the object, from where it is to the parent's origin; a
        // panel parked at (0, -720) slides up to (0, 0). Any other value tweens to its own
        // position, so it stays still, but the callback still comes after 0.3 s.
        Vector3 to = anim == (uint)EUIAnimation.ScaleAndTrembling ? Vector3.zero : t.localPosition;
        UITweener.BeginTweenPosition(t.gameObject, t.localPosition, to, false, callback, arg, 0.3f,
            UITweener.Method.EaseOut, UITweener.Style.Once, 0f, false, 0);
    }
}
