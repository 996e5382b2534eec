/*
 * Keeps one player's social profile state: album slots built from the VIP photo allowance and the
 * known photo URLs, a microphone recording that is trimmed and compressed with USpeak, and HTTP
 * transfers of photos and voice files to the file server. Uploads and downloads run on background
 * threads. They report back through record slot 0 in _recordInformaiton, which callers poll with
 * GetRecordAudioState and read with GetRecordAudioClip or getRecords. Successful uploads are then
 * announced to the game server through ClientSocket messages, and initXinGe registers the device
 * token once per session. Most URL builders call initUrl first, so _url holds the server address
 * from UserMgr before a request is formed.
 */
using UnityEngine;
using System.Collections.Generic;

using MoPhoGames.USpeak.Interface;
using MoPhoGames.USpeak.Core;
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Threading;
/// <summary>
/// 社交信息管理器
/// </summary>
public class SocialInfoManager : Singleton<SocialInfoManager>, ICollectionSingleton
{   
    #region ===照片功能 私有变量=============================================
    /// <summary>
    /// Album slots keyed 0..PlayerPhotoCount-1, rebuilt from scratch by InitPhotoInfo and emptied
    /// by PhotoClear.
    /// </summary>
    private Dictionary<int, SocialPhotoItem> _photoInformaiton = new Dictionary<int, SocialPhotoItem>(); // 玩家相册照片信息
    #endregion==========================================================
    /// <summary>
    /// Number of album slots InitPhotoInfo creates; for the player's own profile initSocialPhoto
    /// sets it from the VIP table, otherwise the caller must set it.
    /// </summary>
    public int PlayerPhotoCount = 0;                              //当前玩家相册数量
    public int PlayerHavePhotoCount = 0;                          //已经拥有照片数量
    public int selectedItem;                                      //当前选择要修改的相册下标（从0开始）
    public int PlayerPhotoMax = 0;                                //Vip最大数量
    public bool isSelectSocialPhoto = false;                      //当前照片点击状态（）
    public int PlayerVIPLevel = 0;                                //当前玩家VIP等级

    /// <summary>
    /// Guards initXinGe so the push registration is sent at most once; it is set only after the
    /// send succeeds.
    /// </summary>
    public bool isInitSendXinGeInfo = false;                      //是否发送信鸽信息
    public long XinGeAppID;                                       //信鸽AppID
    /// <summary>
    /// Voice length in whole seconds, clamped to 1..10 by RecordEnd and sent to the game server
    /// after a successful voice upload.
    /// </summary>
    public int VoiceSignLength = 0;
    /// <summary>
    /// Counts successful photo uploads; the server is notified only when it reaches exactly 2, and
    /// nothing in this class resets it.
    /// </summary>
    public int uploadPhotoCount = 0;

    #region ================照片增加与修改 共有方法======================================
    /// <summary>
    /// 获取玩家照片地址列表
    /// </summary>
     public List<string> PlayerPhotoUrl = new List<string>();
    /// <summary>
    /// 玩家城市名称
    /// </summary>
    public  string PlayerCity = string.Empty;
    /// <summary>
    /// 玩家省份名称
    /// </summary>
    public string PlayerProvince = string.Empty;
    /// <summary>
    /// 玩家街道名称
    /// </summary>
    public string PlayerDistrict = string.Empty;
    /// <summary>
    /// 玩家录音地址
    /// </summary>
    public string PlayerVoice = string.Empty;
    /// <summary>
    /// 目标照片地址
    /// </summary>
    public string TargetPhotoURL = string.Empty;
    /// <summary>
    /// 玩家的信鸽Token
    /// </summary>
    public string PlayerXinGeToken = string.Empty;

    /// <summary>
    /// 玩家照片列表
    /// </summary>
    public List<int> photoListID = new List<int>();

    /// <summary>
    /// Slot that was just filled; UpdateSocialPhoto uses it to decide which following slot gets the
    /// add button.
    /// </summary>
    public int addPhotoIndex = 0;//添加照片时索引

