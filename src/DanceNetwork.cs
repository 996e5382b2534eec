using UnityEngine;
using MyJSON;

/// <summary>
/// Network side of a beat-driven dance round (scenes StateGame/StateClubGame): turns the round's
/// events on the DanceControl hub into game-server requests and the server's judge broadcasts back
/// into RoleState events. Subclasses (ClubNetwork) replace the judge and end requests.
/// </summary>
public abstract class DanceNetwork : EventBehaviour
{
    public string[] extraFields;
    public GameObject[] extraItems;

    protected void Awake()
    {
        InitEventHandler();
    }

    protected virtual void InitEventHandler()
    {
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.InitDance, new EventHandler(InitDance));
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.CheckStartTime, new EventHandler(CheckStartTime));
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.JudgeResult, new EventHandler(JudgeResult));
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.EndDance, new EventHandler(EndDance));
    }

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
        state["PasName"] = string.Empty;
        state["UserName"] = userName;
        EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.RoleState, state.ToJson());
    }
}
