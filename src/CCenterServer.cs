/*
 * Drives the client side of the login and account flow against the center server over HTTP. Each
 * request method builds a string dictionary that always carries an "act" value, and most also
 * carry the channel id. It posts the dictionary through one shared LNHttpMsgCom, and replies come
 * back through CHttpMsgDispatcher to the On* handlers that HttpMsgRegister binds by name, so
 * HttpMsgRegister must run before any reply arrives. On a cold start, Init restores the saved user
 * list and asks for a recommended server; that reply leads to CreateUI, which holds the login or
 * register screen until the scene has finished loading. Login, Regist and the channel login
 * overloads cache credentials and end in OnLogin, which stores the user list and token. Later
 * calls such as CreateRole, UpdateLastLoginServer and MarkRoleServerId read that token back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using GateServer;
using LitJson;
using ProtoMsg;
using UnityEngine;

/* CenterServer 推送消息,统一使用 UI 中关掉UI的按钮回调 */
public class CCenterServer : LSingleton<CCenterServer>
{
	/// <summary>
	/// Set only by a LoadSceneEnd notice, and nothing in this class sets it back to false, so once
	/// true every later notice is shown at once.
	/// </summary>
	private bool isSceneLoadEnd = false;
	/// <summary>
	/// Holds the last notice other than LoadSceneEnd. A notice that arrives before the scene is
	/// loaded is kept here and shown when LoadSceneEnd comes in. It is not cleared after it is
	/// shown.
	/// </summary>
	private NotifyType uiType = NotifyType.None;
	/// <summary>
	/// Every CreateUI call overwrites this, including a LoadSceneEnd call, which passes null unless
	/// a message is given.
	/// </summary>
	private string message = null;
    /// <summary>
    /// Created on first use by GetHttpConn and then shared by every request this class sends.
    /// </summary>
    private LNHttpMsgCom http = null;
    /// <summary>
    /// GetServerStatus writes this field and mArguments, and OnGetServerStatus reads the flag. A
    /// second status request sent before the first reply arrives replaces both values.
    /// </summary>
    private bool mIsStatuFromLogin = false;
    private object mArguments = null;
	/* 账户信息目前存储在PlayerPrefs */
	private static string USERINFOSTR = "USERLISTSDK";

    /// <summary>
    /// Lets other code check whether the LoadSceneEnd notice has been received.
    /// </summary>
    public bool IsSceneLoadEnd
    {
        get { return isSceneLoadEnd; }
    }

    /// <summary>
    /// Works as a two-part gate: a notice is shown only after both the scene-loaded signal and a
    /// real notice type have arrived, in either order.
    /// </summary>
    public void CreateUI(NotifyType notifyType, string pMessage = null)
    {
        message = pMessage;
        switch (notifyType)
        {
            // LoadSceneEnd only opens the gate. It leaves the pending notice alone so that notice
            // can be shown now.
            case NotifyType.LoadSceneEnd:
                isSceneLoadEnd = true;
                break;
            // Every other type replaces the pending notice, so if two arrive before the scene
            // loads, only the later one is shown.
            default:
                uiType = notifyType;
                break;
        }

        // Example: CreateUI(CenterReturn) before loading only stores the type. A later
        // CreateUI(LoadSceneEnd) passes this check and shows the login or register screen.
        if (isSceneLoadEnd && uiType != NotifyType.None)
        {
            switch (uiType)
            {
                case NotifyType.CenterReturn:
                    // Offers registration only when there is no cached account and no SDK is in
                    // use. SDK builds and players with a saved account get the login screen.
                    if (string.IsNullOrEmpty(LSingleton<MCacheInfo>.Instance.account) && !SConfig.IsUsingSdk)
                        IFUI.UISingleton<UIRegister>.Instance.CreateUI();
                    else
                        IFUI.UISingleton<UILogin>.Instance.CreateUI();
                    break;
                case NotifyType.GateReturn:
                    // The gate server replied, so role handling moves to CRole.
                    LSingleton<CRole>.Instance.CreateUI();
                    break;
                case NotifyType.LoginError:
                    // The error tip appears only when the caller gave a message.
                    if (!string.IsNullOrEmpty(message))
                        LSingleton<UIErrorTips>.Instance.CreateMessageWindow(message, true, 1.5f);
                    // In the Login or World scene only the tip is shown, with no change of screen.
                    if (LSingleton<MScene>.Instance.SceneType == ESceneType.Login ||
                        LSingleton<MScene>.Instance.SceneType == ESceneType.World)
                    {
                        return;
                    }
                    // IsLogin is set to true by Login and to false by Regist, so the screen that
                    // comes back matches the action that failed.
                    if (LSingleton<MCacheInfo>.Instance.IsLogin)
                    {
                        // Avoids building the login UI a second time when it is already on screen.
                        if (!IFUI.UISingleton<UILogin>.Instance.IsActive)
                            IFUI.UISingleton<UILogin>.Instance.CreateUI();
                    }
                    else
                        IFUI.UISingleton<UIRegister>.Instance.CreateUI();
                    break;
                case NotifyType.HttpError:
                    // A transport error is handed to the relogin dialog with the DelayError
                    // reason.
                    IFUI.ErrorSingleton<UIRelogin>.Instance.Relogin(true, UIRelogin.Why.DelayError);
                    break;
            }
        }
    }

    /* 根据user信息登陆到指定最近登陆服务器 */
    public void Init()
    {
        // Stays empty when nothing is saved, and the recommended-server request is still sent with
        // an empty user_id.
        string uid = "";
        // Unity's PlayerPrefs.GetString returns an empty string for a missing key, so a first
        // launch skips the restore block.
        string userInfoStr = PlayerPrefs.GetString(USERINFOSTR);
        if (userInfoStr != "")
        {
            LSingleton<MCacheInfo>.Instance.InitUserList(userInfoStr);
            if (LSingleton<MCacheInfo>.Instance.UserListCount != 0)
            {
                // Treats the last entry as the most recent user. With three saved users, index 2
                // is picked.
                EAccountInfo info =
                    LSingleton<MCacheInfo>.Instance.GetUser(LSingleton<MCacheInfo>.Instance.UserListCount - 1);
                // SDK builds know the user by uid alone. Account builds restore the account and
                // password and also fill the input fields.
                if (SConfig.IsUsingSdk)
                {
                    LSingleton<MCacheInfo>.Instance.SetCurUser(info.uid);
                    uid = info.uid;
                }
                else
                {
                    LSingleton<MCacheInfo>.Instance.SetCurUser(info.account, info.password);
                    LSingleton<MCenterServer>.Instance.UpdateUserInput(info.account, info.password);
                    uid = info.account;
                }
            }
        }
        // Always runs, whether or not a user was restored, so the login page always gets a
        // recommended server.
        ToGetRecommendServer(uid);
    }