    #endregion=============================================================
     
     #region ================照片增加与修改 共有方法======================================
    /// <summary>
    /// 照片区域基本信息
    /// </summary>     
    public SocialPhotoItem this[int photoIndex]
    {
        get
        {
            // Returns null instead of throwing for an index that has no slot, so callers must
            // null-check.
            return _photoInformaiton.ContainsKey(photoIndex) ? _photoInformaiton[photoIndex] : null;
        }
    }
    /// <summary>
    /// Chooses the InitPhotoInfo branch: true builds editable slots with close and add buttons,
    /// false builds read-only slots for another player.
    /// </summary>
    public bool isPlayerIsMine = true;//判断是不是玩家自己的界面

    /// <summary>
    /// 目标玩家ID
    /// </summary>
    public string TargetUserID = string.Empty;

    /// <summary>
    /// 初始化玩家的相册信息
    /// </summary>
    public void InitPhotoInfo()
    {
        // Slots are recreated, so textures attached to old SocialPhotoItem objects are dropped.
        _photoInformaiton.Clear();

        // Refreshes _url from the patch info before any slot URL is used.
        initUrl();
        if (isPlayerIsMine)
        {
            // Marks whether the add button has already been given out, so only the first empty
            // slot gets it. Example: 4 slots and 2 URLs give photos in slots 0 and 1, the add
            // button in slot 2, and neither in slot 3.
            bool _hasflag = false;
            photoListID.Clear();
            for (int i = 0; i < PlayerPhotoCount; i++)
            {
                _photoInformaiton.Add(i, new SocialPhotoItem());
            
                if (i < PlayerPhotoUrl.Count)
                {
                    _photoInformaiton[i].isShowClose  = true;
                    _photoInformaiton[i].isAddPhoto = true;
                    _photoInformaiton[i].showPhotoURl = PlayerPhotoUrl[i];
                    _photoInformaiton[i].isHavePhoto = true;
                }
                else
                {
                    _photoInformaiton[i].isShowClose = false;
                    if (!_hasflag)
                    {
                        _hasflag = true;
                        _photoInformaiton[i].isAddPhoto = true;

                    }
                    else
                    {
                        _photoInformaiton[i].isAddPhoto = false;
                    }
                    _photoInformaiton[i].showPhotoURl = null;
                    _photoInformaiton[i].isHavePhoto = false;
                }
                photoListID.Add(i);

            }
        }
        else
        {         
            
            photoListID.Clear();
            for (int i = 0; i < PlayerPhotoCount; i++)
            {
                _photoInformaiton.Add(i, new SocialPhotoItem());
                
                _photoInformaiton[i].isShowClose  = false;
                _photoInformaiton[i].isAddPhoto = true;
                // Another player's slots are all filled from PlayerPhotoUrl, so that list must
                // hold at least PlayerPhotoCount entries or this indexer throws.
                _photoInformaiton[i].showPhotoURl = PlayerPhotoUrl[i];
                _photoInformaiton[i].isHavePhoto = true;

                photoListID.Add(i);
            }
        }
    } 
    /// <summary>
    /// 清空某格相册信息
    /// </summary>
    public void ResetPhoto(int selectItem)
    {       
        // Throws KeyNotFoundException if the slot was never built; the slot keeps its add button
        // so the player can refill it.
        _photoInformaiton[selectItem].isShowClose = false;
        _photoInformaiton[selectItem].isAddPhoto = true;
        _photoInformaiton[selectItem].showPhotoURl = string.Empty;
        _photoInformaiton[selectItem].isHavePhoto = false;
        _photoInformaiton[selectItem].photoTexture = null;
    }
    /// <summary>
    /// 显示相册信息
    /// </summary>
    public void ShowPhoto(int selectItem, string photoName)
    {       
        _photoInformaiton[selectItem].isShowClose = true;
        _photoInformaiton[selectItem].isAddPhoto = true;
        _photoInformaiton[selectItem].showPhotoURl = photoName;
        _photoInformaiton[selectItem].isHavePhoto = true;
        // addPhotoIndex is taken from the selectedItem field rather than the parameter, and
        // UpdateSocialPhoto then opens the slot after it.
        addPhotoIndex = selectedItem;
    }
    /// <summary>
    ///  评论墙隐藏照片
    /// </summary>
    public void DelPhoto(int index)
    {     
    }
    public bool isSelectItemHavePhoto()
    {
        // An unbuilt selectedItem counts as having no photo instead of throwing.
        if (_photoInformaiton.ContainsKey(selectedItem))
        {
            if (_photoInformaiton[selectedItem].isHavePhoto)            
                return true;            
            else            
                return false;            
        }
        else
        {
            return false;
        }       
    }
    #endregion=============================================================
      
