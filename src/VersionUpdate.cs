/*
 * Brings a local asset folder up to the newest version and reports progress through a numeric
 * step. UpdateAsset starts WWW reads of the bundled and local version files, then starts
 * LoadAsset, a coroutine that waits for those reads. LoadAsset may clear the folder and copy the
 * bundled files for a newer bundled base version, then compares the remote version list against
 * the current version. Each newer zip is fetched on a background thread with resume support,
 * trying three URLs, and is then extracted on another thread while the coroutine polls the shared
 * _progress, _isDone and downloadState fields each frame. Finally it writes the version text to
 * disk and hands the version to AssetUpdate.
 */
using UnityEngine;
using System.IO;
using System.Threading;
using System.Net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;
using Ionic.Zlib;
using System.Linq;
using LitJson;

public class VersionUpdate : MonoBehaviour
{
    /// <summary>
    /// Called by the updateStep setter with the new step whenever the step changes.
    /// </summary>
    public delegate void OnNewStep(int step);
    /// <summary>
    /// Called with the summed byte length of pending downloads when makeSure turns true.
    /// </summary>
    public delegate void OnMakeSure(long length);
    /// <summary>
    /// One comma-separated line of a version file. ReadVersionLine fills the public fields in the
    /// order GetFields returns them. A length column that is missing or fails to convert leaves the
    /// default of 5.
    /// </summary>
    private class VersionInformation
    {
        public string version;
        public string zipUrl;
        public long length = 5;
    }
    /// <summary>
    /// Written by the download thread and polled by LoadAsset: Request until the range response
    /// opens, Reading while bytes arrive, then Success or Failure.
    /// </summary>
    private enum DownloadState
    {
        Request,
        Reading,
        Success,
        Failure,
    }
    /// <summary>
    /// The values double as indexes into wwwVersions, so their order must stay Streaming, Local,
    /// Remote.
    /// </summary>
    private enum VersionType
    {
        Streaming,
        Local,
        Remote,
    }
    private WWW wwwStreaming = null;
    /// <summary>
    /// Indexed by (int)VersionType; the Remote slot is only read for logging.
    /// </summary>
    private WWW[] wwwVersions = new WWW[3];
    private WWW[] wwwUpdates;
    private readonly int timeOutTime = 15;		//타임아웃시간
    private readonly int downloadOutTime = 10;	//10초
    private string _unzipDir;

    /// <summary>
    /// _progress and _isDone are shared between the LoadAsset loop, which polls them, and MoveFile
    /// and both Unzip methods. Each worker resets them when it starts, so only one worker may run
    /// at a time.
    /// </summary>
    private float _progress;
    private bool _isDone;
    private DownloadState downloadState;		//다운로드상태

    private string _errorUrl = string.Empty;

    public VersionUpdate.OnNewStep onNewStep;
    public VersionUpdate.OnMakeSure onMakeSure;

    /// <summary>
    /// Index of the zip being downloaded. It starts at -1 so the first counted zip does not first
    /// mark a previous one complete, and it advances only for entries whose length is not -1.
    /// </summary>
    [HideInInspector]
    public int updateIndex = -1;
    //<zip 이름,길이>
    private Dictionary<string, long> contentLengthTable = new Dictionary<string, long>();

    private WWW wwwVersionStreaming 		//스트리밍
    {
        get { return wwwVersions[0]; }
    }
    private WWW wwwVersionLocal			//로컬
    {
        get { return wwwVersions[1]; }
    }
    private WWW wwwVersionRemote		//리모트
    {
        get { return wwwVersions[2]; }
    }

    private WWW wwwUpdate				//다운로드
    {
        get { return wwwUpdates[updateIndex]; }
    }

    public string errorUrl
    {
        get { return _errorUrl; }
    }

    /// <summary>
    /// Step codes: 1 copying bundled files, 2 downloading, 3 extracting, 4 finished; -1 version
    /// read timeout, -2 every download URL failed, -3 copy or extract error, -4 no usable version.
    /// </summary>
    private int _updateStep = 0;		//단계

