/*
 * Holds the channel list shown for one planet, keyed by slot number, and rebuilds it from
 * UserMgr's server table each time show is called. ChannelInfo derives a fill ratio and a
 * localized load label from the current and maximum user counts.
 */
using System.Collections.Generic;

public class ChannelManager : StateManager<ChannelManager>, ICollectionSingleton
{
    public class ChannelInfo
    {
        public int plant;
        public int channel;
        public string strName;
        public int nUserCount;
        public int nMaxUser;
        public float pro
        {
            get
            {
                // Float division, so 30 of 120 users gives 0.25; a zero maximum yields a
                // non-finite value rather than an exception.
                return (float)nUserCount / (float)nMaxUser;
            }
        }
        public string state
        {
            get
            {
                // Exactly full gives STATE_1. A count below two thirds of the maximum gives
                // STATE_2, with the limit computed by integer division (120 gives 80). Anything
                // else, including a count above the maximum, gives STATE_3.
                if (nUserCount == nMaxUser)
                {
                    return UserMgr.getInstance.languageReader[LanguageKey.CHANNEL_MANAGER_STATE_1];
                }
                else if (nUserCount < nMaxUser * 2 / 3)
                {
                    return UserMgr.getInstance.languageReader[LanguageKey.CHANNEL_MANAGER_STATE_2];
                }
                else
                {
                    return UserMgr.getInstance.languageReader[LanguageKey.CHANNEL_MANAGER_STATE_3];
                }
            }
        }
    }

    private Dictionary<int, ChannelInfo> _ChannelInfo = new Dictionary<int, ChannelInfo>();


    public void clear()
    {
        this._ChannelInfo.Clear();
    }

    public void AddChannelInfo(int bySlot, string strName, int nUserCount, int nMaxUser, int plant, int channel)
    {
        // Reuses the slot's object when it exists, so callers holding it see the new values.
        if (!this._ChannelInfo.ContainsKey(bySlot))
        {
            this._ChannelInfo[bySlot] = new ChannelInfo();
        }
        this._ChannelInfo[bySlot].strName = strName;
        this._ChannelInfo[bySlot].nUserCount = nUserCount;
        this._ChannelInfo[bySlot].nMaxUser = nMaxUser;
        this._ChannelInfo[bySlot].plant = plant;
        this._ChannelInfo[bySlot].channel = channel;
    }

    public ChannelInfo selectChannel(int index)
    {
        return _ChannelInfo.ContainsKey(index) ? _ChannelInfo[index] : null;
    }

    public ChannelInfo this[int bySlot]
    {
        get
        {
            return this._ChannelInfo.ContainsKey(bySlot) ? this._ChannelInfo[bySlot] : null;
        }
    }

    public int channelCount
    {
        get
        {
            return this._ChannelInfo.Count;
        }
    }

    public void show(int plant = 1)
    {
        // Clears first, so a planet number with no matching group leaves the list empty.
        this.clear();

        int i = 1;
        int j = 0;
        foreach (List<UserMgr.ChannelInfo> infos in UserMgr.getInstance.DiServer.Values)
        {
            // plant is a 1-based position in DiServer's value enumeration, not a key lookup; that
            // group's channels fill slots from 0 in list order.
            if (i == plant)
            {
                foreach (UserMgr.ChannelInfo info in infos)
                {
                    AddChannelInfo(j, info.strChannelName, info.nCurUser, info.nMaxUser, info.wPlanetID, info.wChannelID);
                    j++;
                }
                return;
            }
            i++;
        }
    }
}