    #region --------照片信息定义---------
    public class SocialPhotoItem
    {
        /// <summary>
        /// 照片关闭按钮是否展示
        /// </summary>
        public bool isShowClose;
        public bool isAddPhoto;
        /// <summary>
        /// 相册要展示的标志照片名称
        /// </summary>
        public string showPhotoURl;

        public bool isHavePhoto;
        public bool isMyPhoto;

        /// <summary>
        /// 照片，生成标志图片的时候用
        /// </summary>
        public Texture photoTexture;
    }
    #endregion---------


    /// <summary>
    /// Sample rate in Hz, shared by Microphone.Start and the trimmed clip built in RecordEnd so
    /// their sample counts line up.
    /// </summary>
    private int _frequency = 8000;
    /// <summary>
    /// Loudness reached at full amplitude (mix = 1): 20·log10(25000) ≈ 87.96, truncated to 87.
    /// </summary>
    public readonly int maxLoudness = (int)(20.0f * Mathf.Log10(25000));

    /// <summary>
    /// Local folder where downloaded photos are written; ResolvePhotoPath keeps every saved file
    /// inside it.
    /// </summary>
    public string PlayerPhotoCatalog = Application.persistentDataPath + "/Photo/";

    /// <summary>
    /// Default base address; initUrl overwrites it with the server address from UserMgr.
    /// </summary>
    private string _url = "http://203.0.113.9:8001";

    public enum RecordState
    {
        InProgress = 0,
        Success = 1,
        Error = 2,
    }

    #region 录音
    private int _lengthSec;
    /// <summary>
    /// Number of samples to keep; RecordStart presets it to the full length so a recording that
    /// stopped by itself is kept whole.
    /// </summary>
    private int _position = 0;
    private AudioClip _recording;
    private int _loudness = 0;
    /// <summary>
    /// Sample position already measured by loudness, so each read covers only new samples.
    /// </summary>
    private int _lastPosition = 0;

    public class Record
    {
        public RecordState state = RecordState.InProgress;
        public byte[] data = null;

        public AudioClip audioClip
        {
            // Decompresses on every read, so callers should cache the clip instead of reading the
            // property repeatedly.
            get { return USpeakAudioClipCompressor.DecompressAudioClip(data, 0, 1, false, BandMode.Narrow, 1f); }
        }
    }

    /// <summary>
    /// 当前分贝大小
    /// </summary>
    public int loudness
    {
        get
        {
            // No microphone input resets the level to 0.
            if (!Microphone.IsRecording(null))
            {
                _loudness = 0;
                return 0;
            }

            int currLoudness = Microphone.GetPosition(null);
            // Samples captured since the last read; 0 means nothing new, so the previous level is
            // returned.
            int length = currLoudness - _lastPosition;

            //数据没有更新
            if (length < 1)
            {
                return _loudness;
            }

            float[] temp = new float[length];
            _recording.GetData(temp, _lastPosition);
            _lastPosition = currLoudness;

            //static
            if (Mathf.Max(temp) < 0 || Mathf.Min(temp) > 0)
            {
                return _loudness;
            }

            // Half the peak-to-peak range, squared and scaled into decibels. Example: samples
            // spanning -0.5..0.5 give mix 0.5, then 0.25·25000 = 6250, log10 ≈ 3.80, ×20 ≈ 75.
            float mix = (Mathf.Max(temp) - Mathf.Min(temp)) * 0.5f;
            _loudness = (int)(20.0f * Mathf.Log10(mix * mix * 25000));

            return _loudness;
        }
    }

