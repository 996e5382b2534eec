using System.IO;
using System.Reflection;
using System.Text;
using MyJSON;
using UnityEngine;
using Xunit;

public class DanceTests
{
    // DanceMode with its beat clock set by the test: notes start at 0, one beat is 2 s.
    class JudgeProbe : DanceMode
    {
        public void SetClock(int beats)
        {
            _startNotesTime = 0f;
            _oneBeatTime = 2f;
            _beats = beats;
        }
    }

    static readonly BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    static DanceControl NewHub()
    {
        DanceControl hub = new GameObject("hub").AddComponent<DanceControl>();
        typeof(EventControl<DanceControl, int>).GetField("_instance", Any).SetValue(null, hub);
        hub.danceData = "{}";
        return hub;
    }

    // Judges one note hit "at" seconds into the current beat and returns the JudgeResult JSON.
    static JsonData Judge(DanceControl hub, JudgeProbe mode, float at, int notesHit, int level)
    {
        JsonData result = null;
        EventHandler grab = args => result = JsonMapper.ToObject((string)args[0]);
        hub.AddEventHanlder(DanceEvent.JudgeResult, grab);
        hub.startGameTime = hub.realTime - at;
        JsonData note = new JsonData();
        note["notesHit"] = notesHit;
        note["notesLevel"] = level;
        typeof(DanceMode).GetMethod("NotesJudge", Any).Invoke(mode, new object[] { new object[] { note.ToJson() } });
        hub.RemoveEventHandler(DanceEvent.JudgeResult, grab);
        return result;
    }

    static JudgeProbe NewMode(DanceControl hub, int perfectTime = 0)
    {
        JudgeProbe mode = hub.gameObject.AddComponent<JudgeProbe>();
        mode.SetClock(0);
        JsonData notes = new JsonData();
        notes["level"] = 3;
        notes["pasName"] = "p";
        notes["punishmentCount"] = 1;
        notes["perfectTime"] = perfectTime;
        typeof(DanceMode).GetMethod("OnBuildNotesDone", Any).Invoke(mode, new object[] { new object[] { notes.ToJson() } });
        return mode;
    }

    // The judge point is 1.5 s into a 2 s beat; windows: perfect (0, 0.1), great (-0.1, 0.23),
    // cool (-0.23, 0.41), bad (-0.41, 0.54), else miss.
    [Theory]
    [InlineData(1.55f, 0)]   // +0.05
    [InlineData(1.45f, 1)]   // -0.05: perfect is open below 0
    [InlineData(1.70f, 1)]   // +0.20
    [InlineData(1.80f, 2)]   // +0.30
    [InlineData(1.95f, 3)]   // +0.45
    [InlineData(0.50f, 4)]   // -1.00: outside every window
    public void GradeFollowsTimingWindows(float at, int grade)
    {
        DanceControl hub = NewHub();
        JsonData r = Judge(hub, NewMode(hub), at, 3, 3);
        Assert.Equal(grade, r["grade"].ToInt());
    }

    [Fact]
    public void WrongKeysAreAMissWithNoScore()
    {
        DanceControl hub = NewHub();
        JsonData r = Judge(hub, NewMode(hub), 1.55f, 2, 3);
        Assert.Equal(4, r["grade"].ToInt());
        Assert.Equal(0, r["baseScore"].ToInt());
    }

    [Fact]
    public void BaseScoreIsHundredTimesLevelValueTimesGradeFactor()
    {
        DanceControl hub = NewHub();
        Assert.Equal(200, Judge(hub, NewMode(hub), 1.70f, 3, 3)["baseScore"].ToInt());  // 100 × 2.0 × 1.0
        Assert.Equal(300, Judge(hub, NewMode(hub), 1.55f, 3, -3)["baseScore"].ToInt()); // special set: |level|
    }

    [Fact]
    public void ComboCountsPerfectsAndResetsOnOtherGrades()
    {
        DanceControl hub = NewHub();
        JudgeProbe mode = NewMode(hub);
        Assert.Equal(1, Judge(hub, mode, 1.55f, 3, 3)["combo"].ToInt());
        Assert.Equal(2, Judge(hub, mode, 1.55f, 3, 3)["combo"].ToInt());
        Assert.Equal(0, Judge(hub, mode, 1.80f, 3, 3)["combo"].ToInt());
        Assert.Equal(1, Judge(hub, mode, 1.55f, 3, 3)["combo"].ToInt());
    }

