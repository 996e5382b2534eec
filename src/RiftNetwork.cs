/*
 * Connects dance events to rift mission server traffic, with every exchange passing through the
 * shared danceData JSON string in EventControl. InitDance sends the loading request,
 * CheckStartTime immediately raises StartDance, JudgeResult adds each unit score to the player's
 * role and rebroadcasts it as RoleState, and EndDance reports the net score. The On...Ack methods
 * hand server Messages to RiftManager for parsing. The loading ack builds the two-role init data
 * and resets danceData, the end ack raises StatisDance with gold and experience, and the start ack
 * preloads the game scene.
 */
using UnityEngine;
using System;
using Protocol;
using MyJSON;

public class RiftNetwork : EventBehaviour
{
    public string[] extraFields;
    public GameObject[] extraItems;

    private NetworkData _networkData = new NetworkData();

    private void Awake()
    {
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.InitDance, InitDance);
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.CheckStartTime, CheckStartTime);
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.JudgeResult, JudgeResult);
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.EndDance, EndDance);
    }

    private void OnDestroy()
    {
        // Clears the rewards list when this component is destroyed.
        Singleton<RewardsManager>.instance.Clear();
    }

    private void InitDance(object[] args)
    {
        Singleton<RiftManager>.instance.OnTuiTuFinishLoadingReq();
    }

    private void CheckStartTime(object[] args)
    {
        EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.StartDance);
    }

    private void JudgeResult(object[] args)
    {
        // args[0] must be a JSON string; any other type throws on the cast.
        string jsonString = (string)args[0];
        JsonData judgeResultJson = JsonMapper.ToObject(jsonString);
        int grade = judgeResultJson["grade"].ToInt();
        int combo = judgeResultJson["combo"].ToInt();
        int notesLevel = judgeResultJson["notesLevel"].ToInt();
        int baseScore = judgeResultJson["baseScore"].ToInt();
        int unitScore = judgeResultJson["unitScore"].ToInt();
        string pasName = judgeResultJson["PasName"].ToString();


        // Copies the judged fields plus the user name into a new object, which becomes the
        // RoleState event argument.
        JsonData annuaryData = new JsonData();
        annuaryData["grade"] = grade;
        annuaryData["combo"] = combo;
        annuaryData["notesLevel"] = notesLevel;
        annuaryData["baseScore"] = baseScore;
        annuaryData["unitScore"] = unitScore;
        annuaryData["PasName"] = pasName;
        annuaryData["UserName"] = UserMgr.getInstance.UserName;


        JsonData danceDataJson = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
        // The score is updated only when the user has a slot and that slot indexes an existing
        // role; otherwise RoleState is still raised with the score unchanged.
        if (danceDataJson["slots"].ContainsKey(UserMgr.getInstance.UserName))
        {
            int slot = danceDataJson["slots"][UserMgr.getInstance.UserName].ToInt();
            if (slot < danceDataJson["roles"].Count)
            {
                int score = danceDataJson["roles"][slot]["score"].ToInt();
                score += unitScore;
                danceDataJson["roles"][slot]["score"] = score;
                // danceData is stored as text, so each reader parses it again.
                EventControl<DanceControl, int>.instance.danceData = danceDataJson.ToJson();
            }
        }

        // Raised after danceData is written, so handlers such as RiftGameUI.RoleState read the
        // updated score.
        EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.RoleState, annuaryData.ToJson());
    }

    private void EndDance(object[] args)
    {
        JsonData danceDataJson = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
        // Reads the user from roles[0], the slot assigned in OnTuiTuFinishLoadingAck. Net score =
        // final minus bonus minus starting score: 1250 - 150 - 300 = 800.
        int net = danceDataJson["roles"][0]["score"].ToInt() - Singleton<RiftManager>.instance.bonus - Singleton<RiftManager>.instance.score;
        
        Singleton<RiftManager>.instance.OnTuiTuEndReq(net);
    }

    private void OnTuiTuFinishLoadingAck(Message message)
    {
        byte vipRate;
        int[] role0Data;
        int[] role1Data;
        // A nonzero result reloads the Rift scene instead of setting up the dance.
        int result = Singleton<RiftManager>.instance.OnTuiTuFinishLoadingAck(message, out vipRate, out role0Data, out role1Data);
        
        if (result != 0)
        {
            Preload.PreloadScene(State.StateRift);
        }
        else
        {
            // 创建数据结构
            JsonData initJson = new JsonData();
            JsonData roles = new JsonData();
            {
                // Random seed in the range 0 up to, but excluding, int.MaxValue.
                initJson["sequenceSeed"] = UnityEngine.Random.RandomRange(0, int.MaxValue);

                JsonData role0 = new JsonData();
                role0["name"] = UserMgr.getInstance.UserName;
                role0["diamondvip"] = 0;
                role0["vip_level"] = (int)UserMgr.getInstance.byVIP;
                role0["sex"] = (int)UserMgr.getInstance.Gender;
                JsonData parts0 = new JsonData();
                JsonData partsEft0 = new JsonData();
                foreach (int i in UserMgr.getInstance.AvatarParts)
                    parts0.Add(i);
                foreach (int i in UserMgr.getInstance.AvatarPartsEft)
                    partsEft0.Add(i);
                role0["parts"] = parts0;
                role0["partsEft"] = partsEft0;
                roles["0"] = role0;

                // The mission's NPC: parts come from role0Data and partsEft from role1Data, both
                // returned by OnTuiTuFinishLoadingAck.
                JsonData role1 = new JsonData();
                role1["name"] = Singleton<RiftManager>.instance.misson.nickname;
                role1["diamondvip"] = 0;
                role1["vip_level"] = (int)vipRate;
                role1["sex"] = (int)Singleton<RiftManager>.instance.misson.sex;
                JsonData parts1 = new JsonData();
                JsonData partsEft1 = new JsonData();
                foreach (int i in role0Data)
                    parts1.Add(i);
                foreach (int i in role1Data)
                    partsEft1.Add(i);
                role1["parts"] = parts1;
                role1["partsEft"] = partsEft1;
                roles["1"] = role1;
                initJson["roles"] = roles;
            }
            
            // The existing danceData is parsed, then its slots, roles, npc and npc_scores entries
            // are replaced.
            JsonData danceData = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
            {
                JsonData slots = new JsonData();
                JsonData myRole = new JsonData();
                JsonData npc = new JsonData();
                JsonData npcScores = new JsonData();

                JsonData role0 = new JsonData();
                role0["name"] = UserMgr.getInstance.UserName;
                // The user starts at the score stored in RiftManager and is placed in slot 0,
                // which JudgeResult and EndDance depend on.
                role0["score"] = Singleton<RiftManager>.instance.score;
                slots[UserMgr.getInstance.UserName] = 0;
                myRole["0"] = role0;

                // npc and npc_scores are parallel arrays holding the mission's nickname and
                // passing score.
                npc.Add(Singleton<RiftManager>.instance.misson.nickname);
                npcScores.Add(Singleton<RiftManager>.instance.passingScore);

                danceData["slots"] = slots;
                danceData["roles"] = myRole;
                danceData["npc"] = npc;
                danceData["npc_scores"] = npcScores;
            }
            
            // danceData is stored before InitData is raised, so its handlers can read the new
            // slots and roles.
            EventControl<DanceControl, int>.instance.danceData = danceData.ToJson();

            EventControl<DanceControl, int>.instance.TriggerEvent(
                DanceEvent.InitData,
                initJson.ToJson()
                );
            HideSceneLoad.ShowScene = true;
        }
    }

    private void OnTuiTuEndAck(Message message)
    {
        int gold, exp;
        int result = Singleton<RiftManager>.instance.OnTuiTuEndAck(message, out gold, out exp);

        JsonData statisdata = new JsonData();
        statisdata["result"] = result;
        // gold and EXP are added only on success, matching RiftStatis, which reads them only when
        // result is 0.
        if (result == 0)
        {
            statisdata["gold"] = gold;
            statisdata["EXP"] = exp;
        }

        EventControl<DanceControl, int>.instance.TriggerEvent(
            DanceEvent.StatisDance,
            statisdata.ToJson()
            );
    }

    private void OnTuiTuStartAck(Message message)
    {
        int result = Singleton<RiftManager>.instance.OnTuiTuStartAck(message);

        if (result == 0)
        {
            Preload.PreloadScene(State.StateRiftGame);
        }
    }

    private void OnLevelUpInfoAck(Message message)
    {
        message.Clear();

        byte count = 0;
        byte face = 0;
        short size = 0;
        short level = 0;

        // Fields are popped in this fixed order; only level is kept.
        message.Pop(ref count).Pop(ref face).Pop(ref size).Pop(ref level);

        Singleton<RiftManager>.instance.roleLevel = level;
    }

    private class NetworkData
    {
    }
}