    /* 重新初始化,如切换账号 */
    public void ReInit()
    {
    }

    /* 退出账号 */
    public void ReLogin()
    {
        // Only reconnects to the gate server and clears no cached user data.
        LSingleton<CGateServer>.Instance.Connect();
    }

    /// <summary>
    /// Always returns true because the request is only queued. The answer is handled in
    /// OnGetIsShowAd.
    /// </summary>
    public bool ReqIsShowAd()
    {
        var param = new Dictionary<string, string>();
        param["platform"] = SConfig.sdkChannelId.ToString();
        param["act"] = "GetIsShowAd";
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
        return true;
    }

    public void OnGetIsShowAd(JsonData param)
    {
        // A non-zero retCode is only logged, and no banner is requested.
        if ((int) param["retCode"] != 0)
        {
            Debug.Log("OnGetIsShowAd--something is wrong!");
            return;
        }
        if ((bool) param["isShowAd"])
        {
            // A banner is requested only when the server says to show ads.
            GoogleMobileAdsAPIScript.Instance.RequestBanner("YOUR_ADMOB_BANNER_UNIT_ID");
        }
        else
        {
            Debug.Log("Do not need show Ad");
        }
    }

    /// <summary>
    /// Always returns true. OnGetIsShareAndRate writes the result into SConfig.
    /// </summary>
    public bool ReqIsShareAndRate()
    {
        var param = new Dictionary<string, string>();
        param["platform"] = SConfig.sdkChannelId.ToString();
        param["act"] = "GetIsShareAndRate";
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
        return true;
    }

    public void OnGetIsShareAndRate(JsonData param)
    {
        if ((int) param["retCode"] != 0)
        {
            Debug.Log("OnGetIsShowAdAndRate--something is wrong!");
            // On failure both features are turned off, so nothing is left from an earlier value.
            SConfig.isRate = false;
            SConfig.isShare = false;
            return;
        }
        SConfig.isRate = (bool) param["isRate"];
        SConfig.isShare = (bool) param["isShare"];
    }

    // 推送渠道玩法
    public void PushDeviceInfo_Ad()
    {
        LUtil.Log("PushDeviceInfo_Ad!");

        var param = new Dictionary<string, string>();

        param["platform"] = SConfig.sdkChannelId.ToString();
        param["act"] = "PushDeviceInfo_Ad";
        // All identifiers are read up front, but the chain below sends only one of them.
        string idfa = IosInfo.GetUid(UidType.IDFA);
        string mac = IosInfo.GetUid(UidType.MacAddress);
        string udid = IosInfo.GetUid(UidType.UDID);
        string openudid = IosInfo.GetUid(UidType.OPENUDID);
        string systemversion = IosInfo.GetDevicesInfo(DeviceInfoType.systemversion);
        // Priority order is IDFA, MAC, UDID, then OPENUDID, and the system version is sent only
        // when all of them are empty. Example: IDFA empty and MAC set sends only mac_addr.
        if (!string.IsNullOrEmpty(idfa))
        {
            param["device_id"] = idfa;
        }
        else if (!string.IsNullOrEmpty(mac))
        {
            param["mac_addr"] = mac;
        }
        else if (!string.IsNullOrEmpty(udid))
        {
            param["udid"] = udid;
        }
        else if (!string.IsNullOrEmpty(openudid))
        {
            param["open_udid"] = openudid;
        }
        else if (!string.IsNullOrEmpty(systemversion))
        {
            param["client_system_ver"] = systemversion;
        }

        GetHttpConn().Post(SConfig.UrlCenterServer, param);
    }

    public void OnPushDeviceInfo_Ad(JsonData param)
    {
        if ((int) param["retCode"] == 0)
        {
            // Any non-zero retCode marks the player as not an ad user, which turns PushAdTaskDone
            // into a no-op.
            MJinShanDianChi.Instance.isAdUser = true;
        }
        else
            MJinShanDianChi.Instance.isAdUser = false;
    }

    // 会员任务完成
    public void PushAdTaskDone(JinShanDianChiActivity type)
    {
        // Task reports go out only for ad users, as set by OnPushDeviceInfo_Ad.
        if (!MJinShanDianChi.Instance.isAdUser)
            return;
        // A PlayerPrefs key named after the task type makes each type report only once per device.
        if (PlayerPrefs.HasKey(type.ToString()))
            return;
        LUtil.Log("PushAdTaskDone--type:" + type);
        // The marker is written before the post, so a post that fails is not retried for this
        // type.
        PlayerPrefs.SetInt(type.ToString(), 1);
        var param = new Dictionary<string, string>();

        param["platform"] = SConfig.sdkChannelId.ToString();
        param["act"] = "AdTaskDone";
        param["cli_os_ver"] = IosInfo.GetDevicesInfo(DeviceInfoType.systemversion);
        param["idfa"] = IosInfo.GetUid(UidType.IDFA);
        param["mac"] = IosInfo.GetUid(UidType.MacAddress);
        // aid and tid are looked up per task type from MJinShanDianChi.
        param["aid"] = MJinShanDianChi.Instance.GetParams(type, "aid");
        param["tid"] = MJinShanDianChi.Instance.GetParams(type, "tid");

        GetHttpConn().Post(SConfig.UrlCenterServer, param);
    }

    public void OnAdTaskDone(JsonData param)
    {
        if ((int) param["retCode"] != 0)
        {
            // Failures are only logged, and the PlayerPrefs marker stays set.
            Debug.Log("OnAdTaskDone-Error:" + param["retMsg"]);
            return;
        }
    }

