// Stand-in for the share SDK's Unity plug-in: records the share it is given, shares nothing.
namespace cn.sharesdk.unity3d
{
    public enum ContentType
    {
        News,
    }
}

public class ShareSDKApi
{
    public static readonly ShareSDKApi Instance = new ShareSDKApi();
    public string lastShare;

    public void ShowWeChatMuneWithContent(string text, string title, string des, cn.sharesdk.unity3d.ContentType type,
        string url, string imageUrl, string icon, bool isSilent)
    {
        lastShare = title + ": " + text + " (" + des + ") " + type + " " + url + " " + imageUrl + " " + icon;
    }
}
