/*
 * Builds the login-flow screens on the base singletons. UILogin makes two inputs and a clickable
 * login label, then sends the typed values to the center server. The ErrorSingleton screens (tips,
 * relogin, message box, loading mask) each call CreateUI, add labels to Center, and close through
 * DestoryUI or CloseAfter. UILogin's static AddInput and AddLabel are the shared builders the
 * other screens reuse. UISelectedServer rebuilds its labels from the center server's lists on each
 * refresh.
 */
using IFUI;
using UnityEngine;

public class UILogin : UISingleton<UILogin>
{
    private UIInput account;
    private UIInput password;
    private BoxCollider loginButton;

    /// <summary>
    /// Each input or label sits on its own named child of parent.
    /// </summary>
    internal static UIInput AddInput(GameObject parent, string name)
    {
        return FUITool.AddEmptyObject(parent, name).AddComponent<UIInput>();
    }

    internal static UILabel AddLabel(GameObject parent, string name, string text)
    {
        UILabel label = FUITool.AddEmptyObject(parent, name).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    protected override void OnCreateUI()
    {
        account = AddInput(Center, "account");
        password = AddInput(Center, "password");
        // The login button is a label given a collider and an OnClick handler; no owner is set, so
        // the handler gets this GameObject as obj.
        GameObject button = AddLabel(Center, "login", LSingleton<MCsv>.Instance.Str("login")).gameObject;
        loginButton = button.AddComponent<BoxCollider>();
        FUITool.AddEvent(button, FEventType.OnClick, OnLoginClick, null);
        // Runs last, after both inputs exist, and fills them from MCenterServer's stored values.
        RefreshUI();
    }

    public void RefreshUI()
    {
        account.value = LSingleton<MCenterServer>.Instance.inputAccount;
        password.value = LSingleton<MCenterServer>.Instance.inputPassword;
    }

    public void LoginButtonGrey(bool isGrey)
    {
        // Turning the collider off stops further clicks; nothing in this file turns it back on.
        loginButton.enabled = !isGrey;
    }

    public void SetInput(string code)
    {
        account.value = code;
    }

    void OnLoginClick(object obj, object arg, object isPress)
    {
        // Greyed before Login is called, so a second click cannot send the request twice.
        LoginButtonGrey(true);
        LSingleton<CCenterServer>.Instance.Login(account.value, password.value,
            LSingleton<MCenterServer>.Instance.GetCurServerInfo().id);
    }
}

public class UIRegister : UISingleton<UIRegister>
{
    private UIInput password;

    protected override void OnCreateUI()
    {
        UILogin.AddInput(Center, "account");
        password = UILogin.AddInput(Center, "password");
    }

    public void ClearPassWord()
    {
        // Needs OnCreateUI to have run first; until then password is null.
        password.value = "";
    }
}

/* A tip that closes itself. */
public class UIErrorTips : ErrorSingleton<UIErrorTips>
{
    public void CreateMessageWindow(string text, bool isTop, float seconds)
    {
        CreateUI();
        BoxCollider.enabled = false;
        UILogin.AddLabel(Center, "tip", text);
        CloseAfter(seconds);
    }
}

public class UIRelogin : ErrorSingleton<UIRelogin>
{
    public enum Why
    {
        DelayError,
    }

    public void Relogin(bool isShow, Why why)
    {
        // Closing first means a second call replaces the window rather than stacking one; with
        // isShow false it only closes.
        DestoryUI();
        if (!isShow)
            return;
        CreateUI();
        // The key is built from the enum name, so DelayError reads "relogin_DelayError".
        UILogin.AddLabel(Center, "why", LSingleton<MCsv>.Instance.Str("relogin_" + why));
        GameObject button = UILogin.AddLabel(Center, "relogin", LSingleton<MCsv>.Instance.Str("relogin")).gameObject;
        FUITool.AddEvent(button, FEventType.OnClick, OnRelogin, null);
    }

    void OnRelogin(object obj, object arg, object isPress)
    {
        DestoryUI();
        LSingleton<CCenterServer>.Instance.ReLogin();
    }
}

public class UIMessageBox : ErrorSingleton<UIMessageBox>
{
    public void CreateMessageBox(string text, FUIEventHandler callback)
    {
        CreateUI();
        UILogin.AddLabel(Center, "text", text);
        GameObject button = UILogin.AddLabel(Center, "sure", LSingleton<MCsv>.Instance.Str("sure")).gameObject;
        // The caller's callback rides along as arg, and OnSure casts it back.
        FUITool.AddEvent(button, FEventType.OnClick, OnSure, callback);
    }

    void OnSure(object obj, object arg, object isPress)
    {
        // Closes before calling back; the callback gets the label's GameObject, a null arg, and
        // the null isPress that OnClick passes.
        DestoryUI();
        ((FUIEventHandler)arg)(obj, null, isPress);
    }
}

/* The loading mask: blocks the screen until closed or the timeout runs out. */
public class UIMomentLoad : ErrorSingleton<UIMomentLoad>
{
    public void Create(float timeout)
    {
        CreateUI();
        // CloseAfter takes the timeout in seconds, the same unit UIErrorTips passes.
        CloseAfter(timeout);
    }
}

public class UISelectedServer : UISingleton<UISelectedServer>
{
    public int MaxPage;

    protected override void OnCreateUI()
    {
        Refresh();
    }

    public void Refresh()
    {
        // Clears the old labels first, looping over a copy of the children. The recent list is
        // then added before the current page, each label showing the server name.
        foreach (Transform child in Center.transform.children.ToArray())
            Object.Destroy(child.gameObject);
        foreach (EServerInfo server in LSingleton<MCenterServer>.Instance.lastList)
            UILogin.AddLabel(Center, "last", server.name);
        foreach (EServerInfo server in LSingleton<MCenterServer>.Instance.pageList)
            UILogin.AddLabel(Center, "server " + server.id, server.name);
    }
}

public class UISelectedRole : UISingleton<UISelectedRole>
{
}

public class UICreateRole : UISingleton<UICreateRole>
{
}