    /* 登陆接口，登陆成功直接transfer到gateserver接入接口 */
    public bool Login(string account, string password, uint serverId)
    {
        // Code-version builds skip the empty-field check because they send no password.
        if (!SConfig.IsCodeVer)
        {
            if (account.Length < 1 || password.Length < 1)
            {
                if (IFUI.UISingleton<UILogin>.Instance.IsActive)
                    IFUI.UISingleton<UILogin>.Instance.LoginButtonGrey(false);
                LSingleton<UIErrorTips>.Instance.CreateMessageWindow(LSingleton<MCsv>.Instance.Str("error_account_pwd_null"),
                    true, 1.5f);
                return false;
            }
        }
        // The credentials are cached before the reply. IsLogin true tells CreateUI to return to
        // the login screen if OnLogin reports an error.
        LSingleton<MCacheInfo>.Instance.IsLogin = true;
        LSingleton<MCacheInfo>.Instance.password = password;
        LSingleton<MCacheInfo>.Instance.account = account;

        var param = new Dictionary<string, string>();
        param["account"] = account;
        param["server_id"] = serverId.ToString();
        param["platform"] = SConfig.sdkChannelId.ToString();
        // The codeLogin action sends the account without a password. The normal login adds the
        // password.
        if (SConfig.IsCodeVer)
        {
            param["act"] = "codeLogin";
        }
        else
        {
            param["act"] = "login";
            param["password"] = password;
        }

        GetHttpConn().Post(SConfig.UrlCenterServer, param);
        return true;
    }

    // wanpu tengxun login 
    public bool LoginWanpu(string uid, string sessionId, string channelId, string productCode)
    {
        // The channel login overloads all post act "login" and differ only in which session fields
        // they send. The reply goes to OnLogin.
        var param = new Dictionary<string, string>();
        param["act"] = "login";
        param["platform"] = SConfig.sdkChannelId.ToString();
        param["user_id"] = uid;
        param["session"] = sessionId;
        param["channel_id"] = channelId;
        param["product_code"] = productCode;
        // cdkey_ver is "1" when IsCodeVer is set and "0" otherwise.
        int cdkey_ver;
        if (SConfig.IsCodeVer)
            cdkey_ver = 1;
        else
            cdkey_ver = 0;
        param["cdkey_ver"] = cdkey_ver.ToString();
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
        return true;
    }

    /// <summary>
    /// Sends a uid with a session id, plus the same cdkey_ver flag.
    /// </summary>
    public bool Login(string uid, string sessionId)
    {
        var param = new Dictionary<string, string>();
        param["act"] = "login";
        param["platform"] = SConfig.sdkChannelId.ToString();
        param["user_id"] = uid;
        param["session"] = sessionId;
        int cdkey_ver;
        if (SConfig.IsCodeVer)
            cdkey_ver = 1;
        else
            cdkey_ver = 0;
        param["cdkey_ver"] = cdkey_ver.ToString();
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
        return true;
    }

    /// <summary>
    /// Sends only an access token as the session, with no user id.
    /// </summary>
    public bool Login(string accessToken)
    {
        var param = new Dictionary<string, string>();
        param["act"] = "login";
        param["platform"] = SConfig.sdkChannelId.ToString();
        param["session"] = accessToken;
        int cdkey_ver;
        if (SConfig.IsCodeVer)
            cdkey_ver = 1;
        else
            cdkey_ver = 0;
        param["cdkey_ver"] = cdkey_ver.ToString();
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
        return true;
    }

    public bool SendPushToken(string uuid, string token)
    {
        // Sends no platform value, only the device id and token.
        var param = new Dictionary<string, string>();
        param["act"] = "";
        param["deviceId"] = uuid;
        param["token"] = token;
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
        return true;
    }

    /// <summary>
    /// This is the only request posted to UrlPayIos instead of the center server URL.
    /// </summary>
    public bool SendIAPAuthInfo(string orderId, string authInfo, string price)
    {
        var param = new Dictionary<string, string>();

        param["receipt_data"] = authInfo;
        // Only sdktype 108 adds a JSON "data" field carrying the order id, price and MShop's
        // current gold and bonds values.
        if (SConfig.sdktype == 108)
        {
            JsonData json = new JsonData();
            json["order_id"] = orderId;
            json["money"] = price;
            json["gold"] = MShop.curGold;
            json["bones"] = MShop.curBonds;
            param["data"] = JsonMapper.ToJson(json);
        }
        GetHttpConn().Post(SConfig.UrlPayIos, param);
        return true;
    }

    public void OnIAPAuth(JsonData param)
    {
    }

    // 上传充值信息
    public bool SendPayInfo()
    {
        // Reads payment details from MOtherCache fields that the pay flow set earlier. The
        // currency is always sent as "CNY".
        var param = new Dictionary<string, string>();
        param["platform"] = SConfig.sdkChannelId.ToString();
        param["act"] = "payment";
        param["deviceid"] = MOtherCache.deviceId;
        param["who"] = MOtherCache.openId;
        param["transactionid"] = MOtherCache.orderId;
        param["paymenttype"] = MOtherCache.payType;
        param["currencytype"] = "CNY";
        param["currencyamount"] = MOtherCache.price;
        param["virtualcoinamount"] = MOtherCache.diomand;
        param["iapname"] = MOtherCache.goodsName;
        // Uses the current server's merge_id, so a current server must already be chosen.
        param["serverid"] = LSingleton<MCenterServer>.Instance.GetCurServerInfo().merge_id.ToString();
        param["iapamount"] = MOtherCache.goodsNum;
        param["level"] = LSingleton<MRole>.Instance.eActor.level.ToString();
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
        return true;
    }

    // 上传角色信息
    public bool SendRoleInfo()
    {
        var param = new Dictionary<string, string>();
        param["platform"] = SConfig.sdkChannelId.ToString();
        // Reports the role as logged in, using the same device, user and server fields as the
        // payment report.
        param["act"] = "loggedin";
        param["deviceid"] = MOtherCache.deviceId;
        param["who"] = MOtherCache.openId;
        param["serverid"] = LSingleton<MCenterServer>.Instance.GetCurServerInfo().merge_id.ToString();
        param["level"] = LSingleton<MRole>.Instance.eActor.level.ToString();
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
        return true;
    }

    // 是否已上传注册
    public bool SendIsRegist()
    {
        var param = new Dictionary<string, string>();

        param["platform"] = SConfig.sdkChannelId.ToString();
        // The reply goes to OnIsRegist, which sends the registration report only when the server
        // has none yet.
        param["act"] = "isRegist";
        param["deviceid"] = MOtherCache.deviceId;
        param["who"] = MOtherCache.openId;
        param["serverid"] = LSingleton<MCenterServer>.Instance.GetCurServerInfo().merge_id.ToString();
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
		return true;
	}
	