    /// <summary>
    /// 将loudness归一化到 0-1 0为静音
    /// </summary>
    public float loudnessRatio
    {
        get
        {
            // Negative levels count as silence. Example: loudness 75 gives 75·0.1/87 ≈ 0.086.
            return loudness < 0 ? 0 : loudness * 0.1f / maxLoudness;
        }
    }

    /// <summary>
    /// 开始录音
    /// </summary>
    public void RecordStart(int lengthSec)
    {
        // Non-looping recording from the default device, lengthSec seconds long at 8000 Hz.
        _recording = Microphone.Start(null, false, lengthSec, _frequency);
        _loudness = 0;
        _lastPosition = 0;
        _lengthSec = lengthSec;
        // Example: 10 s × 8000 = 80000 samples, which RecordEnd uses if the clip has already run
        // to its end.
        _position = lengthSec * _frequency;
    }

    /// <summary>
    /// 结束录音，返回压缩后的录音数据
    /// </summary>
    public byte[] RecordEnd()
    {
        // Still recording means the player stopped early, so only the samples captured so far are
        // kept.
        if (Microphone.IsRecording(null))
        {
            _position = Microphone.GetPosition(null);
            Microphone.End(null);
        }
        _loudness = 0;
        // Nothing was recorded, or RecordEnd already ran (it resets _position), so there is no
        // data.
        if (_position == 0)
        {
            return null;
        }

        int sampleCount;
        // Copies only the captured part into a new clip so the silent tail of the fixed-length
        // buffer is not compressed.
        float[] samples = new float[_position];
        _recording.GetData(samples, 0);
        AudioClip clip = AudioClip.Create("Temp", _position, 1, _frequency, false, false);
        clip.SetData(samples, 0);
        _position = 0;
        // Example: 3.4 s rounds to 3; 0.2 s rounds to 0 and is raised to 1.
        VoiceSignLength = Mathf.Clamp(Mathf.RoundToInt(clip.length), 1, 10);
        // Narrow band compression matches the decompression settings in Record.audioClip.
        return USpeakAudioClipCompressor.CompressAudioClip(clip, out sampleCount, BandMode.Narrow, 1f);
    }
    #endregion

    #region 信息共享工具函数
    private Dictionary<int, Record> _recordInformaiton = new Dictionary<int, Record>();
    public AudioClip GetRecordAudioClip(int index)
    {
        // A missing slot and a null slot both yield null; otherwise the data is decompressed on
        // every call.
        if (_recordInformaiton.ContainsKey(index))
        {
            if (_recordInformaiton[index] == null)
            {
                return null;
            }

            return _recordInformaiton[index].audioClip;
        }

        return null;
    }

    public RecordState GetRecordAudioState(int index)
    {
        // A missing slot reads as InProgress, so polling before an upload starts looks like
        // waiting rather than failure.
        return _recordInformaiton.ContainsKey(index) ? _recordInformaiton[index].state : RecordState.InProgress;
    }
    #endregion
    void initUrl()
    {
        // Every later URL uses this address, so it must be called before requests are built.
        _url = UserMgr.getInstance.ReadPatchInfoByID().charaddress;
    }
    public void InitDownloadVoiceSign()
    {
        // Creates slot 0 in InProgress so a voice download can report into it.
        _recordInformaiton.Clear();
        _recordInformaiton[0] = new Record();
    }
     
