/*
 * Holds the battle-side state and the small services around it, each reached as a shared instance
 * through LSingleton<T>.Instance. Camera shots go from UIMovieShot into the UIMoviePlayer that
 * CMovie holds. StartPushShot clears the list, PushShot appends, EndPushShot saves the camera
 * position and schedules each shot's eye on iTimer, and PopShot puts the saved position back. The
 * role camera follows MRole's hero, while effects and actors are created and destroyed as
 * GameObjects. Reward rows come from MCsv tables, and a reward request goes out as a
 * GetActRewardReq through the gate connection.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public enum ActorType
{
    Role,
    Player,
}

public enum CareerType
{
    Warrior = 1,
    Runner = 2,
    Mage = 3,
}

public enum UShow
{
    Appear,
}

public enum EStageDegree
{
    Common,
    Hard,
    Elite,
}

public enum ShowRateType
{
    None,
    Fail,
}

public class EAvatar
{
    public float height = 1.8f;
}

public class EAttr
{
    public int hp;
    public int hpmax;
    public int mp;
    public int mpmax;
}

/* What the actor is doing: Idle, Stopped or a show. */
public class ActorCtrl
{
    public string state = "Idle";

    /// <summary>
    /// Any state goes back to Idle, including a show's name or Stopped.
    /// </summary>
    public void ForceIdle()
    {
        state = "Idle";
    }

    /// <summary>
    /// StopMove(false) changes nothing; the state stays as it was.
    /// </summary>
    public void StopMove(bool isStop)
    {
        if (isStop)
            state = "Stopped";
    }

    /// <summary>
    /// The state becomes the enum member's name, so UShow.Appear gives the string Appear.
    /// </summary>
    public void PlayShow(UShow show)
    {
        state = show.ToString();
    }
}

/* Follows the hero; the anchor is the point that a camera shot is taken from. */
public class RoleCamera
{
    public GameObject go;
    private GameObject anchor;

    /// <summary>
    /// The camera object is created on first use and then placed at a fixed offset from the hero: a
    /// hero at (10, 0, 5) puts the camera at (10, 6, -3). MRole's eRole must already have its xform
    /// set, or this throws.
    /// </summary>
    public void UpdateCamera()
    {
        if (go == null)
            go = new GameObject("Main Camera");
        go.transform.position = LSingleton<MRole>.Instance.eRole.xform.position + new Vector3(0, 6, -8);
    }

    /// <summary>
    /// The anchor object is made once and reused. Each call reactivates it, so a caller that
    /// deactivated it gets it back active.
    /// </summary>
    public GameObject GetCameraAnchor()
    {
        if (anchor == null)
            anchor = new GameObject("camera anchor");
        anchor.SetActive(true);
        return anchor;
    }
}

public class ECsvInstance
{
    public EStageDegree degree;
    public string boss;
    public string[] target;
}

public class ECsvHunter
{
    public string name;
}

public class ECsvItemEffect
{
    public string des;
}

public class ECsvActivity
{
    /* By gift id, the reward id of each career: "reward<career>". */
    public JsonData gift;
}

public class ECsvReward
{
    public uint[] item;
    public uint[] num;
}

namespace LC.NetProtocol
{
    public class ptc_msg_items
    {
        public uint[] item;
        public uint[] num;
    }
}

public class MBattle
{
    public EActor eActor = new EActor();
    /// <summary>
    /// Starts empty rather than null, so its Length can be read before any result is set.
    /// </summary>
    public int[] FinishTargets = new int[0];
    public int FinishGold;
    public int FinishExp;
    public int FinishWakan;
    public int finishTime;
    public ShowRateType showRateType;
}

public class MBattleChoose
{
    public uint CurrentStageId;
}

public class MPata
{
    public int ChallengeLevel;
    public int EnterLevel;
}

public class MVip
{
    public enum VIP_PRIVILEGE
    {
        STAGE_GOLD_RATE,
        STATE_EXP_RATE,
    }

