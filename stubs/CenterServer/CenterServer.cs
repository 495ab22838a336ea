// Stand-in for the game's center server and gate, on 127.0.0.1: it keeps accounts, tokens and
// roles in memory and computes each answer from the request. Not the game's server.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using LitJson;

public class CenterServer
{
    private const int PageSize = 5;
    public readonly int port;
    public readonly List<NameValueCollection> requests = new List<NameValueCollection>();
    public int gateConnections;
    public readonly List<object> gateMessages = new List<object>();
    private HttpListener http = new HttpListener();
    private TcpListener gate;
    private Dictionary<string, string> passwords = new Dictionary<string, string>();
    private Dictionary<string, string> tokens = new Dictionary<string, string>();
    private Dictionary<string, int> roles = new Dictionary<string, int>();
    private HashSet<string> roleServers = new HashSet<string>();
    private Dictionary<string, int> lastServers = new Dictionary<string, int>();
    private HashSet<string> codes = new HashSet<string>();
    private HashSet<string> registered = new HashSet<string>();

    /* id, name, status (5: maintenance), is_exit, maintain_note, is_allow */
    private static readonly object[][] servers =
    {
        new object[] { 1, "Dawn", 1, 0, "", 0 },
        new object[] { 2, "Dusk", 1, 0, "", 0 },
        new object[] { 3, "Ember", 5, 1, "Closed for the update", 0 },
        new object[] { 4, "Frost", 5, 0, "", 0 },
        new object[] { 5, "Gale", 5, 0, "Testers only", 1 },
        new object[] { 6, "Haven", 1, 0, "", 0 },
        new object[] { 7, "Iris", 1, 0, "", 0 },
    };

    /* platform: ads shown, share and rate on; another platform is unknown */
    private static readonly Dictionary<string, bool[]> platforms = new Dictionary<string, bool[]>
    {
        { "0", new[] { false, true } },
        { "1", new[] { true, false } },
    };

    public CenterServer(int port)
    {
        this.port = port;
        http.Prefixes.Add("http://127.0.0.1:" + port + "/");
        gate = new TcpListener(IPAddress.Loopback, port + 1);
    }

    public static void Main(string[] args)
    {
        var server = new CenterServer(args.Length > 0 ? int.Parse(args[0]) : 8600);
        server.Start();
        Console.WriteLine("center server on 127.0.0.1:" + server.port + ", gate on " + (server.port + 1));
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        http.Start();
        gate.Start();
        new Thread(Serve) { IsBackground = true }.Start();
        new Thread(AcceptGate) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        http.Stop();
        gate.Stop();
    }

