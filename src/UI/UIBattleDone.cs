/*
 * Builds the end-of-battle screen for a win or a loss. Show stores the outcome and an optional
 * reward id, removes the battle UI and any earlier copy of this screen, then calls CreateUI, which
 * reaches OnCreateUI. On a win it shows a scene-specific title and bottom-right controls. On most
 * scenes these are a countdown and a continue button whose end runs a camera move, despawns the
 * other actors and builds the results panel, which slides in and reveals its parts through a chain
 * of tween callbacks. On a loss it spawns an effect with OnFailDestory as its callback, which
 * either quits the stage or shows a reward hint. The fields holding panel parts are written by
 * CreateReward, read by the callback chain and cleared in OnDestoryUI.
 */
using System.Collections.Generic;
using IFUI;
using UnityEngine;
using Ao;
using LC.NetProtocol;
using Pivot = UIWidget.Pivot;

/// <summary>
/// Center, WindowParent, BoxCollider, CreateUI and DestoryUI are used here but not declared in this
/// class, so they come from the UISingleton base.
/// </summary>
public class UIBattleDone : UISingleton<UIBattleDone>
{
    /// <summary>
    /// Chosen by the caller of Show; OnCreateUI branches on it to build either the win flow or the
    /// loss flow.
    /// </summary>
    public enum Type : int
    {
        Done = 0,
        Fail = 1,
    }

    /// <summary>
    /// Must be set before CreateUI runs, because OnCreateUI reads it; Show takes care of that
    /// order.
    /// </summary>
    private Type mType = Type.Done;
    /// <summary>
    /// Zero means no reward; OnFailDestory looks up an item-effect row only when this is nonzero.
    /// </summary>
    private uint mRewardId = 0;

    private const int targetFontId = 10102315;
    private const int passRewardTitleFontId = 11101715;
    /// <summary>
    /// Same value as targetFontId; it is used as the font argument for the gold, exp and wakan
    /// amount labels.
    /// </summary>
    private const int passRewardFontId = 10102315;
    private const int passTimeLabel = 10101815;
    private const int buttonLabel = 11102315;
    /// <summary>
    /// Duration of the tween that slides panBack from `from` to `to` at the end of CreateReward.
    /// </summary>
    private const float tweenDur = 0.2f;
    /// <summary>
    /// Starting value of the countdown; OnSuccedFxDone copies it into time each time the win screen
    /// is built, so a reused instance counts from the start again.
    /// </summary>
    private const int waitTime = 5;

    /// <summary>
    /// Three slots, but only the first `target` entries are created in CreateReward; a null slot is
    /// what ends the star reveal early in OnTweenDone.
    /// </summary>
    FUISprite[] stars = null;

    /// <summary>
    /// panBack and the four bases below are children of panBase and start at the `from` offset;
    /// only panBack is tweened to `to` in this class.
    /// </summary>
    GameObject panBack = null;
    GameObject targetBase = null;
    GameObject rewardBase = null;
    GameObject passTimeBase = null;
    GameObject buttonBase = null;
    /// <summary>
    /// Chosen from the star count in CreateReward and kept hidden until OnStarDone shows it.
    /// </summary>
    FUISprite titleIcon = null;

    /// <summary>
    /// Right-anchored container for the results panel, created in CreateReward.
    /// </summary>
    GameObject panBase;
    /// <summary>
    /// Holds the countdown label and the win button; OnDone destroys it before the camera move.
    /// </summary>
    GameObject bottomRight;

    /// <summary>
    /// Set only when CreateRateBox passes its checks; either rate button destroys it.
    /// </summary>
    GameObject rateBoxBase;

    /// <summary>
    /// Off-screen start offset, 1000 units to the right of the panel anchor.
    /// </summary>
    Vector3 from = new Vector3(1000f, 0, 0);
    Vector3 to = Vector3.zero;

    /// <summary>
    /// Passed as the size-and-position vector when the title icon sprite is created.
    /// </summary>
    FVector4 titleFromScal = new FVector4(300, 152, -165, 285);

    /// <summary>
    /// Countdown counter, lowered once per OnUpdate event of the win button; once it drops below
    /// zero, OnDoneUpdate does nothing more.
    /// </summary>
    int time = waitTime;

    /// <summary>
    /// Activity row used both to look up the rate reward list and to request that reward in
    /// OnRateDone.
    /// </summary>
    uint spicalActivityId = 19;
    /// <summary>
    /// Gift key inside that activity row; it is turned into a string for the lookup and passed as
    /// an int for the request.
    /// </summary>
    int rateGiftId = 1;

    /// <summary>
    /// Counts update ticks after the fail hint opens; OnFailUpdate quits the stage on the fifth
    /// tick.
    /// </summary>
    int failTime = 0;

