/*
 * Holds the battle and raid screen singletons, plus a few small screens built on the shared UI
 * helpers. UIHintWindow and UISceneLabel call CreateUI and then add labels or buttons to Center.
 * UINewbieGuide switches a lazily made finger object or the UI camera. UIBattleRefReward lays
 * reward icons out in a row. UIMain turns an actor id into an icon number, falling back to the
 * player's own role.
 */
using IFUI;
using LC.NetProtocol;
using UnityEngine;

public class UIBattle : UISingleton<UIBattle>
{
}

public class UIHeroSoulRaidBattle : UISingleton<UIHeroSoulRaidBattle>
{
}

public class UIBattleFinishReward : UISingleton<UIBattleFinishReward>
{
}

public class UIHeroSoulRaidConfirmation : UISingleton<UIHeroSoulRaidConfirmation>
{
    /* The raid that the player confirmed. */
    public SoulProtocol.HeroSoulRaidDoRaidConfirm RaidConfirmationMessage;
}

public enum FailReason
{
    Default,
}

public class UIMain : UISingleton<UIMain>
{
    public FailReason BattleFailReason = FailReason.Default;

    /* The head icon of the actor's career. */
    public int GetActorCsvIcon(uint actorId)
    {
        EActor actor;
        LSingleton<MScene>.Instance.GetAll().TryGetValue(actorId, out actor);
        // If the id is not in the scene's table, TryGetValue leaves actor null and the player's
        // own role is used instead; the career value is added to 2100, so a career of 3 gives
        // 2103.
        return 2100 + (int)(actor ?? LSingleton<MRole>.Instance.eRole).career;
    }
}

/* The scene's name, shown above the screens. */
public class UISceneLabel : ErrorSingleton<UISceneLabel>
{
    public void ShowSceneName(string name)
    {
        // CreateUI runs before BoxCollider and Center are used, the same order every
        // ErrorSingleton screen here keeps.
        CreateUI();
        BoxCollider.enabled = false;
        UILogin.AddLabel(Center, "scene name", name);
    }
}

public class UINewbieGuide
{
    public enum EGuideDo
    {
        RestoreFinger,
        FingerUnEnable,
        UICameraEnable,
    }

    private GameObject finger;

    /* The guide's finger that points the player on. */
    public GameObject Finger
    {
        // Made on first use and reused after that, so Do never meets a null finger.
        get { return finger ?? (finger = new GameObject("newbie finger")); }
    }

    public void Do(EGuideDo what)
    {
        // UICameraEnable only switches the camera on; any other value shows the finger for
        // RestoreFinger and hides it for FingerUnEnable.
        if (what == EGuideDo.UICameraEnable)
            FUITool.UICamera.enabled = true;
        else
            Finger.SetActive(what == EGuideDo.RestoreFinger);
    }
}

public class UIBattleRefReward
{
    /* An icon and a count for each item, up to max. */
    public GameObject CreateRewardList(GameObject parent, ptc_msg_items items, Vector3 pos, int max)
    {
        GameObject list = FUITool.AddEmptyObject(parent, "reward list");
        list.transform.localPosition = pos;
        // Shows the smaller of items.item.Length and max, spaced 100 units apart on x (the third
        // icon sits at x = 200). items.num is read at the same index, so it must be at least as
        // long as the part shown.
        for (int i = 0; i < items.item.Length && i < max; i++)
        {
            FUISprite icon = FUISprite.Create(list, (int)items.item[i], UIWidget.Pivot.Center);
            icon.LocalPosition = new Vector3(i * 100, 0);
            new FUILabel(icon.GameObj, "x" + items.num[i], 10101815);
        }
        return list;
    }
}

public class UIHintWindow : ErrorSingleton<UIHintWindow>
{
    public void CreateHintWindow(string text, FUIEventHandler onSure, object arg, FUIEventHandler onClose)
    {
        CreateUI();
        UILogin.AddLabel(Center, "hint", text);
        new FUIButton(Center, 3072, LSingleton<MCsv>.Instance.Str("sure"), 11101610).AddEvent(FEventType.OnPress, CloseThen(onSure), arg);
        new FUIButton(Center, 3072, LSingleton<MCsv>.Instance.Str("close"), 11101610).AddEvent(FEventType.OnPress, CloseThen(onClose), arg);
    }

    /* A release closes the window, then the callback has it. */
    private FUIEventHandler CloseThen(FUIEventHandler handler)
    {
        // Fits OnPress only, since isPress is cast to bool. On release (false) the window is
        // destroyed first and the handler still runs; on press (true) it only forwards, so the
        // handler sees both phases.
        return (obj, arg, isPress) =>
        {
            if (!(bool)isPress)
                DestoryUI();
            handler(obj, arg, isPress);
        };
    }
}
