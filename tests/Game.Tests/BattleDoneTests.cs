/*
 * Drives the battle-done window through the stub engine and checks what it shows and does. Battle
 * resets the shared singletons and statics to one hero and one rival in a scene of the given type.
 * Each test then shows the window as a win or a loss, advances the frame clock with Engine.Frame
 * or Frames, and presses buttons by sending OnPress and OnClick as a touch would. It checks the
 * results through labels found by name, the printed screen, the played sounds and the current
 * scene type. Several tests run more than one battle in a row, so each case depends on Battle
 * clearing what the previous one left.
 */
using System.Linq;
using IFUI;
using SoulProtocol;
using UnityEngine;
using Xunit;

public class BattleDoneTests
{
    /// <summary>
    /// Read on every use, so it always gives the EActor that the latest Battle call stored in
    /// MRole.
    /// </summary>
    static EActor Hero
    {
        get { return LSingleton<MRole>.Instance.eRole; }
    }

    /* A battle in the scene of this type, with the hero (a warrior) at hp of 1000 and a monster. */
    static void Battle(ESceneType type, int hp = 900, uint sceneId = 101)
    {
        // The same sceneId goes to the current scene, the stage id and the chosen stage. The
        // hero's hp is out of a fixed hpmax of 1000, and mp is 30 of 120.
        Game.Settle();
        LSingleton<MScene>.Instance.CurScene = new ECsvScene { id = sceneId, name = "Forest", type = type };
        LSingleton<MScene>.Instance.StageId = sceneId;
        LSingleton<MBattleChoose>.Instance.CurrentStageId = sceneId;
        LSingleton<MRole>.Instance.eRole = new EActor { actorId = 1, type = ActorType.Role, career = CareerType.Warrior,
            xform = new GameObject("hero").transform, FinalAttr = new EAttr { hp = hp, hpmax = 1000, mp = 30, mpmax = 120 } };
        LSingleton<MBattle>.Instance.eActor = Hero;
        // The actor table holds the hero under key 1 and a player named Rival under key 2. The
        // RealTime title "Victory over Rival!" and the countdown test's check on actor 2 read
        // these entries.
        LSingleton<MScene>.Instance.GetAll().Clear();
        LSingleton<MScene>.Instance.GetAll()[1] = Hero;
        LSingleton<MScene>.Instance.GetAll()[2] = new EActor { actorId = 2, type = ActorType.Player, nick = "Rival",
            xform = new GameObject("rival").transform };
        // These are reset because one test can run several battles against the same singletons.
        // After this, played.Last() and the counts of played sounds see only this battle's sounds.
        LSingleton<MVip>.Instance.rates.Clear();
        LSingleton<CAudio>.Instance.played.Clear();
        SConfig.isShare = false;
        SConfig.isRate = false;
    }

    static void Press(string name, bool click = true)
    {
        // GameObject.Find skips inactive objects, so pressing a hidden or missing button ends in a
        // NullReferenceException on the next line.
        GameObject button = GameObject.Find(name);
        button.SendMessage("OnPress", true);
        button.SendMessage("OnPress", false);
        // With click false only the press and release are sent, so a test can check what the
        // release alone does.
        if (click)
            button.SendMessage("OnClick");
    }

    static void Frames(float seconds)
    {
        // Runs 0.1 s frames until at least the given time has passed, so Frames(5) advances the
        // clock by about five seconds in about 50 frames.
        for (float t = 0; t < seconds; t += 0.1f)
            Engine.Frame(0.1f);
    }

    static string SceneName
    {
        // The window must be showing, since Find returns only active objects.
        get { return GameObject.Find("scene name").GetComponent<UILabel>().text; }
    }

    /* Wins and skips the countdown to the revealed reward panel. */
    static void Win()
    {
        UIBattleDone.Instance.Show(UIBattleDone.Type.Done);
        // Go on gets only the press and release, then five seconds of frames pass. RewardPanel
        // checks, at its end, that the panel's children sit at x 0 after this.
        Press("Go on", false);
        Frames(5);
    }

