/*
 * Shared plumbing: lazy singletons for plain classes and for components, logging, a frame-driven
 * timer, LitJson helpers, and the HTTP path to the center server. HTTP replies are produced on
 * worker threads but only queued. They run when LNHttpMsgCom.Update is called from the main
 * thread. CHttpMsgDispatcher then routes each reply by its func field to the handler registered
 * under that name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using LitJson;
using UnityEngine;

public class LSingleton<T> where T : new()
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // The instance is created on first access and kept for the life of the process. The
            // check takes no lock, so the first access belongs on one thread.
            if (instance == null)
                instance = new T();
            return instance;
        }
    }
}

/* The component lives on a GameObject named after T, so a native SendMessage finds it. */
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>, new()
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                // An existing object with that name is reused, so the component joins it instead
                // of a second object being made.
                GameObject go = GameObject.Find(typeof(T).Name) ?? new GameObject(typeof(T).Name);
                instance = go.GetComponent<T>() ?? go.AddComponent<T>();
            }
            return instance;
        }
    }
}

public static class LUtil
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }
}

/* Calls back after the given seconds of game time. */
public class iTimer : MonoSingleton<iTimer>
{
    private List<(float time, Action<object> callback, object arg)> timers = new List<(float, Action<object>, object)>();

    public static void Delay(float seconds, Action<object> callback, object arg = null)
    {
        // Stores the absolute game time at which to fire; arg is handed back to the callback
        // unchanged.
        Instance.timers.Add((Time.time + seconds, callback, arg));
    }

    void Update()
    {
        // FindAll takes a snapshot of the due timers, so callbacks can add new timers without
        // disturbing this loop. Those new timers are first checked on the next Update.
        foreach (var timer in timers.FindAll(t => t.time <= Time.time))
        {
            // The timer is removed before its call, so a callback that throws is not retried.
            timers.Remove(timer);
            timer.callback(timer.arg);
        }
    }
}

public static class JsonDataExtensions
{
    public static int ToInt32(this JsonData data)
    {
        // Parses the value's text form, so both the JSON string "12" and the number 12 give 12.
        // Anything else throws FormatException.
        return int.Parse(data.ToString());
    }

    public static uint ToUInt32(this JsonData data)
    {
        return uint.Parse(data.ToString());
    }

    public static bool Contains(this JsonData data, string key)
    {
        // Returns false for arrays and plain values instead of throwing.
        return data.IsObject && data.ContainsKey(key);
    }
}

/* Posts forms to the center server off the main thread, one after the other; the reply or the
   failure is handed on from the main thread's Update. */
public class LNHttpMsgCom
{
    private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
    /// <summary>
    /// Static, so the replies of every instance share one queue and one Update drains them all.
    /// </summary>
    private static readonly ConcurrentQueue<Action> finished = new ConcurrentQueue<Action>();
    private Action close;
    private Action<JsonData> producer;
    private bool isJson;
    /// <summary>
    /// Each Post chains onto this task, so one instance's requests go out one after another in call
    /// order.
    /// </summary>
    private Task last = Task.CompletedTask;

    public void SetCallback(Action close, Action<JsonData> producer, bool isJson)
    {
        // Set these before posting. producer is read on the main thread when the reply is handed
        // on, while close and isJson are read while the request runs.
        this.close = close;
        this.producer = producer;
        this.isJson = isJson;
    }

    public void Post(string url, Dictionary<string, string> param)
    {
        var form = new FormUrlEncodedContent(param);
        // ContinueWith runs even after a faulted step, and Send catches its own errors, so one
        // failed request does not stop the next one.
        last = last.ContinueWith(t => Send(url, form));
    }

    private void Send(string url, HttpContent form)
    {
        try
        {
            // A non-success status throws here and takes the failure path, as does the ten-second
            // timeout.
            HttpResponseMessage response = client.PostAsync(url, form).Result.EnsureSuccessStatusCode();
            string text = response.Content.ReadAsStringAsync().Result;
            // With isJson false, the raw text is wrapped as a JSON string value.
            JsonData reply = isJson ? JsonMapper.ToObject(text) : new JsonData(text);
            finished.Enqueue(() => producer(reply));
        }
        catch (Exception e)
        {
            LUtil.LogError("http " + url + ": " + e.Message);
            finished.Enqueue(close);
        }
    }

    public static void Update()
    {
        Action callback;
        // Drains everything queued so far, including items a worker adds while this loop runs.
        while (finished.TryDequeue(out callback))
            callback();
    }
}

public class CHttpMsgDispatcher
{
    private Dictionary<string, Action<JsonData>> handlers = new Dictionary<string, Action<JsonData>>();

    public void HttpHanderRegist(string name, Action<JsonData> handler)
    {
        // A second registration under the same name replaces the first.
        handlers[name] = handler;
    }

    /* The reply's func names the handler that it answers. */
    public void Dispatch(JsonData reply)
    {
        // A reply that is not an object, or that has no func, is looked up under the empty name.
        string func = reply.Contains("func") ? reply["func"].ToString() : "";
        Action<JsonData> handler;
        if (handlers.TryGetValue(func, out handler))
            handler(reply);
        else
            LUtil.LogError("no http handler for '" + func + "'");
    }
}