    /// <summary>
    /// Restores the guide finger, pops the camera shot pushed by MoveCamera (handing it the
    /// callback) and forces the role idle.
    /// </summary>
    void onDestoryToReset(UIMoviePlayer.MovieCallback call)
    {
        LSingleton<UINewbieGuide>.Instance.Do(UINewbieGuide.EGuideDo.RestoreFinger);
        ResetCamera(call);
        LSingleton<MRole>.Instance.eRole.ctrl.ForceIdle();
    }
    /// <summary>
    /// Drops the references to the panel parts built by OnSuccedFxDone and CreateReward.
    /// </summary>
    protected override void OnDestoryUI()
    {
        bottomRight = null;
        panBase = null;
        stars = null;
        panBack = null;
        targetBase = null;
        rewardBase = null;
        passTimeBase = null;
        buttonBase = null;
        titleIcon = null;
    }
    /// <summary>
    /// Stops the role, tears down the battle UI and stores the outcome before CreateUI, because
    /// OnCreateUI reads mType and OnFailDestory reads mRewardId. If Center still exists, the old
    /// screen is destroyed first so that a second call rebuilds it from scratch.
    /// </summary>
    public void Show(Type type, uint rewardId = 0)
    {
        LSingleton<MRole>.Instance.eRole.ctrl.StopMove(true);
        UIBattle.Instance.DestoryUI();
        mType = type;
        mRewardId = rewardId;
        if (Center != null) DestoryUI();
        if (UIHeroSoulRaidBattle.Instance.IsActive)
        {
            UIHeroSoulRaidBattle.Instance.DestoryUI();
        }
        CreateUI();
    }
    protected override void OnCreateUI()
    {
        switch (mType)
        {
            case Type.Done:
                {
                    // A win clears any fail reason left on the main UI.
                    UIMain.Instance.BattleFailReason = FailReason.Default;
                    BoxCollider.enabled = false;
                    // The bottom-right controls are built before the title is worked out; the
                    // countdown they start drives the rest of the win flow.
                    OnSuccedFxDone();
                    string title = "";
                    switch (LSingleton<MScene>.Instance.CurScene.type)
                    {
                        case ESceneType.PVE:
                            {
                                // Text uses bracketed hex codes to set a colour and [-] to end it.
                                // For a Hard stage the result is a white name, then
                                // "[-][e368ff](hard)[-][ffffff]", then the battlePass string and a
                                // closing "[-]".
                                title = "[ffffff]" + LSingleton<MScene>.Instance.CurScene.name;
                                // A StageId of zero skips the stage lookup and uses the Common
                                // tag.
                                if (LSingleton<MScene>.Instance.StageId != 0)
                                {
                                    ECsvInstance ins = LSingleton<MCsv>.Instance.Get<ECsvInstance>(LSingleton<MScene>.Instance.StageId);
                                    switch (ins.degree)
                                    {
                                        case EStageDegree.Common:
                                            {
                                                title += "[-][52fe9c](" + LSingleton<MCsv>.Instance.Str("common") + ")[-][ffffff]";
                                            }
                                            break;
                                        case EStageDegree.Hard:
                                            {
                                                title += "[-][e368ff](" + LSingleton<MCsv>.Instance.Str("hard") + ")[-][ffffff]";
                                            }
                                            break;
                                        case EStageDegree.Elite:
                                            {
                                                title += "[-][fe1e1c](" + LSingleton<MCsv>.Instance.Str("elite") + ")[-][ffffff]";
                                            }
                                            break;
                                        // Any other degree gets the same tag as Common.
                                        default:
                                            {
                                                title += "[-][52fe9c](" + LSingleton<MCsv>.Instance.Str("common") + ")[-][ffffff]";
                                            }
                                            break;
                                    }
                                }
                                else
                                {
                                    title += "[-][52fe9c](" + LSingleton<MCsv>.Instance.Str("common") + ")[-][ffffff]";
                                }

                                title += LSingleton<MCsv>.Instance.Str("battlePass") + "[-]";
                            }
                            break;
                        case ESceneType.Hunter:
                            {
                                // The hunter row is the last decimal digit of the scene id; scene
                                // 1203 reads hunter row 3.
                                uint hunterid = LSingleton<MScene>.Instance.CurScene.id % 10;
                                ECsvHunter entHunter = LSingleton<MCsv>.Instance.Get<ECsvHunter>(hunterid);
                                title = LSingleton<MCsv>.Instance.Str("battle_done_hunter", entHunter.name);
                            }
                            break;
                        case ESceneType.Team:
                            {
                                // The team stage row is the scene id times ten; scene 42 reads
                                // stage row 420.
                                uint stageId = LSingleton<MScene>.Instance.CurScene.id * 10;
                                ECsvInstance ins = LSingleton<MCsv>.Instance.Get<ECsvInstance>(stageId);
                                title = LSingleton<MCsv>.Instance.Str("battle_done_hunter", ins.boss);
                            }
                            break;
                        case ESceneType.Qualifying:
                        case ESceneType.RealTime:
                            {

                                // The title uses the nick of the first Player actor found. If
                                // there is none, the title stays empty and is not shown.
                                Dictionary<uint, EActor> all = LSingleton<MScene>.Instance.GetAll();
                                foreach (EActor item in all.Values)
                                {
                                    if (item.type == ActorType.Player)
                                    {
                                        title = LSingleton<MCsv>.Instance.Str("battle_done_qualifying", item.nick);
                                        break;
                                    }
                                }
                            }
                            break;
                        case ESceneType.Purgatory:
                            {
                                title = LSingleton<MCsv>.Instance.Str("battle_done_purgatory", LSingleton<MScene>.Instance.CurScene.name);
                            }
                            break;
                        case ESceneType.Pata:
                            {
                                title = LSingleton<MCsv>.Instance.Str("pata_3", LSingleton<MPata>.Instance.ChallengeLevel.ToString());
                            }
                            break;
                        case ESceneType.HeroSoulRaid:
                            // Exceptions are logged and swallowed, so a failure here leaves the
                            // title empty and the win flow goes on.
                            try
                            {
                                LSingleton<UINewbieGuide>.Instance.Do(UINewbieGuide.EGuideDo.RestoreFinger);
                                var confirmationMessage = UIHeroSoulRaidConfirmation.Instance.RaidConfirmationMessage;
                                if (confirmationMessage != null)
                                {
                                    title = LSingleton<MCsv>.Instance.Str("herosoulraid_raid_success", confirmationMessage.targetNick);
                                }
                            }
                            catch (System.Exception e)
                            {
                                LUtil.LogError(e.ToString());
                            }
                            break;
                        default:
                            {
                                // Other scene types reuse the qualifying format with the scene
                                // name.
                                title = LSingleton<MCsv>.Instance.Str("battle_done_qualifying", LSingleton<MScene>.Instance.CurScene.name);
                            }
                            break;
                    }
                    // An empty title, for example when no Player actor or raid message was found,
                    // is not shown at all.
                    if (!string.IsNullOrEmpty(title)) LSingleton<UISceneLabel>.Instance.ShowSceneName(title);
                    LSingleton<CAudio>.Instance.PlayVoice(VOICE_T.WIN);
                }
                break;
            case Type.Fail:
                {
                    // The loss flow does not end the stage here; that happens in OnFailDestory,
                    // which is handed to the effect spawn as a callback.
                    AssetManager<FxManager>.Instance.ReqEasySpawn(18u, transform, null, null, OnFailDestory, null);
                    LSingleton<CAudio>.Instance.PlayVoice(VOICE_T.LOSE);
                    
					switch(LSingleton<MScene>.Instance.CurScene.type)
					{
					case ESceneType.Pata:
						{
							// The level label appears only when the entered level differs from the
							// challenge level.
							if(!(LSingleton<MPata>.Instance.EnterLevel == LSingleton<MPata>.Instance.ChallengeLevel))
							{
								LSingleton<UISceneLabel>.Instance.ShowSceneName(LSingleton<MCsv>.Instance.Str("pata_3", LSingleton<MPata>.Instance.ChallengeLevel.ToString()));
							}
						}
						break;
                        case ESceneType.HeroSoulRaid:
                            {
                                Main.Instance.SetFingerActive(true);
                                var confirmationMessage = UIHeroSoulRaidConfirmation.Instance.RaidConfirmationMessage;
                                if (confirmationMessage != null)
                                {
                                    // string.Format puts the target nick into the failed-raid
                                    // text.
                                    LSingleton<UISceneLabel>.Instance.ShowSceneName(string.Format(LSingleton<MCsv>.Instance.Str("herosoulraid_raid_failed"), confirmationMessage.targetNick));
                                }
                            }
							break;
					}



                }
                break;
        }
    }