    /// <summary>
    /// 上传请求
    /// </summary>
    /// <param name="data"></param>
    /// <param name="path"></param>
    /// <param name="filename"></param>
    /// <param name="isVoice"></param>
    /// <returns></returns>
    public int Upload_Request(byte[] data, string path, string filename,string nickname=null,bool isVoice =false)
    {       
        // The upload is asynchronous: index 0 is returned at once, and its Record state changes
        // later on the worker thread.
        int index = 0;
        _recordInformaiton.Clear();
        _recordInformaiton[index] = new Record();

        // Sent as the multipart file name, so the server stores the file under this relative path.
        string savaName = path + "/" + filename;
        Singleton<LogManager>.instance.DebugLog("Msg.address" + Msg.address);
        initUrl();
        Singleton<LogManager>.instance.DebugLog("!!updata!! savaName:" + savaName);
        Singleton<LogManager>.instance.DebugLog("!!updata!! _url:" + _url);
        // Runs on a background thread so the blocking HTTP calls do not stall the game loop.
        new Thread(delegate()
        {
            string boundary = "----------" + 1.ToString();
            byte[] xBoundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
            StringBuilder sb = new StringBuilder();
            sb.Append("--").Append(boundary).Append("\r\n");
            sb.Append("Content-Disposition: form-data; name=\"");
            sb.Append("file");
            sb.Append("\"; filename=\"").Append(savaName).Append("\"").Append("\r\n");
            sb.Append("Content-Type: "); sb.Append("application/octet-stream"); sb.Append("\r\n");
            sb.Append("\r\n");
            string strPostHeader = sb.ToString();
            byte[] postHeaderBytes = System.Text.Encoding.UTF8.GetBytes(strPostHeader);
            string _uploadUrl = _url + "/Default.aspx";
            HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(new Uri(_url + "/Default.aspx"));
            httpReq.Method = "POST";
            // With buffering off, ContentLength must equal exactly the header, data and closing
            // boundary bytes that are written below.
            httpReq.AllowWriteStreamBuffering = false;
            httpReq.Timeout = 300000;
            httpReq.ContentType = "multipart/form-data; boundary=" + boundary;
            httpReq.ContentLength = data.Length + postHeaderBytes.Length + xBoundaryBytes.Length;


            try
            {
                // Streams the data in 512-byte chunks; empty data writes only the header and
                // boundary.
                int bufferLength = 512;
                int totalHaveReaded = 0;

                Stream stream = httpReq.GetRequestStream();
                stream.Write(postHeaderBytes, 0, postHeaderBytes.Length);
                while (totalHaveReaded < data.Length)
                {
                    int actuallyReaded = Mathf.Min(data.Length - totalHaveReaded, bufferLength);
                    stream.Write(data, totalHaveReaded, actuallyReaded);
                    totalHaveReaded += actuallyReaded;
                }
                stream.Write(xBoundaryBytes, 0, xBoundaryBytes.Length);
                stream.Close();
                WebResponse webRes = httpReq.GetResponse();
                Stream backstream = webRes.GetResponseStream();
                StreamReader streamReader = new StreamReader(backstream);
                string result = streamReader.ReadLine();
                backstream.Close();
                streamReader.Close();
                // Only a first response line of exactly "Success" counts; any other line only
                // marks the record as Error.
                if (result=="Success")
                {
                    if (isVoice)
                    {
                        // A voice upload is fetched back into slot 0, whose state becomes Success
                        // only when that download finishes.
                        DownloadFile(index, filename, isVoice);
                    }
                    Singleton<LogManager>.instance.DebugLog("上传成了~");
                    Singleton<LogManager>.instance.DebugLog("file name ==  " + filename);
                    if (!isVoice)//图片传送包
                    {
                        _recordInformaiton[index].state = RecordState.Success;
                        uploadPhotoCount++;
                        // Example: the first successful photo upload makes the count 1 and sends
                        // nothing; the second makes it 2 and notifies the server.
                        if (uploadPhotoCount == 2)
                        {
                            if (filename.Contains("_s"))
                            {
                                // Removes the two characters starting at the first underscore, so
                                // "abc_s.jpg" becomes "abc.jpg".
                                int indexId = filename.IndexOf('_');
                                filename = filename.Remove(indexId,2);
                            }
                                Singleton<ClientSocket>.instance.SendMessage((int)ServeType.SOCIAL_REQ, (int)DataType.MSG_GC_SocialPlayer_UpdatePhotoReq, filename, (byte)1);
                               
                        }
                    }
                    else
                    {  
                        int voicelenset =VoiceSignLength;   
                        Singleton<LogManager>.instance.DebugLog("语音长度 ===  " + voicelenset);                            
                        Singleton<ClientSocket>.instance.SendMessage((int)ServeType.SOCIAL_REQ, (int)DataType.MSG_GC_SocialPlayer_UploadVoiceSignReq, voicelenset);                       
                    }
                }
                else if(result!="Success"){
                    _recordInformaiton[index].state = RecordState.Error;
                }
            }
            catch (Exception ex)
            {
                
                // Any exception, including a timeout after 300000 ms, fails the slot; a failed
                // photo also sends the update request with flag 0.
                _recordInformaiton[index].state = RecordState.Error;
                if (isVoice)
                {
                    PlayerInfo.senglen().UploadDataFail(1);
                }
                else
                {
                    Singleton<ClientSocket>.instance.SendMessage((int)ServeType.SOCIAL_REQ, (int)DataType.MSG_GC_SocialPlayer_UpdatePhotoReq, filename, (byte)0);
                    PlayerInfo.senglen().UploadDataFail(2);
                }
                Singleton<LogManager>.instance.DebugLogException(ex);
            }
        }) { IsBackground = true }.Start();

        return index;
    }
    /// <summary>
    /// 下载图片
    /// </summary>
    public void DownloadFile(string filename)
    {
        new Thread(delegate ()
        {
            try
            {
                
                // Uses _url as last set by initUrl; this overload does not refresh it.
                HttpWebRequest webrequest = (HttpWebRequest)HttpWebRequest.Create(_url + "/SaveDir/playerPhoto/" + filename);

                Stream responseStream = webrequest.GetResponse().GetResponseStream();

                List<byte> arrData = new List<byte>();
                byte[] buffer = new byte[512];
                Int32 count = 0;
                // AddRange copies the buffer, so reusing it is fine; a short read copies only
                // count bytes, and the final zero-byte read ends the loop.
                do
                {
                    count = responseStream.Read(buffer, 0, 512);
                    byte[] temp = buffer;
                    if (count != 512)
                    {
                        temp = new byte[count];
                        Array.Copy(buffer, temp, count);
                    }
                    arrData.AddRange(temp);
                }
                while (count > 0);
                savePictureByteToFile(arrData.ToArray(), filename);
                responseStream.Close();

            }
            catch (Exception ex)
            {
                Singleton<LogManager>.instance.DebugLogException(ex);
            }

        }) { IsBackground = true }.Start();
    }
    /// <summary>
    /// 下载图片或语音
    /// </summary>
    public void DownloadFile(int index, string filename, bool isVoice)
    {
        new Thread(delegate ()
        {
            try
            {
                HttpWebRequest webrequest;
                if (isVoice)
                {
                    // Voice files are looked up under TargetUserID, so it must name the owner of
                    // the voice.
                    webrequest = (HttpWebRequest)HttpWebRequest.Create(_url + "/SaveDir/SocialDir/" + TargetUserID + "/Voice/" + filename);
                }
                else
                {
                    webrequest = (HttpWebRequest)HttpWebRequest.Create(_url + "/SaveDir/SocialDir/playerPhoto/" + filename);
                }
                    
                    
                Stream responseStream = webrequest.GetResponse().GetResponseStream();

                List<byte> arrData = new List<byte>();
                byte[] buffer = new byte[512];
                Int32 count = 0;
                do
                {
                    count = responseStream.Read(buffer, 0, 512);
                    byte[] temp = buffer;
                    if (count != 512)
                    {
                        temp = new byte[count];
                        Array.Copy(buffer, temp, count);
                    }
                    arrData.AddRange(temp);
                }
                while (count > 0);

                if (isVoice)
                {
                    // Replaces any other slots with a fresh slot at index and stores the
                    // downloaded bytes there as Success.
                    _recordInformaiton.Clear();
                    _recordInformaiton[index] = new Record();
                    if (_recordInformaiton.ContainsKey(index))
                    {
                        _recordInformaiton[index].data = arrData.ToArray();
                        _recordInformaiton[index].state = RecordState.Success;
                    }
                }

                if (!isVoice)
                {
                    savePictureByteToFile(arrData.ToArray(), filename);
                }
                responseStream.Close();

            }
            catch (Exception ex)
            {
                if (_recordInformaiton.ContainsKey(index))
                {
                    _recordInformaiton[index].state = RecordState.Error;
                }
                Singleton<LogManager>.instance.DebugLogException(ex);
            }
        }) { IsBackground = true }.Start();
    }
    //删除照片与录音
    public static void DeleteFile(string uploadUrl)
    {
        // Sends an HTTP DELETE with preauthenticated credentials on the calling thread;
        // GetResponse blocks, and error status codes surface as WebException to the caller.
        HttpWebRequest webrequest = (HttpWebRequest)HttpWebRequest.Create(uploadUrl);
        string username = string.Empty;
        string password = string.Empty;
        username = "appuser";
            password = "<password>";
        Singleton<LogManager>.instance.DebugLog("userName:" + username);
        webrequest.Credentials = new NetworkCredential(username, password);
        webrequest.PreAuthenticate = true;
        webrequest.Method = "DELETE";

        webrequest.GetResponse().Close();

    } 
    