    public int updateStep
    {
        // onNewStep runs before the field is stored, so a handler that reads updateStep still sees
        // the old value.
        set
        {
            if (_updateStep != value)
            {
                if (onNewStep != null)
                {
                    onNewStep(value);
                }
            }
            _updateStep = value;
        }
        get
        {
            return _updateStep;
        }
    }

    private long _updateLength;

    private bool _makeSure;
    public bool makeSure
    {
        // onMakeSure fires only on a change from false to true. LoadAsset spins while this is
        // true, so a listener must set it back to false for the update to continue.
        set
        {
            if (_makeSure != value)
            {
                if (value && onMakeSure != null)
                {
                    onMakeSure(_updateLength);
                }
            }
            _makeSure = value;
        }
        get
        {
            return _makeSure;
        }
    }
    /// <summary>
    /// Number of zips with a known length that will be downloaded.
    /// </summary>
    [HideInInspector]
    public int updateCount;
    /// <summary>
    /// Reads counted over the last second, copied from _pieces once a second by
    /// CalculateDownloadSpeed.
    /// </summary>
    [HideInInspector]
    public int updateSpeed;
    [HideInInspector]
    public float streamingProgress;
    [HideInInspector]
    public float updateProgress;
    [HideInInspector]
    public float unzipProgress;

    /// <summary>
    /// Picks the progress of the current step; every other step, including errors and 4, reads 0.
    /// </summary>
    public float progress
    {
        get
        {
            switch (updateStep)
            {
                case 1:
                    return streamingProgress;
                case 2:
                    return updateProgress;
                case 3:
                    return unzipProgress;
            }
            return 0.0f;
        }
    }

    private float _time;
    /// <summary>
    /// Whole ticks divided by 10^7 give seconds, wrapped to the range 0 to 100000 so the value fits
    /// a float. Elapsed times add 100000 before taking the remainder, so a start of 99998 and a now
    /// of 3 give (3 - 99998 + 100000) % 100000 = 5 seconds.
    /// </summary>
    private float realTime			//퍼포먼스용 시간구하기
    {
        get
        {
            return (float)(DateTime.UtcNow.Ticks / 10000000.0 % 100000);
        }
    }

    void Start()
    {
        // The extraction root; UpdateAsset refuses to run while it is empty.
        _unzipDir = Singleton<Config>.instance.assetRoot;
    }

    private int _pieces;		//업데이트수

    /// <summary>
    /// Returns false without starting anything when the asset root is empty. Otherwise it records
    /// the start time used for the version timeout and starts both version reads and LoadAsset
    /// together.
    /// </summary>
    public bool UpdateAsset()
    {
        if (!string.IsNullOrEmpty(_unzipDir) == false)
        {
            return false;
        }

        _time = realTime;
        StartCoroutine(Download(VersionType.Streaming, Singleton<Config>.instance.versionStreaming));
        StartCoroutine(Download(VersionType.Local, Singleton<Config>.instance.versionLocal));
        StartCoroutine(LoadAsset());
        Singleton<LogManager>.instance.DebugLog("CheckAssetVersion:Start");
        return true;
    }
    /// <summary>
    /// StartCoroutine runs this up to its first yield at once, so the slot is filled before
    /// LoadAsset, started after it, first polls it.
    /// </summary>
    private IEnumerator Download(VersionType versionType, string url)	//다운로드
    {
        wwwVersions[(int)versionType] = new WWW(url);
        yield return wwwVersions[(int)versionType];
    }
    private IEnumerator Download(int index, string url)				//다운로드
    {
        wwwUpdates[index] = new WWW(url);
        yield return wwwUpdates[index];
    }