    /// <summary>
    /// Builds the bottom-right win controls in one of two layouts. Pata and HeroSoulRaid get a
    /// single back-to-city button with no countdown, so MoveCamera and the results panel never run
    /// for them. All other scenes get a countdown label and a button that both lead to OnDone.
    /// </summary>
    void OnSuccedFxDone()
    {
        if (LSingleton<MScene>.Instance.CurScene.type == ESceneType.Pata
            || LSingleton<MScene>.Instance.CurScene.type == ESceneType.HeroSoulRaid)
        {
            bottomRight = FUITool.MakeAnchor(UIAnchor.Side.BottomRight, Center, FUITool.GetScreenScal());
            FUIButton done = new FUIButton(bottomRight, 3072, LSingleton<MCsv>.Instance.Str("go_back_city"), 12101612);
            done.LocalPosition = new Vector3(-183, 45);
            LSingleton<UINewbieGuide>.Instance.Do(UINewbieGuide.EGuideDo.UICameraEnable);
            done.AddEvent(FEventType.OnPress, OnBackCity);
        }
        else
        {
            // Reset on every build, because the singleton instance is reused from one battle to
            // the next.
            time = waitTime;

            bottomRight = FUITool.MakeAnchor(UIAnchor.Side.BottomRight, Center, FUITool.GetScreenScal());
            // The label first reads the full count, for example "5" followed by the battle_done
            // text.
            FUILabel label = FUI.Label(bottomRight, time + LSingleton<MCsv>.Instance.Str("battle_done"), 11101613, Pivot.Center, new FVector2(-183, 106));
            FUIButton done = new FUIButton(bottomRight, 3072, LSingleton<MCsv>.Instance.Str("Enterlimit"), 12101612);
            done.LocalPosition = new Vector3(-183, 45);

            done.AddEvent(FEventType.OnPress, OnPressDone);
            // The label is passed as the event arg so that OnDoneUpdate can rewrite it.
            done.AddEvent(FEventType.OnUpdate, OnDoneUpdate, label);

            // Lowered once here so that the first update shows 4 rather than repeating 5.
            time--;
        }
    }

    /// <summary>
    /// Runs on each OnUpdate event of the button. Trace from 4: label "4", time 3; ... label "1",
    /// time 0; the next call sees time below 1, runs OnDone and sets time to -1, after which every
    /// call returns early, so OnDone fires only once from here.
    /// </summary>
    void OnDoneUpdate(object obj, object arg, object isPress)
    {
        if (time < 0) return;

        if (time < 1)
        {
            OnDone(0);
        }
        else
        {
            ((FUILabel)arg).text = time + LSingleton<MCsv>.Instance.Str("battle_done");
        }

        time--;
    }

    /// <summary>
    /// isPress is true on press-down, which plays the button animation, and false on release, which
    /// finishes the countdown at once.
    /// </summary>
    void OnPressDone(object obj, object arg, object isPress)
    {
        if (!((bool)isPress))
        {
            OnDone(0);
        }
        else
        {
            FUIButton btn = ((FUIButton)obj);
            FUITool.UIAnimation(btn.transform, (uint)FUITool.EUIAnimation.MagnifyBlinkZero);
        }
    }

