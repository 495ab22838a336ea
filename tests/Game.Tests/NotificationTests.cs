/*
 * Calls NotificaitonFunc on its GameObject and checks that a bracketed, spaced device token is
 * stored without brackets or spaces and that an empty token leaves the stored one unchanged.
 * Clearing notifications must run on a later frame without logging a failed call.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class NotificationTests
{
    [Fact]
    public void PushDeviceToken_KeepsTheCleanedToken()
    {
        GameObject native = GameObject.Find("NotificaitonFunc");
        native.SendMessage("PushDeviceToken", "<ab cd 12>");
        Assert.Equal("abcd12", PlayerPrefs.GetString("pushToken"));
        native.SendMessage("PushDeviceToken", "");
        Assert.Equal("abcd12", NotificaitonFunc.Instance.token);
    }

    [Fact]
    public void ClearNotifications_RunTheClearsLater()
    {
        TextWriter error = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        NotificaitonFunc.Instance.ClearLocalNotification();
        NotificaitonFunc.Instance.ClearRemoteNotification();
        // The clears run during the frame, so standard error is captured until this frame has run.
        Engine.Frame(0.05f);
        Console.SetError(error);
        Assert.DoesNotContain("couldn't be called", log.ToString());
    }
}