    private IEnumerator LoadStreamingZip(string url)		//스트리밍
    {
        wwwStreaming = new WWW(Singleton<Config>.instance.streamingPath + url);
        yield return wwwStreaming;
    }
    /// <summary>
    /// Runs the whole update in order: wait for the version files, copy the bundled files, download
    /// from the remote list, extract, then write the final version. Every wait is a per-frame poll
    /// of state that is set elsewhere.
    /// </summary>
    private IEnumerator LoadAsset()			//리소스 로드
    {
        // Both reads share one 15-second limit measured from UpdateAsset; on timeout the step goes
        // to -1 and nothing else runs.
        while (wwwVersionStreaming.isDone == false || wwwVersionLocal.isDone == false)
        {
            if ((realTime - _time + 100000f) % 100000f > timeOutTime)	//타임아웃
            {
                updateStep = -1;
                Singleton<LogManager>.instance.DebugLogError("Streaming:" + wwwVersionStreaming.isDone);
                Singleton<LogManager>.instance.DebugLogError("Local:" + wwwVersionLocal.isDone);
                yield break;
            }
            yield return 1;
        }

        string versionText = null;
        byte[] versionBytes = null;
        string currentVersion = null;

        // A missing or empty local version file leaves currentVersion null, which makes every
        // later version count as newer.
        if (!string.IsNullOrEmpty(wwwVersionLocal.error) || wwwVersionLocal.bytes.Length == 0)		//로컬버젼일때
        {
        }
        else
        {
            currentVersion = ReadCurrentVersion(wwwVersionLocal.text).version;
            wwwVersionLocal.Dispose();
        }
        // Starts the once-per-second speed sampler; it is cancelled after the remote stage.
        InvokeRepeating("CalculateDownloadSpeed", 0.0f, 1.0f);

        if (!string.IsNullOrEmpty(wwwVersionStreaming.error) || wwwVersionStreaming.bytes.Length == 0)		//스트리밍버젼일때
        {
            Singleton<LogManager>.instance.DebugLogError(wwwVersionStreaming.error);
        }
        else
        {
            Singleton<LogManager>.instance.DebugLogError("text: " + wwwVersionStreaming.text);
            var versionStreamingText = wwwVersionStreaming.text;
            var streamingVersion = ReadCurrentVersion(wwwVersionStreaming.text).version;
            wwwVersionStreaming.Dispose();

            // The bundled version is considered only when it is newer than the local one, or there
            // is no local one, and is a base version; the asset folder is wiped first.
            if (string.IsNullOrEmpty(currentVersion) || VersionLarger(streamingVersion, currentVersion))
            {
                if (isBase(streamingVersion))
                {
                    try
                    {
                        if (Directory.Exists(_unzipDir))
                        {
                            Directory.Delete(_unzipDir, true);
                        }
                    }
                    catch (Exception e)
                    {
                        Singleton<LogManager>.instance.DebugLogException(e);
                        updateStep = 1;
                    }
                    if (updateStep == 1)
                    {
                        versionText = versionStreamingText;
                        StartCoroutine(MoveFile());
                        do
                        {
                            yield return 1;
                            streamingProgress = _progress;
                        } while (!_isDone);
                    }
                    // Even when no copy ran, the bundled base version becomes the version the
                    // remote list is compared with.
                    currentVersion = streamingVersion;
                }
            }
        }
        // The remote version text comes from UserMgr rather than from a WWW read. When that
        // request failed, the remote stage is skipped and the current version stays as it is.
        if (!UserMgr.getInstance.httpError)
        {
            var versionRemoteText = UserMgr.getInstance.AssetVersion;
            var remoteVersion = ReadCurrentVersion(versionRemoteText).version;
            Singleton<LogManager>.instance.DebugLog("remoteVersion: " + remoteVersion);
            Singleton<LogManager>.instance.DebugLog("currentVersion: " + currentVersion);
            if (string.IsNullOrEmpty(currentVersion) || VersionLarger(remoteVersion, currentVersion))
            {
                updateCount = 0;
                versionText = versionRemoteText;
                var streams = versionRemoteText.Split("\n"[0]);
                var versionInformations = new List<VersionInformation>();
                for (int i = 1; i < streams.Length-1; i++)
                {
                    var versionInformation = ReadVersionLine(streams, i);
                    if (VersionLarger(versionInformation.version, currentVersion))
                    {
                        versionInformations.Add(versionInformation);
                        // An entry whose length is -1 is still downloaded but adds nothing to the
                        // total size or to the count.
                        if (versionInformation.length != -1)
                        {
                            _updateLength += versionInformation.length;
                            updateCount++;
                        }
                    }
                }
                if (updateCount != 0)
                {
                    updateStep = 2;
                }
                // A total above 5 bytes asks for confirmation through onMakeSure; for example,
                // entries of 3000 and 2000 bytes give 5000. The loop below then waits until
                // makeSure is cleared.
                makeSure = _updateLength > 5 ? true : false;
                while (makeSure)
                {
                    yield return 1;
                }
                //다운로드를 했을때
                string[] testURL = new string[] {Singleton<Config>.instance.urlPath, Singleton<Config>.instance.urlPath, Singleton<Config>.instance.assetURL };
                // Each zip is tried against three base URLs in order, urlPath twice and then
                // assetURL, stopping at the first success.
                foreach (var info in versionInformations)
                {
                    if (info.length != -1)
                    {
                        // Before moving to the next counted zip, the previous one shows full
                        // progress for one frame.
                        if (updateIndex != -1)
                        {
                            updateProgress = 1.0f;
                            yield return 1;
                        }
                        updateIndex++;
                        updateProgress = 0;
                    }
                   int testTimes = 0;
                    while (testTimes != testURL.Length)
                    {
                        // The first wait gives the response up to 10 seconds to open; once Reading
                        // begins there is no time limit.
                        float time = realTime;
                        Thread thread = DownloadFile(testURL[testTimes] + info.zipUrl, info.zipUrl);
                        do
                        {
                            yield return 1;
                        } while (downloadState == DownloadState.Request && (realTime - time + 100000f) % 100000f < downloadOutTime);
                        while (downloadState == DownloadState.Reading)
                        {
                            yield return 1;
                        }
                        // A failed or stalled attempt has its thread aborted, and the coroutine
                        // waits for it to end so the next URL does not overlap it on the same .tmp
                        // file.
                        if (downloadState != DownloadState.Success)
                        {
                            thread.Abort();
                            while (thread.IsAlive)
                            {
                                yield return 1;
                            }
                        }
                        else {
                            break;
                        }
                        testTimes++;
                    }
                    // If every URL fails, the update stops at step -2 without extracting and
                    // without writing the version file.
                    if (downloadState != DownloadState.Success)
                    {
                        updateStep = -2;
                        yield break;
                    }
                }
                updateProgress = 1.0f;
                yield return 1;
                // After this, updateIndex sits one past the last counted zip.
                updateIndex++;
                if (updateStep == 2)						//다운로드가 끝나고 한다
                {
                    updateStep = 3;
                }

                // Extraction progress is weighted by each zip's HEAD length. Zips of 300 and 100
                // bytes weigh 0.75 and 0.25, so after the first finishes, unzipProgress is 0.75
                // plus a quarter of the second's own progress.
                float completedProgress = 0;
                long totalLength = 0;
                foreach (int contentLength in contentLengthTable.Values)
                {
                    totalLength += contentLength;
                }
                foreach (var info in versionInformations)
                {
                    Unzip(_unzipDir + "/" + info.zipUrl);
                    // Each listed zip has an entry here, because a successful download records its
                    // HEAD length first.
                    var contentLength = contentLengthTable[info.zipUrl];
                    var weight = contentLength * 1.0f / totalLength;
                    do
                    {
                        yield return 1;
                        unzipProgress = completedProgress + _progress * weight;
                    } while (!_isDone);
                    completedProgress += weight;
                }
                // The zips are deleted only after all of them are extracted, and currentVersion
                // moves to the remote version.
                currentVersion = remoteVersion;
                foreach (var info in versionInformations)
                {
                    File.Delete(_unzipDir + "/" + info.zipUrl);
                }
            }
        }
        CancelInvoke("CalculateDownloadSpeed");
        updateSpeed = 0;

        // With no version from any source, the step becomes -4 and the asset version is set to the
        // marker "x".
        if (string.IsNullOrEmpty(currentVersion))
        {
            updateStep = -4;
            SingletonBehaviour<AssetUpdate>.instance.version = "x";
            Singleton<LogManager>.instance.DebugLogError("Streaming:" + wwwVersionStreaming.error);
            Singleton<LogManager>.instance.DebugLogError("Local:" + wwwVersionLocal.error);
            Singleton<LogManager>.instance.DebugLogError("Remote:" + (wwwVersionRemote != null ? wwwVersionRemote.error : null));
        }
        else
        {
            // versionText is set only when the bundled copy ran or a remote update was found, so a
            // start with nothing new does not rewrite the file.
            if (string.IsNullOrEmpty(versionText) == false)		//로컬에 저장하기
            {
                if (Directory.Exists(_unzipDir) == false)
                {
                    Directory.CreateDirectory(_unzipDir);
                }
                File.WriteAllText(Singleton<Config>.instance.versionFile, versionText);
            }
            updateStep = 4;
            SingletonBehaviour<AssetUpdate>.instance.version = currentVersion;//assetVersion바뀜
            SingletonBehaviour<AssetUpdate>.instance.preload = true;
        }
    }
    /// <summary>
    /// Without a configured base version, a version is base only when every dot-separated part is
    /// zero, as in "0.0.0"; a non-numeric part throws from int.Parse. With a configured base
    /// version, an exact string match is required.
    /// </summary>
    private bool isBase(string version)
    {
        if (string.IsNullOrEmpty(Singleton<Config>.instance.baseVersion))
        {
            var subVersions = version.Split("."[0]);
            foreach (var subVersion in subVersions)
            {
                var ver = int.Parse(subVersion);
                if (ver != 0)
                {
                    return false;
                }
            }
            return true;
        }
        return version == Singleton<Config>.instance.baseVersion;
    }
    //3.0.0 과 0.0.0 등 비교하는거
    private bool VersionLarger(string version1, string version2)
    {
        // An empty second version makes any non-empty first one larger. Parts are compared
        // numerically from left to right, so "1.10" beats "1.9". When all shared parts match, the
        // version with more parts counts as larger even if the extra part is 0: "1.2.0" beats
        // "1.2", but "1.2" does not beat "1.2.0".
        if (string.IsNullOrEmpty(version2))
        {
            return string.IsNullOrEmpty(version1) == false;
        }
        var subVersions1 = version1.Split("."[0]);
        var subVersions2 = version2.Split("."[0]);
        for (int i = 0; i != Mathf.Max(subVersions1.Length, subVersions2.Length); i++)
        {
            if (i == subVersions1.Length)
            {
                return false;
            }
            else if (i == subVersions2.Length)
            {
                return true;
            }
            var ver1 = int.Parse(subVersions1[i]);
            var ver2 = int.Parse(subVersions2[i]);
            if (ver1 != ver2)
            {
                return ver1 > ver2;
            }
        }
        return false;
    }
    /// <summary>
    /// Takes the element at Length-2, which is the last line when the text ends with a newline. A
    /// single line without a newline gives index -1 and throws.
    /// </summary>
    private VersionInformation ReadCurrentVersion(string stream)
    {
        var streams = stream.Split("\n"[0]);
        return ReadVersionLine(streams, streams.Length - 2);
    }
    private VersionInformation ReadVersionLine(string[] streams, int line)
    {
        //0.3.7,source_os_0.3.7.zip,length
        var versionInformation = new VersionInformation();

        // The i-th comma-separated value, with carriage returns removed, is converted to the type
        // of the i-th public field, so "0.3.7,source_os_0.3.7.zip,1024" sets version, zipUrl and
        // length when the fields come back in that order. A value that fails to convert, or a
        // column beyond the field count, is logged, and the field keeps its default.
        var subStreams = streams[line].Split(","[0]);
        int i = 0;
        foreach (var subStream in subStreams)
        {
            var fields = typeof(VersionInformation).GetFields();
            try
            {
                fields[i].SetValue(versionInformation, Convert.ChangeType(subStream.Replace("\r", string.Empty), fields[i].FieldType));
            }
            catch (Exception)
            {
                Singleton<LogManager>.instance.DebugLogError(streams[line]);
                Singleton<LogManager>.instance.DebugLogError(i);
            }
            i++;
        }
        return versionInformation;
    }
    //스레드사용
    private Thread DownloadFile(string url, string filename)//filename은 "source_os_0.3.7.zip"
    {
        string[] strArray = url.Split("/"[0]);
        var str = "UpdateResources CDN:" + strArray[2];
        Singleton<LoginLog>.instance.AppendLog(str);

        // Set before the thread starts, so LoadAsset's first poll never sees the previous
        // attempt's final state.
        downloadState = DownloadState.Request;
        var thread = new Thread(() =>
        {
            try
            {
                if (Directory.Exists(_unzipDir) == false)//void Unzip에서도
                {
                    Directory.CreateDirectory(_unzipDir);
                }
                var filePath = _unzipDir + "/" + filename;
                // A HEAD request records the full size first; that size drives the resume, the
                // size check and the extraction weights.
                var headRequest = (HttpWebRequest)WebRequest.Create(url);
                headRequest.Method = "HEAD";
                using (var headResponse = headRequest.GetResponse())
                {
                    contentLengthTable[filename] = headResponse.ContentLength;//HEAD로 요청하기
                }

                // A finished file from an earlier run is kept only when its size equals the
                // server's; otherwise it is deleted and fetched again.
                if (File.Exists(filePath))
                {
                    var length = new FileInfo(filePath).Length;
                    if (length != contentLengthTable[filename])
                    {
                        File.Delete(filePath);
                    }
                }

                if (!File.Exists(filePath))
                {
                    var tempFilePath = _unzipDir + "/" + filename + ".tmp";
                    // Append mode keeps the bytes of an interrupted attempt in the .tmp file, and
                    // the Range header asks only for the rest. With 400 of 1000 bytes on disk, the
                    // request starts from byte 400 and progress starts at 0.4.
                    using (FileStream fileStream = new FileStream(tempFilePath, FileMode.Append))
                    {
                        if (contentLengthTable[filename] > fileStream.Length)
                        {
                            var webRequest = (HttpWebRequest)WebRequest.Create(url);
                            webRequest.AddRange((int)fileStream.Length);
                            using (var response = webRequest.GetResponse())
                            using (var inputStream = response.GetResponseStream())
                            {
                                downloadState = DownloadState.Reading;
                                updateProgress = fileStream.Length * 1.0f / contentLengthTable[filename];
                                while (true)
                                {
                                    byte[] array = new byte[1024];
                                    int size = inputStream.Read(array, 0, (int)array.Length);
                                    fileStream.Write(array, 0, size);
                                    // Progress is capped at 0.99 here; LoadAsset sets 1.0 only
                                    // after the file is complete. _pieces counts reads for the
                                    // speed sampler.
                                    updateProgress += size * 1.0f / contentLengthTable[filename];
                                    updateProgress = Mathf.Clamp(updateProgress, 0, 0.99f);
                                    _pieces += 1;

                                    if (size <= 0)
                                    {
                                        break;
                                    }
                                }
                                inputStream.Close();
                            }
                        }
                        // A short .tmp file stays on disk for the next attempt to resume; the file
                        // gets its final name only when it is complete.
                        if (fileStream.Length < contentLengthTable[filename])
                        {
                            downloadState = DownloadState.Failure;
                            Singleton<LoginLog>.instance.AppendLog(string.Format("UpdateResources:{0}:Download Failure", url));
                            return;
                        }
                    }
                    File.Move(tempFilePath, filePath);
                }
                updateProgress = 0.99f;
                downloadState = DownloadState.Success;
                Singleton<LoginLog>.instance.AppendLog( string.Format( "UpdateResources:{0}:Download Success", url ) );
            }
            catch (Exception e)
            {
                Singleton<LogManager>.instance.DebugLogException(e);
                downloadState = DownloadState.Failure;
                Singleton<LoginLog>.instance.AppendLog(string.Format("UpdateResources:{0}:Download Failure", url));
            }
        });
        thread.IsBackground = true;
        thread.Start();
        return thread;
    }
    /// <summary>
    /// Copies the bundled files listed in the file-info text into the asset root, one WWW read per
    /// line. Each trimmed line loses everything up to its first '/', so "root/ui/a.png" is saved as
    /// ui/a.png, while the read uses the full line under streamingPath. A failed file sets step -3
    /// but the copy goes on, and _isDone is set only when the list itself was read.
    /// </summary>
    private IEnumerator MoveFile()
    {
        _isDone = false;
        _progress = 0;
        using (WWW wwwFileInfo = new WWW(Singleton<Config>.instance.fileInfoStreaming))
        {
            yield return wwwFileInfo;
            if (wwwFileInfo.isDone && string.IsNullOrEmpty(wwwFileInfo.error))
            {
                string[] entries = wwwFileInfo.text.Split(new char[] { '\n' });
                for (int i = 0; i != entries.Length; i++)
                {
                    string entry = entries[i].Trim();
                    if (string.IsNullOrEmpty(entry) == false)
                    {
                        string entryName = entry.Substring(entry.IndexOf("/") + 1);
                        string directoryName = Path.GetDirectoryName(entryName);
                        string fileName = Path.GetFileName(entryName);
                        if (directoryName.Length > 0)
                        {
                            Directory.CreateDirectory(_unzipDir + "/" + directoryName);
                        }
                        if (fileName != string.Empty)
                        {
                            string url = Singleton<Config>.instance.streamingPath + entry;
                            using (WWW www = new WWW(url))
                            {
                                yield return www;
                                if (www.isDone && string.IsNullOrEmpty(www.error))
                                {
                                    File.WriteAllBytes(_unzipDir + "/" + entryName, www.bytes);
                                }
                                else
                                {
                                    Singleton<LogManager>.instance.DebugLogError(www.error);
                                    updateStep = -3;
                                }
                            }
                        }
                    }
                    // Progress counts lines, blank ones included; for example, the third of four
                    // lines gives 0.75.
                    _progress = (i + 1) * 1.0f / entries.Length;
                }
                _progress = 1.0f;
                _isDone = true;
            }
            else
            {
                Singleton<LogManager>.instance.DebugLogError(wwwFileInfo.error);
                updateStep = -3;
            }
        }
    }
    //시간 오래걸림
    private void Unzip(string path)					//.zip을 레지스탄스에 푼다
    {
        // Returns at once while a background thread extracts the zip, and LoadAsset polls
        // _progress and _isDone. On an exception the step becomes -3 and _isDone stays false.
        _isDone = false;
        _progress = 0;
        Thread thread = new Thread(() =>
        {									
            try
            {
                if (Directory.Exists(_unzipDir) == false)
                {
                    Directory.CreateDirectory(_unzipDir);
                }
                // A first pass sums the uncompressed entry sizes, so the streaming pass can report
                // progress as bytes written over that total.
                long length = 0;
                ZipFile fakeFile = new ZipFile(path);
                foreach (ZipEntry zipEntry in fakeFile)
                {
                    length += zipEntry.Size;
                }
                fakeFile.Close();
                using (var inputStream = new ZipInputStream(File.OpenRead(path)))
                {
                    ZipEntry entry;
                    while ((entry = inputStream.GetNextEntry()) != null)
                    {
                        // Entries whose path resolves outside the asset root are skipped.
                        if (!IsInsideUnzipDir(entry.Name))
                        {
                            continue;
                        }
                        string directoryName = Path.GetDirectoryName(entry.Name);
                        string fileName = Path.GetFileName(entry.Name);
                        if (directoryName.Length > 0)
                        {
                            Directory.CreateDirectory(_unzipDir + "/" + directoryName);
                        }
                        if (fileName != string.Empty)
                        {
                            using (FileStream fileStream = File.Create(_unzipDir + "/" + entry.Name))
                            {
                                int bufferSize = 1024;
                                int size = 0;
                                byte[] buffer = new byte[1024];
                                while (true)
                                {
                                    bufferSize = inputStream.Read(buffer, 0, buffer.Length);
                                    if (bufferSize <= 0)
                                    {
                                        break;
                                    }
                                    size += bufferSize;
                                    fileStream.Write(buffer, 0, bufferSize);
                                    _progress += bufferSize * 1f/ length;
                                    _pieces += 1;
                                }
                            }
                        }
                    }
                    // A zip may carry the configured delete list. After extraction, each of its
                    // lines that names an existing file inside the root is deleted, and then the
                    // list itself is deleted.
                    if (File.Exists(_unzipDir + "/" + Singleton<Config>.instance.deleteFile))
                    {
                        var text = File.ReadAllText(_unzipDir + "/" + Singleton<Config>.instance.deleteFile);
                        var strs = text.Split(new[] { '\n' });
                        for (int i = 0; i != strs.Length; i++)
                        {
                            if (File.Exists(_unzipDir + "/" + strs[i]) && IsInsideUnzipDir(strs[i]))
                            {
                                File.Delete(_unzipDir + "/" + strs[i]);
                            }
                        }
                        File.Delete(_unzipDir + "/" + Singleton<Config>.instance.deleteFile);
                    }
                }
                _progress = 1.0f;
                _isDone = true;
            }
            catch (Exception e)
            {
                Singleton<LogManager>.instance.DebugLogException(e);
                updateStep = -3;
            }
        });
        thread.IsBackground = true;
        thread.Start();
    }
    /// <summary>
    /// Performs the same extraction as the path version, but from an in-memory zip that is read
    /// twice through separate MemoryStreams.
    /// </summary>
    private void Unzip(byte[] bytes)
    {
        _isDone = false;
        _progress = 0;
        Thread thread = new Thread(() =>
        {
            try
            {
                if (Directory.Exists(_unzipDir) == false)
                {
                    Directory.CreateDirectory(_unzipDir);
                }
                long length = 0;
                ZipFile fakeFile = new ZipFile(new MemoryStream(bytes));
                foreach (ZipEntry zipEntry in fakeFile)
                {
                    length += zipEntry.Size;
                }
                fakeFile.Close();
                using (ZipInputStream streamInput = new ZipInputStream(new MemoryStream(bytes)))
                {
                    ZipEntry entry;
                    while ((entry = streamInput.GetNextEntry()) != null)
                    {
                        if (!IsInsideUnzipDir(entry.Name))
                        {
                            continue;
                        }
                        string directoryName = Path.GetDirectoryName(entry.Name);
                        string fileName = Path.GetFileName(entry.Name);
                        if (directoryName.Length > 0)
                        {
                            Directory.CreateDirectory(_unzipDir + "/" + directoryName);
                        }
                        if (fileName != string.Empty)
                        {
                            using (FileStream fileStream = File.Create(_unzipDir + "/" + entry.Name))
                            {
                                int bufferSize = 1024;
                                int size = 0;
                                byte[] buffer = new byte[1024];
                                while (true)
                                {
                                    bufferSize = streamInput.Read(buffer, 0, buffer.Length);

                                    if (bufferSize <= 0)
                                    {
                                        break;
                                    }
                                    size += bufferSize;
                                    fileStream.Write(buffer, 0, bufferSize);
                                    _progress += bufferSize * 1f/ length;

                                    _pieces += 1;
                                }
                            }
                        }
                    }
                    if (File.Exists(_unzipDir + "/" + Singleton<Config>.instance.deleteFile))
                    {
                        var text = File.ReadAllText(_unzipDir + "/" + Singleton<Config>.instance.deleteFile);
                        var strs = text.Split(new[] { '\n' });
                        for (int i = 0; i != strs.Length; i++)
                        {
                            if (File.Exists(_unzipDir + "/" + strs[i]) && IsInsideUnzipDir(strs[i]))
                            {
                                File.Delete(_unzipDir + "/" + strs[i]);
                            }
                        }
                        File.Delete(_unzipDir + "/" + Singleton<Config>.instance.deleteFile);
                    }
                }
                _progress = 1.0f;
                _isDone = true;
            }
            catch (Exception e)
            {
                Singleton<LogManager>.instance.DebugLogException(e);
                updateStep = -3;
            }
        });
        thread.IsBackground = true;
        thread.Start();
    }
    /// <summary>
    /// Resolves the path against the root and accepts it only when it starts with the root plus a
    /// separator. A name such as ../x that resolves above the root fails, while ui/a.png passes.
    /// </summary>
    private bool IsInsideUnzipDir(string relativePath)
    {
        var root = Path.GetFullPath(_unzipDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        var fullPath = Path.GetFullPath(_unzipDir + "/" + relativePath);
        return fullPath.StartsWith(root, StringComparison.Ordinal);
    }
    /// <summary>
    /// Runs every second through InvokeRepeating, so updateSpeed holds the number of reads of up to
    /// 1024 bytes made in the last second by the download and extraction threads.
    /// </summary>
    private void CalculateDownloadSpeed()
    {
        updateSpeed = _pieces;
        _pieces = 0;
    }
}