    /// <summary>
    /// DestroyImmediate removes the countdown and button before the camera move starts, so the
    /// button cannot run OnDone again.
    /// </summary>
    void OnDone(int instanceID)
    {
        if (bottomRight != null)
        {
            GameObject.DestroyImmediate(bottomRight);
        }
        MoveCamera();
    }

    /// <summary>
    /// For PVE the role is first moved to the current zone's start position at terrain height and
    /// the camera is refreshed. The shot then looks from a point 4.7 units in front of the role,
    /// raised by 0.85 of its height, toward a point 0.6 units to its left and 1 unit ahead, raised
    /// by 0.6 of its height. For a role height of 2, the eye rises by 1.7 and the target by 1.2.
    /// </summary>
    void MoveCamera()
    {
        if (LSingleton<MScene>.Instance.SceneType == ESceneType.PVE)
        {
            Vector3 vi = LSingleton<UIBattleDoorCtrl>.Instance.GetCurrentZoneInitPos();
            vi.y = LSingleton<MScene>.Instance.GetTerrainHeight(vi, 0);
            LSingleton<MRole>.Instance.eRole.ctrl.ForceIdle();
            LSingleton<MRole>.Instance.eRole.xform.position = vi;
            LSingleton<MRole>.Instance.camera.UpdateCamera();
        }
        EActor eRole = LSingleton<MRole>.Instance.eRole;
        Vector3 eyeAt = eRole.xform.position + eRole.xform.right * (-0.6f) + eRole.xform.forward * 1.0f;
        float roleHeight = eRole.avatar.height;
        eyeAt.y += roleHeight * 0.6f;

        // The camera anchor is aligned with the role's position, scale and rotation so that its
        // forward vector matches the role's facing. It is then hidden, because it is only needed
        // to work out the eye position.
        GameObject goAnchor = LSingleton<MRole>.Instance.camera.GetCameraAnchor();
        goAnchor.transform.position = eRole.xform.position;
        goAnchor.transform.localScale = eRole.xform.localScale;
        goAnchor.transform.localEulerAngles = eRole.xform.localEulerAngles;

        Vector3 eye = goAnchor.transform.position + goAnchor.transform.forward * (4.7f);
        eye.y += roleHeight * 0.85f;

        goAnchor.SetActive(false);

        // The move takes 0.7 as its duration.
        UIMoviePlayer.MovieShot shot = UIMovieShot.MakeCameraMoveShot(eye, eyeAt, 0.7f);

        // The shot is queued between StartPushShot and EndPushShot; OnMoveCamera is passed to
        // EndPushShot as its callback. ResetCamera later pops this shot.
        LSingleton<CMovie>.Instance.GetPlayer().StartPushShot();
        LSingleton<CMovie>.Instance.GetPlayer().PushShot(shot);
        LSingleton<CMovie>.Instance.GetPlayer().EndPushShot(OnMoveCamera);
    }

    /// <summary>
    /// Runs after the camera move. It pauses the AI, despawns every actor except Role-type actors
    /// and those without a transform, plays the role's appear show with a career-specific effect
    /// and voice, and then builds the results panel.
    /// </summary>
    void OnMoveCamera(object arg = null)
    {
        LSingleton<UINewbieGuide>.Instance.Do(UINewbieGuide.EGuideDo.FingerUnEnable);
        LSingleton<CAI>.Instance.Pause(true);
		// 战斗结束后不做战斗，怪物指标归零
		var all = LSingleton<MScene>.Instance.GetAll();
		foreach (EActor actor in all.Values)
        {
            if (actor.type == ActorType.Role
                || actor.xform == null)
            {
                continue;
            }
            AssetManager<ActorManager>.Instance.ReqDespawn(actor);
        }

        LSingleton<MRole>.Instance.eRole.ctrl.PlayShow(UShow.Appear);

        // These defaults apply to every career except Warrior and Runner.
        uint fxId = 1060;
        uint voice = 210060;
        switch (LSingleton<MRole>.Instance.eRole.career)
        {
            case CareerType.Warrior:
                {
                    fxId = 1030;
                    voice = 210000;
                }
                break;
            case CareerType.Runner:
                {
                    fxId = 1090;
                    voice = 210030;
                }
                break;
        }
        AssetManager<FxManager>.Instance.ReqSpawnArray(fxId, LSingleton<MRole>.Instance.eRole.avatar, true);
        LSingleton<CAudio>.Instance.PlayVoice(voice);


        CreateReward();
    }

    /// <summary>
    /// Pops the shot pushed in MoveCamera; the callback decides what comes next, either the finish
    /// reward screen or leaving the stage.
    /// </summary>
    void ResetCamera(UIMoviePlayer.MovieCallback call)
    {
        LSingleton<CMovie>.Instance.GetPlayer().PopShot(call);
    }

