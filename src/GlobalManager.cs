using System.Collections.Generic;

/// <summary>
/// The Global table: game-wide settings as key/value strings (prices, club-dance tuning, switches).
/// Filled from the table stream UserMgr.globalTxt / the "Global" text asset (RingPriceText.Start),
/// two string columns: key, value.
/// </summary>
public class GlobalManager : CollectionSingleton<GlobalManager, GlobalManager.GlobalData, string>
{
    public class GlobalData
    {
        public string key;
        public string value;
    }

    // Rows are keyed by their first field (key).
    protected override int indexerFieldID { get { return 1; } }

    private string GetString(string key)
    {
        GlobalData data = this[key];
        return data == null || data.value == null ? string.Empty : data.value.Trim();
    }

    private int GetInt(string key)
    {
        int result;
        return int.TryParse(GetString(key), out result) ? result : 0;
    }

    /// <summary>Ring prices, one comma-separated row per index (ring_cost_0, ring_cost_1 ...); empty past the last.</summary>
    public string getRingCost(int index)
    {
        return GetString("ring_cost_" + index);
    }

    // Whether sent requests put up the waiting overlay until answered (ClientSocket).
    public bool waitingOpen { get { return GetInt("waitingOpen") == 1; } }

    // Protocols that never put up the waiting overlay: comma-separated ids.
    public List<int> ignoreMessage
    {
        get
        {
            List<int> protocols = new List<int>();
            foreach (string id in GetString("ignoreMessage").Split(','))
            {
                int protocol;
                if (int.TryParse(id.Trim(), out protocol))
                {
                    protocols.Add(protocol);
                }
            }
            return protocols;
        }
    }

    public bool fontSync { get { return GetInt("fontSync") == 1; } }
    public int vipFootEffectControl { get { return GetInt("vipFootEffectControl"); } }
    public int musicRandomLimit { get { return GetInt("musicRandomLimit"); } }
    public int commentRewardValue { get { return GetInt("commentRewardValue"); } }

    // Club dance (DanceClubMode, ClubGameUI, ClubNetwork).
    public int clubShowBeats { get { return GetInt("clubShowBeats"); } }
    public string clubCheerMotion { get { return GetString("clubCheerMotion"); } }
    public int clubOneMatchBeats { get { return GetInt("clubOneMatchBeats"); } }
    public int clubChooseBeats { get { return GetInt("clubChooseBeats"); } }
    public int clubChoosePasBeats { get { return GetInt("clubChoosePasBeats"); } }
    public int clubApproveBeats { get { return GetInt("clubApproveBeats"); } }
    public int clubMatchResultBeats { get { return GetInt("clubMatchResultBeats"); } }
    public int clubPrefectPoint { get { return GetInt("clubPrefectPoint"); } }
    public int clubGreatPoint { get { return GetInt("clubGreatPoint"); } }
    public int clubCoolPoint { get { return GetInt("clubCoolPoint"); } }
    public int clubBadPoint { get { return GetInt("clubBadPoint"); } }
    public int clubMissPoint { get { return GetInt("clubMissPoint"); } }
    public int clubMineMultiples { get { return GetInt("clubMineMultiples"); } }
    public int clubMatchAddHearts { get { return GetInt("clubMatchAddHearts"); } }
    public int clubRewardCount { get { return GetInt("clubRewardCount"); } }
}