    [Fact]
    public void Win_StopsTheHero_ClosesTheHud_AndTitlesByScene()
    {
        // Each row gives a scene type, a scene id and the title expected for them. The Pata row
        // uses the ChallengeLevel of 7 set below, and the HeroSoulRaid row uses the target nick
        // "Foe".
        var titles = new (ESceneType type, uint scene, string title)[]
        {
            (ESceneType.PVE, 102, "[ffffff]Forest[-][fe1e1c](Elite)[-][ffffff] cleared![-]"),
            (ESceneType.Hunter, 1234, "Night Stalker is defeated!"),
            (ESceneType.Team, 12, "Twin Wyrms is defeated!"),
            (ESceneType.RealTime, 1, "Victory over Rival!"),
            (ESceneType.Purgatory, 1, "Forest is purged!"),
            (ESceneType.Pata, 1, "Tower level 7"),
            (ESceneType.HeroSoulRaid, 1, "The raid on Foe succeeded!"),
            (ESceneType.World, 1, "Victory over Forest!"),
        };
        // These are set once, before the loop, because Battle does not reset them.
        LSingleton<MPata>.Instance.ChallengeLevel = 7;
        UIHeroSoulRaidConfirmation.Instance.RaidConfirmationMessage = new HeroSoulRaidDoRaidConfirm { targetNick = "Foe" };
        foreach (var t in titles)
        {
            Battle(t.type, 900, t.scene);
            // Both HUDs are created first so that the assertion below shows that the window closes
            // them.
            UIBattle.Instance.CreateUI();
            UIHeroSoulRaidBattle.Instance.CreateUI();
            UIBattleDone.Instance.Show(UIBattleDone.Type.Done);
            Assert.Equal(t.title, SceneName);
            Assert.False(UIBattle.Instance.IsActive || UIHeroSoulRaidBattle.Instance.IsActive);
            Assert.Equal("Stopped", Hero.ctrl.state);
            Assert.Equal("WIN", LSingleton<CAudio>.Instance.played.Last());
        }
    }

    [Fact]
    public void Countdown_CountsTheSeconds_ThenMovesOnOnce()
    {
        Battle(ESceneType.Purgatory);
        UIBattleDone.Instance.Show(UIBattleDone.Type.Done);
        // The countdown label is the first child of Center's first child.
        GameObject label = UIBattleDone.Instance.Center.transform.children[0].children[0].gameObject;
        Assert.Equal("5 s to continue", label.GetComponent<UILabel>().text);
        // Frames of 1.01 s cross one whole second each: one frame takes the label from 5 to 4.
        Engine.Frame(1.01f);
        Assert.Equal("4 s to continue", label.GetComponent<UILabel>().text);
        // Ten more frames run the count well past zero. The checks that follow show that moving on
        // happened only once: sound 210000 is played once, and the window parent has a single
        // TopLeft child.
        for (int i = 0; i < 10; i++)
            Engine.Frame(1.01f);
        Assert.True(LSingleton<CAI>.Instance.isPause);
        Assert.Null(LSingleton<MScene>.Instance.GetAll()[2].xform);
        Assert.NotNull(Hero.xform);
        Assert.Equal("Appear", Hero.ctrl.state);
        Assert.Equal(1, LSingleton<CAudio>.Instance.played.Count(v => v == "210000"));
        Assert.Single(UIBattleDone.Instance.WindowParent.transform.children, t => t.gameObject.name == "TopLeft");
        Assert.NotNull(GameObject.Find("fx 1030"));
    }