    /// <summary>
    /// Builds a top-left portrait of MBattle's actor with hp and mp bars, then the right-hand
    /// results panel. The float cast makes each fill ratio a floating-point division, so 300 of
    /// 1200 hp gives 0.25.
    /// </summary>
    void CreateReward()
    {
        EActor eActor = LSingleton<MBattle>.Instance.eActor;

        GameObject lefTop = FUITool.AddEmptyObject(WindowParent, "TopLeft");
        lefTop.transform.localPosition = FUITool.GetAnchorPos(UIAnchor.Side.TopLeft, FUITool.GetScreenScal());

        FUI.SpriteWithId(lefTop, 2012, Pivot.TopLeft, new FVector4(335, 88, 0, 0));
        FUI.OneSpriteButtonWidthId(lefTop, UIMain.Instance.GetActorCsvIcon(eActor.actorId), new FVector4(0, 0, 44, -43.6f));

        FUISprite hp = FUI.SpriteWithId(lefTop, 2013, Pivot.Left, new FVector4(0, 0, 82, -25));
        hp.Type = UISprite.Type.Filled;
        hp.FillDirection = UISprite.FillDirection.Horizontal;
        hp.FillAmount = (float)eActor.FinalAttr.hp / eActor.FinalAttr.hpmax;

        FUISprite mp = FUI.SpriteWithId(lefTop, 2014, Pivot.Left, new FVector4(0, 0, 89, -44));
        mp.Type = UISprite.Type.Filled;
        mp.FillDirection = UISprite.FillDirection.Horizontal;
        mp.FillAmount = (float)eActor.FinalAttr.mp / eActor.FinalAttr.mpmax;

        // The UI camera is switched back on, if it is off, so that the panel's buttons can take
        // input.
        if (!FUITool.UICamera.enabled) FUITool.UICamera.enabled = true;

        panBase = FUITool.MakeAnchor(UIAnchor.Side.Right, Center, FUITool.GetScreenScal());

        panBack = FUITool.AddEmptyObject(panBase, "pan back");
        panBack.transform.localPosition = from;

        targetBase = FUITool.AddEmptyObject(panBase, "target base");
        targetBase.transform.localPosition = from;

        // starBase is not moved to `from`, so the stars and the title icon sit at their own
        // positions while the other parts start off-screen.
        GameObject starBase = FUITool.AddEmptyObject(panBase, "star base");

        rewardBase = FUITool.AddEmptyObject(panBase, "reward base");
        rewardBase.transform.localPosition = from;

        passTimeBase = FUITool.AddEmptyObject(panBase, "time base");
        passTimeBase.transform.localPosition = from;

        buttonBase = FUITool.AddEmptyObject(panBase, "button base");
        buttonBase.transform.localPosition = from;


        //pan back
        FUI.SpriteWithId(panBack, 3070, Pivot.Center, new FVector4(680, 720, 0, 0));
        // line
        FUI.SpriteWithId(targetBase, 5008, Pivot.Center, new FVector4(300, 7, -160, 190));
        FUI.SpriteWithId(targetBase, 5008, Pivot.Center, new FVector4(300, 7, -160, 20));





        //target
        stars = new FUISprite[3];
        // Number of earned stars, a per-row done flag and the row texts; the defaults give three
        // rows with empty names.
        int target = 3;
        bool[] ts = { false, false, false };
        string[] targetNames = { "", "", "" };
        if (LSingleton<MScene>.Instance.SceneType == ESceneType.PVE)
        {
            // In PVE each entry of FinishTargets is a row index to mark as done, and the star
            // count equals the number of entries. Names come from the current stage's row when it
            // has any.
            target = LSingleton<MBattle>.Instance.FinishTargets.Length;
            foreach (int i in LSingleton<MBattle>.Instance.FinishTargets) ts[i] = true;
            ECsvInstance ci = LSingleton<MCsv>.Instance.Get<ECsvInstance>(LSingleton<MBattleChoose>.Instance.CurrentStageId);
            if (ci.target != null)
            {
                targetNames = ci.target;
            }
        }
        else
        {
            // Outside PVE the stars come from remaining hp: the first is always earned, the second
            // at 50% or more and the third at 80% or more. 700 of 1000 hp gives 0.7, which is two
            // stars.
            ts[0] = true;
            target = 1;
            if ((float)LSingleton<MRole>.Instance.eRole.FinalAttr.hp / LSingleton<MRole>.Instance.eRole.FinalAttr.hpmax >= 0.5f)
            {
                ts[1] = true;
                target = 2;
            }
            if ((float)LSingleton<MRole>.Instance.eRole.FinalAttr.hp / LSingleton<MRole>.Instance.eRole.FinalAttr.hpmax >= 0.8f)
            {
                ts[2] = true;
                target = 3;
            }
            targetNames[0] = LSingleton<MCsv>.Instance.Str("battle_done_targe1");
            targetNames[1] = LSingleton<MCsv>.Instance.Str("battle_done_targe2");
            targetNames[2] = LSingleton<MCsv>.Instance.Str("battle_done_targe3");
        }

        // Rows are placed at y 145, 105 and 65; only rows marked done get the check sprite, but
        // every row gets its label.
        Vector3 targetPos = new Vector3(-290, 145);
        for (int i = 0; i < 3; i++)
        {
            GameObject tOne = FUITool.AddEmptyObject(targetBase, "one target");
            tOne.transform.localPosition = targetPos;

            if (ts[i])
            {
                FUI.SpriteWithId(tOne, 3158, Pivot.Center, new FVector4(40, 40, 0, 0));
            }

            FUI.Label(tOne, targetNames[i], targetFontId, Pivot.Left, new FVector2(25, -5));

            targetPos.y -= 40;
        }

        //stars
        if (target > 0)
        {
            // Stars sit 65 units apart at x -230, -165 and -100 and start hidden. Slots at or
            // beyond the star count stay null.
            stars[0] = FUI.SpriteWithId(starBase, 3182, Pivot.Center, new FVector4(0, 0, -230, 230));
            stars[0].Active = false;
        }

        if (target > 1)
        {
            stars[1] = FUI.SpriteWithId(starBase, 3182, Pivot.Center, new FVector4(0, 0, -165, 230));
            stars[1].Active = false;
        }

        if (target > 2)
        {
            stars[2] = FUI.SpriteWithId(starBase, 3182, Pivot.Center, new FVector4(0, 0, -100, 230));
            stars[2].Active = false;
        }

        // Three stars pick sprite 2034, two pick 2035, and zero or one keep 2033.
        int titleId = 2033;
        if (target > 2)
        {
            titleId = 2034;
        }
        else if (target > 1)
        {
            titleId = 2035;
        }
        titleIcon = FUI.SpriteWithId(starBase, titleId, Pivot.Center, titleFromScal);
        titleIcon.Active = false;

        FUI.Label(rewardBase, LSingleton<MCsv>.Instance.Str("battleFinishReward"), passRewardTitleFontId, Pivot.Center, new FVector2(-165.0f, -13.0f));

        // The gold row appears only when some gold was earned.
        if (LSingleton<MBattle>.Instance.FinishGold > 0)
        {
            FUI.SpriteWithId(rewardBase, 3022, Pivot.Center, new FVector4(40, 40, -266, -60));

            //处理VIP条件
            bool hasVIP = LSingleton<CVip>.Instance.Validate(MVip.VIP_PRIVILEGE.STAGE_GOLD_RATE);
            if (hasVIP)
            {
                float rate = LSingleton<CVip>.Instance.GetRate(MVip.VIP_PRIVILEGE.STAGE_GOLD_RATE);
                // FinishGold is treated as the total including the VIP bonus. The base is
                // ceil(total / rate) and the bonus is the rest: a total of 150 at rate 1.5 gives a
                // base of 100 and shows "100 (VIP +50)".
                int reward = LSingleton<MBattle>.Instance.FinishGold - Mathf.CeilToInt(LSingleton<MBattle>.Instance.FinishGold / rate);

                new FUILabel(rewardBase, (LSingleton<MBattle>.Instance.FinishGold - reward).ToString() + "[10101015] (VIP +" +
                    reward.ToString() + ")[-]", passRewardFontId, Pivot.Left, new FVector2(-226, -60));
            }
            else
            {
                new FUILabel(rewardBase, LSingleton<MBattle>.Instance.FinishGold.ToString(), passRewardFontId, Pivot.Left, new FVector2(-226, -60));
            }
            //end
        }

        if (LSingleton<MBattle>.Instance.FinishExp > 0)
        {
            FUI.SpriteWithId(rewardBase, 3140, Pivot.Center, new FVector4(50, 30, -266, -100));

            bool hasVIP = LSingleton<CVip>.Instance.Validate(MVip.VIP_PRIVILEGE.STATE_EXP_RATE);
            if (hasVIP)
            {
                float rate = LSingleton<CVip>.Instance.GetRate(MVip.VIP_PRIVILEGE.STATE_EXP_RATE);
                // Same split as gold, using the exp-rate privilege: a total of 90 at rate 1.2
                // gives a base of 75 and a bonus of 15.
                int reward = LSingleton<MBattle>.Instance.FinishExp - Mathf.CeilToInt(LSingleton<MBattle>.Instance.FinishExp / rate);

                new FUILabel(rewardBase, (LSingleton<MBattle>.Instance.FinishExp - reward).ToString() + "[10101015] (VIP +" +
                    reward.ToString() + ")[-]", passRewardFontId, Pivot.Left, new FVector2(-226, -100));
            }
            else
            {
                new FUILabel(rewardBase, LSingleton<MBattle>.Instance.FinishExp.ToString(), passRewardFontId, Pivot.Left, new FVector2(-226, -100));
            }
            //end
        }

        // Wakan has no VIP split and appears only when positive.
        if (LSingleton<MBattle>.Instance.FinishWakan > 0)
        {
            FUI.SpriteWithId(rewardBase, 16003, Pivot.Center, new FVector4(50, 50, -266, -145));

            new FUILabel(rewardBase, LSingleton<MBattle>.Instance.FinishWakan.ToString(), passRewardFontId, Pivot.Left, new FVector2(-226, -145));
        }


        FUIButton done = null, share = null;

        // Qualifying, RealTime and GuildWar show only a back-to-city button that leaves the stage.
        // Other scenes show the pass time and a continue button that opens the finish reward
        // screen.
        if (LSingleton<MScene>.Instance.SceneType == ESceneType.Qualifying || LSingleton<MScene>.Instance.SceneType == ESceneType.RealTime ||
            LSingleton<MScene>.Instance.SceneType == ESceneType.GuildWar)
        {
            done = new FUIButton(buttonBase,
                 3072, 2072,
                 LSingleton<MCsv>.Instance.Str("go_back_city"), buttonLabel);
            done.TopSprite.LocalPosition = new Vector3(66.0f, 0, 0);
            done.Label.LocalPosition = new Vector3(-14, 0f, 0);
            done.LocalPosition = new Vector3(-165, -300);
            done.AddEvent(FEventType.OnClick, OnBackScene);
        }
        else
        {
            FUI.SpriteWithId(passTimeBase, 3059, Pivot.Center, new FVector4(300, 56, -165, -210));

            int pass = LSingleton<MBattle>.Instance.finishTime;
            // Seconds are split into zero-padded minutes and seconds: 125 gives m = 2, s = 5 and
            // "02:05". Minutes above 99 simply print more digits.
            int m = pass / 60;
            int s = pass % 60;
            string passLabel = LSingleton<MCsv>.Instance.Str("battleFinishtime") + "  [10102315]" + (m > 9 ? m.ToString() : ("0" + m)) + ":" + (s > 9 ? s.ToString() : ("0" + s)) + "[-]";
            FUI.Label(passTimeBase, passLabel, passTimeLabel, Pivot.Center, new FVector2(-165, -210));

            done = new FUIButton(buttonBase,
                 3072, 2072,
                 LSingleton<MCsv>.Instance.Str("task_pass"), buttonLabel);
            done.TopSprite.LocalPosition = new Vector3(66.0f, 0, 0);
            done.Label.LocalPosition = new Vector3(-14, 0f, 0);
            done.GameObj.transform.localPosition = new Vector3(-165, -300);
            done.AddEvent(FEventType.OnClick, OnContinue);

            // With sharing enabled, the continue button is narrowed to 116x68 and moved left to x
            // -233, and a share button of the same size is placed to its right at x -91.
            if (SConfig.isShare)
            {
                done.Label.text = LSingleton<MCsv>.Instance.Str("task_pass_two");
                done.TopSprite.transform.localPosition = new Vector3(32.0f, 0, -18);
                done.BackSprite.LocalScal = new Vector3(116.0f, 68.0f, 0);
                done.BoxCollider.size = new Vector3(116.0f, 68.0f, 0);
                done.GameObj.transform.localPosition = new Vector3(-233, -300);

                share = new FUIButton(buttonBase,
                                3072, 2072,
                                LSingleton<MCsv>.Instance.Str("share"), buttonLabel);
                share.TopSprite.LocalPosition = new Vector3(32.0f, 0, 0);
                share.BackSprite.LocalScal = new Vector3(116.0f, 68.0f, 0);
                share.BoxCollider.size = new Vector3(116.0f, 68.0f, 0);
                share.Label.LocalPosition = new Vector3(-14, 0f, 0);
                share.LocalPosition = new Vector3(-91, -300);
                share.AddEvent(FEventType.OnClick, OnShare);
            }
        }

        // OnBackTween starts the reveal chain once panBack arrives. The rate box is created
        // straight away, without waiting for the chain.
        UITweener.BeginTweenPosition(panBack, from, to, false, OnBackTween, null, tweenDur, UITweener.Method.BounceIn, UITweener.Style.Loop, 0f, false, 0);
        CreateRateBox();
    }

