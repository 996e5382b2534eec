/*
 * Builds the server selection list from the downloaded server list file. It marks the last used
 * server and moves the recommended server to the top. Start begins the ParasePatch coroutine,
 * which fills shared static arrays and the grid lists, then selects an entry. GetCurPatch copies
 * the selected entry into Msg for connecting. The static arrays are index-aligned: entry i of id,
 * name, ip, port and serverID always describe the same server, so every swap must touch all of
 * them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class PatchDlg : MonoBehaviour
{
    // 右侧列表的刷新
    public GridStringContents   PatchName;
    public GridStringContents   PatchState;
    public GridByteContents     IsNew;
    public Transform            ts;
    public GameObject           patchPrefab;
    public GameObject           PatchListBG;

    /// <summary>
    /// 当前选择的服务器索引
    /// </summary>
    public static int PatchIndex;

    public UILabel              web;

    /// <summary>
    /// Cache behind backpackGridPatch.
    /// </summary>
    private UIResourceGrid _backpackGridPatch;

    AndroidJavaObject           sdk;
    private List<string>        patchname = new List<string>();
    private List<string>        patchState = new List<string>();
    private List<byte>          isNew = new List<byte>();
    string[]                    eventPatch;

    string[]                    name;
    /// <summary>
    /// One string array per server, holding all ports listed for it. Only the first port is ever
    /// parsed into Msg.
    /// </summary>
    public static string[][]    port;
    public static string[]      id;
    public static string[]      serverID;
    string[]                    status;
    public static string[]      ip = null;

    /// <summary>
    /// Lazily fetches and caches the UIResourceGrid on PatchName's object. It returns null while
    /// PatchName is unset.
    /// </summary>
    private UIResourceGrid backpackGridPatch
    {
        get
        {
            if (PatchName == null)
                return null;
            if (_backpackGridPatch == null)
                _backpackGridPatch = PatchName.GetComponent<UIResourceGrid>();
            return _backpackGridPatch;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Registers this dialog's object with NormalStateManager.
        Singleton<NormalStateManager>.instance.state = gameObject;

        StartCoroutine(ParasePatch());

        // Assigned after StartCoroutine. This is still in time because the coroutine yields once
        // before it reads status.
        status = new string[4] { "repair", "free", "busy" , "hot"};
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator ParasePatch()
    {
        // Waits a frame first, so that Start has finished and status is set before the loop
        // indexes into it.
        yield return 1;
        string lastAddress = string.Empty;
        // A saved file means a previous choice: its address is used below to find and preselect
        // that server.
        if (File.Exists(Application.persistentDataPath + "/MyPatch.txt"))
        {
            UserMgr.getInstance.ReadMyPatch();
            lastAddress = Msg.address;
        }

        int lastAddressIndex = -1;
        bool FirstIn = true;

        UserMgr.getInstance.ReadPatch();

        StreamReader read = new StreamReader(Application.persistentDataPath + "/patchlist");
        try
        {
        // The first line is the server count. Each following line is one server, with fields
        // separated by ';'.
        int line = int.Parse(read.ReadLine());

        List<byte> patchstate = new List<byte>();

        for (int i = 0; i < line; i++)
        {
            string[] patch1 = read.ReadLine().Split(";".ToCharArray());

            // Field 3 holds the ports, separated by '|'. For example, "8001|8002" becomes port[i]
            // = {"8001", "8002"}.
            string[] patch5 = patch1[3].Split("|".ToCharArray());

            // The arrays are sized from the count on the first server line and then reused for the
            // rest.
            if (FirstIn)
            {
                FirstIn = false;
                name = new string[line];
                ip = new string[line];
                id = new string[line];
                port = new string[line][];
                serverID = new string[line];
            }
            id[i] = patch1[0];
            name[i] = patch1[1];
            ip[i] = patch1[2];
            // Field 6 is optional; a missing one becomes "0", which GetCurPatch turns into
            // PatchIndex -1.
            if (patch1.Length > 6)
            {
                serverID[i] = patch1[6];
            }
            else
            {
                serverID[i] = "0";
            }
            // An exact string match against the saved address records which line was last used.
            if (ip[i].CompareTo(lastAddress) == 0)
                lastAddressIndex = i;

            port[i] = new string[patch5.Length];
            for (int j = 0; j < patch5.Length; j++)
            {
                port[i][j] = patch5[j];
            }
            // Display names are looked up through UserMgr's 1-based ServerId, so ServerId[i] - 1
            // must index a line already read. ServerStatus must be 0 to 3, matching the four
            // entries of status.
            patchname.Add(name[UserMgr.getInstance.ServerId[i] - 1]);
            patchState.Add(status[UserMgr.getInstance.ServerStatus[i]]);
            isNew.Add((byte)UserMgr.getInstance.ServerIsNew[i]);
        }

        // A non-zero recommendation swaps entry 0 with that index across every array and list,
        // putting the recommended server first.
        if (UserMgr.getInstance.RecommendServer != 0)
        {
            SwapString(ref id[0], ref id[UserMgr.getInstance.RecommendServer]);
            SwapString(ref name[0], ref name[UserMgr.getInstance.RecommendServer]);
            SwapString(ref ip[0], ref ip[UserMgr.getInstance.RecommendServer]);
            string[] tempPort = port[0];
            port[0] = port[UserMgr.getInstance.RecommendServer];
            port[UserMgr.getInstance.RecommendServer] = tempPort;
            SwapString();
            // Follows the saved server through the swap. For example, with a recommendation of 2,
            // a saved index of 0 becomes 2 and a saved index of 2 becomes 0.
            if (lastAddressIndex == 0)
                lastAddressIndex = UserMgr.getInstance.RecommendServer;
            else if (lastAddressIndex == UserMgr.getInstance.RecommendServer)
                lastAddressIndex = 0;
        }

        PatchName.stringContents = patchname;
        PatchState.stringContents = patchState;
        IsNew.byteContents = isNew;

        backpackGridPatch.refreshCount = line;

        // Entry 0 becomes the default connection target before any selection is made.
        Msg.id = int.Parse(id[0]);
        Msg.address  = ip[0];
        Msg.port = int.Parse(port[0][0]);
        Msg.serverID = int.Parse(serverID[0]);
        }
        finally
        {
        // Runs even if parsing throws, so the file handle is released.
        read.Close();
        read.Dispose();
        }

        // With no saved match the index stays -1, which is clamped to 0, the top entry.
        backpackGridPatch.selectionIndex = Mathf.Max(lastAddressIndex, 0);
        GetCurPatch();
    }

    IEnumerator InitPatch()
    {
        yield return 1;
    }

    void GetCurPatch()
    {
        // A negative selection is treated as the first entry.
        if (backpackGridPatch.selectionIndex < 0)
            backpackGridPatch.selectionIndex = 0;

        Msg.id = int.Parse(id[backpackGridPatch.selectionIndex]);
        Msg.name = name[backpackGridPatch.selectionIndex];
        Msg.address = ip[backpackGridPatch.selectionIndex];
        Msg.port = int.Parse(port[backpackGridPatch.selectionIndex][0]);
        Msg.serverID = int.Parse(serverID[backpackGridPatch.selectionIndex]);
        // PatchIndex is the 1-based server id from the file made 0-based. For example, "5" gives
        // 4.
        PatchIndex = Msg.serverID - 1;
        web.text = Msg.name;
    }

    /// <summary>
    /// Returns without change when nothing is selected. Otherwise it always takes entry 0 and sets
    /// PatchIndex to 0 directly, rather than deriving it from serverID.
    /// </summary>
    void GetCurPatchFirst()
    {
        if (backpackGridPatch.selectionIndex < 0)
            return;

        Msg.id = int.Parse(id[0]);
        Msg.name = name[0];
        Msg.address = ip[0];
        Msg.port = int.Parse(port[0][0]);
        Msg.serverID = int.Parse(serverID[0]);
        PatchIndex = 0;
        web.text = Msg.name;
    }

    void CloseDlg()
    {
        gameObject.SetActive(false);
    }

    void SwapString(ref string str1, ref string str2)
    {
        string temp = str1;
        str1 = str2;
        str2 = temp;
    }

    /// <summary>
    /// Swaps the display lists and serverID between 0 and the recommended index. It is the partner
    /// of the array swaps in ParasePatch, which do not cover these.
    /// </summary>
    void SwapString()
    {
        string tempName = patchname[0];
        patchname[0] = patchname[UserMgr.getInstance.RecommendServer];
        patchname[UserMgr.getInstance.RecommendServer] = tempName;

        string tempState = patchState[0];
        patchState[0] = patchState[UserMgr.getInstance.RecommendServer];
        patchState[UserMgr.getInstance.RecommendServer] = tempState;

        byte tempNew = isNew[0];
        isNew[0] = isNew[UserMgr.getInstance.RecommendServer];
        isNew[UserMgr.getInstance.RecommendServer] = tempNew;

        string tempServerID = serverID[0];
        serverID[0] = serverID[UserMgr.getInstance.RecommendServer];
        serverID[UserMgr.getInstance.RecommendServer] = tempServerID;
    }
}
