/*
 * Shared harness for the tests: a static constructor starts the local center server on a free
 * loopback port, points SConfig at it and starts Main, and the helpers advance frames until a
 * condition, the HTTP client or the gate reads catch up.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/* The game as the host runs it: the center-server stand-in on a free port, Main started, and
   the frames ticked until what a test waits for has happened. */
public static class Game
{
    public static readonly CenterServer Server;
    public static readonly string StartScreen;

    static Game()
    {
        // Removing the saved prefs means no account is remembered from an earlier run, so startup
        // opens registration.
        File.Delete(PlayerPrefs.path);
        // Port 0 lets the OS choose a free port. The listener is stopped at once so that
        // CenterServer can bind that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Server = new CenterServer(port);
        Server.Start();
        SConfig.UrlCenterServer = "http://127.0.0.1:" + port + "/";
        SConfig.UrlPayIos = SConfig.UrlCenterServer + "pay_ios.php";
        Main main = Main.Instance;
        // Startup is finished once the register screen is active, and its text is kept for the
        // first test to check.
        Until(() => IFUI.UISingleton<UIRegister>.Instance.IsActive);
        StartScreen = Screen;
    }

    /// <summary>
    /// Tries at most 500 ticks, each one frame step followed by a 5 ms sleep, and returns the final
    /// check so callers can assert on it.
    /// </summary>
    public static bool Until(Func<bool> condition, float frame = 1f / 30)
    {
        for (int i = 0; i < 500 && !condition(); i++)
        {
            Engine.Frame(frame);
            Thread.Sleep(5);
        }
        return condition();
    }

    /* Ticks the frames until the center client has no request in flight and every reply has
       been handled. */
    public static void Settle()
    {
        FieldInfo http = typeof(CCenterServer).GetField("http", BindingFlags.NonPublic | BindingFlags.Instance);
        FieldInfo last = typeof(LNHttpMsgCom).GetField("last", BindingFlags.NonPublic | BindingFlags.Instance);
        Task task = null;
        // Handling a reply can start a new request, so the loop waits on the client's last task
        // and stops only when that task is the same one after a frame.
        while (task != (Task)last.GetValue(http.GetValue(LSingleton<CCenterServer>.Instance)))
        {
            task = (Task)last.GetValue(http.GetValue(LSingleton<CCenterServer>.Instance));
            task.Wait(10000);
            Engine.Frame(0.01f);
        }
    }

    /* Waits for the gate stand-in to have read a message that matches. */
    public static bool GateRead<T>(Func<T, bool> match)
    {
        return Until(() =>
        {
            // The lock is taken because the server adds to this list from its own thread while the
            // test reads it.
            lock (Server.gateMessages)
                return Server.gateMessages.OfType<T>().Any(match);
        });
    }

    public static NameValueCollection Last(string act)
    {
        // Returns null when no request has that act.
        lock (Server.requests)
            return Server.requests.LastOrDefault(r => r["act"] == act);
    }

    public static string Screen
    {
        get { return Engine.Screen(); }
    }
}