    /// <summary>
    /// Overlays a rating prompt unless the rate type is Fail or rating is turned off in config. The
    /// reward list is read from the activity row's gift entry keyed by rateGiftId, then by "reward"
    /// plus the career's integer value; rateGiftId 1 with career value 2 reads
    /// gift["1"]["reward2"].
    /// </summary>
    public void CreateRateBox()
    {
        if (LSingleton<MBattle>.Instance.showRateType == ShowRateType.Fail)
        {
            return;
        }
        if (!SConfig.isRate)
        {
            return;
        }

        rateBoxBase = FUITool.AddEmptyObject(Center, "rate panel base");

        FUISprite bkg = FUISprite.Create(rateBoxBase, 5009, Pivot.Center);
        bkg.LocalScal = new Vector3(618.0f, 365.0f);

        FUILabel rateTYLabel = new FUILabel(rateBoxBase, LSingleton<MCsv>.Instance.Str("rate_tip"), 10111510);
        rateTYLabel.LocalPosition = new Vector3(-13, 80);


        ECsvActivity csv = LSingleton<MCsv>.Instance.Get<ECsvActivity>(spicalActivityId);

        FUIScrollGroup sg = new FUIScrollGroup(rateBoxBase,
                                                    new Vector2(68, -15),
                                                    new Vector4(-50, 0, 478.0f, 160.0f),
                                                    new Vector2(20, 1),
                                                    FUIScrollGroup.STYLE.HORIZONTAL, true);

        ptc_msg_items pim = LSingleton<MActivity>.Instance.GetRewardList(csv.gift[rateGiftId.ToString()]["reward" + ((int)LSingleton<MRole>.Instance.eRole.career).ToString()].ToUInt32());

        GameObject rlGo = LSingleton<UIBattleRefReward>.Instance.CreateRewardList(sg.GameObj, pim,
                                                                    new Vector3(-350, 0, 0), 10);
        // The list is scaled to 80% so that it fits the 478-wide scroll area.
        rlGo.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
        sg.AddObject(rlGo);


        FUIButton doneBtn = new FUIButton(rateBoxBase,
                                            3072,
                                            LSingleton<MCsv>.Instance.Str("rate_now"), 11101610);
        doneBtn.LocalPosition = new Vector3(-147, -125);
        doneBtn.AddEvent(FEventType.OnClick, OnRateDone);

        FUIButton backBtn = new FUIButton(rateBoxBase,
                                            3072,
                                            LSingleton<MCsv>.Instance.Str("rate_late"), 11101610);
        backBtn.LocalPosition = new Vector3(132, -125);
        backBtn.AddEvent(FEventType.OnClick, OnRateLateDone);

    }