    /* The player's privileges and their rates. */
    public Dictionary<VIP_PRIVILEGE, float> rates = new Dictionary<VIP_PRIVILEGE, float>();
}

public class CVip
{
    /// <summary>
    /// Check this before GetRate, because the rate lookup uses the dictionary indexer, which throws
    /// KeyNotFoundException for an absent privilege.
    /// </summary>
    public bool Validate(MVip.VIP_PRIVILEGE privilege)
    {
        return LSingleton<MVip>.Instance.rates.ContainsKey(privilege);
    }

    /// <summary>
    /// Returns the stored rate as it is; a privilege stored with rate 0 still passes Validate.
    /// </summary>
    public float GetRate(MVip.VIP_PRIVILEGE privilege)
    {
        return LSingleton<MVip>.Instance.rates[privilege];
    }
}

public class MActivity
{
    /// <summary>
    /// The message is built from the ECsvReward row of that id. MCsv.Get returns null for an id the
    /// table lacks, so rewardId must exist or the next line throws.
    /// </summary>
    public LC.NetProtocol.ptc_msg_items GetRewardList(uint rewardId)
    {
        ECsvReward reward = LSingleton<MCsv>.Instance.Get<ECsvReward>(rewardId);
        // The message takes the row's arrays by reference. Get builds a fresh row on every call,
        // so changing these arrays alters no cached table.
        return new LC.NetProtocol.ptc_msg_items { item = reward.item, num = reward.num };
    }
}

public class CActivity
{
    /// <summary>
    /// Only the two ids go on the wire, through the gate's Send, which needs a connected client.
    /// </summary>
    public void ReqGetReward(int activity, int gift, Action<object> callback)
    {
        LSingleton<GateServer.CGateServer>.Instance.Send(new SoulProtocol.GetActRewardReq { activityId = activity, giftId = gift });
    }
}

public class CScene
{
    /* Back to the city. */
    public void QuitStage()
    {
        // Replaces the scene record with a new one whose id is 0 and whose type is World, so
        // MScene.SceneType reports World from here on.
        LSingleton<MScene>.Instance.CurScene = new ECsvScene { name = "City", type = ESceneType.World };
    }
}

public class CAI
{
    public bool isPause;

    public void Pause(bool isPause)
    {
        this.isPause = isPause;
    }
}

public enum VOICE_T
{
    WIN,
    LOSE,
    STAR,
}

public class CAudio
{
    /// <summary>
    /// Records each voice as text, in play order. The uint overload records the number, so
    /// VOICE_T.WIN gives "WIN" while the number 0 gives "0".
    /// </summary>
    public List<string> played = new List<string>();

    public void PlayVoice(VOICE_T voice)
    {
        played.Add(voice.ToString());
    }

    public void PlayVoice(uint voice)
    {
        played.Add(voice.ToString());
    }
}

public class UIBattleDoorCtrl
{
    /* Where the hero starts in the current zone. */
    public Vector3 zoneInitPos;

    public Vector3 GetCurrentZoneInitPos()
    {
        return zoneInitPos;
    }
}

public class CMovie
{
    private UIMoviePlayer player = new UIMoviePlayer();

    public UIMoviePlayer GetPlayer()
    {
        return player;
    }
}

public static class UIMovieShot
{
    /// <summary>
    /// EndPushShot adds up the seconds of all shots, so seconds is the wait after the previous
    /// shot, not an absolute time.
    /// </summary>
    public static UIMoviePlayer.MovieShot MakeCameraMoveShot(Vector3 eye, Vector3 at, float seconds)
    {
        return new UIMoviePlayer.MovieShot { eye = eye, at = at, seconds = seconds };
    }
}

/* Plays camera shots on the role camera; a pop returns the camera to where it was. */
public class UIMoviePlayer
{
    public delegate void MovieCallback(object arg);