	public void OnIsRegist(JsonData param)
	{
        // On an error the message is read but not shown, and no report is sent.
        int retCode = (int) param["retCode"];
        if (retCode != 0)
        {
            string msg = (string) param["retMsg"];
        }
        else
        {
            // An is_regist value of 0 means no report exists yet, so AndroidSdk sends one. Any
            // other value does nothing.
            int isRigist = param["is_regist"].ToInt32();
            if (isRigist == 0)
            {
                //还未上传，上传数据
                LSingleton<AndroidSdk>.Instance.Rigist_ReYun();
            }
        }
    }

    //金立得到token
    public bool GetOrderIdJinLi(string orderId, string deliver_type, string price, string subject, string total_fee)
    {
        // Requests an outside order number. The token and player id come from the user info that
        // OnLogin stored, so this needs a finished login.
        var param = new Dictionary<string, string>();
        param["act"] = "getOutOrderNo";
        param["out_order_no"] = orderId;
        param["deal_price"] = price;
        param["total_fee"] = total_fee;
        param["subject"] = subject;
        param["deliver_type"] = deliver_type;
        param["token"] = LSingleton<MCenterServer>.Instance.GetCenterServerUserInfo().token;
        param["player_id"] = LSingleton<MCenterServer>.Instance.GetCenterServerUserInfo().uid;
        param["platform"] = SConfig.sdkChannelId.ToString();
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
        return true;
    }

    /* 接收金立回调，拉起付款界面 */

    public void OnGetOrderIdJinLi(JsonData param)
    {
        // Errors reuse the LoginError path of CreateUI to show the message.
        int retCode = (int) param["retCode"];
        if (retCode != 0)
        {
            string msg = (string) param["retMsg"];
            CreateUI(NotifyType.LoginError, msg);
        }
        else
        {
            // The submit_time field is passed as ReChargeFunc's first argument.
            var out_order = (string) param["submit_time"];
            LSingleton<CShop>.Instance.ReChargeFunc(out_order, "", "");
        }
    }

    // 得到腾讯的url
    public bool GetTokenUrlTencent(string produceId
        , float price
        , int num
        , string produceName
        , string produceDec
        , string productIconUrl
        , string billno)
    {
        // Sends the product details and the channel's stored credentials. billno travels as
        // "metadata".
        var param = new Dictionary<string, string>();
        param["act"] = "getTokenUrl";
        param["platform"] = SConfig.sdkChannelId.ToString();
        param["produce_id"] = produceId;
        param["price"] = price.ToString();
        param["num"] = num.ToString();
        param["produceName"] = produceName;
        param["produceDec"] = produceDec;
        param["productIconUrl"] = productIconUrl;
        param["metadata"] = billno;
        param["open_id"] = MTencentInfo.Instance.openId;
        param["access_token"] = MTencentInfo.Instance.accessToken;
        param["pf"] = MTencentInfo.Instance.pf;
        param["pf_key"] = MTencentInfo.Instance.pfKey;
        param["pay_token"] = MTencentInfo.Instance.payToken;
        param["pay_type"] = MTencentInfo.Instance.PlatformType.ToString();
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
        return true;
    }

    public void OnGetTokenUrlTencent(JsonData param)
    {
        int retCode = (int) param["retCode"];
        if (retCode != 0)
        {
            string msg = (string) param["retMsg"];
            CreateUI(NotifyType.LoginError, msg);
        }
        else
        {
            // The token URL is stored on MTencentInfo before ReChargeFunc runs with empty
            // arguments.
            string tokenUrl = (string) param["token_url"];
            MTencentInfo.Instance.tokenUrl = tokenUrl;
            LSingleton<CShop>.Instance.ReChargeFunc("", "", "");
        }
    }

    //VIVO
    public void GetOrderInfo(string billNo
        , double price
        , string productName
        , string productDes)
    {
        // Asks the server for a signed order. The token comes from MOtherCache.
        var param = new Dictionary<string, string>();
        param["act"] = "getOrderInfo";
        param["platform"] = SConfig.sdkChannelId.ToString();
        param["bill_no"] = billNo;
        param["price"] = price.ToString();
        param["productName"] = productName;
        param["productDes"] = productDes;
        param["token"] = MOtherCache.Instance.accessToken;

        GetHttpConn().Post(SConfig.UrlCenterServer, param);
    }

    public void OnGetOrderInfo(JsonData param)
    {
        int retCode = (int) param["retCode"];
        if (retCode != 0)
        {
            string msg = (string) param["retMsg"];
            CreateUI(NotifyType.LoginError, msg);
        }
        else
        {
            // The order and signature from the reply become ReChargeFunc's second and third
            // arguments.
            string vivoOrder = (string) param["vivoOrder"];
            string vivoSignature = (string) param["vivoSignature"];
            LSingleton<CShop>.Instance.ReChargeFunc("", vivoOrder, vivoSignature);
        }
    }

    //unity_sdk 
    public bool Login(string uid, string authcode, string usercode)
    {
        // Sends the auth code as the session and adds a usercode field. The log line leaves out
        // the auth code.
        var param = new Dictionary<string, string>();
        param["act"] = "login";
        param["platform"] = SConfig.sdkChannelId.ToString();
        param["user_id"] = uid;
        param["session"] = authcode;
        param["usercode"] = usercode;
        LUtil.Log("login--param: user_id: " + uid + " usercode: " + usercode);
        int cdkey_ver;
        if (SConfig.IsCodeVer)
            cdkey_ver = 1;
        else
            cdkey_ver = 0;
        param["cdkey_ver"] = cdkey_ver.ToString();
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
        return true;
    }

    /// <summary>
    /// Unlike the other login overloads, this one sends no cdkey_ver.
    /// </summary>
    public bool Login_CYou(string uid, string username)
    {
        var param = new Dictionary<string, string>();
        param["act"] = "login";
        param["platform"] = SConfig.sdkChannelId.ToString();
        param["user_id"] = uid;
        param["username"] = username;
        Debug.Log("login--param: user_id: " + uid + " username: " + username);


        GetHttpConn().Post(SConfig.UrlCenterServer, param);
        return true;
    }