    /// <summary>
    /// Opens the rating page with the configured app id, requests the activity gift and closes the
    /// box. The box closes whatever the reward request returns.
    /// </summary>
    void OnRateDone(object obj, object arg, object isPress)
    {
        IosInfo.OpenRate(SConfig.appid);

        LSingleton<CActivity>.Instance.ReqGetReward((int)spicalActivityId, rateGiftId, null);

        GameObject.Destroy(rateBoxBase);
    }

    /// <summary>
    /// Closes the prompt without requesting the gift.
    /// </summary>
    void OnRateLateDone(object obj, object arg, object isPress)
    {
        GameObject.Destroy(rateBoxBase);
    }

    /// <summary>
    /// Passes the localized share content, title and description to the share API as News content.
    /// </summary>
    void OnShare(object obj, object arg, object isPress)
    {
        Debug.Log("OnShare");
        ShareSDKApi.Instance.ShowWeChatMuneWithContent(
                                  LSingleton<MCsv>.Instance.Str("share_content"),
                                  LSingleton<MCsv>.Instance.Str("share_title"),
                                  LSingleton<MCsv>.Instance.Str("share_des"),
                                  cn.sharesdk.unity3d.ContentType.News,
                                  "www.baidu.com", "http://game.example/p/index.html", "Icon", false
                                  );
    }