    public byte[] getRecords(int index)
    {
        // Throws KeyNotFoundException for an unknown index; data stays null until a download has
        // succeeded.
        return _recordInformaiton[index].data;
    }
    #region =======预加载图片===============================
    /// <summary>
    /// 加载玩家图片
    /// </summary>
    public void LoadPlayerPhoto()
    {
    }
    /// <summary>
    /// 加载玩家语音
    /// </summary>
    public void LoadPlayerVoice()
    {
    }
    #endregion

    #region ------------保存照片为图片------------
    public void savePictureByteToFile(byte[] picByte, string filename)
    {
        string fileUrl = ResolvePhotoPath(filename);
        // FileMode.Create overwrites an existing file with the same name; the folder must already
        // exist.
        FileStream fileStream = new FileStream(fileUrl, FileMode.Create);
        fileStream.Write(picByte, 0, picByte.Length);
        fileStream.Close();
    }

    private string ResolvePhotoPath(string filename)
    {
        string catalog = string.IsNullOrEmpty(PlayerPhotoCatalog) ? "." : PlayerPhotoCatalog;
        // Adds a trailing separator so a sibling folder such as "Photo2" cannot pass the prefix
        // check.
        string baseDir = Path.GetFullPath(catalog).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(PlayerPhotoCatalog + filename);
        // Example: filename "../x.png" resolves above the photo folder and is rejected with
        // IOException.
        if (!fullPath.StartsWith(baseDir, StringComparison.Ordinal))
        {
            throw new IOException("Photo path is outside the photo folder: " + filename);
        }
        return fullPath;
    }
    #endregion ------------保存照片为图片------------