    /// <summary>
    /// Passes the timestamp and sign through unchanged. Only the uid and timestamp are logged.
    /// </summary>
    public bool Login_49you(string uid, string timeStamp, string sign)
    {
        var param = new Dictionary<string, string>();
        param["act"] = "login";
        param["platform"] = SConfig.sdkChannelId.ToString();
        param["user_id"] = uid;
        param["timeStamp"] = timeStamp;
        param["sign"] = sign;
        LUtil.Log("login--param: user_id: " + uid + " timeStamp: " + timeStamp);
        int cdkey_ver;
        if (SConfig.IsCodeVer)
            cdkey_ver = 1;
        else
            cdkey_ver = 0;
        param["cdkey_ver"] = cdkey_ver.ToString();
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
        return true;
    }

    /// <summary>
    /// This variant sends the id under "UserID" rather than "user_id".
    /// </summary>
    public bool Login_dianyoo(string uid)
    {
        LUtil.Log("====================> Login_dianyoo() uid:" + uid);
        var param = new Dictionary<string, string>();
        param["act"] = "login";
        param["platform"] = SConfig.sdkChannelId.ToString();
        param["UserID"] = uid;

        GetHttpConn().Post(SConfig.UrlCenterServer, param);
        return true;
    }

    /// <summary>
    /// Sends the token key and secret along with the uid, but logs only the uid.
    /// </summary>
    public bool Login_oppo(string uid, string tokenKey, string tokenSecret)
    {
        var param = new Dictionary<string, string>();
        param["act"] = "login";
        param["platform"] = SConfig.sdkChannelId.ToString();
        param["user_id"] = uid;
        param["tokenKey"] = tokenKey;
        param["tokenSecret"] = tokenSecret;
        LUtil.Log("login--param: user_id: " + uid);
        int cdkey_ver;
        if (SConfig.IsCodeVer)
            cdkey_ver = 1;
        else
            cdkey_ver = 0;
        param["cdkey_ver"] = cdkey_ver.ToString();
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
        return true;
    }

    public bool Login_LeWan(string uid, string session)
    {
        // The session must hold exactly four '|' separated parts, such as "c|p|t|ch", which become
        // code, password, token and channelId.
        string[] datas = session.Split('|');

        // Any other part count reports a failed login to SdkFunc and sends nothing.
        if (datas.Length != 4)
        {
            SdkFunc.Instance.OnLogin(false);
            LUtil.Log("LoginSuccess parse login message error");
            return false;
        }
        string code = datas[0];
        string password = datas[1];
        string token = datas[2];
        string channelId = datas[3];
        var param = new Dictionary<string, string>();
        param["act"] = "login";
        param["platform"] = SConfig.sdkChannelId.ToString();
        param["code"] = code;
        param["password"] = password;
        param["token"] = token;
        param["channelId"] = channelId;

        // The log leaves out the password and token.
        LUtil.Log("login--param: code: " + code + "|channelId:" + channelId);
        int cdkey_ver;
        if (SConfig.IsCodeVer)
            cdkey_ver = 1;
        else
            cdkey_ver = 0;
        param["cdkey_ver"] = cdkey_ver.ToString();
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
        return true;
    }

    /* 注册接口，重新登录至CenterServer */

    public void Regist(string account, string password, uint serverID)
    {
        // Account length must be 1 to 32, checked before the password.
        if (account.Length < 1 || account.Length > 32)
        {
            LSingleton<UIErrorTips>.Instance.CreateMessageWindow(LSingleton<MCsv>.Instance.Str("error_account_length"),
                true, 1.5f);
            return;
        }
        // Password length must be 6 to 32. A 5-character password is rejected and the password
        // field is cleared.
        if (password.Length < 6 || password.Length > 32)
        {
            LSingleton<UIErrorTips>.Instance.CreateMessageWindow(LSingleton<MCsv>.Instance.Str("error_pwd_length"), true,
                1.5f);
            IFUI.UISingleton<UIRegister>.Instance.ClearPassWord();
            return;
        }
        // IsLogin false makes a failed registration reply return to the register screen in
        // CreateUI.
        LSingleton<MCacheInfo>.Instance.IsLogin = false;
        LSingleton<MCacheInfo>.Instance.password = password;
        LSingleton<MCacheInfo>.Instance.account = account;
        var param = new Dictionary<string, string>();

        param["act"] = "regist";
        param["server_id"] = serverID.ToString();
        param["account"] = account;
        param["password"] = password;
        param["platform"] = SConfig.sdkChannelId.ToString();
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
    }


    /* 重新登录后清空数据 */

    public void ReLoginClear()
    {
        // With isAuthOK false, the delayed OnDelayAuth check will bring back the login screen if
        // gate authentication does not finish.
        LSingleton<MRole>.Instance.isAuthOK = false;
    }

    public void ServerListReadFile()
    {
        // Loads a bundled "serverlist" text resource and feeds it to OnLogin as if it were a
        // server reply, so it must have the same retCode and token fields.
        var res = (TextAsset) Resources.Load("serverlist", typeof (TextAsset));
        JsonData serverInfo = JsonMapper.ToObject(res.text);
        OnLogin(serverInfo);
    }

    /* 回调：注册和登陆请求回来的数据都类似，登陆失败做相应错误处理 */