    /// <summary>
    /// Destroys the screen, then pops the camera shot; OnContinueMoveResetCall opens the finish
    /// reward UI when the pop calls back.
    /// </summary>
    void OnContinue(object obj, object arg, object isPress)
    {
        DestoryUI();
        onDestoryToReset(OnContinueMoveResetCall);
    }

    void OnContinueMoveResetCall(object arg)
    {
        UIBattleFinishReward.Instance.CreateUI();
    }

    /// <summary>
    /// Callback for the pop started by OnBackScene; leaving the stage waits until the camera shot
    /// has been popped.
    /// </summary>
    void OnBackSceneMoveResetCall(object arg)
    {
        LSingleton<CScene>.Instance.QuitStage();
    }

    void OnBackScene(object obj, object arg, object isPress)
    {
        onDestoryToReset(OnBackSceneMoveResetCall);
        DestoryUI();
    }

    /// <summary>
    /// Used only by the Pata and HeroSoulRaid layout, where no camera shot was pushed, so it quits
    /// the stage directly on release with no pop.
    /// </summary>
    void OnBackCity(object obj, object arg, object isPress)
    {
        if (!((bool)isPress))
        {
            LUtil.Log("Back City");
            DestoryUI();
            LSingleton<CScene>.Instance.QuitStage();
        }
    }

    /// <summary>
    /// First step of the reveal chain: animate the target rows, then start the stars at index 0.
    /// </summary>
    void OnBackTween(UITweener tween, object arg)
    {
        FUITool.UIAnimation(targetBase.transform, (uint)FUITool.EUIAnimation.ScaleAndTrembling, OnTweenDone, 0);
    }

    /// <summary>
    /// Shows star i and animates it. The callback moves on to i + 1, or to OnStarDone after index
    /// 2. A null slot jumps straight to OnStarDone, so two stars run star 0, then star 1, then
    /// reach the null slot at 2 and finish.
    /// </summary>
    void OnTweenDone(UITweener tween, object arg)
    {
        int i = (int)arg;
        if (stars[i] != null)
        {
            stars[i].Active = true;
            if (i >= 2)
            {
                FUITool.UIAnimation(stars[i].transform, (uint)FUITool.EUIAnimation.MagnifyBlinkAlphaZero, OnStarDone);
            }
            else
            {
                FUITool.UIAnimation(stars[i].transform, (uint)FUITool.EUIAnimation.MagnifyBlinkAlphaZero, OnTweenDone, i + 1);
            }
            LSingleton<CAudio>.Instance.PlayVoice(VOICE_T.STAR);
        }
        else
        {
            OnStarDone(null, null);
        }
    }

    /// <summary>
    /// Shows the title icon, then animates the rewards, the pass time and the buttons in turn, each
    /// step started from the previous one's callback.
    /// </summary>
    void OnStarDone(UITweener tween, object arg)
    {
        if (titleIcon != null)
        {
            titleIcon.Active = true;
            FUITool.UIAnimation(titleIcon.transform, (uint)FUITool.EUIAnimation.reImage);
        }

        FUITool.UIAnimation(rewardBase.transform, (uint)FUITool.EUIAnimation.ScaleAndTrembling, OnRewardDone);
    }

    void OnRewardDone(UITweener tween, object arg)
    {
        FUITool.UIAnimation(passTimeBase.transform, (uint)FUITool.EUIAnimation.ScaleAndTrembling, OnTimeDone);
    }

    void OnTimeDone(UITweener tween, object arg)
    {
        FUITool.UIAnimation(buttonBase.transform, (uint)FUITool.EUIAnimation.ScaleAndTrembling);
    }

    /// <summary>
    /// If the reward id maps to an item-effect row, it shows a hint with the item's description put
    /// into {1}. OnFailUpdate is registered both as the hint's callbacks and as an update event on
    /// Center, and the stage is left later. Without such a row the screen closes and the stage is
    /// left at once.
    /// </summary>
    void OnFailDestory(AssetHandler hanlder)
    {
        if (mRewardId != 0)
        {
            ECsvItemEffect entIE = LSingleton<MCsv>.Instance.Get<ECsvItemEffect>(mRewardId);
            if (entIE != null)
            {
                failTime = 0;
                ErrorSingleton<UIHintWindow>.Instance.CreateHintWindow(
                    LSingleton<MCsv>.Instance.Str("hunter_boss_fail").Replace("{1}", entIE.des),
                    OnFailUpdate, null, OnFailUpdate);
                FUITool.AddEvent(Center, FEventType.OnUpdate, OnFailUpdate, null);
                return;
            }
        }
        DestoryUI();
        LSingleton<CScene>.Instance.QuitStage();
    }

    /// <summary>
    /// A null isPress is an update tick, and the fifth tick leaves the stage; a release (false)
    /// leaves at once. A press-down (true) does nothing.
    /// </summary>
    void OnFailUpdate(object obj, object arg, object isPress)
    {
        if (isPress == null)
        {
            failTime++;
            if (failTime == 5)
            {
                DestoryUI();
                LSingleton<CScene>.Instance.QuitStage();
            }
        }
        else if (!((bool)isPress))
        {
            DestoryUI();
            LSingleton<CScene>.Instance.QuitStage();
        }
    }
}
