using UnityEngine;
using MyJSON;

/// <summary>
/// Network side of a beat-driven dance round (scenes StateGame/StateClubGame): turns the round's
/// events on the DanceControl hub into game-server requests and the server's judge broadcasts back
/// into RoleState events. The StateGame scene carries it as it is; subclasses (ClubNetwork) replace the judge and
/// end requests.
/// </summary>
public class DanceNetwork : EventBehaviour
{
    public string[] extraFields;
    public GameObject[] extraItems;
    public GameObject results;

    protected void Awake()
    {
        // The chosen song from the song table, read by DanceMode.Start; the server's start time comes with
        // GX_FINISHLOADING_ACK. Until this object has started, the scene counts as loading. A round starts with empty data
        // (the club round's pairs: none yet, ClubNetwork adds them).
        DanceControl hub = EventControl<DanceControl, int>.instance;
        hub.danceData = "{\"club_group\":[]}";
        int song = ModelLocator.getInstance.SongIndex;
        hub.SetDanceData("songStartTime", 0);
        hub.SetDanceData("songTitle", Singleton<MusicInfoManager>.instance.GetSongTitleByIndex(song));
        hub.SetDanceData("songEndTime", Singleton<MusicInfoManager>.instance.GetSongEndTimeByIndex(song));
        hub.SetDanceData("songBPM", Singleton<MusicInfoManager>.instance.GetSongBPMByIndex(song));
        hub.SetDanceData("songDifficulty", (int)Singleton<MusicInfoManager>.instance.GetSongDiffByIndex(song));
        hub.preloading++;
        InitEventHandler();
    }

    protected void Start()
    {
        EventControl<DanceControl, int>.instance.preloading--;
    }