    public void OnLogin(JsonData param)
    {
        // Every reply, good or bad, turns off the loading overlay and calls LoginButtonGrey(false)
        // on a visible login screen.
        if (IFUI.UISingleton<UILogin>.Instance.IsActive)
        {
            IFUI.UISingleton<UILogin>.Instance.LoginButtonGrey(false);
        }

        LSingleton<UIMomentLoad>.Instance.DestoryUI();
        // On failure the message goes through CreateUI's LoginError path and SdkFunc is told the
        // login failed.
        int retCode = (int) param["retCode"];
        if (retCode != 0)
        {
            string msg = (string) param["retMsg"];
            CreateUI(NotifyType.LoginError, msg);
            SdkFunc.Instance.OnLogin(false);
        }
        else
        {
            // 记录SDK登录标志位
            LSingleton<CCommon>.Instance.CatchPlayerLoginAction(CCommon.Login_Action.Center_Login_End);
            // sdktype为sdk登录类型
            if (SConfig.sdktype == 203)
            {
                // sdktype 203 takes the uid from the reply, saves it with the cached access token,
                // starts the anti-addiction query and records Time.time.
                LSingleton<MCacheInfo>.Instance.uid = (string) param["user_id"];
                LSingleton<MCacheInfo>.Instance.AddUser(LSingleton<MCacheInfo>.Instance.uid,
                    LSingleton<MCacheInfo>.Instance.accessToken, null);
                SdkFunc.Instance.AntiAddictionQuery(LSingleton<MCacheInfo>.Instance.uid,
                    LSingleton<MCacheInfo>.Instance.accessToken);
                LSingleton<MCacheInfo>.Instance.time = Time.time;
            }
            else if (SConfig.sdktype == 204 ||
                     SConfig.sdktype == 107 ||
                     SConfig.sdktype == 103 ||
                     SConfig.sdktype == 112 ||
                     SConfig.sdktype == 212 ||
                     SConfig.sdktype == 219)
            {
                // These types only take the uid from the reply and save it with the cached access
                // token.
                LSingleton<MCacheInfo>.Instance.uid = (string) param["user_id"];
                LSingleton<MCacheInfo>.Instance.AddUser(LSingleton<MCacheInfo>.Instance.uid,
                    LSingleton<MCacheInfo>.Instance.accessToken, null);
            }
            else if (SConfig.sdktype == 220 ||
                     SConfig.sdktype == 230 ||
                     SConfig.sdktype == 233)
            {
                // These types keep the uid cached earlier instead of reading it from the reply,
                // and copy it into MOtherCache.openId. Type 230 also refreshes the login screen.
                LSingleton<MCacheInfo>.Instance.AddUser(LSingleton<MCacheInfo>.Instance.uid, null, null);
                MOtherCache.openId = LSingleton<MCacheInfo>.Instance.uid;
                if (SConfig.sdktype == 230)
                {
                    IFUI.UISingleton<UILogin>.Instance.RefreshUI();
                }
            }
            else if (SConfig.sdktype == 108)
            {
                // Type 108 keeps the uid on MOtherCache as well and saves the user with
                // MOtherCache's access token.
                LSingleton<MCacheInfo>.Instance.uid = (string) param["user_id"];
                MOtherCache.Instance.uid = LSingleton<MCacheInfo>.Instance.uid;
                LSingleton<MCacheInfo>.Instance.AddUser(MOtherCache.Instance.uid,
                    MOtherCache.Instance.accessToken, null);
            }
            else LSingleton<MCacheInfo>.Instance.AddUser(LSingleton<MCacheInfo>.Instance.uid, null, null);
            // Type 228 also stores the returned token as its access token.
            if (SConfig.sdktype == 228)
                MOtherCache.Instance.accessToken = (string) param["token"];
            // Saves the whole user list under the key Init reads, so the next launch restores this
            // user.
            PlayerPrefs.SetString(USERINFOSTR, LSingleton<MCacheInfo>.Instance.UserListToStr());
            string token = (string) param["token"];
            // The token stored here is the one later read by CreateRole, UpdateLastLoginServer,
            // MarkRoleServerId and GetOrderIdJinLi.
            LSingleton<MCenterServer>.Instance.SetUserInfo(LSingleton<MCacheInfo>.Instance.uid, token);
        }
    }


    /* 获取serverlist生成UISelectedServer */

    public void GetServerList(int page = 0)
    {
        // Shows a loading overlay. OnGetServerList removes it on both success and error.
        LSingleton<UIMomentLoad>.Instance.Create(10f);
        var param = new Dictionary<string, string>();
        param["act"] = "getServerList";
        param["page"] = page.ToString();
        param["platform"] = SConfig.sdkChannelId.ToString();
        param["show_type"] = SConfig.ServerShow.ToString();
        // Uses the uid cached by the last login, which can be empty if no login has happened.
        param["user_id"] = LSingleton<MCacheInfo>.Instance.uid;
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
    }

    public void OnGetServerList(JsonData param)
    {
        // On error the overlay is removed and the message box shown, and no page data changes.
        if (param["retCode"].ToInt32() != 0)
        {
            LSingleton<UIMomentLoad>.Instance.DestoryUI();
            LSingleton<CMessageCenter>.Instance.ShowErrorBox((string) param["retMsg"], false);
            return;
        }
        // Both lists are optional in the reply, but maxPage is read without a check.
        if (param.Contains("serverList"))
            LSingleton<MCenterServer>.Instance.AddPageList(param["serverList"]);
        if (param.Contains("lastServer"))
            LSingleton<MCenterServer>.Instance.AddLastList(param["lastServer"]);

        IFUI.UISingleton<UISelectedServer>.Instance.MaxPage = param["maxPage"].ToInt32();

        // Refreshes the server list UI if it is open, otherwise builds it.
        if (IFUI.UISingleton<UISelectedServer>.Instance.IsActive)
            IFUI.UISingleton<UISelectedServer>.Instance.Refresh();
        else
            IFUI.UISingleton<UISelectedServer>.Instance.CreateUI();
        LSingleton<UIMomentLoad>.Instance.DestoryUI();
    }

    /* 获取某服务器状态 */

    public void GetServerStatus(uint id, bool isStatuFromLogin = false, object Arguments = null)
    {
        // The login flag and arguments are kept in fields because the reply handler has no other
        // way to receive them.
        mIsStatuFromLogin = isStatuFromLogin;
        mArguments = Arguments;
        var param = new Dictionary<string, string>();
        param["act"] = "getServerStatus";
        param["server_id"] = id.ToString();
        param["platform"] = SConfig.sdkChannelId.ToString();
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
    }

    /* 获取服务器回来的状态消息：维护中且 is_exit=1 时退出游戏 */