    [Fact]
    public void RewardPanel_ShowsBarsStarsRewardsAndTime_RevealedInTurn()
    {
        // With hp 450 of 1000 the hp bar, sprite 2013, fills to 0.45. The mp bar, sprite 2014,
        // fills to 30 / 120 = 0.25.
        Battle(ESceneType.PVE, 450);
        LSingleton<MBattle>.Instance.FinishTargets = new[] { 0, 2 };
        LSingleton<MBattle>.Instance.FinishGold = 150;
        LSingleton<MBattle>.Instance.FinishExp = 121;
        LSingleton<MBattle>.Instance.FinishWakan = 7;
        LSingleton<MBattle>.Instance.finishTime = 125;
        // With a gold rate of 1.5, the finish gold of 150 is shown as 150 / 1.5 = 100, plus 50 as
        // the VIP part.
        LSingleton<MVip>.Instance.rates[MVip.VIP_PRIVILEGE.STAGE_GOLD_RATE] = 1.5f;
        Win();
        string screen = Game.Screen;
        Assert.Contains("sprite 2101", screen);
        Assert.Contains("sprite 2013 filled 0.45", screen);
        Assert.Contains("sprite 2014 filled 0.25", screen);
        Assert.Contains("label \"Use no potion\"", screen);
        Assert.Equal(2, screen.Split('\n').Count(l => l.Contains("sprite 3158")));
        Assert.Equal(2, screen.Split('\n').Count(l => l.Contains("sprite 3182") && !l.Contains("hidden")));
        Assert.Contains("sprite 2035", screen);
        Assert.Contains("label \"100[10101015] (VIP +50)[-]\"", screen);
        Assert.Contains("label \"121\"", screen);
        Assert.Contains("label \"7\"", screen);
        // A finishTime of 125 is printed as 02:05, that is 2 minutes and 5 seconds.
        Assert.Contains("label \"Clear time  [10102315]02:05[-]\"", screen);
        GameObject panel = UIBattleDone.Instance.Center.transform.children.Last().gameObject;
        // Every child of Center's last child must be at x 0 once Win's five seconds of frames have
        // passed.
        Assert.All(panel.transform.children, t => Assert.Equal(0f, t.localPosition.x));
    }

    [Fact]
    public void Stars_OutsidePveFollowHp()
    {
        // Each row gives the hero's hp out of 1000, the expected number of unhidden 3182 sprites
        // and the title sprite. The rows 499 and 500 test either side of half of hpmax, and 800
        // gives the most stars.
        foreach (var (hp, stars, title) in new[] { (499, 1, 2033), (500, 2, 2035), (800, 3, 2034) })
        {
            Battle(ESceneType.Purgatory, hp);
            Win();
            string screen = Game.Screen;
            Assert.Equal(stars, screen.Split('\n').Count(l => l.Contains("sprite 3182") && !l.Contains("hidden")));
            Assert.Contains("sprite " + title, screen);
        }
    }

    [Fact]
    public void Buttons_ContinueBackShareAndBackToCity()
    {
        Battle(ESceneType.PVE);
        Win();
        // In a PVE battle, Continue closes this window and opens UIBattleFinishReward.
        Press("Continue");
        Assert.False(UIBattleDone.Instance.IsActive);
        Assert.True(UIBattleFinishReward.Instance.IsActive);

        Battle(ESceneType.Qualifying);
        Win();
        Press("Back to city");
        Assert.Equal(ESceneType.World, LSingleton<MScene>.Instance.SceneType);

        Battle(ESceneType.Purgatory);
        // Sharing is switched on before Show, and only three seconds of frames pass before Share
        // is pressed. Continue's second child must then read "Next".
        SConfig.isShare = true;
        UIBattleDone.Instance.Show(UIBattleDone.Type.Done);
        Press("Go on", false);
        Frames(3);
        Press("Share");
        Assert.StartsWith("Victory: I just won a battle!", ShareSDKApi.Instance.lastShare);
        Assert.Equal("Next", GameObject.Find("Continue").transform.children[1].gameObject.GetComponent<UILabel>().text);

        Battle(ESceneType.Pata);
        UIBattleDone.Instance.Show(UIBattleDone.Type.Done);
        // A Pata win shows no Go on button, and Back to city acts on its release alone, without
        // OnClick.
        Assert.Null(GameObject.Find("Go on"));
        Press("Back to city", false);
        Assert.Equal(ESceneType.World, LSingleton<MScene>.Instance.SceneType);
        Assert.False(UIBattleDone.Instance.IsActive);
    }