    public class MovieShot
    {
        public Vector3 eye;
        public Vector3 at;
        public float seconds;
    }

    /// <summary>
    /// Filled between StartPushShot and EndPushShot; EndPushShot reads it without clearing it.
    /// </summary>
    private List<MovieShot> shots = new List<MovieShot>();
    /// <summary>
    /// Camera positions saved by EndPushShot, newest on top, so nested plays unwind in reverse
    /// order.
    /// </summary>
    private Stack<Vector3> pushed = new Stack<Vector3>();

    public void StartPushShot()
    {
        shots.Clear();
    }

    public void PushShot(MovieShot shot)
    {
        shots.Add(shot);
    }

    /// <summary>
    /// Must follow the pushes, because the shots are scheduled from the list as it stands at this
    /// call.
    /// </summary>
    public void EndPushShot(MovieCallback callback)
    {
        RoleCamera camera = LSingleton<MRole>.Instance.camera;
        // Makes sure the camera object exists and sits at its follow position before that position
        // is saved.
        camera.UpdateCamera();
        pushed.Push(camera.go.transform.position);
        float seconds = 0;
        // Delays accumulate. Shots of 1 and 2 seconds set the first eye at 1 second and the second
        // eye at 3 seconds, and the callback also fires at 3 seconds.
        foreach (MovieShot shot in shots)
        {
            seconds += shot.seconds;
            // The shot is passed in as the timer's argument, so each lambda moves the camera to
            // its own shot's eye.
            iTimer.Delay(seconds, arg => camera.go.transform.position = ((MovieShot)arg).eye, shot);
        }
        // Added after the shots, so at an equal time iTimer runs the last eye move first and then
        // the callback. With no shots, the callback fires on the timer's next Update.
        iTimer.Delay(seconds, arg => callback(null));
    }

    /// <summary>
    /// Restores the most recently saved position. With nothing saved the camera stays where it is.
    /// Either way the callback runs at once, not on a timer.
    /// </summary>
    public void PopShot(MovieCallback callback)
    {
        RoleCamera camera = LSingleton<MRole>.Instance.camera;
        if (pushed.Count > 0)
            camera.go.transform.position = pushed.Pop();
        callback(null);
    }
}

namespace Ao
{
    /// <summary>
    /// Adds nothing to LSingleton; a derived asset manager just gets a lazily created shared
    /// instance.
    /// </summary>
    public class AssetManager<T> : LSingleton<T> where T : new()
    {
    }

    public class AssetHandler
    {
        public uint id;
        public GameObject go;
    }

    public class FxManager
    {
        /// <summary>
        /// Seconds an easy-spawned effect lives before it is destroyed.
        /// </summary>
        private const float FxSeconds = 1f;

        /* The effect plays, then is despawned and calls back with its handler. */
        public void ReqEasySpawn(uint id, Transform parent, object position, object rotation, Action<AssetHandler> onDone, object arg)
        {
            // The object is named after the id, so several spawns of the same id share a name.
            var handler = new AssetHandler { id = id, go = new GameObject("fx " + id) };
            handler.go.transform.parent = parent;
            // After FxSeconds the object is destroyed, and then onDone, if given, receives the
            // handler, whose go now refers to a destroyed object.
            iTimer.Delay(FxSeconds, o =>
            {
                UnityEngine.Object.Destroy(handler.go);
                if (onDone != null)
                    onDone(handler);
            });
        }

        public void ReqSpawnArray(uint id, EAvatar avatar, bool isLoop)
        {
            new GameObject("fx " + id);
        }
    }

    public class ActorManager
    {
        public void ReqDespawn(EActor actor)
        {
            // xform must be set, because its whole GameObject is destroyed. Clearing the field
            // afterwards lets later code see that the actor has no scene object.
            UnityEngine.Object.Destroy(actor.xform.gameObject);
            actor.xform = null;
        }
    }
}
