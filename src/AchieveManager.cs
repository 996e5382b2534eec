using System.Collections.Generic;

/// <summary>
/// The player's achievements from ACHIEVEMENT_GET_INFO (4300), grouped by the type in the
/// achievement table, and claiming their rewards (4302).
/// Info reply: i32 n, n x {i32 id, i32 progress, u8 state}; reward reply: i32 result, i32 id.
/// </summary>
public class AchieveManager : Singleton<AchieveManager>
{
    private const int major_protocol = 4300;

    public enum AchieveState : byte
    {
        InProgress = 0,
        Completed = 1,
        Rewarded = 2,
    }

    public class AchieveType
    {
        public List<int> achievementIDs = new List<int>();
    }

    /// <summary>Type the dialog opens with; 0xff lets the player choose.</summary>
    public int defalutTypeOpening = 0xff;
    public int selectedType;

    private Dictionary<int, AchieveType> _types = new Dictionary<int, AchieveType>();
    private Dictionary<int, AchieveState> _states = new Dictionary<int, AchieveState>();
    private Dictionary<int, int> _progress = new Dictionary<int, int>();

    public AchieveType this[int type]
    {
        get
        {
            AchieveType achieveType;
            return _types.TryGetValue(type, out achieveType) ? achieveType : null;
        }
    }

    public int achievementCount
    {
        get { return _states.Count; }
    }

    /// <summary>The selected type's achievements as its page's rows show them: text (progress/goal) state.</summary>
    public List<string> rows
    {
        get
        {
            List<string> list = new List<string>();
            AchieveType achieveType = this[selectedType];
            if (achieveType == null) return list;
            LanguageKey[] states = { LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP2, LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP3, LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP4 };
            foreach (int id in achieveType.achievementIDs)
            {
                AchieveInformationManager.AchieveInformation info = Singleton<AchieveInformationManager>.instance[id];
                list.Add((info == null ? id.ToString() : info.content + " (" + _progress[id] + "/" + info.param02 + ")") + " "
                    + UserMgr.getInstance.languageReader[states[(int)_states[id]]]);
            }
            return list;
        }
    }

    public void Clear()
    {
        _types.Clear();
        _states.Clear();
        _progress.Clear();
    }

    public void OnAchievementGetInfoReq()
    {
        Singleton<ClientSocket>.instance.SendMessage(major_protocol, (int)ACHIEVEMENT_BASE.ACHIEVEMENT_GET_INFO_REQ);
    }

    public void OnAchievementGetInfoAck(Message message)
    {
        message.Clear();
        Clear();
        int count = 0;
        message.Pop(ref count);
        for (int i = 0; i < count; i++)
        {
            int id = 0;
            byte state = 0;
            int progress = 0;
            message.Pop(ref id).Pop(ref progress).Pop(ref state);

            AchieveInformationManager.AchieveInformation info = Singleton<AchieveInformationManager>.instance[id];
            int type = info == null ? 0 : info.type;
            if (!_types.ContainsKey(type)) _types.Add(type, new AchieveType());
            if (!_states.ContainsKey(id)) _types[type].achievementIDs.Add(id);
            _states[id] = (AchieveState)state;
            _progress[id] = progress;
        }
        // Until the player picks a type, the selected one is the first the player has.
        if (!_types.ContainsKey(selectedType))
        {
            foreach (int type in _types.Keys) { selectedType = type; break; }
        }
    }

    /// <summary>Claims the first completed, unclaimed achievement of the selected type; with none, says so.</summary>
    public void OnAchievementGetRewardReq()
    {
        AchieveType achieveType = this[selectedType];
        if (achieveType != null)
        {
            foreach (int id in achieveType.achievementIDs)
            {
                if (_states[id] != AchieveState.Completed) continue;
                Singleton<ClientSocket>.instance.SendMessage(major_protocol, (int)ACHIEVEMENT_BASE.ACHIEVEMENT_GET_REWARD_REQ, id);
                return;
            }
        }
        PromptDlg.getInstance.initSimple(LanguageKey.ACHIEVE_TIP_01);
    }

    /// <summary>
    /// Result 0 marks the achievement claimed, shows it and asks for the new money (700/113); result n (1 not reached,
    /// 2 claimed before, 3 no such achievement) shows ACHIEVE_ERR_0(n-1).
    /// </summary>
    public void OnAchievementGetRewardAck(Message message)
    {
        message.Clear();
        int result = 0;
        int id = 0;
        message.Pop(ref result).Pop(ref id);
        if (result > 0 && result <= 3) PromptDlg.getInstance.initSimple(LanguageKey.ACHIEVE_ERR_00 + result - 1);
        if (result != 0 || !_states.ContainsKey(id)) return;
        _states[id] = AchieveState.Rewarded;
        AchieveInformationManager.AchieveInformation info = Singleton<AchieveInformationManager>.instance[id];
        PromptDlg.getInstance.initSimple(UserMgr.getInstance.languageReader[LanguageKey.ACHIEVE_TIP_00] + (info == null ? id.ToString() : info.content));
        Singleton<ClientSocket>.instance.SendMessage(700, 113);
    }
}

/// <summary>A type button of the achievement dialog's type panel (a scene part the repository lacks): a tap selects its
/// type, and the button's UIButtonMessage after it opens that type's page (AchieveDialog.OnAchieveTypeClick).</summary>
public class AchieveTypeButton : UnityEngine.MonoBehaviour
{
    public int type;

    void OnClick() { Singleton<AchieveManager>.instance.selectedType = type; }
}
