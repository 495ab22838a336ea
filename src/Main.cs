/*
 * Boots the game on its first frame and then, every frame, hands finished HTTP work back to the
 * main thread. Completed requests run their callbacks, and any replies queued through
 * MsgProducerEx are dispatched by their func name.
 */
using System.Collections.Generic;
using LitJson;
using ProtoMsg;

/* The game's start: the login scene is loaded and the login flow set going. */
public class Main : MonoSingleton<Main>
{
    /// <summary>
    /// Static, so every queued reply is dispatched by the one Update.
    /// </summary>
    private static Queue<JsonData> replies = new Queue<JsonData>();

    void Start()
    {
        NotificaitonFunc notification = NotificaitonFunc.Instance;
        LSingleton<CCenterServer>.Instance.HttpMsgRegister();
        LSingleton<CCenterServer>.Instance.Init();
        LSingleton<CCenterServer>.Instance.CreateUI(NotifyType.LoadSceneEnd);
        LSingleton<CCenterServer>.Instance.ReqIsShareAndRate();
        LSingleton<CCenterServer>.Instance.ReqIsShowAd();
    }

    public static void MsgProducerEx(JsonData reply)
    {
        replies.Enqueue(reply);
    }

    public void SetFingerActive(bool isActive)
    {
        LSingleton<UINewbieGuide>.Instance.Finger.SetActive(isActive);
    }

    void Update()
    {
        LNHttpMsgCom.Update();
        // Loops until the queue is empty, so a reply queued while dispatching is handled in this
        // same frame.
        while (replies.Count > 0)
            LSingleton<CHttpMsgDispatcher>.Instance.Dispatch(replies.Dequeue());
    }
}
