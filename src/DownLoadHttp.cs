/*
 * Downloads startup data on background threads and hands it to the main thread through boolean
 * flags that Update polls. Start waits one second, then fetches a text file of tip lines and a
 * JSON config from the update address. After the JSON is decoded, Update reads the config version,
 * server list and CDN entry into UserMgr. If the online config zip is newer than the local
 * version, it downloads the zip, falls back to a second address on failure, and writes it under
 * persistentDataPath. Every download failure adds to one shared retry counter, and running out of
 * retries raises an error dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using System.Net;

using System.IO;
using MyJSON;


//初始化和下载config信息的核心类
public class DownLoadHttp : MonoBehaviour
{
    /// <summary>
    /// Each flag is set by a worker thread and cleared in Update, so the work that touches Unity
    /// objects and UserMgr runs on the main thread.
    /// </summary>
    private bool download = false;
    private bool downloadstring = false;
    private bool downloadfile = false;
    private bool showJasonDlg = false;
    private bool showConfigDlg = false;

    /// <summary>
    /// localZipVersion stays 0 when no local version file exists, so any positive online version
    /// triggers a download.
    /// </summary>
    private int localZipVersion = 0;
    private int onlineZipVersion = 0;
    private int diffZipVersion = 0;
    public GameObject PanelNotice;
    /// <summary>
    /// Shared by the JSON download and the zip download. DownloadFile clears it each time, so
    /// Update must decode the JSON before GetURLZip starts the zip.
    /// </summary>
    private List<byte> bytes = new List<byte>();
    private List<byte> stringbytes = new List<byte>();
    private string str = string.Empty;
    /// <summary>
    /// One counter for every DownloadFile failure. It is reset only when the JSON download
    /// succeeds, so zip retries continue the count.
    /// </summary>
    private int downloadtimes;
    private string language = string.Empty;

    private string url = string.Empty;
    private string url2 = string.Empty;
    //下载HTTP文件
    public string httpaddress = string.Empty;
    //下载字符串文件  
    public string stringaddress = string.Empty;
 
    /// <summary>
    /// Holds only the most recently started thread. Each download or retry replaces it.
    /// </summary>
    private Thread ThreadHttp;
    //一个服务器挂掉则默认采用的字符串在这里
    private readonly string[] defaultLanguages = new string[] 
    {
        "",
        "游戏版本比对中，请稍候...",
        "确定要退出游戏吗？", 
        "资源载入失败，请重新登录"
    };

    /// <summary>
    /// Resets the flags, then starts both downloads after a one-second delay each.
    /// </summary>
    void Start()
    {
		download = false;
        downloadstring = false;
        downloadfile = false;
        showJasonDlg = false;
        showConfigDlg = false;

        // The JSON address comes from Config. The text-file address is fixed here.
        httpaddress = Singleton<Config>.instance.updateURL;
        stringaddress = "http://download.example/ServerTip/ServerErorr.txt";
        
        StartCoroutine(DownLoadString());
        StartCoroutine(DownLoadHttpFile());
    }

    /// <summary>
    /// The delay only postpones the start. The download then runs on its own thread, and the
    /// coroutine ends at once.
    /// </summary>
    public IEnumerator DownLoadString()
    {
        yield return new WaitForSeconds(1.0f);
        DownloadString(stringaddress);
    }

    public IEnumerator DownLoadHttpFile()
    {
        yield return new WaitForSeconds(1.0f);
        DownloadFile(httpaddress);
    }
    
    public delegate void OnLangageDownloadFinish(string[] languages);
    /// <summary>
    /// Static callback that gets the downloaded lines, or defaultLanguages when the file has fewer
    /// lines. Nothing here checks whether a handler is set.
    /// </summary>
    public static OnLangageDownloadFinish onLanguageDownloadFinish;

    /// <summary>
    /// Polls the worker flags each frame, then shows any pending dialogs.
    /// </summary>
    void Update()
    {
        if (downloadstring)
        {
            downloadstring = false;
            // Decodes as UTF-8 and turns CRLF into LF before splitting, so lines do not keep a
            // trailing carriage return.
            string text = System.Text.Encoding.UTF8.GetString(stringbytes.ToArray());
            text = text.Replace("\r\n", "\n");
            string[] texts = text.Split('\n');
            this.language = texts[0];
            //第五行：连不上游戏服务器时的提示
            UserMgr.getInstance.serverNotice = texts.Length > 4 ? texts[4] : string.Empty;
			// Needs at least four lines. For example, a three-line file makes the callback get the
			// built-in defaults instead.
			onLanguageDownloadFinish(texts.Length < defaultLanguages.Length ? defaultLanguages : texts);
            Singleton<LogManager>.instance.DebugLog("http text:" + text + ";language:"+this.language);
        }

        if (download)
        {
            download = false;
			// The JSON is decoded with Encoding.Default, not UTF-8 as used for the text file.
			str = System.Text.Encoding.Default.GetString(bytes.ToArray());

            UserMgr.getInstance.HttpTxt = str;
            // If the local version file is missing, the coroutine never yields, so the version
            // check runs in full before GetServerStatus.
            StartCoroutine(GetConfigVersion());
            GetServerStatus();
            GetCdnUrl();
        }

        if (downloadfile)
        {
            downloadfile = false;
            // The file name includes the online version, and FileMode.Create overwrites an
            // existing file with that name.
            string FilePath = Application.persistentDataPath + "/GameConfigZip" + onlineZipVersion + ".zip";
            UserMgr.getInstance.ConfigZipVerion = onlineZipVersion;
            string ppp = saveByteToFile(bytes.ToArray(), FilePath);
            UserMgr.getInstance.DownLoadConfig = true;
        }
        ShowJasonDlg();
        ShowConfigDlg();
    }

    /// <summary>
    /// Writes the whole array in one call and returns the path unchanged.
    /// </summary>
    private string saveByteToFile(byte[] picByte, string Path)
    {
        FileStream fileStream = new FileStream(Path, FileMode.Create);  //创建文件
        fileStream.Write(picByte, 0, picByte.Length);
        fileStream.Close();
        return Path;
    }

    /// <summary>
    /// Compares the newest online config zip version with the locally stored one and either starts
    /// a download or marks the config as ready.
    /// </summary>
    private IEnumerator GetConfigVersion()
    {
        string jsonString = UserMgr.getInstance.HttpTxt;
        JsonData jasonObject = JsonMapper.ToObject(jsonString);
        string zipTxt = jasonObject["version"].ToString();

        // Reads the local version through WWW with a file URL, which needs a yield before the text
        // is ready.
        if (System.IO.File.Exists(Application.persistentDataPath + "/ConfigVersionZipBig.txt"))
        {
            using (WWW www = new WWW("file:///" + Application.persistentDataPath + "/ConfigVersionZipBig.txt"))
            {
                yield return www;
                localZipVersion = int.Parse(www.text);
            }
        }

        string[] onlineZipContext = null;
        // The "version" value holds the start and latest versions on separate CRLF lines. For
        // example, "100\r\n105" gives start 100, online 105 and difference 5.
        string superline = zipTxt.Replace("\r\n", "|");
        onlineZipContext = superline.Split('|');
        int onlineZipStartVersion = int.Parse(onlineZipContext[0]);
        onlineZipVersion = int.Parse(onlineZipContext[1]);
        diffZipVersion = onlineZipVersion - onlineZipStartVersion;

        // Only a newer online version downloads. An equal or older one uses the stored config
        // without unzipping.
        if (onlineZipVersion - localZipVersion > 0)
        {
            GetURLZip();
            UserMgr.getInstance.isNeedUnzipConfig = true;
        }
        else
        {
            UserMgr.getInstance.ConfigZipVerion = onlineZipVersion;
            UserMgr.getInstance.DownLoadConfig = true; 
            UserMgr.getInstance.isNeedUnzipConfig = false;
        }
    }

    /// <summary>
    /// Fills parallel arrays in UserMgr with each server's id, load bucket and new flag, and picks
    /// recommended servers among those marked new.
    /// </summary>
    private void GetServerStatus()
    {
        string jsonString = UserMgr.getInstance.HttpTxt;
        JsonData jasonObject = JsonMapper.ToObject(jsonString);
        int count = jasonObject["serverStatus"].Count;
        UserMgr.getInstance.ServerId = new int[count];
        UserMgr.getInstance.ServerStatus = new int[count];
        UserMgr.getInstance.ServerIsNew = new int[count];

        //推荐服务器
        int totalPer = 0;

        for (int i = 0; i < count; i++)
        {
            JsonData tJasonObject = jasonObject["serverStatus"][i];
            int sID = tJasonObject["id"].ToInt();
            int sStatus = tJasonObject["per"].ToInt();
            int sNew = tJasonObject["isNew"].ToInt();
            UserMgr.getInstance.ServerId[i] = sID;
            // Buckets "per" into four levels: 0 or less gives 0, 1–50 gives 1, 51–80 gives 2, and
            // above 80 gives 3.
            if (sStatus <= 0)
            {
                UserMgr.getInstance.ServerStatus[i] = 0;
            }
            else if (sStatus <= 50 && sStatus >= 1)
            {
                UserMgr.getInstance.ServerStatus[i] = 1;
            }
            else if (sStatus <= 80 && sStatus > 50)
            {
                UserMgr.getInstance.ServerStatus[i] = 2;
            }
            else
            {
                UserMgr.getInstance.ServerStatus[i] = 3;
            }

            UserMgr.getInstance.ServerIsNew[i] = sNew;
            
            // The lowest "per" among new servers wins RecommendServer. A new server that does not
            // lower the minimum goes to RecommendServer2, and later ones overwrite it.
            if (sNew == 1)
            {
                // Example with new servers at per 60, 40, 70. Index 0 sets a minimum of 60 and
                // becomes RecommendServer. Index 1 lowers it to 40 and becomes RecommendServer.
                // Index 2 leaves 40 unchanged and becomes RecommendServer2. A first server at per
                // 0 leaves totalPer at 0 and goes to RecommendServer2.
                int temptotalPer = (totalPer < sStatus && totalPer != 0) ? totalPer : sStatus;
                
                if (temptotalPer != totalPer)
                {
                    totalPer = temptotalPer;
                    UserMgr.getInstance.RecommendServer = i;
                }
                else
                {
                    UserMgr.getInstance.RecommendServer2 = i;
                }
            }
        }
    }

    private void GetCdnUrl()
    {
        string jsonString = UserMgr.getInstance.HttpTxt;
        JsonData jasonObject = JsonMapper.ToObject(jsonString);
        string CDN = jasonObject["CDN"].ToString();
        UserMgr.getInstance.CDN = CDN;
    }

    /// <summary>
    /// Reads a single recommended server index straight from the JSON "recommendServer" field.
    /// </summary>
    private void GetRecommendServer()
    {
        string jsonString = UserMgr.getInstance.HttpTxt;
        JsonData jasonObject = JsonMapper.ToObject(jsonString);

        int resommendServer = jasonObject["recommendServer"].ToInt();
        UserMgr.getInstance.RecommendServer = resommendServer;
    }

    /// <summary>
    /// Builds both zip addresses for the online version and downloads from the first. url2 is the
    /// fallback used by the retry logic.
    /// </summary>
    private void GetURLZip()
    {
        string jsonString = UserMgr.getInstance.HttpTxt;
        JsonData jasonObject = JsonMapper.ToObject(jsonString);
        url = Singleton<Config>.instance.urlCloud1 + "dir0/" + "GameConfigZip" + onlineZipVersion + ".zip";
        url2 = Singleton<Config>.instance.configURL + "GameConfigZip" + onlineZipVersion + ".zip";
        DownloadFile(url);
    }

    /// <summary>
    /// Replaces the fallback address with the JSON "URL2_1" value.
    /// </summary>
    private void GetURLZipSelf()
    {
        string jsonString = UserMgr.getInstance.HttpTxt;
        JsonData jasonObject = JsonMapper.ToObject(jsonString);
        url2 = jasonObject["URL2_1"].ToString();
    }
    //下载文件
    public void DownloadFile(string filename)
    {
        // Clearing here also discards partial data from a failed attempt, since every retry comes
        // back through this method.
        bytes.Clear();
        ThreadHttp = new Thread
        (
            () =>
            {
                Stream httpStream = null;
                try
                {
                    // A HEAD request gets ContentLength for progress, then a separate GET streams
                    // the body.
                    HttpWebRequest httpWebRequestFile = (HttpWebRequest)WebRequest.Create(filename);
                    httpWebRequestFile.Method = "HEAD";
                    long size;
                    using (WebResponse headResponse = httpWebRequestFile.GetResponse()) { size = headResponse.ContentLength; }
					HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(filename);
                    httpStream = httpRequest.GetResponse().GetResponseStream();

                    byte[] buffByte = new byte[256];
                    int result = 0;
                    do
                    {
                        result = httpStream.Read(buffByte, 0, 256);
                        // A full 256-byte read is appended directly. A short read is copied to its
                        // exact length, and the final zero-byte read adds nothing and ends the
                        // loop.
                        byte[] tmpBuff = buffByte;
                        if (result != 256)
                        {
                            tmpBuff = new byte[result];
                            System.Array.Copy(buffByte, tmpBuff, result);
                        }

                        bytes.AddRange(tmpBuff);
                        // Progress is reported only for zip downloads with a known size, as bytes
                        // received divided by ContentLength.
                        if (size != 0 && filename != httpaddress)
                        {
                            int len = bytes.Count;
                            UserMgr.getInstance.HttpProgress = (float)(len * 1.0 / size);
                            Debug.Log("bytes.Count:" + len + ",length:" + size);
                        }
                    } while (result > 0);
                    // Which flag is set depends on comparing the requested name with the stored
                    // addresses, so the addresses must not change while a download is running.
                    if (filename == httpaddress)
                    {
                        downloadtimes = 0;
                        download = true;
                        Singleton<LoginLog>.instance.AppendLog(string.Format("Login:{0}:Download Success", filename));
                    }
                    else if (filename == url || filename == url2)
                    {
                        downloadfile = true;
                        if (filename == url)
                        {
                            Singleton<LoginLog>.instance.AppendLog(string.Format("CDN:{0}", filename));
                        }
                        Singleton<LoginLog>.instance.AppendLog(string.Format("Login:{0}:Download Success", filename));
                    }
                    else
                    {
                        Singleton<LoginLog>.instance.AppendLog(string.Format("Login:{0}:Download Failed", filename));
                    }
                    httpStream.Close();
                }
                catch (System.Exception e)
                {
                    // Each retry calls DownloadFile again, which starts a new thread from this
                    // failing one.
                    downloadtimes++;

                    // The primary zip address is tried while the counter is below 2, then it
                    // switches to url2. For example, two failures on url move to url2, and url2
                    // keeps retrying until the shared count reaches 10, when the error dialog is
                    // raised.
                    if (filename == url)
                    {
                        if (downloadtimes < 2)
                        {
                            DownloadFile(url);
                        }
                        else
                        {
                            DownloadFile(url2);
                        }
                    }
                    else if (filename == httpaddress)
                    {
                        // The JSON download retries immediately, up to 19 failures. The 20th
                        // failure raises the dialog.
                        if (downloadtimes < 20)
                        {
                            DelaySendMessage();
                        }
                        else
                        {
                            showJasonDlg = true;
                        }
                    }
                    else if (filename == url2)
                    {
                        if (downloadtimes < 10)
                        {
                            DownloadFile(url2);
                        }
                        else
                        {
                            showJasonDlg = true;
                        }
                    }
                    Singleton<LoginLog>.instance.AppendLog(string.Format("Login:{0}:Download Failure", filename));
                    Singleton<LogManager>.instance.DebugLogException(e);
                }
                finally
                {
                    if (httpStream != null)
                    {
                        httpStream.Close();
                    }
                }
            }
        );
        // Background threads do not keep the process alive on exit.
        ThreadHttp.IsBackground = true;
        ThreadHttp.Start();
    }


    /// <summary>
    /// Runs on the main thread for failures flagged by worker threads. It shows an OK-only dialog.
    /// </summary>
    private void ShowJasonDlg()
    {
        if (showJasonDlg)
        {
            showJasonDlg = false;
            string[] texts = language.Split(';');

            NoticeDlg.instance = PanelNotice.GetComponent<NoticeDlg>(); 
            NoticeDlg.instance.showDlgState(NoticeDlgState.STATE_OK_ONLY);
            NoticeDlg.instance.actived = true;
            NoticeDlg.instance.text.text = "NetWork Error";
            // Button labels are changed only when the first text line has exactly three
            // semicolon-separated parts.
            if (texts.Length == 3)
            {
                foreach (Transform child in NoticeDlg.instance.transform)
                {
                    if (child.name == "ButtonCancel")
                    {
                        child.GetComponentInChildren<UILabel>().text = "Cancel";
                    }
                    else if (child.name == "ButtonOK")
                    {
                        child.GetComponentInChildren<UILabel>().text = "OK";
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows a notice with the current retry count appended when showConfigDlg is set.
    /// </summary>
    private void ShowConfigDlg()
    {
        if (showConfigDlg)
        {
            showConfigDlg = false;
            NoticeDlg.instance = PanelNotice.GetComponent<NoticeDlg>();
            NoticeDlg.instance.actived = true;
            NoticeDlg.instance.text.text = "配置文件取不到+" + downloadtimes;
        }
    }

    /// <summary>
    /// Retries the JSON download at once, with no delay.
    /// </summary>
    private void DelaySendMessage()
    {
        DownloadFile(httpaddress);
    }

    //下载字符串文件
    private void DownloadString(string filename)
    {
        // Same chunked reading as DownloadFile, but it fills stringbytes and never retries.
        stringbytes.Clear();
        ThreadHttp = new Thread
        (
            () =>
            {
                Stream httpStream = null;
                try
                {
                    HttpWebRequest httprequestString = (HttpWebRequest)WebRequest.Create(filename);
                    httprequestString.Method = "HEAD";
                    long size;
                    using (WebResponse headResponse = httprequestString.GetResponse()) { size = headResponse.ContentLength; }
					HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(filename);
                    httpStream = httpRequest.GetResponse().GetResponseStream();

                    byte[] buffByte = new byte[256];
                    int result = 0;
                    do
                    {
                        result = httpStream.Read(buffByte, 0, 256);
                        byte[] tmpBuff = buffByte;
                        if (result != 256)
                        {
                            tmpBuff = new byte[result];
                            System.Array.Copy(buffByte, tmpBuff, result);
                        }

                        stringbytes.AddRange(tmpBuff);
                    } while (result > 0);

                    // downloadstring is set only for the text-file address, so a download from any
                    // other address is kept but never decoded.
                    if (filename == stringaddress)
                    {
                        downloadstring = true;
                    }
                    Singleton<LoginLog>.instance.AppendLog(string.Format("Login:{0}:Download Success", filename));
                    httpStream.Close();
                }
                catch (System.Exception e)
                {
                    // Failure is only logged. The tip lines are never delivered, and
                    // onLanguageDownloadFinish is not called.
                    Singleton<LogManager>.instance.DebugLogException(e);
                    Singleton<LoginLog>.instance.AppendLog(string.Format("Login:{0}:Download Failure", filename));
                }
                finally
                {
                    if (httpStream != null)
                    {
                        httpStream.Close();
                    }
                }
            }
        );
        ThreadHttp.IsBackground = true;
        ThreadHttp.Start();
    }
}
