/*
 * Runs the first scene: wait for the downloaded config, unzip and load the config tables, update
 * assets through VersionUpdate, reload the language table, then preload the login scene. Awake
 * resets the config flags and wires the VersionUpdate and DownLoadHttp callbacks before Start
 * launches UpdateFlow. UpdateFlow polls UserMgr and VersionUpdate once per frame. Any failure
 * shows a notice whose confirm calls Retry, which reloads this scene from scratch. Update mirrors
 * VersionUpdate's progress onto the slider while a step runs.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// 第一个场景：取配置(DownLoadHttp)、解压配置表、资源更新(VersionUpdate)，完成后进入登录
/// </summary>
public class StateUpdate : EventBehaviour
{
    /// <summary>
    /// Cleared in OnDestroy only when it still points to this object, so a newer scene's instance
    /// is kept.
    /// </summary>
    public static StateUpdate instance = null;

    public VersionUpdate versionUpdate;
    public GameObject PanelNotice;
    public UILabel LabelTip;
    public UISlider ProgressBar;

    //ServerErorr.txt：0 语言，1 版本比对中，2 确定退出，3 资源载入失败
    private string[] languages;

    void Awake()
    {
        instance = this;
        //登录日志(LoginLog)写在这里
        Singleton<LoginLog>.instance.logFile = Application.persistentDataPath + "/LoginLog.txt";
        NoticeDlg.instance = PanelNotice.GetComponent<NoticeDlg>();
        //登录前没有连接，不做断线检测
        ModelLocator.getInstance.CurState = State.StateNone;
        //每次进入都重新取配置
        UserMgr.getInstance.HttpTxt = string.Empty;
        // Clearing these flags makes UpdateFlow wait for a fresh download.
        UserMgr.getInstance.DownLoadConfig = false;

        //语言表：已装的资源里的，没有就用包里的(更新的提示要用)
        UserMgr.getInstance.ReadLanguages(this);
        // The static callback is cleared in OnDestroy so a destroyed scene is not called.
        DownLoadHttp.onLanguageDownloadFinish = OnLanguageDownloadFinish;
        versionUpdate.onNewStep = OnNewStep;
        versionUpdate.onMakeSure = OnMakeSure;
    }

    void Start()
    {
        StartCoroutine(UpdateFlow());
    }

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            NoticeDlg.instance = PanelNotice.GetComponent<NoticeDlg>();
            // Uses the downloaded text at index 2 when it has arrived, and the language table
            // otherwise.
            NoticeDlg.instance.ShowNoticeDialog(languages != null ? languages[2] : UserMgr.getInstance.languageReader[LanguageKey.STATE_LOGIN_QUIT_TIP]);
            PanelNotice.SendMessage("SetFunctionName", "ExitGame");
        }
        // The slider tracks only steps 1 to 3; 0 means not started, 4 means done, and negatives
        // are failures.
        if (versionUpdate.updateStep > 0 && versionUpdate.updateStep < 4)
        {
            ProgressBar.sliderValue = versionUpdate.progress;
        }
    }

    void OnDestroy()
    {
        UserMgr.getInstance.UnloadLanguages();
        DownLoadHttp.onLanguageDownloadFinish = null;
        if (instance == this)
        {
            instance = null;
        }
    }

    IEnumerator UpdateFlow()
    {
        //等待配置JSON和配置表zip；网络错误的提示框按确定后重试
        while (UserMgr.getInstance.httpError || !UserMgr.getInstance.DownLoadConfig)
        {
            // A NoticeDlg result of 0 during the wait reloads the scene.
            if (NoticeDlg.instance != null && NoticeDlg.instance.result == 0)
            {
                Retry();
                yield break;
            }
            yield return 1;
        }

        // -3 maps to the third error text through ShowFailure.
        if (!LoadConfig())
        {
            ShowFailure(-3);
            yield break;
        }

        UserMgr.getInstance.ReadPatch();
        if (!versionUpdate.UpdateAsset())
        {
            ShowFailure(-4);
            yield break;
        }
        // Waits while the step is between 0 and 3: a negative step is a failure code and 4 means
        // done.
        while (versionUpdate.updateStep >= 0 && versionUpdate.updateStep < 4)
        {
            yield return 1;
        }
        if (versionUpdate.updateStep < 0)
        {
            // The negative step goes straight through, so -2 selects VER_UPD_ERR_1 + 1.
            ShowFailure(versionUpdate.updateStep);
            yield break;
        }

        //更新后的语言表：登录界面一打开(Start)就要用
        UserMgr.getInstance.UnloadLanguages();
        UserMgr.getInstance.ReadLanguages(this);
        // Waits until the reloaded Language asset is done, then one more frame.
        while (!Singleton<AssetManager<TextAsset>>.instance["Language"].isDone)
        {
            yield return 1;
        }
        yield return 1;

        Singleton<LogManager>.instance.DebugLog("CheckAssetVersion:Finish " + SingletonBehaviour<AssetUpdate>.instance.version);
        //StateNone 不能作为 PreState(AssetUpdate.LoadDependencies 按它取下标)
        ModelLocator.getInstance.CurState = State.StateUpdate;
        Preload.PreloadScene(State.StateLogin);
    }

    /// <summary>
    /// 新下载的配置表zip解压到GameConfig目录，然后把每张表交给它的管理器
    /// </summary>
    bool LoadConfig()
    {
        string configDir = Application.persistentDataPath + "/GameConfig";
        try
        {
            // Unzips only when a new zip was downloaded. The version is written, the zip deleted
            // and the flag cleared only after every entry is extracted; an exception leaves the
            // flag set.
            if (UserMgr.getInstance.isNeedUnzipConfig)
            {
                string zipPath = Application.persistentDataPath + "/GameConfigZip" + UserMgr.getInstance.ConfigZipVerion + ".zip";
                Directory.CreateDirectory(configDir);
                using (var inputStream = new ZipInputStream(File.OpenRead(zipPath)))
                {
                    ZipEntry entry;
                    while ((entry = inputStream.GetNextEntry()) != null)
                    {
                        string fileName = Path.GetFileName(entry.Name);
                        // Skips directories and entries inside folders, whose name differs from
                        // their bare file name.
                        if (!entry.IsFile || fileName != entry.Name)
                        {
                            continue;
                        }
                        using (FileStream fileStream = File.Create(configDir + "/" + fileName))
                        {
                            // ZipInputStream reads only the current entry's data here.
                            inputStream.CopyTo(fileStream);
                        }
                    }
                }
                File.WriteAllText(Application.persistentDataPath + "/ConfigVersionZipBig.txt", UserMgr.getInstance.ConfigZipVerion.ToString());
                File.Delete(zipPath);
                UserMgr.getInstance.isNeedUnzipConfig = false;
            }

            if (Directory.Exists(configDir))
            {
                // The item table first: the achievements' collections name its items.
                foreach (string file in Directory.GetFiles(configDir, "*.bytes").OrderBy(f => Path.GetFileName(f) != "Item.bytes"))
                {
                    SetTable(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
                }
            }
            return true;
        }
        catch (Exception e)
        {
            Singleton<LogManager>.instance.DebugLogException(e);
            return false;
        }
    }

    /// <summary>
    /// Unknown table names are ignored. Global is kept in both its manager and UserMgr, DanceList
    /// and DancePath are processed right after assignment, and Announce is decoded as UTF-8 text.
    /// </summary>
    void SetTable(string name, byte[] bytes)
    {
        switch (name)
        {
            case "Item": Singleton<ItemInformationManager>.instance.streamReader = bytes; break;
            case "Shop": Singleton<ShopInformationManager>.instance.streamReader = bytes; break;
            case "Music": Singleton<MusicInfoManager>.instance.streamReader = bytes; break;
            case "ComboScore": Singleton<ComboScoreManager>.instance.streamReader = bytes; break;
            case "SystemOpen": Singleton<SystemOpenManager>.instance.streamReader = bytes; break;
            case "Exp": Singleton<ExpMangager>.instance.streamReader = bytes; break;
            case "VIPNew": Singleton<VIPNewManager>.instance.streamReader = bytes; break;
            case "VIP": Singleton<VIPManager>.instance.streamReader = bytes; break;
            case "Checkmonth": Singleton<CheckmonthManger>.instance.streamReader = bytes; break;
            case "Energy": Singleton<EnergyInfoManager>.instance.streamReader = bytes; break;
            case "DailyTask": Singleton<DailyTaskManager>.instance.streamReader = bytes; break;
            case "Achieve": Singleton<AchieveInformationManager>.instance.streamReader = bytes; break;
            case "Global": Singleton<GlobalManager>.instance.streamReader = UserMgr.getInstance.globalTxt = bytes; break;
            case "Compose": Singleton<ComposeInformationManager>.instance.streamReader = bytes; break;
            case "DanceList": Singleton<DanceListManager>.instance.streamReader = bytes; Singleton<DanceListManager>.instance.processData(); break;
            case "DancePath": Singleton<DancePathManager>.instance.streamReader = bytes; Singleton<DancePathManager>.instance.processData(); break;
            case "Announce":
                Singleton<AnnounceManager>.instance.streamReader = System.Text.Encoding.UTF8.GetString(bytes);
                Singleton<LogManager>.instance.DebugLog("Announce: " + Singleton<AnnounceManager>.instance.AnnounceCount + " shown");
                break;
        }
    }

    void OnLanguageDownloadFinish(string[] texts)
    {
        languages = texts;
        // The tip shows the downloaded text only before the update starts.
        if (versionUpdate.updateStep == 0)
        {
            LabelTip.text = languages[1];
        }
    }

    void OnNewStep(int step)
    {
        //1 拷贝 2 下载 3 解压
        if (step > 0 && step < 4)
        {
            // Step 1 maps to VER_UPD_1, step 2 to VER_UPD_1 + 1, and step 3 to VER_UPD_1 + 2.
            LabelTip.text = UserMgr.getInstance.languageReader[LanguageKey.VER_UPD_1 + (step - 1)];
            ProgressBar.gameObject.SetActive(true);
        }
    }

    void OnMakeSure(long length)
    {
        NoticeDlg.instance = PanelNotice.GetComponent<NoticeDlg>();
        // The length in bytes is divided by 1048576, so 5242880 shows as 5.00MB. Confirm calls
        // ConfirmUpdate, and close calls ExitGame.
        NoticeDlg.instance.ShowNoticeDialog(string.Format("{0} {1:0.00}MB", UserMgr.getInstance.languageReader[LanguageKey.VER_UPD_TIP], length / 1048576f));
        PanelNotice.SendMessage("SetFunctionName", "ConfirmUpdate");
        PanelNotice.SendMessage("SetCloseFunName", "ExitGame");
    }

    void ConfirmUpdate()
    {
        // Clears the close handler so closing the dialog no longer quits, then sets makeSure to
        // false.
        PanelNotice.SendMessage("SetCloseFunName", string.Empty);
        versionUpdate.makeSure = false;
    }

    //-1 超时 -2 下载失败 -3 拷贝/解压失败 -4 没有版本
    void ShowFailure(int code)
    {
        Singleton<LogManager>.instance.DebugLogError("UpdateFailure:" + code);
        NoticeDlg.instance = PanelNotice.GetComponent<NoticeDlg>();
        // -code - 1 maps -1 to VER_UPD_ERR_1 and -4 to VER_UPD_ERR_1 + 3.
        NoticeDlg.instance.ShowNoticeDialog(UserMgr.getInstance.languageReader[LanguageKey.VER_UPD_ERR_1 + (-code - 1)], NoticeDlgState.STATE_OK_ONLY);
        PanelNotice.SendMessage("SetFunctionName", "Retry");
    }

    //重新进入更新场景(登录前还没有载入提示，不经过 StatePreLoad)
    void Retry()
    {
        Application.LoadLevel("StateUpdate");
    }

    void ExitGame()
    {
        Application.Quit();
    }
}
