using System.Collections.Generic;
using UnityEngine;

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
    public object owner;
    private List<(FEventType type, FUIEventHandler handler, object arg)> events = new List<(FEventType, FUIEventHandler, object)>();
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
        lastTick += 1f;
        Fire(FEventType.OnUpdate, null);
    }

    private void Fire(FEventType type, object isPress)
    {
        foreach (var e in events.ToArray())
        {
            if (e.type == type)
                e.handler(owner ?? gameObject, e.arg, isPress);
        }
    }
}

public static partial class FUITool
{
    public static GameObject AddEmptyObject(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    public static FUIListener AddEvent(GameObject go, FEventType type, FUIEventHandler handler, object arg)
    {
        FUIListener listener = go.GetComponent<FUIListener>() ?? go.AddComponent<FUIListener>();
        listener.Add(type, handler, arg);
        return listener;
    }
}
