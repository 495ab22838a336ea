/*
 * Client-side models and settings: static config, cached login accounts, the center server's
 * server lists, actor and scene records, and lookups of text and data tables from Resources.
 * MCenterServer keeps every server info it parses in one id map, so the current server and the
 * entries of both lists can be found by id. MCsv loads each JSON table once and builds a fresh row
 * object for each lookup. Most models are shared through LSingleton<T>, while a few keep their own
 * static Instance.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace ProtoMsg
{
    public enum NotifyType
    {
        None,
        LoadSceneEnd,
        CenterReturn,
        GateReturn,
        LoginError,
        HttpError,
    }
}

public static class SConfig
{
    public static bool IsUsingSdk = false;
    public static int sdkChannelId = 0;
    public static int sdktype = 0;
    /* The center server; the stand-in listens here on this machine. */
    public static string UrlCenterServer = "http://127.0.0.1:8600/";
    public static string UrlPayIos = "http://127.0.0.1:8600/pay_ios.php";
    public static bool isRate = false;
    public static bool isShare = false;
    public static bool IsCodeVer = false;
    public static int ServerShow = 0;
    public static string PlatformCode = "0";
    public static bool UIDebug = false;
    public static string appid = "0";
}

public class EAccountInfo
{
    public string uid;
    public string account;
    public string password;
}

public class MCacheInfo
{
    public string account = "";
    public string password = "";
    public string uid = "";
    public string accessToken = "";
    public float time;
    public bool IsLogin;
    /// <summary>
    /// Accounts in save order, newest last.
    /// </summary>
    private List<EAccountInfo> userList = new List<EAccountInfo>();

    public int UserListCount
    {
        get { return userList.Count; }
    }

    /// <summary>
    /// Replaces the whole list with the parsed JSON; this is the inverse of UserListToStr.
    /// </summary>
    public void InitUserList(string str)
    {
        userList = JsonMapper.ToObject<List<EAccountInfo>>(str);
    }

    public EAccountInfo GetUser(int i)
    {
        return userList[i];
    }

    /// <summary>
    /// An unknown uid leaves the current user as it is.
    /// </summary>
    public void SetCurUser(string uid)
    {
        SetCurUser(userList.Find(u => u.uid == uid));
    }

    /// <summary>
    /// Both values must match one saved entry; otherwise nothing changes.
    /// </summary>
    public void SetCurUser(string account, string password)
    {
        SetCurUser(userList.Find(u => u.account == account && u.password == password));
    }

    private void SetCurUser(EAccountInfo info)
    {
        if (info == null)
            return;
        uid = info.uid;
        account = info.account;
        password = info.password;
    }

    /* The current user becomes the newest of the list. */
    public void AddUser(string uid, string accessToken, object extra)
    {
        // Drops entries that have this uid and the current account, then appends one built from
        // uid and the current account and password. For example, logging in again as a saved user
        // moves that user to the end of the list.
        userList.RemoveAll(u => u.uid == uid && u.account == account);
        userList.Add(new EAccountInfo { uid = uid, account = account, password = password });
    }

    /// <summary>
    /// Gives a JSON array of uid, account and password objects, which InitUserList reads back.
    /// </summary>
    public string UserListToStr()
    {
        return JsonMapper.ToJson(userList);
    }
}

public class EServerInfo
{
    public uint id;
    public uint merge_id;
    public string name;
    public string ip;
    public int port;
    public int status;
    public bool isExit;
    public string desc;
    public int hasRole;
}

public class ECenterServerUserInfo
{
    public string uid;
    public string token;
}

public class MCenterServer
{
    /// <summary>
    /// Every parsed server, by id. A later parse of the same id replaces the earlier object here.
    /// </summary>
    private Dictionary<uint, EServerInfo> servers = new Dictionary<uint, EServerInfo>();
    /// <summary>
    /// Null until SetCurServerInfo runs; CGateServer.Connect reads it.
    /// </summary>
    private EServerInfo curServer;
    private ECenterServerUserInfo userInfo = new ECenterServerUserInfo();
    public List<EServerInfo> pageList = new List<EServerInfo>();
    public List<EServerInfo> lastList = new List<EServerInfo>();
    public List<uint> roleList = new List<uint>();
    /* What the login inputs show. */
    public string inputAccount = "";
    public string inputPassword = "";

    /// <summary>
    /// The current server is also entered into the id map.
    /// </summary>
    public void SetCurServerInfo(JsonData data)
    {
        curServer = AddServer(data);
    }

    public EServerInfo GetCurServerInfo()
    {
        return curServer;
    }

    /// <summary>
    /// Returns null for an id that was never parsed.
    /// </summary>
    public EServerInfo GetServerInfo(uint id)
    {
        EServerInfo info;
        return servers.TryGetValue(id, out info) ? info : null;
    }

    /// <summary>
    /// Replaces the list, and its entries also go into the id map.
    /// </summary>
    public void AddPageList(JsonData list)
    {
        pageList = AddServers(list);
    }

    public void AddLastList(JsonData list)
    {
        lastList = AddServers(list);
    }

    private List<EServerInfo> AddServers(JsonData list)
    {
        var infos = new List<EServerInfo>();
        for (int i = 0; i < list.Count; i++)
            infos.Add(AddServer(list[i]));
        return infos;
    }

    private EServerInfo AddServer(JsonData data)
    {
        // The node is written back to JSON text and mapped onto a new EServerInfo.
        EServerInfo info = JsonMapper.ToObject<EServerInfo>(data.ToJson());
        // Keyed by id, so when two servers share an id only the later one stays in the map, while
        // each list keeps its own object.
        servers[info.id] = info;
        return info;
    }