    protected virtual void InitEventHandler()
    {
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.InitDance, new EventHandler(InitDance));
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.CheckStartTime, new EventHandler(CheckStartTime));
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.JudgeResult, new EventHandler(JudgeResult));
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.EndDance, new EventHandler(EndDance));
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.BuildNotesDone, new EventHandler(BuildNotesDone));
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.DanceLeave, new EventHandler(DanceLeave));
    }

    // The note set on screen, which every dancer dances: the others' states dance its step.
    string pasName = string.Empty;
    void BuildNotesDone(object[] args) { pasName = JsonMapper.ToObject((string)args[0])["pasName"].ToString(); }

    /// <summary>Every part of the scene is loaded: tell the server (GX_FINISHLOADING_REQ).</summary>
    protected virtual void InitDance(object[] args)
    {
        Singleton<ClientSocket>.instance.SendMessage(1200, (int)GX_BASE.GX_FINISHLOADING_REQ);
    }

    /// <summary>All dancers are on stage: the round starts.</summary>
    protected virtual void CheckStartTime(object[] args)
    {
        EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.StartDance);
    }

    /// <summary>
    /// My judged note (JSON from DanceMode.NotesJudge) goes out as GX_PLAYING_REQ:
    /// u8 grade, u16 combo, u8 note count, u8 beat bonus (none in this mode).
    /// </summary>
    protected virtual void JudgeResult(object[] args)
    {
        JsonData judge = JsonMapper.ToObject((string)args[0]);
        byte grade = (byte)judge["grade"].ToInt();
        ushort combo = (ushort)judge["combo"].ToInt();
        byte notes = (byte)System.Math.Abs(judge["notesLevel"].ToInt());
        Singleton<ClientSocket>.instance.SendMessage(1200, (int)GX_BASE.GX_PLAYING_REQ, grade, combo, notes, (byte)0);
    }

    /// <summary>The song is over (GX_END_REQ); the results come as GX_ALLEND_ACK.</summary>
    protected virtual void EndDance(object[] args)
    {
        Singleton<ClientSocket>.instance.SendMessage(1200, (int)GX_BASE.GX_END_REQ);
    }

    /// <summary>An onlooker leaves the round (DanceUI's Back): he leaves the room (RM_OUTOF_REQ), as StateGame does.</summary>
    void DanceLeave(object[] args)
    {
        Singleton<ClientSocket>.instance.SendMessage(1000, (int)RM_BASE.RM_OUTOF_REQ);
    }

    /// <summary>RM_OUTOF_ACK: i32 ret; 0 -> to the lobby (as StateGame.MSG_OUTOF_ACK), 1 -> the room may not be left now.</summary>
    protected void OnRMOutOfAck(Message message)
    {
        message.Clear();
        int ret = 0;
        message.Pop(ref ret);
        if (ret == 0) Preload.PreloadScene(State.StateLobby);
        else PromptDlg.getInstance.initSimple(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_72]);
    }

    /// <summary>
    /// GX_ALLEND_ACK, before StateStatis reads it: the results open (closed while the round runs); as StateGame does, the
    /// replies are held until StateStatis has started (its Start lets them on), so the results fill it then.
    /// </summary>
    protected void OnGXAllEndAck(Message message)
    {
        Singleton<ClientSocket>.instance.still = true;
        results.SetActive(true);
    }

    /// <summary>
    /// RM_INTO_BEFORE_ACK after the results (the round's room, asked for by DanceStatis' back): back to the room screen,
    /// holding the room's MSG_INTO_ACK for it, as StateGame does.
    /// </summary>
    protected void OnRMIntoBeforeAck(Message message)
    {
        ModelLocator.getInstance.MyCreateRoom = false;
        Singleton<ClientSocket>.instance.still = true;
        ModelLocator.getInstance.PreState = State.StateGame;
        Preload.PreloadScene(State.StateRoom);
    }

    /// <summary>
    /// GX_PLAYING_ACK, broadcast for every judged note: str nick, u8 grade, i32 score, u8 beat bonus.
    /// The score is that dancer's total; it goes into the dance data and out as RoleState.
    /// </summary>
    private void OnGXPlayingAck(Message message)
    {
        message.Clear();
        string userName = string.Empty;
        byte grade = 0;
        int score = 0;
        byte beatBonus = 0;
        message.Pop(ref userName).Pop(ref grade).Pop(ref score).Pop(ref beatBonus);

        JsonData danceData = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
        if (danceData.ContainsKey("slots") && danceData["slots"].ContainsKey(userName))
        {
            string slot = danceData["slots"][userName].ToInt().ToString();
            if (danceData["roles"].ContainsKey(slot))
            {
                danceData["roles"][slot]["score"] = score;
                EventControl<DanceControl, int>.instance.danceData = danceData.ToJson();
            }
        }

        JsonData state = new JsonData();
        state["grade"] = (int)grade;
        state["combo"] = 0;
        state["notesLevel"] = 1;
        state["baseScore"] = score;
        state["unitScore"] = score;
        state["nowScore"] = score;
        state["PasName"] = pasName;
        state["UserName"] = userName;
        EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.RoleState, state.ToJson());
    }

    /// <summary>
    /// GX_FINISHLOADING_ACK (as StateGame reads it): i32 start time, u8 dance set, i32 n + n notes, i32 m + m second-line
    /// notes, u8 k + k u16 bonus notes, i32 dancers, each {u8 slot, str nick, u8 sex, i32 hair, face, coat, pants, shoes,
    /// i32 items + items, u8 show-time set}. Builds the round's data (start time, note count, slots, roles, as
    /// RiftNetwork does for the rift) and hands the dancers to InitData.
    /// </summary>
    protected void OnGXFinishLoadingAck(Message message)
    {
        message.Clear();
        int startTime = 0, notes = 0, count = 0, item = 0;
        byte actNum = 0, b = 0, bonus = 0, slot = 0, sex = 0;
        ushort u = 0;
        string nick = string.Empty;
        message.Pop(ref startTime).Pop(ref actNum).Pop(ref notes);
        for (int i = 0; i < notes; i++) message.Pop(ref b);
        message.Pop(ref count);
        for (int i = 0; i < count; i++) message.Pop(ref b);
        message.Pop(ref bonus);
        for (int i = 0; i < bonus; i++) message.Pop(ref u);
        message.Pop(ref count);

        JsonData danceData = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
        JsonData slots = new JsonData(), roles = new JsonData(), initRoles = new JsonData();
        for (int i = 0; i < count; i++)
        {
            message.Pop(ref slot).Pop(ref nick).Pop(ref sex);
            JsonData parts = new JsonData();
            for (int p = 0; p < 5; p++) { message.Pop(ref item); parts.Add(item); }
            int items = 0;
            message.Pop(ref items);
            for (int p = 0; p < items; p++) { message.Pop(ref item); parts.Add(item); }
            message.Pop(ref b);

            slots[nick] = (int)slot;
            JsonData role = new JsonData();
            role["name"] = nick;
            role["score"] = 0;
            roles[slot.ToString()] = role;
            JsonData initRole = new JsonData();
            initRole["name"] = nick;
            initRole["diamondvip"] = 0;
            initRole["vip_level"] = 0;
            initRole["sex"] = (int)sex;
            initRole["parts"] = parts;
            initRole["partsEft"] = new JsonData();
            initRoles[slot.ToString()] = initRole;
        }
        danceData["songStartTime"] = startTime;
        danceData["songNotes"] = notes;
        danceData["slots"] = slots;
        danceData["roles"] = roles;
        if (slots.ContainsKey(UserMgr.getInstance.UserName)) danceData["my_slot"] = slots[UserMgr.getInstance.UserName];   // the club round's own seat
        EventControl<DanceControl, int>.instance.danceData = danceData.ToJson();

        JsonData initJson = new JsonData();
        initJson["sequenceSeed"] = UnityEngine.Random.Range(0, int.MaxValue);
        initJson["roles"] = initRoles;
        EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.InitData, initJson.ToJson());
        HideSceneLoad.ShowScene = true;
    }
}