    public void OnGetServerStatus(JsonData param)
    {
        // A null reply is logged and ignored.
        if (param == null)
        {
            LUtil.Log("param is null!!");
            return;
        }
        // A server id missing from MCenterServer's list makes the whole reply a no-op.
        EServerInfo serverInfo = LSingleton<MCenterServer>.Instance.GetServerInfo(param["server_id"].ToUInt32());
        if (serverInfo != null)
        {
            serverInfo.status = param["status"].ToInt32();
            // Only status 5 reads is_exit and maintain_note. Any other status clears desc.
            if (serverInfo.status == 5)
            {
                //Maintain
                bool isExit = false;
                // is_exit counts only when it is present and equal to 1.
                if (param.Contains("is_exit"))
                    isExit = param["is_exit"].ToInt32() == 1;
                serverInfo.isExit = isExit;
                if (param.Contains("maintain_note"))
                {
                    // A missing or empty note falls back to the localized StopServerInfo text. If
                    // the key is absent, desc keeps its earlier value.
                    if (param["maintain_note"] == null || string.IsNullOrEmpty(param["maintain_note"].ToString()))
                        serverInfo.desc = LSingleton<MCsv>.Instance.Str("StopServerInfo");
                    else
                        serverInfo.desc = param["maintain_note"].ToString();
                }
            }
            else
            {
                serverInfo.desc = "";
            }

            // With is_allow 1 the maintenance block is skipped and the login continues below.
            if (serverInfo.status == 5)
            {
                //维护中
                if (param.Contains("is_allow") && param["is_allow"].ToInt32() == 1)
                {
                    //白名单允许进入
                }
                else
                {
                    // Either branch shows desc and then returns, which stops the login. Only the
                    // isExit box offers the quit callback.
                    if (serverInfo.isExit)
                    {
                        //exit
                        IFUI.ErrorSingleton<UIMessageBox>.Instance.CreateMessageBox(serverInfo.desc, OnSureExit);
                    }
                    else
                    {
                        LSingleton<UIErrorTips>.Instance.CreateMessageWindow(serverInfo.desc, true, 1.5f);
                    }
                    return;
                }
            }

            // The gate connection is made only for status checks that started from the login
            // button.
            if (mIsStatuFromLogin)
            {
                if (SdkFunc.Instance.IsLogined)
                {
                    // Connects to the gate, records the current server (not the queried id) as
                    // last used, and calls LoginButtonGrey(true).
                    LSingleton<CGateServer>.Instance.Connect();
                    LSingleton<CCenterServer>
                        .Instance
                        .UpdateLastLoginServer(LSingleton<MCenterServer>.Instance.GetCurServerInfo().id);
                    IFUI.UISingleton<UILogin>.Instance.LoginButtonGrey(true);
                }
                else
                {
                    // If the SDK is not logged in yet, SdkFunc's login starts instead of the gate
                    // connection.
                    SdkFunc.Instance.Login();
                }
            }
        }
    }

    /// <summary>
    /// Matches the message box callback signature, ignores all arguments and quits the application.
    /// </summary>
    public void OnSureExit(object ReceiveObj, object Arguments, object backArg)
    {
        Application.Quit();
    }

    /* 设置选中的角色 */

    public void SelectRole(uint roleId)
    {
        // Only sets the selected role id locally and sends no request.
        LSingleton<MRole>.Instance.eActor.actorId = roleId;
    }

    /* 创建角色 */

    public void CreateRole(int serverId, string nick, int job)
    {
        // Role creation needs a chosen server. The serverId sent comes from GetCurServerInfo, not
        // from the parameter.
        EServerInfo serverInfo = LSingleton<MCenterServer>.Instance.GetCurServerInfo();
        if (serverInfo == null)
        {
            LSingleton<CMessageCenter>.Instance.ShowErrorBox("error_check_server", true);
            return;
        }
        string token = LSingleton<MCenterServer>.Instance.GetCenterServerUserInfo().token;

        var param = new Dictionary<string, string>();
        param["act"] = "createRole";
        // The nickname is sent as Base64 of its UTF-8 bytes, so "Ab" becomes "QWI=".
        param["nick"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(nick));
        param["job"] = job.ToString();
        param["token"] = token;
        param["serverId"] = serverInfo.id.ToString();
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
    }

    public void OnCreateRole(JsonData param)
    {
        int retCode = (int) param["retCode"];
        if (retCode != 0)
        {
            string msg = (string) param["retMsg"];
            LSingleton<CMessageCenter>.Instance.ShowErrorBox(msg, false);
            return;
        }
        // The role id is read as a long from JSON and narrowed to uint.
        uint roleId = (uint) (long) param["roleId"];
        LSingleton<MRole>.Instance.eActor.actorId = roleId;
        // Connects to the gate and schedules OnDelayAuth in 5 seconds to bring back the login
        // screen if authentication stalls.
        LSingleton<CGateServer>.Instance.Connect();
        iTimer.Delay(5f, OnDelayAuth);
    }

    /* 选择服务器进入 */

    public void SelectServer()
    {
        // Same connect-then-check sequence as after role creation.
        LSingleton<CGateServer>.Instance.Connect();
        iTimer.Delay(5f, OnDelayAuth);
    }

    public void OnSelectServer(JsonData param)
    {
        // Picks role selection when roles exist, otherwise role creation.
        if (LSingleton<MCenterServer>.Instance.roleList.Count > 0)
        {
            IFUI.UISingleton<UISelectedRole>.Instance.CreateUI();
        }
        else
        {
            IFUI.UISingleton<UICreateRole>.Instance.CreateUI();
        }
    }

    /* 更新最近登陆 */

    public void UpdateLastLoginServer(uint serverId)
    {
        // Needs the token stored by OnLogin.
        string token = LSingleton<MCenterServer>.Instance.GetCenterServerUserInfo().token;
        var param = new Dictionary<string, string>();
        param["act"] = "updateUserLastServer";
        param["platform"] = SConfig.sdkChannelId.ToString();
        param["token"] = token;
        param["server_id"] = serverId.ToString();
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
    }

    /* 更新最近登陆回调 */

    public void OnUpdateUserLastServer(JsonData param)
    {
    }

    /* 标记是否有角色 */

    public void MarkRoleServerId(int hasRole)
    {
        EServerInfo curServer = LSingleton<MCenterServer>.Instance.GetCurServerInfo();
        // Skips the request when there is no current server, when the mark is unchanged, or when
        // the value is not 0 or 1. For example, hasRole 2 is ignored.
        if (curServer == null
            || curServer.hasRole == hasRole
            || (hasRole != 0 && hasRole != 1))
            return;
        string token = LSingleton<MCenterServer>.Instance.GetCenterServerUserInfo().token;
        var param = new Dictionary<string, string>();
        param["act"] = "updateUserRoleServer";
        param["token"] = token;
        param["platform"] = SConfig.sdkChannelId.ToString();
        param["server_id"] = curServer.id.ToString();
        param["mark"] = hasRole.ToString();
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
        // The local mark changes right after posting, without waiting for the reply, so a repeat
        // call with the same value sends nothing.
        curServer.hasRole = hasRole;
    }

    /* 标记是否有角色回调 */

    public void OnUpdateUserRoleServer(JsonData param)
    {
    }

    //登录页面，请求推荐服务器和最近服务器