    [Fact]
    public void RateBox_GivesTheCareersRewards_AndRatesOrWaits()
    {
        Battle(ESceneType.Purgatory);
        // With showRateType Fail, the rate panel stays hidden even though isRate is on.
        LSingleton<MBattle>.Instance.showRateType = ShowRateType.Fail;
        SConfig.isRate = true;
        Win();
        Assert.Null(GameObject.Find("rate panel base"));

        Battle(ESceneType.Purgatory);
        LSingleton<MBattle>.Instance.showRateType = ShowRateType.None;
        SConfig.isRate = true;
        Win();
        Assert.Contains("sprite 3001", Game.Screen);
        Press("Later");
        Assert.Null(GameObject.Find("rate panel base"));

        // showRateType is not set here, so it keeps None from the case above, since Battle does
        // not reset it.
        Battle(ESceneType.Purgatory);
        SConfig.isRate = true;
        SConfig.appid = "4242";
        // The gate is connected before the win so that the reward request sent on Rate now, for
        // activity 19 and gift 1, can be looked for with Game.GateRead.
        LSingleton<GateServer.CGateServer>.Instance.Connect();
        Win();
        Press("Rate now");
        Assert.Equal("4242", IosInfo.ratedAppId);
        Assert.Null(GameObject.Find("rate panel base"));
        Assert.True(Game.GateRead<GetActRewardReq>(m => m.activityId == 19 && m.giftId == 1));
    }

    [Fact]
    public void Loss_PlaysTheEffect_ThenHintsOrQuits()
    {
        Battle(ESceneType.Pata);
        LSingleton<MPata>.Instance.EnterLevel = 3;
        LSingleton<MPata>.Instance.ChallengeLevel = 5;
        UIBattleDone.Instance.Show(UIBattleDone.Type.Fail);
        Assert.NotNull(GameObject.Find("fx 18"));
        Assert.Equal("LOSE", LSingleton<CAudio>.Instance.played.Last());
        // The Pata title uses ChallengeLevel, 5, and not EnterLevel, 3.
        Assert.Equal("Tower level 5", SceneName);
        Frames(1.2f);
        Assert.Equal(ESceneType.World, LSingleton<MScene>.Instance.SceneType);
        Assert.False(UIBattleDone.Instance.IsActive);

        Battle(ESceneType.HeroSoulRaid);
        UIHeroSoulRaidConfirmation.Instance.RaidConfirmationMessage = new HeroSoulRaidDoRaidConfirm { targetNick = "Foe" };
        // The finger is hidden first, so the assertion below shows that showing the loss makes it
        // visible again.
        LSingleton<UINewbieGuide>.Instance.Finger.SetActive(false);
        UIBattleDone.Instance.Show(UIBattleDone.Type.Fail, 501);
        Assert.Equal("The raid on Foe failed.", SceneName);
        Assert.True(LSingleton<UINewbieGuide>.Instance.Finger.activeSelf);
        Frames(1.2f);
        Assert.Contains("You lost. A blood stone would have helped.", Game.Screen);
        // The hint window opens on the press alone, and the release then moves to the World scene
        // and closes it.
        GameObject.Find("OK").SendMessage("OnPress", true);
        Assert.True(UIHintWindow.Instance.IsActive);
        GameObject.Find("OK").SendMessage("OnPress", false);
        Assert.Equal(ESceneType.World, LSingleton<MScene>.Instance.SceneType);
        Assert.False(UIHintWindow.Instance.IsActive);
        Assert.DoesNotContain("You lost.", Game.Screen);

        Battle(ESceneType.Purgatory);
        UIBattleDone.Instance.Show(UIBattleDone.Type.Fail, 501);
        // Here the move to World happens later: the scene is still Purgatory after about 5.2 s and
        // is World by about 6.2 s.
        Frames(1.2f);
        Frames(4);
        Assert.Equal(ESceneType.Purgatory, LSingleton<MScene>.Instance.SceneType);
        Frames(1);
        Assert.Equal(ESceneType.World, LSingleton<MScene>.Instance.SceneType);
    }
}
