/*
 * Process-wide game session state kept in a single shared instance: the current song, score, user,
 * scene and room settings, shop and rank selections, and login and notice flags. The state setter
 * keeps the previous state, so scene code can read where the player came from. An experience table
 * drives the level and progress lookups, which use the same boundaries, so a level number from
 * GetLevel can be passed straight to GetExpProgress. A byte flag table and two idle motion name
 * lists are read by index with range checks that return a fallback value instead of throwing.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelLocator{
    public enum ROOM_TYPE : byte { STAR, TEAM_MODE, WW }
    public bool isLoadingLevel;
    private int _SongIndex;
    private int _GameScore;
    private string _UserName;
    private string _SongName;
    private State _CurState;
    private State _PreState;
    private string _LoadName;
    private bool _MyCreateRoom;
    private string _MyRoomName;
    /// <summary>
    /// Created on the first read of getInstance and then returned on every later read.
    /// </summary>
    private static ModelLocator instance;
    public bool isFirstInit;
    public byte _byRoomType;
    private byte _byIsMapRand;
    private byte _byIsMusicRand;
    public int _nPreload;
    public bool _needShowFinger;
    public byte by_SongDifficulty;
    public int nShopSelectType;
    public int SendEmailCount;
    public byte _ShopType;
    public byte _RankType;
    public byte cabineQuality;
    public bool _isStrength;
    public bool isNiuDan;
    public string roomOutOfTo;
    public string debugStr;

    private class ModelLocatorData
    {
        public ModelLocatorData()
        {
        }
    }

    private ModelLocatorData data = new ModelLocatorData();
    private int _SceneIndex = 1;

    private string _MailSender = string.Empty;

    /// <summary>
    /// Read through GetMaleMotion and GetFemaleMotion, which return null for any index outside the
    /// array rather than throwing.
    /// </summary>
    private string[] _MaleMotion = new string[] { "man_daiji_00", "man_daiji_01", "man_daiji_02", "man_daiji_03", "man_daiji_04", "man_daiji_05" };
    private string[] _FemaleMotion = new string[] { "woman_daiji_00", "woman_daiji_01", "woman_daiji_02", "woman_daiji_03", "woman_daiji_04", "woman_daiji_05" };

    private string _ServerCode = string.Empty;

    /// <summary>
    /// Cumulative experience thresholds in ascending order; a player at level L has _Level[L-1]
    /// &lt;= exp &lt; _Level[L], which is the rule GetLevel searches by and GetExpProgress measures
    /// against.
    /// </summary>
    private int[] _Level = new int[] {
                                0,100,400,900,1600,2500,3600,4800,6100,7500,9000,
                                10600,12600,15000,17800,21000,24600,28600,33000,38000,43500,
                                49500,56000,63000,70500,78500,87000,96000,105500,115500,126000,
                                138000,152000,168000,186000,206000,228000,252000,278000,306000,336000,
                                368000,402000,438000,476000,516000,558000,602000,648000,696000,746000,
                                802000,864000,932000,1006000,1086000,1172000,1264000,1362000,1466000,1576000,
                                1692000,1814000,1942000,2076000,2216000,2362000,2514000,2672000,2836000,3006000,
                                3184000,3370000,3564000,3766000,3976000,4194000,4420000,4654000,4896000,5146000
    };

    /// <summary>
    /// Per-index byte flags; SetByState ignores writes outside the array and GetByState returns 255
    /// for reads outside it, so callers can tell an invalid index from a stored value.
    /// </summary>
    private byte[] _byState = new byte[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 
                                                   1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 
                                                   0, 0, 0,0, 0, 0, 0 };

    //是否有连接网络
    private bool _ConnectNet = true;

    private string _DebugString = string.Empty;


    //新用户指引
    private bool _isFirstLogin = true;

    //是否显示活动公告
    private bool _showNotice = true;

    public static ModelLocator getInstance
    {
        get
        {
            if (instance == null)
            {
                instance = new ModelLocator();
            }
            return instance;
        }
    }

    public int SongIndex
    {
        get { return _SongIndex; }
        set { _SongIndex = value; }
    }

    public int GameScore
    {
        get { return _GameScore; }
        set { _GameScore = value; }
    }

    public string UserName
    {
        get { return _UserName; }
        set { _UserName = value; }
    }

    public string SongName
    {
        get { return _SongName; }
        set { _SongName = value; }
    }

    public int SceneIndex
    {
        get { return _SceneIndex; }
        set { _SceneIndex = value; }
    }

    public State CurState
    {
        get { return _CurState; }
        // Every assignment first moves the old value into PreState, so assigning the same state
        // twice leaves PreState equal to CurState; setting PreState directly overrides this.
        set { 
            _PreState = _CurState; 
            _CurState = value; 
        }
    }

    public State PreState
    {
        get { return _PreState; }
        set { _PreState = value; }
    }

    public string LoadName
    {
        get { return _LoadName; }
        set { _LoadName = value; }
    }

    public string GetMaleMotion(int index)
    {
        if (index < _MaleMotion.Length && index >= 0)
            return _MaleMotion[index];
        else
            return null;
    }

    public string GetFemaleMotion(int index)
    {
        if (index < _FemaleMotion.Length && index >= 0)
            return _FemaleMotion[index];
        else
            return null;
    }

    public bool MyCreateRoom
    {
        get { return _MyCreateRoom; }
        set { _MyCreateRoom = value; }
    }

    public string MyRoomName
    {
        get { return _MyRoomName; }
        set { _MyRoomName = value; }
    }

    public string MailSender
    {
        get { return _MailSender; }
        set { _MailSender = value; }
    }

    public int GetExp(int level)
    {
        // Levels past the table yield -1 instead of throwing; negative levels are not checked
        // here.
        if (level >= _Level.Length)
        {
            return -1;
        }

        return _Level[level];
    }

    public int GetLevel(int exp)
    {
        // Starts at index 1 and returns the first level whose threshold exp has not reached: exp
        // 150 skips 100 and stops at 400, returning 2; exp 0 returns 1; exp at or above the last
        // threshold finds nothing and returns -1.
        for (int i = 1; i < _Level.Length; i++)
        {
            if (exp < _Level[i])
            {
                return i;
            }
        }
        return -1;
    }

    public float GetExpProgress(int level, int exp)
    {
        // Progress is the share of the span between the previous and the current level threshold:
        // level 2 with exp 250 gives (250 - 100) / (400 - 100) = 0.5.
        float tempExp = (float)(exp) - (float)getInstance.GetExp(level - 1);
        float tempLevel = (float)getInstance.GetExp(level) - (float)getInstance.GetExp(level - 1);

        // Results above 1 are capped at 1f, so a stale level with more exp still draws a full bar.
        return tempExp / tempLevel > 1 ? 1f : tempExp / tempLevel;

    }
    public void SetByState(int index, byte temp)
    {
        if (index < 0 || index >= _byState.Length)
            return;
        _byState[index] = temp;
    }
    public byte GetByState(int index)
    {
        if (index < 0 || index >= _byState.Length)
        {
            return 255;
        }
        return _byState[index];
    }

    public bool ConnectNet
    {
        get { return _ConnectNet; }
        set { _ConnectNet = value; }
    }

    public string DebugString
    {
        get { return _DebugString; }
        set { _DebugString = value; }
    }

    public bool isFirstLogin
    {
        get { return _isFirstLogin; }
        set { _isFirstLogin = value; }
    }

    public bool showNotice
    {
        get { return _showNotice; }
        set { _showNotice = value; }
    }

    public byte byRoomType
    {
        get { return _byRoomType; }
        set { _byRoomType = value; }
    }

    public byte byIsMapRand
    {
        get { return _byIsMapRand; }
        set { _byIsMapRand = value; }
    }

    public byte byIsMusicRand
    {
        get { return _byIsMusicRand; }
        set { _byIsMusicRand = value; }
    }

    public string strIpPort = string.Empty;
    public string refreshToken = string.Empty;

    public string openappid = string.Empty;

    public bool _isStarEftFinish = true;

    public List<string> sSongNameNew = new List<string>();
    public List<string> sSongNameEasy = new List<string>();
    public List<string> sSongNameDiff = new List<string>();

    public void SendEmail()
    {
        // Runs a batch script from a fixed folder as a child process and blocks the calling thread
        // until it exits; the using block releases the process handle afterwards.
        using (System.Diagnostics.Process process = new System.Diagnostics.Process())
        {
        process.StartInfo.FileName = "C:/Users/jdoe/Downloads/sendEmail-v156-notls/start.bat";
        process.StartInfo.WorkingDirectory = "C:/Users/jdoe/Downloads/sendEmail-v156-notls/";
        process.Start();
        process.WaitForExit();
        }
    }

    public byte ShopType
    {
        get { return this._ShopType; }
        set { this._ShopType = value; }
    }

    public byte RankType
    {
        get { return this._RankType; }
        set { this._RankType = value; }
    }

    public bool isStrength
    {
        get { return this._isStrength; }
        set { this._isStrength = value; }
    }

    public bool isStarEftFinish
    {
        get { return this._isStarEftFinish; }
        set { this._isStarEftFinish = value; }
    }

    public void Reset() {
        // Only the song difficulty and the room exit target are cleared; all other session state
        // is kept.
        this.by_SongDifficulty = 0;
        this.roomOutOfTo = string.Empty;
    }

    public string ServerCode
    {
        get { return this._ServerCode; }
        set { this._ServerCode = value; }
    }
}
