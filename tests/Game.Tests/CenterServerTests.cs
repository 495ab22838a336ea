/*
 * Drives the center-server client end to end against the local HTTP server that Game starts,
 * covering the start screens, account, channel and registration logins, server lists and status,
 * roles, switches, ad tasks, payments and notices. Each test calls CCenterServer through the
 * shared singleton C, then uses Game.Settle to tick frames until the HTTP replies are handled, and
 * checks the screen text, caches, PlayerPrefs or the recorded requests. The singletons and the
 * SConfig statics persist from test to test, so tests that change sdktype, channel, platform code
 * or quit state put them back before returning.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using IFUI;
using ProtoMsg;
using UnityEngine;
using Xunit;

public class CenterServerTests
{
    static CCenterServer C
    {
        get { return LSingleton<CCenterServer>.Instance; }
    }

    static MCacheInfo Cache
    {
        get { return LSingleton<MCacheInfo>.Instance; }
    }

    static MCenterServer Center
    {
        get { return LSingleton<MCenterServer>.Instance; }
    }

    /// <summary>
    /// Reads the UIInput value of the child named name under the window's first child, and throws
    /// if no child has that name.
    /// </summary>
    static string Input(GameObject window, string name)
    {
        return window.transform.children[0].children.First(t => t.gameObject.name == name).gameObject.GetComponent<UIInput>().value;
    }

    static void CloseLoginScreens()
    {
        UISingleton<UILogin>.Instance.DestoryUI();
        UISingleton<UIRegister>.Instance.DestoryUI();
    }

    [Fact]
    public void Start_AsksForTheServerAndSwitches_ThenOpensRegisterOrLoginWithTheSavedAccount()
    {
        Game.Settle();
        // The three startup requests may arrive in any order, so they are sorted ordinally first;
        // capitals sort before lower case, so "GetIsShareAndRate" < "GetIsShowAd" <
        // "getRecommendServer".
        Assert.Equal(new[] { "GetIsShareAndRate", "GetIsShowAd", "getRecommendServer" },
            Game.Server.requests.Take(3).Select(r => r["act"]).OrderBy(a => a, StringComparer.Ordinal));
        Assert.Contains("UIRegister", Game.StartScreen);
        Assert.DoesNotContain("UILogin", Game.StartScreen);

        C.Regist("saved", "secret1", 1);
        Game.Settle();
        // With the cached account cleared and both screens closed, the account and password that
        // Init puts into the login inputs have to come from the registration above.
        Cache.account = "";
        CloseLoginScreens();
        C.Init();
        Game.Settle();
        Assert.Equal("saved", Game.Last("getRecommendServer")["user_id"]);
        Assert.Equal("saved", Input(UISingleton<UILogin>.Instance.WindowParent, "account"));
        Assert.Equal("secret1", Input(UISingleton<UILogin>.Instance.WindowParent, "password"));
    }

    [Fact]
    public void AccountLogin_KeepsTheUserListAndToken_ElseTellsWhy()
    {
        C.Regist("bob", "secret1", 1);
        Game.Settle();
        string registToken = Center.GetCenterServerUserInfo().token;
        C.Login("bob", "secret1", 1);
        Game.Settle();
        // A login after registering must be issued a new token rather than keep the registration
        // token.
        Assert.NotEqual(registToken, Center.GetCenterServerUserInfo().token);
        Assert.Contains("\"bob\"", PlayerPrefs.GetString("USERLISTSDK"));
        // Emptying the in-memory user list means the account Init restores must come from the list
        // saved under USERLISTSDK.
        Cache.InitUserList("[]");
        C.Init();
        Assert.Equal("bob", Cache.account);

        C.Login("bob", "nope", 1);
        Game.Settle();
        Assert.Contains("wrong password", Game.Screen);

        UISingleton<UILogin>.Instance.CreateUI();
        // The button is greyed first so the test can show that a login refused for an empty
        // account turns the Login label's collider back on.
        UISingleton<UILogin>.Instance.LoginButtonGrey(true);
        Assert.False(C.Login("", "secret1", 1));
        Assert.Contains("Enter your account and password.", Game.Screen);
        Assert.DoesNotContain("collider off", Game.Screen.Split('\n').First(l => l.Contains("label \"Login\"")));
    }

    [Fact]
    public void ChannelLogins_SignInAndKeepTheUserBySdkType()
    {
        // With sdktype 204, each pair holds a channel login call and the uid it must leave in
        // Cache.uid. The LeWan token "lecode|pw|tk|ch" is split on '|', and its first part,
        // "lecode", becomes the uid.
        SConfig.sdktype = 204;
        var logins = new (Func<bool> login, string uid)[]
        {
            (() => C.LoginWanpu("wanpu", "s", "c", "p"), "wanpu"),
            (() => C.Login("session-user", "s"), "session-user"),
            (() => C.Login("access-token"), "access-token"),
            (() => C.Login("unity", "auth", "code"), "unity"),
            (() => C.Login_CYou("cyou", "name"), "cyou"),
            (() => C.Login_49you("49you", "1", "sign"), "49you"),
            (() => C.Login_dianyoo("dianyoo"), "dianyoo"),
            (() => C.Login_oppo("oppo", "key", "secret"), "oppo"),
            (() => C.Login_LeWan("lewan", "lecode|pw|tk|ch"), "lecode"),
        };
        foreach (var l in logins)
        {
            Assert.True(l.login());
            Game.Settle();
            Assert.Equal(l.uid, Cache.uid);
        }
        // A LeWan token with only two parts is refused, and the SDK is told "OnLogin False".
        Assert.False(C.Login_LeWan("lewan", "lecode|pw"));
        Assert.Equal("OnLogin False", SdkFunc.Instance.calls.Last());

        // Each of the following sdktypes takes its own branch after login: 203 sends an
        // anti-addiction query with the uid and access token, 108 stores the uid in MOtherCache,
        // 230 leaves the static openId at the "other" set by the 108 login, and 228 copies the
        // center token into MOtherCache.
        SConfig.sdktype = 203;
        Cache.accessToken = "at";
        C.Login("anti", "s");
        Game.Settle();
        Assert.Equal("AntiAddictionQuery anti at", SdkFunc.Instance.calls.Last());
        SConfig.sdktype = 108;
        C.Login("other", "s");
        Game.Settle();
        Assert.Equal("other", MOtherCache.Instance.uid);
        SConfig.sdktype = 230;
        C.Login("ignored", "s");
        Game.Settle();
        Assert.Equal("other", MOtherCache.openId);
        SConfig.sdktype = 228;
        C.Login("tencent", "s");
        Game.Settle();
        Assert.Equal(Center.GetCenterServerUserInfo().token, MOtherCache.Instance.accessToken);
        // sdktype is reset so that the tests that follow take the default login path.
        SConfig.sdktype = 0;
    }

    [Fact]
    public void Regist_ChecksLengths_ThenLogsIn()
    {
        C.Regist("", "secret1", 1);
        // An empty account is refused before any request is sent, so no Settle is needed.
        Assert.Contains("The account must be 1 to 32 characters.", Game.Screen);
        UISingleton<UIRegister>.Instance.CreateUI();
        // The password input is filled so the next assert can see it emptied when the 3-character
        // password "abc" fails the 6 to 32 rule.
        UISingleton<UIRegister>.Instance.Center.transform.children[1].gameObject.GetComponent<UIInput>().value = "abc";
        C.Regist("carl", "abc", 1);
        Assert.Contains("The password must be 6 to 32 characters.", Game.Screen);
        Assert.Equal("", Input(UISingleton<UIRegister>.Instance.WindowParent, "password"));

        C.Regist("carl", "secret1", 1);
        Game.Settle();
        Assert.Equal("carl", Game.Last("regist")["account"]);
        Assert.Contains("\"carl\"", PlayerPrefs.GetString("USERLISTSDK"));
        // Registering the same account a second time must come back from the server as "account
        // exists".
        C.Regist("carl", "secret1", 1);
        Game.Settle();
        Assert.Contains("account exists", Game.Screen);
    }

    [Fact]
    public void ServerList_ShowsThePageUnderTheLoadingMask()
    {
        C.GetServerList(0);
        // The loading mask is up while the request is in flight and is hidden once the reply has
        // been handled. The reply gives two pages, and page 1 replaces the entries of page 0.
        Assert.True(LSingleton<UIMomentLoad>.Instance.IsActive);
        Game.Settle();
        Assert.False(LSingleton<UIMomentLoad>.Instance.IsActive);
        Assert.Equal(2, UISingleton<UISelectedServer>.Instance.MaxPage);
        Assert.Contains("server 5 [", Game.Screen);
        C.GetServerList(1);
        Game.Settle();
        Assert.Contains("server 7 [", Game.Screen);
        Assert.DoesNotContain("server 5 [", Game.Screen);
    }

    [Fact]
    public void ServerStatus_StopsAtMaintenance_ElseEntersFromLogin()
    {
        C.GetServerStatus(3);
        Game.Settle();
        Assert.Contains("Closed for the update", Game.Screen);
        // Pressing "sure" on the closed-for-update notice quits the application, so isQuit is
        // cleared again for the tests that follow.
        GameObject.Find("sure").SendMessage("OnClick");
        Assert.True(Application.isQuit);
        Application.isQuit = false;

        C.GetServerStatus(4);
        Game.Settle();
        Assert.Contains("The server is down for maintenance.", Game.Screen);

        SdkFunc.Instance.IsLogined = true;
        UISingleton<UILogin>.Instance.CreateUI();
        int connections = Game.Server.gateConnections;
        // With the SDK logged in and the login screen open, a status check on server 5 enters the
        // game. It opens a gate connection, which Settle does not wait for, hence Until, records
        // the current server as the last one used, and turns off the Login button's collider.
        C.GetServerStatus(5, true);
        Game.Settle();
        Assert.True(Game.Until(() => Game.Server.gateConnections == connections + 1));
        Assert.Equal(Center.GetCurServerInfo().id.ToString(), Game.Last("updateUserLastServer")["server_id"]);
        Assert.Contains("collider off", Game.Screen.Split('\n').First(l => l.Contains("label \"Login\"")));

        SdkFunc.Instance.IsLogined = false;
        // If the SDK is not logged in, the same check asks the SDK to log in instead.
        C.GetServerStatus(1, true);
        Game.Settle();
        Assert.Equal("Login", SdkFunc.Instance.calls.Last());
    }

    [Fact]
    public void Roles_CreateSelectAndMark()
    {
        // curServer is cleared by reflection so CreateRole takes the no-server branch, and then it
        // is restored for the rest of the test.
        FieldInfo cur = typeof(MCenterServer).GetField("curServer", BindingFlags.NonPublic | BindingFlags.Instance);
        object server = cur.GetValue(Center);
        cur.SetValue(Center, null);
        C.CreateRole(1, "nobody", 1);
        Assert.Contains("Choose a server first.", Game.Screen);
        cur.SetValue(Center, server);

        C.Regist("dora", "secret1", 1);
        Game.Settle();
        int connections = Game.Server.gateConnections;
        C.CreateRole(1, "Dora", 2);
        Game.Settle();
        uint roleId = LSingleton<MRole>.Instance.eActor.actorId;
        Assert.NotEqual(0u, roleId);
        Assert.True(Game.Until(() => Game.Server.gateConnections == connections + 1));
        CloseLoginScreens();
        // With auth left unconfirmed, advancing 5 seconds and then one more frame must bring the
        // login screen back.
        LSingleton<MRole>.Instance.isAuthOK = false;
        Engine.Frame(5f);
        Engine.Frame();
        Assert.True(UISingleton<UILogin>.Instance.IsActive);

        C.CreateRole(1, "Dora", 2);
        Game.Settle();
        Assert.Contains("nick used", Game.Screen);
        // A duplicate nick is refused and leaves the actor id from the first creation unchanged.
        Assert.Equal(roleId, LSingleton<MRole>.Instance.eActor.actorId);

        // An empty role list makes server selection open role creation, and once a role is known
        // the GateReturn notice opens role selection instead.
        Center.roleList.Clear();
        C.OnSelectServer(null);
        Assert.True(UISingleton<UICreateRole>.Instance.IsActive);
        Center.roleList.Add(roleId);
        C.CreateUI(NotifyType.GateReturn);
        Assert.True(UISingleton<UISelectedRole>.Instance.IsActive);

        Center.GetCurServerInfo().hasRole = 0;
        int marks = Game.Server.requests.Count(r => r["act"] == "updateUserRoleServer");
        C.MarkRoleServerId(2);
        C.MarkRoleServerId(0);
        C.MarkRoleServerId(1);
        C.MarkRoleServerId(1);
        Game.Settle();
        // Of the four calls only one request may go out, and it carries mark "1", so 2 and 0 send
        // nothing and the second call with 1 is not sent again.
        Assert.Equal(marks + 1, Game.Server.requests.Count(r => r["act"] == "updateUserRoleServer"));
        Assert.Equal("1", Game.Last("updateUserRoleServer")["mark"]);
    }

    [Fact]
    public void Switches_AndAdPartnerTasks()
    {
        int banners = GoogleMobileAdsAPIScript.Instance.bannerRequests.Count;
        SConfig.sdkChannelId = 1;
        C.ReqIsShowAd();
        C.ReqIsShareAndRate();
        Game.Settle();
        // Channel 1 turns on one banner request and turns off both rate and share, channel 0 adds
        // no banner and turns both on, and channel 9 turns both off again.
        Assert.Equal(banners + 1, GoogleMobileAdsAPIScript.Instance.bannerRequests.Count);
        Assert.False(SConfig.isRate || SConfig.isShare);
        SConfig.sdkChannelId = 0;
        C.ReqIsShowAd();
        C.ReqIsShareAndRate();
        Game.Settle();
        Assert.Equal(banners + 1, GoogleMobileAdsAPIScript.Instance.bannerRequests.Count);
        Assert.True(SConfig.isRate && SConfig.isShare);
        SConfig.sdkChannelId = 9;
        C.ReqIsShareAndRate();
        Game.Settle();
        Assert.False(SConfig.isRate || SConfig.isShare);
        SConfig.sdkChannelId = 0;

        C.PushDeviceInfo_Ad();
        Game.Settle();
        string[] ids = { "device_id", "mac_addr", "udid", "open_udid" };
        // The expected id is the first non-empty uid in the order IDFA, MAC, UDID, OPENUDID. It
        // must match the first of the four request fields that is present, and the device counts
        // as an ad user only when such an id exists.
        string first = new[] { UidType.IDFA, UidType.MacAddress, UidType.UDID, UidType.OPENUDID }
            .Select(IosInfo.GetUid).FirstOrDefault(id => id != "");
        Assert.Equal(first, ids.Select(k => Game.Last("PushDeviceInfo_Ad")[k]).FirstOrDefault(v => v != null));
        Assert.Equal(first != null, MJinShanDianChi.Instance.isAdUser);

        // A task done while isAdUser is false is never sent, and CreateRole reported twice goes
        // out once, so the only AdTaskDone request carries tid "2".
        MJinShanDianChi.Instance.isAdUser = false;
        C.PushAdTaskDone(JinShanDianChiActivity.Register);
        MJinShanDianChi.Instance.isAdUser = true;
        C.PushAdTaskDone(JinShanDianChiActivity.CreateRole);
        C.PushAdTaskDone(JinShanDianChiActivity.CreateRole);
        Game.Settle();
        Assert.Equal(new[] { "2" }, Game.Server.requests.Where(r => r["act"] == "AdTaskDone").Select(r => r["tid"]));
    }

    [Fact]
    public void Payments_GoToTheSdkUnpaid_AndReportsAreSent()
    {
        C.Regist("payer", "secret1", 1);
        Game.Settle();
        SConfig.sdktype = 108;
        // Under sdktype 108 the receipt is posted with the order id inside the JSON data field.
        C.SendIAPAuthInfo("o1", "receipt", "6");
        Game.Settle();
        Assert.Contains("\"order_id\":\"o1\"", Game.Server.requests.Last(r => r["receipt_data"] == "receipt")["data"]);
        SConfig.sdktype = 0;

        C.GetOrderIdJinLi("o2", "1", "6", "gem", "6");
        Game.Settle();
        // The order id, followed by a dash, heads the SDK Pay call.
        Assert.StartsWith("Pay o2-", SdkFunc.Instance.calls.Last());
        MTencentInfo.Instance.openId = "open";
        C.GetTokenUrlTencent("p", 6, 1, "gem", "d", "icon", "bill");
        Game.Settle();
        Assert.Contains("open_id=open", MTencentInfo.Instance.tokenUrl);
        MOtherCache.Instance.accessToken = "vt";
        C.GetOrderInfo("b1", 6, "gem", "d");
        Game.Settle();
        // With an access token the order is passed to SDK Pay; with an empty token the payment
        // stops and shows "not logged in".
        Assert.StartsWith("Pay  Vb1 ", SdkFunc.Instance.calls.Last());
        MOtherCache.Instance.accessToken = "";
        C.GetOrderInfo("b2", 6, "gem", "d");
        Game.Settle();
        Assert.Contains("not logged in", Game.Screen);

        LSingleton<MRole>.Instance.eActor.level = 12;
        C.SendPayInfo();
        C.SendRoleInfo();
        // A new device id makes the first SendIsRegist count as a registration, and the second
        // call for the same device adds none.
        MOtherCache.deviceId = Guid.NewGuid().ToString();
        int regists = LSingleton<AndroidSdk>.Instance.reYunRegists;
        C.SendIsRegist();
        C.SendIsRegist();
        C.SendPushToken("uuid", "push");
        Game.Settle();
        Assert.Equal("12", Game.Last("payment")["level"]);
        Assert.Equal("12", Game.Last("loggedin")["level"]);
        Assert.Equal(regists + 1, LSingleton<AndroidSdk>.Instance.reYunRegists);
        Assert.Equal("push", Game.Last("")["token"]);
    }

    [Fact]
    public void ActiveCode_FillsTheLoginInput_ElseTip()
    {
        UISingleton<UILogin>.Instance.CreateUI();
        SConfig.PlatformCode = "7";
        C.ReqActiveCode();
        Game.Settle();
        // With platform code "7", the activation code put into the account input is "C", then
        // digits, then the platform code.
        Assert.Matches("^C[0-9]+7$", Input(UISingleton<UILogin>.Instance.WindowParent, "account"));
        SConfig.PlatformCode = "";
        C.ReqActiveCode();
        Game.Settle();
        Assert.Contains("No activation code is left.", Game.Screen);
        // The platform code is put back to "0" for the tests that follow.
        SConfig.PlatformCode = "0";
    }

    [Fact]
    public void ServerListReadFile_LogsInFromTheSavedReply()
    {
        C.ServerListReadFile();
        // The token "offline" can only come from the saved server-list file, because no request is
        // sent here.
        Assert.Equal("offline", Center.GetCenterServerUserInfo().token);
    }

    [Fact]
    public void Notices_WaitForTheScene_AndFollowSceneLoginAndHttpFailure()
    {
        CloseLoginScreens();
        Cache.account = "someone";
        // A new client is used so its scene-loaded state starts unset, and a CenterReturn notice
        // must then wait until LoadSceneEnd before it opens the login screen.
        var fresh = new CCenterServer();
        fresh.CreateUI(NotifyType.CenterReturn);
        Assert.False(UISingleton<UILogin>.Instance.IsActive);
        fresh.CreateUI(NotifyType.LoadSceneEnd);
        Assert.True(UISingleton<UILogin>.Instance.IsActive);

        CloseLoginScreens();
        LSingleton<MScene>.Instance.CurScene.type = ESceneType.Login;
        // In the login scene a login error only shows its message. In another scene it reopens
        // login when Cache.IsLogin is set and registration otherwise.
        C.CreateUI(NotifyType.LoginError, "first");
        Assert.Contains("first", Game.Screen);
        Assert.False(UISingleton<UILogin>.Instance.IsActive || UISingleton<UIRegister>.Instance.IsActive);
        LSingleton<MScene>.Instance.CurScene.type = ESceneType.PVE;
        Cache.IsLogin = true;
        C.CreateUI(NotifyType.LoginError, "second");
        Assert.True(UISingleton<UILogin>.Instance.IsActive);
        Cache.IsLogin = false;
        C.CreateUI(NotifyType.LoginError);
        Assert.True(UISingleton<UIRegister>.Instance.IsActive);
        LSingleton<MScene>.Instance.CurScene.type = ESceneType.Login;

        string url = SConfig.UrlCenterServer;
        // A center URL that cannot be reached makes the request fail and opens the relogin dialog,
        // and the URL is restored before relogin is pressed so that the gate connection can
        // succeed.
        SConfig.UrlCenterServer = "http://127.0.0.1:1/";
        C.ReqIsShowAd();
        Assert.True(Game.Until(() => UISingleton<UIRelogin>.Instance.IsActive));
        SConfig.UrlCenterServer = url;
        int connections = Game.Server.gateConnections;
        GameObject.Find("relogin").SendMessage("OnClick");
        Assert.True(Game.Until(() => Game.Server.gateConnections == connections + 1));

        LSingleton<MRole>.Instance.isAuthOK = true;
        C.ReLoginClear();
        Assert.False(LSingleton<MRole>.Instance.isAuthOK);
    }
}