    #region =========回复其他玩家上传结果=========================
    /// <summary>
    /// 响应其他玩家上传结果
    /// </summary>
    /// <param name="msg"></param>
    public void MSG_OTHER_UPLOAD_PHOTO_ACK(Message msg)
    {
        msg.Clear();
        int OtherPlayerUploadFlag = 0;//上传成功标志
        string serverFileName = string.Empty;//头像名称
        string serverTime = string.Empty;//头像的时间戳
        // Fields must be popped in the order the server sent them: the flag, then on success the
        // file name and the timestamp.
        msg.Pop(ref OtherPlayerUploadFlag);
        if (OtherPlayerUploadFlag == 0)
        {
            msg.Pop(ref serverFileName);
            msg.Pop(ref serverTime);
            // Only the timestamp is kept; the file name is read just to advance past it.
            UserMgr.getInstance.StrHeadTime = serverTime;
            Singleton<LogManager>.instance.DebugLog("=!!!!==================================================");
        }
    }
    #endregion

    #region ========信息区操作=============================
    public void initXinGe()
    {
        if (isInitSendXinGeInfo) return;

        byte OPType = (byte)XGOPType.INIT;
        // The cast to AndroidPlatform throws on any other platform.
        AndroidPlatform androidPlatform = (AndroidPlatform)Singleton<Platform>.instance.platform;
        Singleton<LogManager>.instance.DebugLog("getXGToken~~~~");
        XinGeDeviceToken = androidPlatform.InvokeMethod<string>("GetXGToken");
        Singleton<LogManager>.instance.DebugLog("getXGToken === " + XinGeDeviceToken);
        // long.Parse throws if the configured app ID is not numeric, and then the guard flag stays
        // false.
        XinGeAppID = long.Parse(Singleton<Platform>.instance.platform.XinGeAPPID);
        XinGeSecretKey = Singleton<Platform>.instance.platform.XinGeSecret;
        //send XinGeMessage
        Singleton<ClientSocket>.instance.SendMessage((int)ServeType.SOCIAL_REQ, (int)DataType.SocialPlayer_SendXinGeInfoReq, XinGeAppID, XinGeSecretKey, XinGeDeviceToken, OPType);
        // Set last, so a failure earlier in the method lets a later call retry.
        isInitSendXinGeInfo = true;
    }