    public void SetUserInfo(string uid, string token)
    {
        userInfo = new ECenterServerUserInfo { uid = uid, token = token };
    }

    public ECenterServerUserInfo GetCenterServerUserInfo()
    {
        return userInfo;
    }

    public void UpdateUserInput(string account, string password)
    {
        inputAccount = account;
        inputPassword = password;
    }
}

public class MOtherCache
{
    /// <summary>
    /// The one shared instance holds uid and accessToken. The static fields are shared without
    /// needing it.
    /// </summary>
    public static readonly MOtherCache Instance = new MOtherCache();
    public static string deviceId = "";
    public static string openId = "";
    public static string orderId = "";
    public static string payType = "";
    public static string price = "";
    public static string diomand = "";
    public static string goodsName = "";
    public static string goodsNum = "";
    public string uid = "";
    public string accessToken = "";
}

public class MTencentInfo
{
    public static readonly MTencentInfo Instance = new MTencentInfo();
    public string openId = "";
    public string accessToken = "";
    public string pf = "";
    public string pfKey = "";
    public string payToken = "";
    public int PlatformType;
    public string tokenUrl = "";
}

public static class MShop
{
    public static int curGold;
    public static int curBonds;
}

public enum JinShanDianChiActivity
{
    Register,
    CreateRole,
    Recharge,
}

/* The ad partner's user and the ids of its activities, read from Resources/adparams. */
public class MJinShanDianChi
{
    public static readonly MJinShanDianChi Instance = new MJinShanDianChi();
    public bool isAdUser;
    /// <summary>
    /// Loaded on the first GetParams call and then kept.
    /// </summary>
    private JsonData adParams;

    public string GetParams(JinShanDianChiActivity type, string key)
    {
        if (adParams == null)
            adParams = JsonMapper.ToObject(((TextAsset)Resources.Load("adparams", typeof(TextAsset))).text);
        // The enum's name picks the section, so Recharge reads adParams["Recharge"][key]. An
        // absent section or key throws, as does an absent adparams asset above.
        return adParams[type.ToString()][key].ToString();
    }
}

public class EActor
{
    public uint actorId;
    public int level;
    public ActorType type;
    public string nick;
    public CareerType career;
    /// <summary>
    /// Null until the actor has a scene object; ActorManager.ReqDespawn sets it back to null.
    /// </summary>
    public Transform xform;
    public EAvatar avatar = new EAvatar();
    public EAttr FinalAttr = new EAttr();
    public ActorCtrl ctrl = new ActorCtrl();
}

public class MRole
{
    public EActor eActor = new EActor();
    /* The hero in the scene. */
    public EActor eRole = new EActor { type = ActorType.Role };
    public bool isAuthOK;
    public RoleCamera camera = new RoleCamera();
}

public enum ESceneType
{
    Login,
    World,
    PVE,
    Hunter,
    Team,
    Qualifying,
    RealTime,
    Purgatory,
    Pata,
    HeroSoulRaid,
    GuildWar,
}

public class ECsvScene
{
    public uint id;
    public string name;
    public ESceneType type;
}

public class MScene
{
    /// <summary>
    /// Starts as the Login scene; CScene.QuitStage replaces it with City.
    /// </summary>
    public ECsvScene CurScene = new ECsvScene { name = "Login", type = ESceneType.Login };
    public uint StageId;
    /* The scene's actors by id, the hero among them. */
    private Dictionary<uint, EActor> actors = new Dictionary<uint, EActor>();
    /* The ground is flat at this height. */
    public float terrainHeight;

    public ESceneType SceneType
    {
        get { return CurScene.type; }
    }

    /// <summary>
    /// Returns the live dictionary itself, so a caller's changes go straight into the scene's set.
    /// </summary>
    public Dictionary<uint, EActor> GetAll()
    {
        return actors;
    }

    public float GetTerrainHeight(Vector3 pos, int layer)
    {
        return terrainHeight;
    }
}

/* The string table, Resources/strings, and the data tables, Resources/<row type>, by id. */
public class MCsv
{
    private JsonData strings;
    private Dictionary<string, JsonData> tables = new Dictionary<string, JsonData>();

    /// <summary>
    /// Each table is loaded once, from the text asset named after the row type, and cached under
    /// that name.
    /// </summary>
    public T Get<T>(uint id) where T : class
    {
        string name = typeof(T).Name;
        if (!tables.ContainsKey(name))
            tables[name] = JsonMapper.ToObject(((TextAsset)Resources.Load(name, typeof(TextAsset))).text);
        // Rows are keyed by the id as a string, so Get<ECsvReward>(5) reads row "5". Each hit
        // builds a new T, and an absent id gives null.
        return tables[name].Contains(id.ToString()) ? JsonMapper.ToObject<T>(tables[name][id.ToString()].ToJson()) : null;
    }

    public string Str(string key, params object[] args)
    {
        if (strings == null)
            strings = JsonMapper.ToObject(((TextAsset)Resources.Load("strings", typeof(TextAsset))).text);
        // An absent key comes back as itself, so callers always get printable text.
        if (!strings.Contains(key))
            return key;
        string text = strings[key].ToString();
        // Formats only when args are given, so a text with braces but no args is returned
        // unchanged. With args, the text "{0} gold" and the argument 3 give "3 gold".
        return args.Length == 0 ? text : string.Format(text, args);
    }
}
