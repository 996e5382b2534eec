/*
 * Holds the logged-in player's client-side state in one lazily created instance: account,
 * currency, avatar slots, volume, couple and room values, plus the localized string table. Small
 * text files under Application.persistentDataPath persist settings, credentials and the chosen
 * server, and each read method expects the line layout its matching write method produces. The
 * server list from ReadPatch must be loaded before ParseMyPatch or ReadPatchInfoByID use it.
 * HttpTxt holds a JSON document that the URL properties parse again on every access. Localized
 * text arrives as a binary asset that DSLanguageStream decodes into the DSLanguage dictionary,
 * which ParseLanguage and LanguageReader then read.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

using LitJson;

public class UserMgr
{
    /// <summary>
    /// One server entry parsed by ReadPatch from a semicolon-separated line: id, name, address, a
    /// '|'-separated port list, charaddress, then optional updateAddress and serverID, which stay
    /// null and 0 when the line omits them.
    /// </summary>
    public struct _patchInfo
    {
        public Int32 id;
        public String address;
        public String name;
        public Int32[] port;
        public String charaddress;
        public String updateAddress;
        public Int32 serverID;
    };

    public struct ChannelInfo
    {
        public ushort wPlanetID;
        public ushort wChannelID;
        public string strChannelName;
        public int nMaxUser;
        public int nCurUser;
        public int nExpMulti;
        public int nGBMulti;
    }

    public struct PrivateChat
    {
        public string nickname;
        public string content;
        public string receiver;
        public byte vip;
        public byte vipNew;
        public byte bySendColor;
    }

    /// <summary>
    /// Value handed out unchanged by GetMaxLevel.
    /// </summary>
    private const int USER_MAX_LEVEL = 198;
    /// <summary>
    /// Energy regeneration interval in milliseconds, compared against DateTime ticks divided by
    /// 10000: 360000 ms is one point every six minutes.
    /// </summary>
    private const int _EnergyTime = 360000;

    public int rechargeMoney = 0;

    /// <summary>
    /// Backing field for getInstance, created on first access and kept for the rest of the process.
    /// </summary>
    static UserMgr instance = null;

    public bool isGameStartCameraEnd = false;
    public bool isbolt = false;
    public bool isDisconnect;
    
    public int _hideScene = 0;
    public int _stopCamera = 0;
    /// <summary>
    /// Equipped item code per avatar slot, 0 meaning empty; the equip checks below read slot 16 for
    /// the hand band and slot 17 for the foot halo.
    /// </summary>
    private int[] _Avatar = new int[20];
    private int[] _AvatarEft = new int[20];
    /// <summary>
    /// Fixed pool of owned item codes filled by SetSelled; a 0 entry counts as a free slot.
    /// </summary>
    private int[] _Selled = new int[100];
    private string _UserName;
    private string _TargetName;
    private string _Password;
    private string _UserID;
    private string _NetFileName;
    private int _userIndex;
    private int _Level;
    private int _Experience;
    private int[] CoatWhole = { 100006, 100021, 100031, 100034, 100041, 100052, 100055, 100070, 100071, 100084, 100089, 100104, 100123, 100200, 100207, 100210, 100213, 100216, 100219, 100222, 100233, 
                                   100236, 100239, 100250, 100254, 100278, 100285, 100288, 100295, 100302, 100335, 100338, 100341, 100352, 100359, 100373, 100380, 100404, 100415, 100423, 100430, 
                                   100445, 100456, 100502, 100523,100530,100537,100565,100567,100641,100547,100627,100548,100694,100711,100725,100733,100772,100786,100793,100796,100813,100816,100819,
                                   100830,100849,100852,100853,100855,100858,100861,100864,100885,100888};
    public int[] CharmLv = { 0, 20, 30, 52, 86, 144, 234, 364, 550, 802, 1136, 1572, 2126, 2818, 3674, 4714, 5966, 7458, 9214, 11270, 13656, 16406, 19556, 23142, 27206, 31784, 36924, 42666, 49056, 56144, 63976, 72604, 82082, 92462, 103800, 116154, 129584, 144150, 159914, 176940, 195296, 215048, 236264, 259018, 283380, 309424, 337230, 366870, 398428, 431982, 467616, 505414,545462, 587850, 632662, 679994, 729938, 782586, 838038, 896388, 1152416, 1268616, 1390500, 1518252, 1652056, 1792098, 1938574, 2091674, 2251596, 2418540, 2592708, 2774306, 2963542, 3160626, 3365776, 3579204, 3801132, 4031784, 4271384, 4520160, 7220216 };
    private int[] highheel = { 0, 100032, 100072, 100076, 100080, 100109, 100174, 100201, 100208, 100211, 100214, 100220, 100223, 100237, 100244, 100251, 100286, 100289, 100293, 100296, 100303, 100342,100360, 100374, 100381, 100386, 100405, 100446, 100457, 100503, 100509, 100524, 100535, 100566, 100568, 100635, 100642 };
    private int[] flywingMale = { 100751, 100752 };
    private int[] flywingFemale = { 100747, 100748 };
    private int[] DJ = { 100148,100149,100150,100151 ,100152,100153,100731};
    private int _AvatarModel;
    private byte _Gender;
    private int _ShopGender;
    private string path;
    private string filename;
    /// <summary>
    /// Each version number is hard-coded here; WriteOBBFile persists _ResVersion.
    /// </summary>
    private int _MVersion = 2;                // 客户端
    private int _SVersion = 5;                // 服务器
    private int _ResVersion = 2;                // 资源
	public int UVersion = 0;
    private byte _msgcount;
    private float _byBGVolume = 50;
    private float _byGBMusic;
    private float _bySoundVolume = 50;
    private string _ChatContent = string.Empty;
    private byte _byMySlot;
    private byte _byMasterSlot;
    private int _LabaInput;
    private int _LabaOutput;
    private int _AnnouncementInput;
    private int _AnnouncementOutput;
    private int _GMInput;
    private int _GMOutput;
    private ushort wNewPlayerStep;
    private bool _isInvite;
    private bool _inviteOn = true;
    private string _iconUploadPath = "allIcon";
    private string _strUploadPath = string.Empty;
    private string _strPrivateUploadPath = string.Empty;
    private ushort _wComboHit;
    private int _dwDJItemcode;
    private int _BagItemcode = -1;
    private int _FlowerCount;
    private int _FlowerCountM;
    private string _PlayerInfoName = string.Empty;
    private bool _IsSearch;
    private byte _byMusicLev = 0;
    private string _strRoomName = string.Empty;
    private string _strRoomNum = string.Empty;
    private byte _byTodaySigned = 0;

    private bool _CheckFriend = false;
    private int _patchLine;
    /// <summary>
    /// Sized and filled by ReadPatch; stays null until then, so ParseMyPatch and ReadPatchInfoByID
    /// must run after it.
    /// </summary>
    private _patchInfo[] patchinfo;
	
	private SensitiveFilter sensitivefliter;
	
	private string _upadtetxt;

    private byte _byCoupleState;

    private int _coupleUserIndex;

    private int _nCoupleValue;

    private byte _byCoupleFreeState;

    private string _strCoupleNick = string.Empty;
    private string _strCoupleHeadTime = string.Empty;

    private ushort _wCoupleRank;
	/// <summary>
	/// Starts at 255 instead of 0, so an unset ring level can be told apart from level 0.
	/// </summary>
	private byte _nRingLevel = byte.MaxValue;

    public int _nID = 1;

    private byte _byRoomCost;

    private byte _byForbidInvite;
    public byte byComboSignPrize = 1;
	public string configURL = "http://down.example/ttxw/Android_V2_3/";

    public struct CheckInPrize
    {
        public byte byPrizeType;
        public int nItemcode;
        public int nTimes;
        public int nDays;
    }
    public byte _byFirstPayState;

    private CheckInPrize _checkinprize;

    public int _nBigStepID;
    public int _nSmallStepID;

    public string testAddress;

    /** 地区位置判断*/
    public byte isCloseLBS = 1;

    public string serverNotice;

    public int isAcceptTaskID = 0;
    public byte _byActNum;

    public bool isScreenshotFinish = false;

    public string userId = System.String.Empty;
    public string username = System.String.Empty;

    private int _nSongID = 63;
    public bool _isMusicPlaying = true;
    public byte byVIP;
    public byte byPlatformVIP;
    public bool isShieldSystem;
    
    public bool isNeedHint;
    public byte byVIPSelect;
    public int VIPGiftsCount;
    public bool isCabinet = true;

    private string _dateExperience = string.Empty;
    private bool _isHaveExperience;
    public int buyLabaCount = 0;

    private bool _isFirstLogin = true;
    private string _strAnnounce = string.Empty;

    private bool _CharmLevUp = false;
    public byte _byCharmLevel;
    public byte byUserCoupleState;

    private ushort _wPlanetID;
    private ushort _wChannelID;

    public byte byStatePlayerInfo;
    public int StarFashion;
    public int StarFashionRank;
    public int nVIPNew;
    public byte[] globalTxt;
    public int RecommendServer;
    public int RecommendServer2;
    public int[] ServerId;
    public int[] ServerStatus;
    public int[] ServerIsNew;
    public bool DownLoadConfig;
    public bool isNeedUnzipConfig;
    public int ConfigZipVerion;
    public float HttpProgress;
    public byte bySendColor;

    /// <summary>
    /// Channel lists keyed by a ushort id, paired with the wPlanetID and wChannelID fields of
    /// ChannelInfo.
    /// </summary>
    public Dictionary<ushort, List<ChannelInfo>> DiServer = new Dictionary<ushort, List<ChannelInfo>>();
    public Dictionary<int, int> DeductionInformations = new Dictionary<int, int>();
    public Dictionary<int, PrivateChat> DiPrivateChat = new Dictionary<int, PrivateChat>();
    public Dictionary<int, PrivateChat> DiLouderSpeaker = new Dictionary<int, PrivateChat>();
    public string strProvince = string.Empty;
    public string strCity = string.Empty;

    public string HttpTxt = System.String.Empty;
	public string CDN = System.String.Empty;
    /// <summary>
    /// True when no HTTP config text has been stored, that is, when HttpTxt is null or empty.
    /// </summary>
    public bool httpError { get { return System.String.IsNullOrEmpty(HttpTxt); } }

    /// <summary>
    /// Parses HttpTxt on every read and returns its "version" field, or HttpTxt unchanged while it
    /// is null or empty.
    /// </summary>
    public string AssetVersion
    {
        get
        {
            if (System.String.IsNullOrEmpty(HttpTxt))
                return HttpTxt;

            JsonData json = LitJson.JsonMapper.ToObject(HttpTxt);
            return json["version"].ToString();
        }
    }

    public string URL1_1 { get { return this.GetHttpURL("URL1_1"); } }

    public string URL1_2 { get { return this.GetHttpURL("URL1_2"); } }

    public string URL1_3 { get { return this.GetHttpURL("URL1_3"); } }

    public string URL2_1 { get { return this.GetHttpURL("URL2_1"); } }

    public string URL2_2 { get { return this.GetHttpURL("URL2_2"); } }

    public string URL2_3 { get { return this.GetHttpURL("URL2_3"); } }

    public string ObbMd5 { get { return this.GetHttpURL("OBB_MD5"); } }

    /// <summary>
    /// Compares the local UVersion with the "ios_ver" value from HttpTxt, so it needs the config
    /// text loaded. With an empty HttpTxt the lookup yields an empty string, which int.Parse
    /// rejects.
    /// </summary>
    public bool IsJump()
    {
        return this.UVersion < int.Parse(GetHttpURL("ios_ver"));
    }

    /// <summary>
    /// Shared lookup behind the URL and MD5 properties. The JSON is parsed again on each call, and
    /// an empty HttpTxt is returned as-is instead of being parsed.
    /// </summary>
    private string GetHttpURL(string key)
    {
        if (System.String.IsNullOrEmpty(HttpTxt))
            return HttpTxt;

        JsonData json = LitJson.JsonMapper.ToObject(HttpTxt);
        return json[key].ToString();
    }

    public bool isInvite
    {
        get { return _isInvite; }
        set { _isInvite = value; }
    }

    private int _byEnergy;
    private long _lastUpdateEnergyTime;

    /// <summary>
    /// Energy regenerates lazily: nothing ticks in the background, and the value only advances when
    /// this getter is read.
    /// </summary>
    public int byEnergy {
        get { 
            long ticknow = System.DateTime.Now.Ticks / 10000;
            
            // At most one point is added per read, and the timestamp moves forward by exactly one
            // interval rather than to now. Example: set at 0 ms and read at 1,200,000 ms, the
            // first read gives +1 and moves the mark to 360,000; the next read is still over the
            // interval behind and gives another +1, so missed points catch up over successive
            // reads.
            if (ticknow - _lastUpdateEnergyTime > UserMgr._EnergyTime) {
                // The cap is the power value of the VIPNewManager entry for the current byVIP. At
                // the cap the timestamp is not advanced, so the elapsed time keeps growing until
                // the setter resets it.
                if (_byEnergy < Singleton<VIPNewManager>.instance[getInstance.byVIP].power) {
                    _lastUpdateEnergyTime += UserMgr._EnergyTime;
                    _byEnergy++;
                }
            }
            return _byEnergy;
        }
        set {
            // Assigning energy restarts the regeneration clock from now, in milliseconds.
            _byEnergy = value;
            _lastUpdateEnergyTime = System.DateTime.Now.Ticks / 10000;
        }
    }

    /// <summary>
    /// Reads "present_charm_lvup" from GlobalManager and falls back to 80 when that entry is
    /// absent.
    /// </summary>
    public static int maxCharmLv
    {
        get {
            GlobalManager.GlobalData data = Singleton<GlobalManager>.instance["present_charm_lvup"];
            return data == null ? 80 : int.Parse(data.value);
        }
    }

    /// <summary>
    /// Every access path in this file, including LanguageReader and ParseLanguage, goes through
    /// this single instance.
    /// </summary>
    public static UserMgr getInstance
    {
        get
        {
            if (instance == null)
            {
                instance = new UserMgr();
            }

            return instance;
        }
    }

    public void Main()
    {
        ReadUserInfo();
	}

	/// <summary>
	/// Expects the count of server lines first, then that many semicolon-separated entries, then
	/// one trailing line that becomes testAddress. A malformed number or a missing column throws
	/// out of this method.
	/// </summary>
	public void ReadPatch()
	{
        filename = UnityEngine.Application.persistentDataPath + "/patchlist";

        StreamReader sr = new StreamReader(filename);
        // The finally block closes the reader even when parsing throws partway, leaving patchinfo
        // partly filled.
        try
        {
        int nLine = Int32.Parse(sr.ReadLine());
        _patchLine = nLine;
        ModelLocator.getInstance.DebugString = _patchLine.ToString();
        patchinfo = new _patchInfo[nLine];
	
        for (int i = 0; i < nLine; ++i)
        {
            string idinfo = sr.ReadLine();

            String[] info = idinfo.Split(";".ToCharArray());

            patchinfo[i].id = Int32.Parse(info[0]);
            patchinfo[i].name = info[1];
            patchinfo[i].address = info[2];
            // A single port without '|' still yields a one-element array.
            String[] tmp = info[3].Split("|".ToCharArray());
            patchinfo[i].port = new Int32[tmp.Length];
            for (int j = 0; j < tmp.Length; ++j)
                patchinfo[i].port[j] = Int32.Parse(tmp[j]);

            patchinfo[i].charaddress = info[4];

            //继续读取下一端 没有使用默认值
            if (info.Length > 5)
                patchinfo[i].updateAddress = info[5];

            if (info.Length > 6)
                patchinfo[i].serverID = Int32.Parse(info[6]);
        }

        // Read after the last server line; it becomes null if the file ends there.
        testAddress = sr.ReadLine();
        }
        finally
        {
		sr.Close();
        sr.Dispose();
        }
	}

    public _patchInfo ReadPatchInfo(Int32 x)
    {
        return patchinfo[x];
    }

    public Int32 PatchLine
    {
        get { return _patchLine; }
    }

    /// <summary>
    /// Returns the entry whose serverID equals Msg.serverID. Entries without a seventh column have
    /// serverID 0, and when nothing matches the first entry is used, so at least one entry must be
    /// loaded.
    /// </summary>
    public _patchInfo ReadPatchInfoByID()
    {
        for (Int32 i = 0; i < patchinfo.Length; ++i)
        {
            if (patchinfo[i].serverID == Msg.serverID)
                return patchinfo[i];
        }

        return patchinfo[0];
    }

    /// <summary>
    /// Reads three lines in the order WriteGameSetting writes them: background volume, sound
    /// volume, forbid-invite flag. A missing file or line throws.
    /// </summary>
    public void ReadGameSetting()
    {
        path = Application.persistentDataPath;
        filename = path + "/GameSetting.txt";

        FileInfo t = new FileInfo(filename);
        StreamReader sr = new StreamReader(filename);

        _byBGVolume = float.Parse(sr.ReadLine());
        _bySoundVolume = float.Parse(sr.ReadLine());
        _byForbidInvite = byte.Parse(sr.ReadLine());

        sr.Close();
        sr.Dispose();
    }

    /// <summary>
    /// Rewrites the whole file each time, using the line order ReadGameSetting parses.
    /// </summary>
    public void WriteGameSetting()
    {
        path = Application.persistentDataPath;
        filename = path + "/GameSetting.txt";

        StreamWriter sw;
        FileInfo t = new FileInfo(filename);

        
        if (!t.Exists)
        {
            sw = t.CreateText();
        }
        else
        {
            sw = new StreamWriter(filename);
        }


        sw.WriteLine(_byBGVolume);
        sw.WriteLine(_bySoundVolume);
        // Written as an int so byte.Parse on read gets a plain number.
        sw.WriteLine((int)_byForbidInvite);
        sw.Close();
        sw.Dispose();
    }

    /// <summary>
    /// Reads up to four lines, each only if more data remains, so a shorter file leaves the later
    /// fields at their current values.
    /// </summary>
    public void ReadUserInfo()
    {
        path = Application.persistentDataPath;
        filename = path + "/UserInfo.txt";
        StreamReader sr = new StreamReader(filename);
        if (sr.Peek() >= 0)
        {
            _UserID = sr.ReadLine();
            // Strips the 9-character "UserID = " prefix written by WriteUserInfo; for example
            // "UserID = abc" becomes "abc".
            _UserID = _UserID.Substring(9, _UserID.Length - 9);
        }
        if (sr.Peek() >= 0)
        {
            _Password = sr.ReadLine();
            // Strips the 11-character "Password = " prefix the same way.
            _Password = _Password.Substring(11, _Password.Length - 11);
        }
        //读取场景隐藏状态
        if (sr.Peek() >= 0)
        {
            _hideScene = int.Parse(sr.ReadLine());
        }
        //读取镜头晃动状态
        if (sr.Peek() >= 0)
        {
            _stopCamera= int.Parse(sr.ReadLine());
        }

        sr.Close();
        sr.Dispose();
    }

    /// <summary>
    /// Stores the selected server as four lines: name, address, port, serverID. ParseMyPatch and
    /// ReadMyPatch read them back by position.
    /// </summary>
    public void WriteMyPatch()
    {
        path = Application.persistentDataPath;
        filename = path + "/MyPatch.txt";

        StreamWriter sw;
        FileInfo t = new FileInfo(filename);


        if (!t.Exists)
        {
            sw = t.CreateText();
        }
        else
        {
            sw = new StreamWriter(filename);
        }

        sw.WriteLine(Msg.name);
        sw.WriteLine(Msg.address);
        sw.WriteLine(Msg.port);
        sw.WriteLine(Msg.serverID);
        sw.Close();
        sw.Dispose();
    }

    /// <summary>
    /// Keeps the saved server file only if its address still appears in the loaded server list;
    /// otherwise the file is deleted, so a later existence check treats the server as not chosen.
    /// </summary>
    public void ParseMyPatch()
    {
        path = Application.persistentDataPath;
        filename = path + "/MyPatch.txt";

        StreamReader sr = new StreamReader(filename);
        bool _haveaddress = false;

        // Skips the name line; only the address on the second line is compared.
        sr.ReadLine();
        string one = sr.ReadLine();
        for (int i = 0; i < patchinfo.Length; ++i)
        {
            if (one == patchinfo[i].address) _haveaddress = true;
        }

        sr.Close();
        sr.Dispose();

        if (!_haveaddress)
        {
            File.Delete(filename);
        }
    }

    /// <summary>
    /// Loads the saved server back into Msg; the serverID line is optional for files that only have
    /// three lines.
    /// </summary>
    public void ReadMyPatch()
    {
        path = Application.persistentDataPath;
        filename = path + "/MyPatch.txt";

        StreamReader sr = new StreamReader(filename);
        Msg.name = sr.ReadLine();
        Msg.address = sr.ReadLine();
        Msg.port = Int32.Parse(sr.ReadLine());

        string s = sr.ReadLine();
        if (s != null)
        {
            Msg.serverID = Int32.Parse(s);
            // The dialog index is zero-based while server ids are treated as one-based, so
            // serverID 3 selects index 2.
            PatchDlg.PatchIndex = Msg.serverID - 1;
        }

        sr.Close();
        sr.Dispose();
    }

    /// <summary>
    /// Only the file's existence matters: ReadWifiSet returns true when it exists and ignores its
    /// content. WriteLocalSet and ReadLocalSet work the same way with LocalSet.txt.
    /// </summary>
    public void WriteWifiSet()
    {
        path = Application.persistentDataPath;
        filename = path + "/WifiSet.txt";

        StreamWriter sw;
        FileInfo t = new FileInfo(filename);


        if (!t.Exists)
        {
            sw = t.CreateText();
        }
        else
        {
            sw = new StreamWriter(filename);
        }

        sw.WriteLine("wifi = " + 1);


        sw.Close();
        sw.Dispose();
    }
    public void WriteLocalSet()
    {
        path = Application.persistentDataPath;
        filename = path + "/LocalSet.txt";

        StreamWriter sw;
        FileInfo t = new FileInfo(filename);


        if (!t.Exists)
        {
            sw = t.CreateText();
        }
        else
        {
            sw = new StreamWriter(filename);
        }

        sw.WriteLine("local = " + 1);


        sw.Close();
        sw.Dispose();
    }

    public bool ReadWifiSet()
    {
        path = Application.persistentDataPath;
        filename = path + "/WifiSet.txt";

        FileInfo t = new FileInfo(filename);
        if (t.Exists)
        {
            StreamReader sr = new StreamReader(filename);

            string s = sr.ReadLine();

            sr.Close();
            sr.Dispose();
            return true;
        }

        return false;
    }

    public bool ReadLocalSet()
    {
        path = Application.persistentDataPath;
        filename = path + "/LocalSet.txt";

        FileInfo t = new FileInfo(filename);
        if (t.Exists)
        {
            StreamReader sr = new StreamReader(filename);

            string s = sr.ReadLine();

            sr.Close();
            sr.Dispose();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Overwrites UserInfo.txt with the prefixed id and password lines and the two plain integer
    /// lines that ReadUserInfo expects. The Password setter calls this, so each password assignment
    /// rewrites the file.
    /// </summary>
    public void WriteUserInfo()
    {
        path = Application.persistentDataPath;
        filename = path + "/UserInfo.txt";

        StreamWriter sw;
        FileInfo t = new FileInfo(filename);


        if (!t.Exists)
        {
            sw = t.CreateText();
        }
        else
        {
            sw = new StreamWriter(filename);
        }

        // The id line is taken from the public username field; the prefix must stay exactly
        // "UserID = " for the Substring(9) in ReadUserInfo.
        sw.WriteLine("UserID = " + username);
        sw.WriteLine("Password = " + _Password);
        sw.WriteLine(_hideScene);
        sw.WriteLine(_stopCamera);

        sw.Close();
        sw.Dispose();
    }
    /// <summary>
    /// Persists the resource version as a single line; ReadOBBFile does not read it and always
    /// returns -1.
    /// </summary>
    public void WriteOBBFile()
    {
        
        path = Application.persistentDataPath;
        filename = path + "/OBB.txt";

        StreamWriter sw;
        FileInfo t = new FileInfo(filename);


        if (!t.Exists)
        {
            sw = t.CreateText();
        }
        else
        {
            sw = new StreamWriter(filename);
        }

        sw.WriteLine(_ResVersion);
        sw.Close();
        sw.Dispose();
    }

    public int ReadOBBFile()
    {
        return -1;
    }

    /// <summary>
    /// Creates an empty placeholder file for each listed song name that is missing; existing files
    /// are left untouched.
    /// </summary>
    public void WriteOggFile()
    {
        path = Application.persistentDataPath;
        filename = path + "/Blue.ogg";

        StreamWriter sw;
        FileInfo t = new FileInfo(filename);


        if (!t.Exists)
        {
            sw = t.CreateText();
            sw.Close();
        }



        path = Application.persistentDataPath;
        filename = path + "/Big Bang.ogg";


        t = new FileInfo(filename);


        if (!t.Exists)
        {
            sw = t.CreateText();
            sw.Close();
        }

        path = UnityEngine.Application.persistentDataPath;
        filename = path + "/HIGH歌.ogg";


        t = new FileInfo(filename);


        if (!t.Exists)
        {
            sw = t.CreateText();
            sw.Close();
        }

        path = Application.persistentDataPath;
        filename = path + "/Rolling in the deep.ogg";


        t = new FileInfo(filename);


        if (!t.Exists)
        {
            sw = t.CreateText();
            sw.Close();
        }

        path = Application.persistentDataPath;
        filename = path + "/听我说.ogg";


        t = new FileInfo(filename);


        if (!t.Exists)
        {
            sw = t.CreateText();
            sw.Close();
        }

        path = Application.persistentDataPath;
        filename = path + "/小情歌.ogg";


        t = new FileInfo(filename);


        if (!t.Exists)
        {
            sw = t.CreateText();
            sw.Close();
        }

        path = Application.persistentDataPath;
        filename = path + "/红日.ogg";


        t = new FileInfo(filename);


        if (!t.Exists)
        {
            sw = t.CreateText();
            sw.Close();
        }

        path = Application.persistentDataPath;
        filename = path + "/没那么简单.ogg";


        t = new FileInfo(filename);


        if (!t.Exists)
        {
            sw = t.CreateText();
            sw.Close();
        }
    }

    private void ChangeExpToLevel()
    {

    }
    public Int32 GetMaxLevel()    //获取最大等级
    {
        return USER_MAX_LEVEL;
    }

    public string UserName
    {
        get { return _UserName; }
        set { _UserName = value; }
    }

    public string TargetName
    {
        get { return _TargetName; }
        set { _TargetName = value; }
    }

    public string UserID
    {
        get { return _UserID; }
        set
        {
            _UserName = value;
            WriteUserInfo();
        }
    }

    public int UserIndex
    {
        get { return _userIndex; }
        set { _userIndex = value; }
    }

    public string StrHeadTime
    {
        get { return _NetFileName; }
        set { _NetFileName = value; }
    }

    public string Password
    {
        get { return _Password; }
        set
        {
            _Password = value;
            WriteUserInfo();
        }
    }

    public int MVersion
    {
        get { return _MVersion; }
        set { _MVersion = value; }
    }
    public int SVersion
    {
        get { return _SVersion; }
        set { _SVersion = value; }
    }
    public int ResVersion
    {
        get { return _ResVersion; }
        set { _ResVersion = value; }
    }
    public int Level
    {
        get { return _Level; }
        set { _Level = value; }
    }
    public int Experience
    {
        get { return _Experience; }
        set
        {
            _Experience = value;
            ChangeExpToLevel();
        }
    }
    public int GCash
    {
        get { return _GCash; }
        set { _GCash = value; }
    }

    public int MCash
    {
        get { return _MCash; }
        set { _MCash = value; }
    }

    public int RCash
    {
        get { return _RCash; }
        set { _RCash = value; }
    }

    public int PCash
    {
        get { return _PCash; }
        set { _PCash = value; }
    }

    private int _GCash;
    private int _MCash;
    private int _RCash;
    private int _PCash;

    /// <summary>
    /// Returns a copy, so callers cannot change the stored slots. GetAvatarPart below returns the
    /// live array, and writes through it change this user's avatar.
    /// </summary>
    public int[] AvatarParts
    {
        get { return (new List<int>(_Avatar)).ToArray(); }
    }

    public int[] GetAvatarPart()
    {
        return _Avatar;
    }

    /// <summary>
    /// Part must lie in 0..19; any other index throws.
    /// </summary>
    public int GetAvatar(int Part)
    {
        return _Avatar[Part];
    }

    public void SetAvatar(int Part, int Value)
    {
        _Avatar[Part] = Value;
    }

    /// <summary>
    /// Clears every slot to 0, the value the equip checks treat as empty. ResetAvatarEft does the
    /// same for the effect slots.
    /// </summary>
    public void ResetAvatar()
    {
        for (int i = 0; i != _Avatar.Length; ++i)
        {
            _Avatar[i] = 0;
        }
    }

    public int[] AvatarPartsEft
    {
        get { return (new List<int>(_AvatarEft)).ToArray(); }
    }

    public int[] GetAvatarPartEft()
    {
        return _AvatarEft;
    }

    public int GetAvatarEft(int Part)
    {
        return _AvatarEft[Part];
    }

    public void SetAvatarEft(int PartEft, int Value)
    {
        _AvatarEft[PartEft] = Value;
    }

    public void ResetAvatarEft()
    {
        for (int i = 0; i != _AvatarEft.Length; ++i)
        {
            _AvatarEft[i] = 0;
        }
    }

    public int AvatarModel
    {
        get { return _AvatarModel; }
        set { _AvatarModel = value; }
    }
    public byte Gender
    {
        get { return _Gender; }
        set { _Gender = value; }
    }

    public byte MsgCount
    {
        get { return _msgcount; }
        set { _msgcount = value; }
    }
    public int ShopGender
    {
        get { return _ShopGender; }
        set { _ShopGender = value; }
    }
    public int GetSelled(int index)
    {
        return _Selled[index];
    }
    public int GetSelledCount()
    {
        return _Selled.Length;
    }

    /// <summary>
    /// Stores the code in the first 0 slot and never checks for duplicates. Storing 0 leaves the
    /// slot looking empty.
    /// </summary>
    public void SetSelled(int index)
    {
        int i = 0;
        // The post-increment leaves i one past the slot last tested. Example: with slots 0 and 1
        // filled and slot 2 empty, the loop stops with i = 3, so i - 1 points at slot 2.
        do
        {
        } while (i < _Selled.Length && _Selled[i++] != 0);   // 寻找空的数组索引

        // When all 100 slots are filled, the loop ends with i = 100 and slot 99 is non-zero, so
        // the code is silently dropped.
        if (_Selled[i - 1] == 0)
            _Selled[i - 1] = index;
    }

    /// <summary>
    /// Linear scan of all 100 slots.
    /// </summary>
    public bool HaveSelled(int itemcode) // 是否已经拥有
    {
        for (int i = 0; i < _Selled.Length; ++i)
        {
            if (_Selled[i] == itemcode)
                return true;
        }

        return false;
    }

    public float GBMusic
    {
        get { return _byGBMusic; }
        set { _byGBMusic = value; }
    }

    public float BGVolume
    {
        get { return _byBGVolume; }
        set { _byBGVolume = value; }
    }

    public float SoundVolume
    {
        get { return _bySoundVolume; }
        set { _bySoundVolume = value; }

    }
    public byte MySlot
    {
        get { return _byMySlot; }
        set { _byMySlot = value; }

    }
    public byte MasterSlot
    {
        get { return _byMasterSlot; }
        set { _byMasterSlot = value; }
    }

    public string ChatContent
    {
        get { return _ChatContent; }
        set { _ChatContent = value; }
    }

    /// <summary>
    /// Decides by the item table's conjoined flag instead of a local list. Unknown item codes are
    /// logged and reported as false.
    /// </summary>
    public bool IsWholeCoat(int itemcode)  // 是否为连体
    {
        ItemInformationManager.ItemInformation itemInfo = Singleton<ItemInformationManager>.instance[itemcode];
        if (itemInfo == null)
        {
            Singleton<LogManager>.instance.DebugLogError("Check Whole Coat Error:" + itemcode);
            return false;
        }
        return Singleton<ItemInformationManager>.instance[itemcode].conjoined == 1;
    }

    /// <summary>
    /// Membership test against the fixed code table; the fly-wing and DJ checks below work the same
    /// way with their own tables.
    /// </summary>
    public bool IsHighHeel(int itemcode) // 是否为高跟鞋
    {
        for (int i = 0; i < highheel.Length; ++i)
        {
            if (itemcode == highheel[i])
                return true;
        }

        return false;
    }

    public bool IsFlyWingMale(int itemcode) 
    {
        for (int i = 0; i < flywingMale.Length; ++i)
        {
            if (itemcode == flywingMale[i])
                return true;
        }

        return false;
    }

    public bool IsFlyWingFemale(int itemcode)
    {
        for (int i = 0; i < flywingFemale.Length; ++i)
        {
            if (itemcode == flywingFemale[i])
                return true;
        }

        return false;
    }

    public bool IsDJ(int itemcode)
    {
        for (int i = 0; i < DJ.Length; ++i)
        {
            if (itemcode == DJ[i])
                return true;
        }

        return false;
    }

    /**点击每日喇叭商品次数判断*/
    public int LabaInput
    {
        get { return _LabaInput; }
        set { _LabaInput = value; }

    }

    public int LabaOutput
    {
        get { return _LabaOutput; }
        set { _LabaOutput = value; }

    }

    public int AnnouncementInput
    {
        get { return _AnnouncementInput; }
        set { _AnnouncementInput = value; }
    }

    public int AnnouncementOutput
    {
        get { return _AnnouncementOutput; }
        set { _AnnouncementOutput = value; }
    }

    public int GMInput
    {
        get { return _GMInput; }
        set { _GMInput = value; }
    }

    public int GMOutput
    {
        get { return _GMOutput; }
        set { _GMOutput = value; }
    }

    public ushort NewPlayerStep
    {
        get { return wNewPlayerStep; }
        set { wNewPlayerStep = value; }
    }

    public string iconUploadPath
    {
        get { return _iconUploadPath; }
        set { _iconUploadPath = value; }
    }

    public string strUploadPath
    {
        get { return _strUploadPath; }
        set { _strUploadPath = value; }
    }

    public string strPrivateUploadPath
    {
        get { return _strPrivateUploadPath; }
        set { _strPrivateUploadPath = value; }
    }

    public ushort wComboHit
    {
        get { return _wComboHit; }
        set { _wComboHit = value; }
    }

    public int dwDJItemcode
    {
        get { return _dwDJItemcode; }
        set { _dwDJItemcode = value; }
    }

    public int BagItemcode
    {
        get { return _BagItemcode; }
        set { _BagItemcode = value; }
    }

    public int FlowerCount
    {
        get { return _FlowerCount; }
        set { _FlowerCount = value; }
    }

    public int FlowerCountM
    {
        get { return _FlowerCountM; }
        set { _FlowerCountM = value; }
    }

    public string PlayerInfoName
    {
        get { return _PlayerInfoName; }
        set { _PlayerInfoName = value; }
    }

    public bool IsSearch
    {
        get { return _IsSearch; }
        set { _IsSearch = value; }
    }

    public byte byMusicLev
    {
        get { return _byMusicLev; }
        set { _byMusicLev = value; }
    }

    public string strRoomName
    {
        get { return _strRoomName; }
        set { _strRoomName = value; }
    }

    public string strRoomNum
    {
        get { return _strRoomNum; }
        set { _strRoomNum = value; }
    }

    public byte byTodaySigned
    {
        get { return _byTodaySigned; }
        set { _byTodaySigned = value; }
    }

    public CheckInPrize checkinprize
    {
        get { return _checkinprize; }
        set { _checkinprize = value; }
    }

    public bool CheckFriend
    {
        get { return _CheckFriend; }
        set { _CheckFriend = value; }
    }

    private string[] _Languages = new string[10000];

    /// <summary>
    /// Loading is asynchronous: the string table stays empty until OnTextLoadFinish runs, so
    /// ParseLanguage and LanguageReader return keys unchanged before then.
    /// </summary>
    public void ReadLanguages(MonoBehaviour monoBehaviour)
    {
        Singleton<AssetManager<TextAsset>>.instance.folder = "Data";
        Singleton<AssetManager<TextAsset>>.instance.LoadAsset(monoBehaviour, "Language", OnTextLoadFinish);
	}

    /// <summary>
    /// A null asset leaves the existing table unchanged; otherwise the bytes are decoded through
    /// the DSLanguageStream setter.
    /// </summary>
    private void OnTextLoadFinish(TextAsset asset, object[] args)
    {
        if (asset != null)
            DSLanguageStream = asset.bytes;
    }

    public void UnloadLanguages()
    {
        Singleton<AssetManager<TextAsset>>.instance.Unload("Language", OnTextLoadFinish);
    }

    public string[] Languages
    {
        get { return _Languages; }
    }

    /// <summary>
    /// Must run before filterProcess or UnloadSensitive, which both dereference the filter created
    /// here.
    /// </summary>
    public void SensitiveFilterInit(MonoBehaviour monoBehaviour)
    {
        sensitivefliter = new SensitiveFilter();
		sensitivefliter.Init(monoBehaviour);
    }
	
    public string filterProcess(string src)
    {
        return sensitivefliter.filterProcess(src);
    }

    public void UnloadSensitive()
    {
        sensitivefliter.unload();
    }

    public byte byCoupleState
    {
        get { return _byCoupleState; }
        set { _byCoupleState = value; }
    }

    public string strCoupleNick
    {
        get { return _strCoupleNick; }
        set { _strCoupleNick = value; }
    }

    public string strCoupleHeadTime
    {
        get { return _strCoupleHeadTime; }
        set { _strCoupleHeadTime = value; }
    }
    /// <summary>
    /// 情侣的UserIndex 唯一的标识
    /// </summary>
    public int coupleUserIndex
    {
        get { return _coupleUserIndex; }
        set { _coupleUserIndex = value; }
    }

    public int nCoupleValue
    {
        get { return _nCoupleValue; }
        set { _nCoupleValue = value; }
    }

	public byte nRingLevel
	{
		get { return _nRingLevel; }
		set { _nRingLevel = value; }
	}

    public ushort wCoupleRank
    {
        get { return _wCoupleRank; }
        set { _wCoupleRank = value; }
    }
    //房间费用字段
    public byte byRoomCost
    {
        get { return _byRoomCost; }
        set { _byRoomCost = value; }
    }
    //免费情侣服务状态
    public byte byCoupleFreeState
    {
        get { return _byCoupleFreeState; }
        set { _byCoupleFreeState = value; }
    }

    public byte byForbidInvite
    {
        get { return _byForbidInvite; }
        set { _byForbidInvite = value; }
    }
	
	public string upadtetxt
	{
		get{return _upadtetxt;}
		set{_upadtetxt = value;}
	}

    public byte byFirstPayState
    {
        get { return _byFirstPayState; }
        set { _byFirstPayState = value; }
    }

    public string userID
    {
        get { return userId; }
        set { userId = value; }
    }

    public string dateExperience
    {
        get { return _dateExperience; }
        set { _dateExperience = value; }
    }

    public bool isHaveExperience
    {
        get { return _isHaveExperience; }
        set { _isHaveExperience = value; }
    }
    
    public bool isFirstLogin
    {
        get { return _isFirstLogin; }
        set {_isFirstLogin = value;}
    }
    public string strAnnounce
    {
        get { return _strAnnounce; }
        set { _strAnnounce = value;}
    }
    public bool CharmLevUp
    {
        get { return _CharmLevUp; }
        set { _CharmLevUp = value;}
    }

    public ushort wPlanetID
    {
        get { return _wPlanetID; }
        set { _wPlanetID = value; }
    }

    public ushort wChannelID
    {
        get { return _wChannelID; }
        set { _wChannelID = value; }
    }
    /// <summary>
    /// Receives one key/value record from BytesReader.readFields while the language stream is
    /// decoded.
    /// </summary>
    private class ReadHelper
    {
        public string key = string.Empty;
        public string cont = string.Empty;
    }

    /// <summary>
    /// Localized strings keyed by id, filled only by DSLanguageStream and read by ParseLanguage and
    /// LanguageReader.
    /// </summary>
    private Dictionary<string, string> DSLanguage = new Dictionary<string, string>();

    /// <summary>
    /// Decodes a binary table: an Int32 record count, an Int32 string-buffer length, that many
    /// bytes copied into a buffer, then the records in sequence. Entries are added or replaced and
    /// never removed, so loading again merges into the existing table.
    /// </summary>
    public byte[] DSLanguageStream
    {
        set
        {
            byte[] languageStream = value;

            int offset = 0;

            int lpCount = BytesReader.ReadInt32(languageStream, ref offset);
            int lpStreamLength = BytesReader.ReadInt32(languageStream, ref offset);
            // A separate buffer is passed to readFields along with the stream, and offset keeps
            // advancing through the main stream for the records.
            byte[] streamBuffer = new byte[lpStreamLength];
            for (int i = 0; i < lpStreamLength; ++i)
            {
                streamBuffer[i] = BytesReader.ReadUInt8(languageStream, ref offset);
            }

            for (int i = 0; i < lpCount; i++)
            {
                ReadHelper helper = new ReadHelper();
                // Records that readFields reports as failed are skipped; a later record with the
                // same key replaces an earlier value.
                if (BytesReader.readFields<ReadHelper>(helper, languageStream, 
                    ref offset, streamBuffer, lpStreamLength))
                {
                    DSLanguage[helper.key] = helper.cont;
                }
            }
        }
    }

    /// <summary>
    /// Resolves "#key#" or "#key:arg1,arg2#" through the string table. Example: "#Hi:#Name#,5#"
    /// drops spaces, splits on ':' into "#Hi" and "#Name#,5#", looks up "Hi", turns the argument
    /// "#Name#" into the table value for "Name" when present, keeps "5", then string.Format fills
    /// the placeholders in the Hi template.
    /// </summary>
    public string ParseLanguage(string text)
    {
        // Text not wrapped in '#' on both ends is returned unchanged.
        if (!(text.StartsWith("#") && text.EndsWith("#")))
            return text;

        // Spaces are removed from the whole text, arguments included, before splitting, so literal
        // spaces cannot survive in arguments.
        string[] strs = text.Replace(" ", string.Empty).Split(':');
        string key = strs[0].Replace("#", string.Empty);
        // An unknown key returns the bare key with its '#' marks stripped.
        if (!getInstance.DSLanguage.ContainsKey(key))
            return key;

        text = getInstance.DSLanguage[key];

        if (strs.Length > 1)
        {
            List<string> paramsList = new List<string>();
            // Drops the trailing '#' that closes the whole expression before splitting arguments
            // on commas.
            string[] pStrs = strs[1].Remove(strs[1].Length - 1).Split(',');
            foreach (string pstr in pStrs)
            {
                // An argument wrapped in '#' is translated when its key exists; otherwise it is
                // passed through literally, '#' marks included.
                if (pstr.StartsWith("#") && pstr.EndsWith("#"))
                {
                    string pkey = pstr.Replace("#", string.Empty);
                    if (getInstance.DSLanguage.ContainsKey(pkey))
                    {
                        paramsList.Add(getInstance.DSLanguage[pkey]);
                        continue;
                    }
                }

                paramsList.Add(pstr);
            }

            // If the template's placeholders do not match the argument count, the error is logged
            // and the untranslated template is returned.
            try
            {
                text = string.Format(text, paramsList.ToArray());
            }
            catch (FormatException)
            {
                Singleton<LogManager>.instance.DebugLogError("Parse language Error:" + text + ";" + paramsList);
            }
        }

        return text;
    }

	public int nSongID
	{
		get { return _nSongID; }
		set { _nSongID = value; }
	}

	public bool isMusicPlaying
	{
		get { return _isMusicPlaying;}
		set { _isMusicPlaying = value; }
	}

    // 判断是否装备脚环
    public bool isEquipFootHalo()
    {
        // Slot 17 is the foot halo slot; any non-zero item code counts as equipped.
        if (_Avatar[17] != 0)
            return true;

        return false;
    }

    // 判断是否装备手环
    public bool isEquipHandBand()
    {
        if (_Avatar[16] != 0)
            return true;

        return false;
    }

    // 判断其他玩家是否装备脚环
    public bool isEquipFootHalo(StateRoom.User user)
    {
        // Same slot checks as the overloads above, applied to another room user's default avatar
        // array.
        if (user.defaultavatar[17] != 0)
            return true;

        return false;
    }

    // 判断其他玩家是否装备手环
    public bool isEquipHandBand(StateRoom.User user)
    {
        if (user.defaultavatar[16] != 0)
            return true;

        return false;
    }

    public LanguageReader languageReader = new LanguageReader();

    /// <summary>
    /// Read-only indexer view over the singleton's string table, with one level of indirection.
    /// </summary>
    public class LanguageReader
    {
        /// <summary>
        /// 取用外部脚本Text数据和Label数据
        /// </summary>
        public string this[string key]
        {
            get
            {
                // Looks up twice: if key maps to a value that is itself a key, the second value is
                // returned. Example: "A"→"B" and "B"→"Hello" gives "Hello"; a missing or empty
                // mapping returns the key itself.
                string text_key = UserMgr.getInstance.DSLanguage.ContainsKey(key) ? UserMgr.getInstance.DSLanguage[key] : string.Empty;
                return string.IsNullOrEmpty(text_key) ? key : 
                    (UserMgr.getInstance.DSLanguage.ContainsKey(text_key) ? UserMgr.getInstance.DSLanguage[text_key] : text_key);
            }
        }

        /// <summary>
        /// Same lookup as the string indexer, using the enum member's name as the key.
        /// </summary>
        public string this[LanguageKey languageKey]
        {
            get
            {
                string key = languageKey.ToString();
                string text_key = UserMgr.getInstance.DSLanguage.ContainsKey(key) ? UserMgr.getInstance.DSLanguage[key] : string.Empty;
                return string.IsNullOrEmpty(text_key) ? key :
                    (UserMgr.getInstance.DSLanguage.ContainsKey(text_key) ? UserMgr.getInstance.DSLanguage[text_key] : text_key);
            }
        }

        /// <summary>
        /// Counts the entries currently in the string table, 0 until the language asset has loaded.
        /// </summary>
        public int Count
        {
            get
            {
                return UserMgr.getInstance.DSLanguage.Count;
            }
        }
    }
}