    /// <summary>
    /// 信鸽SecretKey
    /// </summary>
    public string XinGeSecretKey = string.Empty;
    /// <summary>
    /// 信鸽DeviceToken
    /// </summary>
    public string XinGeDeviceToken = string.Empty;

    #endregion
    #region 相册数量修改
    public void initSocialPhoto()
    {

        // Own profile: the slot count comes from the VIP table row for PlayerVIPLevel; another
        // player's count must already be set.
        if (isPlayerIsMine)
            PlayerPhotoCount = Singleton<VIPNewManager>.instance[PlayerVIPLevel].photo;
        else {
        }
        InitPhotoInfo();
    }
    public void UpdateSocialPhoto()//修改成添加照片之后下一个位置的添加照片按钮显示
    {
        // Example: with 4 slots and addPhotoIndex 3, index 4 does not exist, so nothing changes.
        if ((addPhotoIndex + 1) < _photoInformaiton.Count)
        {
            _photoInformaiton[addPhotoIndex + 1].isShowClose = false;
            _photoInformaiton[addPhotoIndex + 1].isAddPhoto = true;
            _photoInformaiton[addPhotoIndex + 1].showPhotoURl = null;
            _photoInformaiton[addPhotoIndex + 1].isHavePhoto = false;
        }
    }
    /// <summary>
    /// 清空数据
    /// </summary>
    public void PhotoClear()
    {   
        // PlayerPhotoUrl, addPhotoIndex and uploadPhotoCount are left untouched.
        this.selectedItem = 0;
        this.PlayerPhotoCount = 0;
        this.PlayerHavePhotoCount = 0;
        this.photoListID.Clear();
        this._photoInformaiton.Clear();
    }
    #endregion
    /// <summary>
    /// 获取相册图片URL
    /// </summary>
    /// <returns></returns>
    public string GetPhotoCatalog()
    {
        initUrl();
        // Full album URL; example: TargetUserID "123" gives _url +
        // "/SaveDir/SocialDir/123/Album/".
        return _url + "/SaveDir/SocialDir/" + TargetUserID + "/Album/";
    }
    public string GetPlayerPhotoCatalog()
    {
        initUrl();
        // Relative album path, for example "/123/Album/".
        return "/" + TargetUserID + "/Album/";
    }
    public string GetPhotoCatalogWithOutSlash()
    {
        initUrl();
        return "/SocialDir/" + TargetUserID + "/Album";
    }
}
