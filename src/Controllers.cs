/*
 * Controllers that pass requests on. Error boxes go through the string table, payment goes to the
 * SDK, role UI goes to the center server, and messages go to the game server over a gate TCP
 * connection. CGateServer.Connect must run, with the current server already set in MCenterServer,
 * before Send can write to the stream. A failed connect hands control back to the center server's
 * UI.
 */
using System.Net.Sockets;
using ProtoBuf;
using ProtoMsg;

public class CCommon
{
    public enum Login_Action
    {
        Center_Login_End,
    }

    public Login_Action loginAction;

    /// <summary>
    /// Keeps only the latest action; a new call overwrites it.
    /// </summary>
    public void CatchPlayerLoginAction(Login_Action action)
    {
        loginAction = action;
    }
}

public class CMessageCenter
{
    public void ShowErrorBox(string text, bool isKey)
    {
        // With isKey set, the text is a key into the string table, and MCsv.Str returns the key
        // itself when the table lacks it.
        LSingleton<UIErrorTips>.Instance.CreateMessageWindow(isKey ? LSingleton<MCsv>.Instance.Str(text) : text, true, 1.5f);
    }
}

public class CShop
{
    public void ReChargeFunc(string order, string vivoOrder, string vivoSignature)
    {
        SdkFunc.Instance.Pay(order, vivoOrder, vivoSignature);
    }
}

public class CRole
{
    /* UISelectedRole where the server has roles, else UICreateRole. */
    public void CreateUI()
    {
        LSingleton<CCenterServer>.Instance.OnSelectServer(null);
    }
}

namespace GateServer
{
    /* The connection to the current server's gate. */
    public class CGateServer
    {
        private static readonly ProtoSerializer model = new ProtoSerializer();
        private TcpClient client;

        public void Connect()
        {
            EServerInfo server = LSingleton<MCenterServer>.Instance.GetCurServerInfo();
            // Any earlier connection is closed first, so only one client is open at a time.
            if (client != null)
                client.Close();
            client = new TcpClient();
            try
            {
                // Blocks until the connection is made or refused.
                client.Connect(server.ip, server.port);
            }
            catch (SocketException e)
            {
                LUtil.LogError("gate " + server.ip + ":" + server.port + ": " + e.Message);
                // On failure the center server's UI is shown with NotifyType.HttpError.
                CloseCallBack();
            }
        }

        /* Length-prefixed; the field number tells the message's type: its key plus one. */
        public void Send(object message)
        {
            // The message's type must be in knownTypes, or this indexer throws
            // KeyNotFoundException. GetActRewardReq, whose serializer case is 157, goes out as
            // field 158, preceded by a base-128 varint length.
            int key = ProtoSerializer.knownTypes[message.GetType()];
            model.SerializeWithLengthPrefix(client.GetStream(), message, message.GetType(), PrefixStyle.Base128, key + 1);
        }

        public static void CloseCallBack()
        {
            LSingleton<CCenterServer>.Instance.CreateUI(NotifyType.HttpError);
        }
    }
}