    private void Serve()
    {
        while (http.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = http.GetContext();
            }
            catch (HttpListenerException)
            {
                return;
            }
            NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            JsonData reply;
            lock (requests)
            {
                requests.Add(form);
                reply = Answer(context.Request.Url.AbsolutePath, form);
            }
            byte[] body = Encoding.UTF8.GetBytes(reply.ToJson());
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    private JsonData Answer(string path, NameValueCollection q)
    {
        string act = q["act"] ?? "";
        if (path.EndsWith("pay_ios.php"))
            return Error("CCenterServer.OnIAPAuth", "unpaid");
        string user;
        tokens.TryGetValue(q["token"] ?? "", out user);
        switch (act)
        {
            case "regist":
                if (passwords.ContainsKey(q["account"]))
                    return Error("CCenterServer.OnLogin", "account exists");
                passwords[q["account"]] = q["password"];
                return LoggedIn(q["account"]);
            case "login":
            case "codeLogin":
                if (q["account"] == null)
                {
                    string uid = q["user_id"] ?? q["UserID"] ?? q["code"] ?? q["session"];
                    return string.IsNullOrEmpty(uid) ? Error("CCenterServer.OnLogin", "no user") : LoggedIn(uid);
                }
                if (act == "codeLogin" ? !codes.Contains(q["account"]) : !passwords.ContainsKey(q["account"]))
                    return Error("CCenterServer.OnLogin", "no such account");
                if (act == "login" && passwords[q["account"]] != q["password"])
                    return Error("CCenterServer.OnLogin", "wrong password");
                return LoggedIn(q["account"]);
            case "getRecommendServer":
            {
                int last;
                JsonData reply = Ok("CCenterServer.OnGetRecommendServer");
                reply["recommendServer"] = Server(lastServers.TryGetValue(q["user_id"] ?? "", out last) ? last : 1, q["user_id"]);
                return reply;
            }
            case "getServerList":
            {
                JsonData reply = Ok("CCenterServer.OnGetServerList");
                int page = int.Parse(q["page"] ?? "0"), last;
                reply["serverList"] = new JsonData();
                reply["serverList"].SetJsonType(JsonType.Array);
                foreach (object[] s in servers.Skip(page * PageSize).Take(PageSize))
                    reply["serverList"].Add(Server((int)s[0], q["user_id"]));
                reply["lastServer"] = new JsonData();
                reply["lastServer"].SetJsonType(JsonType.Array);
                if (lastServers.TryGetValue(q["user_id"] ?? "", out last))
                    reply["lastServer"].Add(Server(last, q["user_id"]));
                reply["maxPage"] = (servers.Length + PageSize - 1) / PageSize;
                return reply;
            }
            case "getServerStatus":
            {
                object[] s = servers.FirstOrDefault(e => e[0].ToString() == q["server_id"]);
                if (s == null)
                    return Error("CCenterServer.OnGetServerStatus", "no such server");
                JsonData reply = Ok("CCenterServer.OnGetServerStatus");
                reply["server_id"] = (int)s[0];
                reply["status"] = (int)s[2];
                if ((int)s[2] == 5)
                {
                    reply["is_exit"] = (int)s[3];
                    reply["maintain_note"] = (string)s[4];
                    reply["is_allow"] = (int)s[5];
                }
                return reply;
            }
            case "createRole":
            {
                if (user == null)
                    return Error("CCenterServer.OnCreateRole", "not logged in");
                string nick = Encoding.UTF8.GetString(Convert.FromBase64String(q["nick"]));
                if (roles.ContainsKey(nick))
                    return Error("CCenterServer.OnCreateRole", "nick used");
                roles[nick] = 10001 + roles.Count;
                roleServers.Add(user + "@" + q["serverId"]);
                JsonData reply = Ok("CCenterServer.OnCreateRole");
                reply["roleId"] = roles[nick];
                return reply;
            }
            case "updateUserLastServer":
                if (user == null)
                    return Error("CCenterServer.OnUpdateUserLastServer", "not logged in");
                lastServers[user] = int.Parse(q["server_id"]);
                return Ok("CCenterServer.OnUpdateUserLastServer");
            case "updateUserRoleServer":
                if (user == null)
                    return Error("CCenterServer.OnUpdateUserRoleServer", "not logged in");
                if (q["mark"] == "1")
                    roleServers.Add(user + "@" + q["server_id"]);
                else
                    roleServers.Remove(user + "@" + q["server_id"]);
                return Ok("CCenterServer.OnUpdateUserRoleServer");
            case "getCode":
            {
                if (string.IsNullOrEmpty(q["platform"]))
                    return Error("CCenterServer.OnActiveCode", "no codes for this platform");
                string code = "C" + (1000 + codes.Count) + q["platform"];
                codes.Add(code);
                JsonData reply = Ok("CCenterServer.OnActiveCode");
                reply["code"] = code;
                return reply;
            }
            case "GetIsShowAd":
            case "GetIsShareAndRate":
            {
                string func = act == "GetIsShowAd" ? "CCenterServer.OnGetIsShowAd" : "CCenterServer.OnGetIsShareAndRate";
                if (!platforms.ContainsKey(q["platform"] ?? ""))
                    return Error(func, "unknown platform");
                JsonData reply = Ok(func);
                reply["isShowAd"] = platforms[q["platform"]][0];
                reply["isRate"] = platforms[q["platform"]][1];
                reply["isShare"] = platforms[q["platform"]][1];
                return reply;
            }
            case "PushDeviceInfo_Ad":
                if (new[] { "device_id", "mac_addr", "udid", "open_udid" }.All(k => string.IsNullOrEmpty(q[k])))
                    return Error("CCenterServer.OnPushDeviceInfo_Ad", "no device id");
                return Ok("CCenterServer.OnPushDeviceInfo_Ad");
            case "AdTaskDone":
                if (string.IsNullOrEmpty(q["aid"]) || string.IsNullOrEmpty(q["tid"]))
                    return Error("CCenterServer.OnAdTaskDone", "no activity");
                return Ok("CCenterServer.OnAdTaskDone");
            case "isRegist":
            {
                JsonData reply = Ok("CCenterServer.OnIsRegist");
                reply["is_regist"] = registered.Add(q["deviceid"] ?? "") ? 0 : 1;
                return reply;
            }
            case "getOutOrderNo":
            {
                if (user == null)
                    return Error("CCenterServer.OnGetOrderIdJinLi", "not logged in");
                JsonData reply = Ok("CCenterServer.OnGetOrderIdJinLi");
                reply["submit_time"] = q["out_order_no"] + "-" + DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                return reply;
            }
            case "getTokenUrl":
            {
                if (string.IsNullOrEmpty(q["open_id"]))
                    return Error("CCenterServer.OnGetTokenUrlTencent", "no open id");
                JsonData reply = Ok("CCenterServer.OnGetTokenUrlTencent");
                reply["token_url"] = "http://127.0.0.1:" + port + "/pay?produce_id=" + q["produce_id"] + "&num=" + q["num"] + "&open_id=" + q["open_id"];
                return reply;
            }
            case "getOrderInfo":
            {
                if (string.IsNullOrEmpty(q["token"]))
                    return Error("CCenterServer.OnGetOrderInfo", "not logged in");
                JsonData reply = Ok("CCenterServer.OnGetOrderInfo");
                reply["vivoOrder"] = "V" + q["bill_no"];
                reply["vivoSignature"] = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(q["bill_no"] + q["price"])));
                return reply;
            }
            case "payment":
            case "loggedin":
                return Ok("");
            default:
                return Error("", "unknown act '" + act + "'");
        }
    }

    private JsonData LoggedIn(string uid)
    {
        string token = Guid.NewGuid().ToString("N");
        tokens[token] = uid;
        JsonData reply = Ok("CCenterServer.OnLogin");
        reply["user_id"] = uid;
        reply["token"] = token;
        return reply;
    }

    private JsonData Server(int id, string user)
    {
        object[] s = servers.First(e => (int)e[0] == id);
        JsonData server = new JsonData();
        server["id"] = id;
        server["merge_id"] = id;
        server["name"] = (string)s[1];
        server["ip"] = "127.0.0.1";
        server["port"] = port + 1;
        server["status"] = (int)s[2];
        server["hasRole"] = roleServers.Contains(user + "@" + id) ? 1 : 0;
        return server;
    }

    private static JsonData Ok(string func)
    {
        JsonData reply = new JsonData();
        reply["retCode"] = 0;
        reply["func"] = func;
        return reply;
    }

    private static JsonData Error(string func, string message)
    {
        JsonData reply = new JsonData();
        reply["retCode"] = 1;
        reply["retMsg"] = message;
        reply["func"] = func;
        return reply;
    }

    private void AcceptGate()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = gate.AcceptTcpClient();
            }
            catch (SocketException)
            {
                return;
            }
            Interlocked.Increment(ref gateConnections);
            Console.WriteLine("gate: client connected");
            new Thread(() => ReadGate(client)) { IsBackground = true }.Start();
        }
    }

    /* Reads the length-prefixed messages that the client sends and prints each one's type. */
    private void ReadGate(TcpClient client)
    {
        var model = new ProtoSerializer();
        using (client)
        {
            Stream stream = client.GetStream();
            object message;
            try
            {
                while ((message = model.DeserializeWithLengthPrefix(stream, null, null, ProtoBuf.PrefixStyle.Base128, 0,
                           field => ProtoSerializer.knownTypes.First(t => t.Value == field - 1).Key)) != null)
                {
                    Console.WriteLine("gate: " + message.GetType().FullName + string.Concat(message.GetType().GetFields()
                        .Select(f => " " + f.Name + "=" + f.GetValue(message))));
                    lock (gateMessages)
                        gateMessages.Add(message);
                }
            }
            catch (IOException)
            {
            }
        }
    }
}