    [Fact]
    public void ComboBreaksWhenMoreBeatsPassThanThePerfectTime()
    {
        DanceControl hub = NewHub();
        JudgeProbe mode = NewMode(hub, 2);
        Judge(hub, mode, 1.55f, 3, 3);
        mode.SetClock(2);   // 2 beats later: within perfectTime 2
        Assert.Equal(2, Judge(hub, mode, 1.55f, 3, 3)["combo"].ToInt());
        mode.SetClock(5);   // 3 beats later
        Assert.Equal(1, Judge(hub, mode, 1.55f, 3, 3)["combo"].ToInt());
    }

    // A judged note's total (unitScore) is its base plus the combo table's score for the combo reached: ten perfects
    // in a row reach the 10 step (+5).
    [Fact]
    public void UnitScoreAddsTheComboStepScore()
    {
        Singleton<ComboScoreManager>.instance.streamReader = DataTests.Pack("ComboScore.tsv"); // combo 10 earns 5
        DanceControl hub = NewHub();
        JudgeProbe mode = NewMode(hub);
        JsonData r = null;
        for (int i = 0; i < 10; i++) r = Judge(hub, mode, 1.55f, 3, 3);
        Assert.Equal(10, r["combo"].ToInt());
        Assert.Equal(305, r["unitScore"].ToInt());
    }

    // The club round's first beat comes before the first note set is built (its name still empty): the dancer who is
    // not showing (slot 1; slot 0 shows first) cheers all the same.
    [Fact]
    public void ClubDancerNotShowingCheersOnTheFirstBeat()
    {
        Singleton<GlobalManager>.instance.streamReader = DataTests.Pack("Global.tsv");
        DanceControl hub = NewHub();
        hub.danceData = "{\"slots\":{\"a\":0,\"b\":1},\"roles\":{\"0\":{\"name\":\"a\"},\"1\":{\"name\":\"b\"}},\"my_slot\":1}";
        DanceClubMode mode = hub.gameObject.AddComponent<DanceClubMode>();
        typeof(DanceClubMode).GetMethod("OnBeatStart", Any).Invoke(mode, null);
        Assert.Equal("cheer", typeof(DanceMode).GetProperty("curPasName", Any).GetValue(mode, null));
    }

    // A frame as the game server sends it: i32 length, i32 protocol, fields, trailing counter byte.
    static Message Frame(int protocol, params object[] fields)
    {
        MemoryStream body = new MemoryStream();
        BinaryWriter w = new BinaryWriter(body);
        w.Write(protocol);
        foreach (object f in fields)
        {
            if (f is string) w.Write(Encoding.UTF8.GetBytes((string)f + "\0"));
            else if (f is byte) w.Write((byte)f);
            else w.Write((int)f);
        }
        w.Write((byte)0);
        byte[] rest = body.ToArray();
        return new Message(rest.Length + 4, rest);
    }

    [Fact]
    public void RiftRefreshThenNpcDetailSetsTheCurrentOpponent()
    {
        RiftManager rift = new RiftManager();
        int resetTimes;
        byte state;
        // result, chapter, mission, count, resets, state, resurrects, reborn cost
        int result = rift.OnTuiTuRefreshAck(Frame(12009, 0, 5, 1, 3, 2, (byte)1, 4, 30), out resetTimes, out state);
        Assert.Equal(0, result);
        Assert.Equal(5, rift.chapterIndex);
        Assert.Equal(3, rift.missionCount);
        Assert.Equal(2, resetTimes);
        Assert.Equal((byte)1, state);
        Assert.Equal(30, rift.rebornCost);

        int index;
        rift.OnTuiTuNPCDetailAck(Frame(12011, 0, 0, "Other", "h0", (byte)0, 1, 100), out index);
        Assert.Null(rift.misson);
        rift.OnTuiTuNPCDetailAck(Frame(12011, 0, 1, "Rival", "h1", (byte)1, 3, 5000), out index);
        Assert.Equal(1, index);
        Assert.Equal("Rival", rift.misson.nickname);
        Assert.Equal(5000, rift.passingScore);
    }

    [Fact]
    public void RiftEndAckFailureCarriesNoGold()
    {
        int gold, exp;
        Assert.Equal(3, new RiftManager().OnTuiTuEndAck(Frame(12005, 3, 777, 888), out gold, out exp));
        Assert.Equal(0, gold);
        Assert.Equal(0, exp);
    }
}
