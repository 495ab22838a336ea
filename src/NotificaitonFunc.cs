/*
 * Keeps a cleaned-up push device token and saves it in PlayerPrefs when it changes, as a single
 * shared instance. The clear methods reset the badge count and then, after a short delay, run
 * their matching clear method.
 */
using UnityEngine;

public class NotificaitonFunc : MonoSingleton<NotificaitonFunc> {

    string oldToken = "";
    string curToken = "";
    public string token
    {
        get
        {
            return curToken;
        }
    }

 
    void Awake ()
    {
  
    }

  
   
    void PushDeviceToken(string token)
    {

        oldToken = PlayerPrefs.GetString("pushToken");

        if (string.IsNullOrEmpty(oldToken))
            oldToken = "";

        if (string.IsNullOrEmpty(token))
            return;

        // Drops the first and last characters and then all spaces, so "<ab cd>" becomes "abcd"; a
        // one-character token makes Substring throw.
        curToken = token.Substring(1, token.Length - 2);
        curToken = curToken.Replace(" ", "");

        // curToken is already updated here, so only the PlayerPrefs write is skipped.
        if (oldToken == curToken)
            return;

        PlayerPrefs.SetString("pushToken", curToken);
    }

   
    public void PushNotificationLocal(int second, string body, string action, int badgeNum)
    {
     
    }

    // 只可以在前台调用使用
    public void ClearLocalNotification()
    {
        ClearBadgeNum();

        // Invoke finds the method by its name string, so renaming ClearLocal stops this call
        // without a compile error.
        Invoke("ClearLocal", 0.02f);
    }

    bool ClearLocal()
    {
        return true;
    }

    // 只可以在前台调用使用
    public void ClearRemoteNotification()
    {
        ClearBadgeNum();

        Invoke("ClearRemote", 0.02f);
    }

    bool ClearRemote()
    {
        return true;
    }

    // 只可以在前台调用使用
    void ClearAllNotification()
    {
        ClearBadgeNum();

        Invoke("ClearAll", 0.02f);
    }

    public bool ClearAll()
    {

        return true;
    }

    bool ClearBadgeNum()
    {

        return true;
    }

    void OnGUI()
    {

        // Only runs when SConfig.UIDebug is true.
        if (!SConfig.UIDebug)
            return;
    }
}
