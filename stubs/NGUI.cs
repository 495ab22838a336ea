// Stand-in for the NGUI widget library: widgets as plain components whose state the host's
// screen print shows, and a position tween on the frame clock. It draws nothing.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot
    {
        TopLeft,
        Left,
        Center,
    }

    public Pivot pivot = Pivot.Center;
}

public class UILabel : UIWidget
{
    public string text = "";

    public override string State
    {
        get { return "label \"" + text + "\""; }
    }
}

public class UIInput : UIWidget
{
    public string value = "";

    public override string State
    {
        get { return "input \"" + value + "\""; }
    }
}

public class UISprite : UIWidget
{
    public enum Type
    {
        Simple,
        Filled,
    }

    public enum FillDirection
    {
        Horizontal,
    }

    public string spriteName;
    public Type type = Type.Simple;
    public FillDirection fillDirection = FillDirection.Horizontal;
    public float fillAmount = 1f;

    public override string State
    {
        get { return "sprite " + spriteName + (type == Type.Filled ? " filled " + fillAmount.ToString("0.##") : ""); }
    }
}

public class UIAnchor : MonoBehaviour
{
    public enum Side
    {
        TopLeft,
        Right,
        BottomRight,
    }

    public Side side;
}

/* Moves the object's localPosition from one point to another over the duration, on the frame
   clock, then calls back once. */
public class UITweener : MonoBehaviour
{
    public enum Method
    {
        EaseOut,
        BounceIn,
    }

    public enum Style
    {
        Once,
        Loop,
    }

    private Vector3 from;
    private Vector3 to;
    private float start;
    private float duration;
    private Action<UITweener, object> onFinished;
    private object arg;

    /// <summary>
    /// Unlike NGUI tweens, which ease by method and repeat by style, this one always moves linearly
    /// and once. The method, style, worldSpace, ignoreTimeScale and group arguments are ignored.
    /// </summary>
    public static UITweener BeginTweenPosition(GameObject go, Vector3 from, Vector3 to, bool worldSpace,
        Action<UITweener, object> onFinished, object arg, float duration, Method method, Style style, float delay,
        bool ignoreTimeScale, int group)
    {
        UITweener tween = go.AddComponent<UITweener>();
        tween.from = from;
        tween.to = to;
        tween.start = Time.time + delay;
        tween.duration = duration;
        tween.onFinished = onFinished;
        tween.arg = arg;
        go.transform.localPosition = from;
        return tween;
    }

    void Update()
    {
        float f = Math.Min(1f, Math.Max(0f, (Time.time - start) / duration));
        transform.localPosition = from + (to - from) * f;
        if (f < 1f)
            return;
        Destroy(this);
        if (onFinished != null)
            onFinished(this, arg);
    }
}