    public void ToGetRecommendServer(string uid)
    {
        // The uid may be empty when Init found no saved user.
        var param = new Dictionary<string, string>();
        param["act"] = "getRecommendServer";
        param["platform"] = SConfig.sdkChannelId.ToString();
        param["show_type"] = SConfig.ServerShow.ToString();
        param["user_id"] = uid;
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
    }

    public void OnGetRecommendServer(JsonData param)
    {
		// A failed reply returns silently, and no login or register screen is created.
		if (param["retCode"].ToInt32() != 0){			
			return;
		}
		
		// The recommended server becomes the current server that later requests read.
		LSingleton<MCenterServer>.Instance.SetCurServerInfo(param["recommendServer"]);
		
		bool isNew = true;
        // "autoLogin" remembers the last account seen and is rewritten whenever the cached account
        // differs.
        if (PlayerPrefs.HasKey("autoLogin"))
		{
			if(PlayerPrefs.GetString("autoLogin") == LSingleton<MCacheInfo>.Instance.account)
				isNew = false;
			else
				PlayerPrefs.SetString("autoLogin", LSingleton<MCacheInfo>.Instance.account);
        }
		else
			PlayerPrefs.SetString("autoLogin", LSingleton<MCacheInfo>.Instance.account);

		isNew = false;// 暂时隐藏autoLogin
		if(isNew)
        {
            if (!string.IsNullOrEmpty(LSingleton<MCacheInfo>.Instance.account) && !string.IsNullOrEmpty(LSingleton<MCacheInfo>.Instance.password))
                LSingleton<CCenterServer>.Instance.Login(LSingleton<MCacheInfo>.Instance.account, LSingleton<MCacheInfo>.Instance.password, LSingleton<MCenterServer>.Instance.GetCurServerInfo().id);
			else
				CreateUI(NotifyType.CenterReturn);
		}
		else
			CreateUI(NotifyType.CenterReturn);
	}

    /// <summary>
    /// Runs 5 seconds after a gate connect. It does nothing once authentication has succeeded or
    /// while a login or register screen is open.
    /// </summary>
    private void OnDelayAuth(object arg)
    {
        if (LSingleton<MRole>.Instance.isAuthOK) return;
        if (IFUI.UISingleton<UILogin>.Instance.IsActive || IFUI.UISingleton<UIRegister>.Instance.IsActive)
            return;
        IFUI.UISingleton<UILogin>.Instance.CreateUI();
    }

    public void ReqActiveCode()
    {
        var param = new Dictionary<string, string>();
        param["act"] = "getCode";
        // Sends PlatformCode rather than sdkChannelId.
        param["platform"] = SConfig.PlatformCode;
        GetHttpConn().Post(SConfig.UrlCenterServer, param);
    }

    public void OnActiveCode(JsonData param)
    {
        // On failure the no_activecode tip is shown and the input is left unchanged.
        if (param["retCode"].ToInt32() != 0)
        {
            LSingleton<UIErrorTips>.Instance.CreateMessageWindow(LSingleton<MCsv>.Instance.Str("no_activecode"), true,
                1.5f);
            return;
        }
        // Puts the returned code into the login screen's input field.
        IFUI.UISingleton<UILogin>.Instance.SetInput(param["code"].ToString());
    }

    private LNHttpMsgCom GetHttpConn()
    {
        // Creates the connection and sets its callbacks once. Every request method goes through
        // here.
        if (http == null)
        {
            http = new LNHttpMsgCom();
            http.SetCallback(CGateServer.CloseCallBack, Main.MsgProducerEx, true);
        }
        return http;
    }

    // HttpMsg Register
    public void HttpMsgRegister()
    {
        // Handlers are registered under "CCenterServer." plus the method name, and must be in
        // place before the first request is sent.
        LSingleton<CHttpMsgDispatcher>.Instance.HttpHanderRegist("CCenterServer.OnActiveCode", OnActiveCode);
        LSingleton<CHttpMsgDispatcher>.Instance.HttpHanderRegist("CCenterServer.OnGetRecommendServer",
            OnGetRecommendServer);
        LSingleton<CHttpMsgDispatcher>.Instance.HttpHanderRegist("CCenterServer.OnGetServerList", OnGetServerList);
        LSingleton<CHttpMsgDispatcher>.Instance.HttpHanderRegist("CCenterServer.OnGetServerStatus",
            OnGetServerStatus);
        LSingleton<CHttpMsgDispatcher>.Instance.HttpHanderRegist("CCenterServer.OnLogin", OnLogin);
        LSingleton<CHttpMsgDispatcher>.Instance.HttpHanderRegist("CCenterServer.OnCreateRole", OnCreateRole);
        LSingleton<CHttpMsgDispatcher>.Instance.HttpHanderRegist("CCenterServer.OnIAPAuth", OnIAPAuth);
        LSingleton<CHttpMsgDispatcher>.Instance.HttpHanderRegist("CCenterServer.OnGetOrderIdJinLi",
            OnGetOrderIdJinLi);
        LSingleton<CHttpMsgDispatcher>.Instance.HttpHanderRegist("CCenterServer.OnGetTokenUrlTencent",
            OnGetTokenUrlTencent);
        LSingleton<CHttpMsgDispatcher>.Instance.HttpHanderRegist("CCenterServer.OnGetOrderInfo", OnGetOrderInfo);
        LSingleton<CHttpMsgDispatcher>.Instance.HttpHanderRegist("CCenterServer.OnGetIsShowAd", OnGetIsShowAd);
        LSingleton<CHttpMsgDispatcher>.Instance.HttpHanderRegist("CCenterServer.OnUpdateUserLastServer",
            OnUpdateUserLastServer);
        LSingleton<CHttpMsgDispatcher>.Instance.HttpHanderRegist("CCenterServer.OnUpdateUserRoleServer",
            OnUpdateUserRoleServer);

        //sdk
        LSingleton<CHttpMsgDispatcher>.Instance.HttpHanderRegist("CCenterServer.OnPushDeviceInfo_Ad",
            OnPushDeviceInfo_Ad);
        LSingleton<CHttpMsgDispatcher>.Instance.HttpHanderRegist("CCenterServer.OnAdTaskDone", OnAdTaskDone);
        //sdk IsRegist
        LSingleton<CHttpMsgDispatcher>.Instance.HttpHanderRegist("CCenterServer.OnIsRegist", OnIsRegist);
        LSingleton<CHttpMsgDispatcher>.Instance.HttpHanderRegist("CCenterServer.OnGetIsShareAndRate",
            OnGetIsShareAndRate);
    }
}
