/*
 * Uploads a picture file to the picture server as a multipart POST on a background thread, then
 * tells the game server and downloads the stored copy back. Only when that download succeeds does
 * it send a further message and delete the temporary photo. Each upload gets an integer index into
 * a sorted table of Record entries, whose state moves from InProgress to Success or Error as the
 * worker threads finish. Callers poll that state through the indexer and read the bytes with
 * getRecords. PictureModel holds the static cache folder, the default file name and the current
 * user's avatar texture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;


public class PictureChatManager : Singleton<PictureChatManager>, ICollectionSingleton
{
    /// <summary>
    /// 如果下载失败使用的图片
    /// </summary>
    public Texture2D defaultTexture;

    /// <summary>
    /// 	录音结果.
    /// </summary>
    public enum RecordState
    {
        InProgress,  //正在过程中.
        Success, //成功.
        Error, //错误.
    }

    /// <summary>
    /// 	录音结果记录.
    /// </summary>
    public class Record
    {
        /// <summary>
        /// A new Record starts as InProgress because that is the enum's zero value; the worker
        /// threads move it to Success or Error.
        /// </summary>
        public RecordState state;

        public byte[] data;

        /// <summary>
        /// Decompresses data with the USpeak codec as narrowband audio on every read, so each
        /// access builds a new clip.
        /// </summary>
        public AudioClip audioClip
        {
            get
            {
                return MoPhoGames.USpeak.Core.USpeakAudioClipCompressor.DecompressAudioClip(data, 0, 1, false, BandMode.Narrow, 1f);
            }
        }
    }

    /// <summary>
    /// 记录了发送成功或失败.
    /// </summary>
    private SortedDictionary<int, Record> _records = new SortedDictionary<int, Record>();

    ///图片，声明资料发送地址
    private string _url = UserMgr.getInstance.ReadPatchInfoByID().charaddress;

    /// <summary>
    /// Reading an unknown index yields null instead of throwing; assigning null removes the record,
    /// and any non-null assignment is ignored.
    /// </summary>
    public Record this[int index]
    {
        get
        {
            lock (_records)
            {
                if (_records.ContainsKey(index)) return _records[index];
            }

            return null;
        }
        set
        {
            if (value == null)
            {
                lock (_records) _records.Remove(index);
            }
        }

    }

    //图片地址
    private void initUrl()
    {
        if ("203.0.113.1" == Msg.address)
        {   //上海
            _url = "http://203.0.113.2:8001";
        }
        else if ("203.0.113.3" == Msg.address)
        {//合肥
            _url = "http://203.0.113.4:8001";
        }
        else if ("203.0.113.5" == Msg.address)
        {//北京
            _url = "http://203.0.113.6:8001";
        }
        else if ("203.0.113.7" == Msg.address)
        {//深圳
            _url = "http://203.0.113.8:8001";
        }

        _url = UserMgr.getInstance.ReadPatchInfoByID().charaddress;
    }

    /// <summary>
    /// 	发送录音
    /// </summary>
    public int Upload_Request(byte[] data, string path, string filename, string nickname = null, byte voiceType = byte.MaxValue)
    {
        int index = 0;
        // Indexes start at 1, and each new one is one past the largest key. SortedDictionary
        // enumerates in ascending order, so the loop ends on the maximum: keys 1, 2 and 5 give 6.
        Record record = new Record();
        lock (_records)
        {
            if (_records.Count == 0)
            {
                index = 1;
            }
            else
            {
                int key = 0;
                foreach (KeyValuePair<int, Record> c in _records)
                {
                    key = c.Key;
                }
                index = ++key;
            }

            // The record exists before the thread starts, so a caller polling the returned index sees
            // InProgress straight away.
            _records[index] = record;
        }
        // A name containing '$' is sent as its part before the first '$' plus .txt, so path "p"
        // and filename "12$a.png" give "p/12.txt"; other names are used unchanged.
        string savaName = path + "/" + (filename.Contains("$") ? filename.Split(new char[] { '$' })[0] + ".txt" : filename);

        Singleton<LogManager>.instance.DebugLog("Msg.address" + Msg.address);
        // Refreshes _url before the worker thread reads it.
        initUrl();

        Singleton<LogManager>.instance.DebugLog("!!updata!! savaName:" + savaName);
        Singleton<LogManager>.instance.DebugLog("!!updata!! _url:" + _url);
        // Everything in this lambda runs on a background thread, so it never blocks the caller and
        // won't keep the process alive on exit.
        Thread upFile = new Thread(new ThreadStart(() =>
        {
            #region oldUpdateMethod
            String boundary = "----------" + 1;

            // These bytes are written after the file data; the header built below introduces one
            // form field named file with savaName and a binary content type.
            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

            StringBuilder sb = new StringBuilder();

            sb.Append("--");

            sb.Append(boundary);

            sb.Append("\r\n");

            sb.Append("Content-Disposition: form-data; name=\"");

            sb.Append("file");

            sb.Append("\"; filename=\"");
            sb.Append(savaName);
            sb.Append("\"");
            sb.Append("\r\n");

            sb.Append("Content-Type: ");

            sb.Append("application/octet-stream");

            sb.Append("\r\n");

            sb.Append("\r\n");

            string header = sb.ToString();

            // UTF-8 keeps a non-ASCII savaName intact, and ContentLength counts these encoded
            // bytes, not characters.
            byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);

            String url = _url + "" + "/Default.aspx";
            HttpWebRequest webrequest = (HttpWebRequest)HttpWebRequest.Create(new Uri(url));

            webrequest.Method = "POST";

            // With write buffering off, the request sends exactly ContentLength bytes, so the
            // header, data and trailing boundary written below must add up to it or the write
            // throws into the catch.
            webrequest.AllowWriteStreamBuffering = false;

            // Timeout is in milliseconds, so 300000 is five minutes.
            webrequest.Timeout = 300000;

            webrequest.ContentType = "multipart/form-data; boundary=" + boundary;
            webrequest.ContentLength = data.Length + headerbytes.Length + boundarybytes.Length;

            try
            {
                // Data goes out in slices of at most 512 bytes: 1300 bytes are written as 512, 512
                // and 276.
                int SendNum = 512;

                int sendLength = 0;

                Stream requestStream = webrequest.GetRequestStream();
                requestStream.Write(headerbytes, 0, headerbytes.Length);

                while (sendLength != data.Length)
                {
                    int leng = Mathf.Min(data.Length - sendLength, SendNum);
                    requestStream.Write(data, sendLength, leng);
                    sendLength = sendLength + leng;
                }

                requestStream.Write(boundarybytes, 0, boundarybytes.Length);
                requestStream.Close();

                //处理响应
                WebResponse res = webrequest.GetResponse();
                Stream resssr = res.GetResponseStream();
                StreamReader reader = new StreamReader(resssr);
                // Only the first line of the reply is checked, and anything other than exactly
                // "Success" marks the record Error.
                string status = reader.ReadLine();//返回成功或失败
                resssr.Close();
                reader.Close();


                if (status == "Success")
                { //上传成功

                    // Without a nickname, a message carrying only the filename is sent; with one,
                    // the message also carries voiceType and nickname.
                    if (string.IsNullOrEmpty(nickname))
                    {
                        Singleton<ClientSocket>.instance.SendMessage(1000, 18, filename);
                    }
                    else
                    {
                        Singleton<ClientSocket>.instance.SendMessage(700, 92, voiceType, nickname, filename);
                    }

                    // State is set back to InProgress so the wait below lasts until
                    // DownloadFile(index, ...) writes Success or Error to this record, or the record is removed.
                    lock (_records) record.state = RecordState.InProgress;

                    // The download runs on its own thread while this one waits on the state; the
                    // follow-up message and the temp-file cleanup happen only on Success.
                    DownloadFile(index, filename);
                    while (IsWaiting(index, record)) ;
                    if (record.state == RecordState.Success)
                    {
                        Singleton<ClientSocket>.instance.SendMessage(5000, 32, filename);
                        File.Delete(Singleton<Config>.instance.photoTempPath);
                        PictureModel.singlen().imageStreaming = null;
                    }
                }
                else
                {
                    lock (_records) record.state = RecordState.Error;
                }
            }
            catch (Exception e)
            {
                webrequest.Abort();
                // Any exception during the upload, such as a timeout or a failed connection, ends
                // as Error and is logged.
                lock (_records) record.state = RecordState.Error;

                Singleton<LogManager>.instance.DebugLogException(e);
            }
            #endregion
        }))
        {
            IsBackground = true
        };

        upFile.Start();
        return index;
    }

    /// <summary>
    /// Accepts only a bare file name. It rejects null or empty, any forward or back slash, anything
    /// Path.GetFileName would change, and "." or "..". For example, "12$a.png" passes and
    /// "icons/a.png" fails.
    /// </summary>
    private static bool IsPlainFileName(string name)
    {
        return !string.IsNullOrEmpty(name)
            && name.IndexOfAny(new char[] { '/', '\\' }) < 0
            && name == Path.GetFileName(name)
            && name != "." && name != "..";
    }

    /// <summary>
    /// Fetches one file and caches it without touching any record; failures, including a rejected
    /// name, are only logged.
    /// </summary>
    public void DownloadFile(string filename)
    {
        Thread getFile = new Thread(new ThreadStart(() =>
        {
            WebResponse response = null;
            try
            {
                // The check runs before the name is joined into the URL, so a rejected name never
                // reaches a request.
                if (!IsPlainFileName(filename))
                {
                    throw new ArgumentException("filename");
                }

                // The remote path uses the same '$' mapping as uploads, but the local save below
                // keeps the original filename.
                HttpWebRequest webrequest = (HttpWebRequest)HttpWebRequest.Create(_url + "/SaveDir/allIcon/" + (filename.Contains("$") ? filename.Split(new char[] { '$' })[0] + ".txt" : filename));
                response = webrequest.GetResponse();
                Stream stream = response.GetResponseStream();

                List<byte> data = new List<byte>();
                byte[] buf = new byte[512];
                int len = 0;

                // Reads until Read returns 0. Short reads are copied into an exact-size array so
                // stale bytes in buf are not appended, and the final zero-length read adds
                // nothing.
                do
                {
                    len = stream.Read(buf, 0, 512);
                    byte[] recive = buf;

                    if (len != 512)
                    {
                        recive = new byte[len];
                        Array.Copy(buf, recive, len);
                    }

                    data.AddRange(recive);
                } while (len > 0);

                Singleton<IOImageFile>.instance.savePictureByteToFile(data.ToArray(), filename);
                stream.Close();
            }
            catch (Exception e)
            {
                Singleton<LogManager>.instance.DebugLogException(e);
            }
            finally
            {
                if (response != null) response.Close();
            }
        }))
        {
            IsBackground = true
        };

        getFile.Start();
    }

    /// <summary>
    /// Same download as above, but it also reports into the record at index, which Upload_Request
    /// waits on.
    /// </summary>
    public void DownloadFile(int index, string filename)
    {
        Thread getFile = new Thread(new ThreadStart(() =>
        {
            WebResponse response = null;
            try
            {
                if (!IsPlainFileName(filename))
                {
                    throw new ArgumentException("filename");
                }

                HttpWebRequest webrequest = (HttpWebRequest)HttpWebRequest.Create(_url + "/SaveDir/allIcon/" + (filename.Contains("$") ? filename.Split(new char[] { '$' })[0] + ".txt" : filename));
                response = webrequest.GetResponse();
                Stream stream = response.GetResponseStream();

                List<byte> data = new List<byte>();
                byte[] buf = new byte[512];
                int len = 0;

                do
                {
                    len = stream.Read(buf, 0, 512);
                    byte[] recive = buf;

                    if (len != 512)
                    {
                        recive = new byte[len];
                        Array.Copy(buf, recive, len);
                    }

                    data.AddRange(recive);
                } while (len > 0);


                // The record may have been removed through the indexer in the meantime, so it is
                // looked up first; a missing record only skips the report.
                lock (_records)
                {
                    if (_records.ContainsKey(index))
                    {
                        _records[index].data = data.ToArray();
                        _records[index].state = RecordState.Success;
                    }
                }

                Singleton<IOImageFile>.instance.savePictureByteToFile(data.ToArray(), filename);
                stream.Close();
            }
            catch (Exception e)
            {
                lock (_records)
                {
                    if (_records.ContainsKey(index))
                    {
                        _records[index].state = RecordState.Error;
                    }
                }
                Singleton<LogManager>.instance.DebugLogException(e);
            }
            finally
            {
                if (response != null) response.Close();
            }
        }))
        {
            IsBackground = true
        };

        getFile.Start();
    }

    /// <summary>
    /// 获取录音结果.返回数据转为AudioClip参考 AudioClipCompressor 提供的解码方法.
    /// </summary>
    public byte[] getRecords(int index)
    {
        lock (_records) return _records[index].data;
    }

    private bool IsWaiting(int index, Record record)
    {
        lock (_records)
        {
            Record current;
            return record.state == RecordState.InProgress && _records.TryGetValue(index, out current) && current == record;
        }
    }
}

/// <summary>
/// Static state for the local avatar cache. singlen() must run before update() or any code that
/// reads selfIconPathNoName, because it sets the folder and default name.
/// </summary>
public class PictureModel
{
    private static PictureModel m_PictureModel;
    public static Texture2D m_imageDirectory;
    public static string selfIconPath;
    public static string selfIconPathNoName;
    public static string DEFINE_FILENAME;
    public static int UserIndex;

    /// <summary>
    /// Null assignments are ignored; a non-null texture is stored and
    /// PicCutController.picTextureInit is called.
    /// </summary>
    public Texture2D imageDirectory
    {
        get
        {
            return m_imageDirectory;
        }
        set
        {
            if (value != null)
            {
                m_imageDirectory = value;
                PicCutController.getSenglen().picTextureInit();
            }
        }
    }

    public byte[] imageStreaming;

    /// <summary>
    /// Loads the first cached file named "&lt;UserIndex&gt;$..." or, if there is none, the default
    /// file; user 7 with "7$b.png" cached loads that file. It writes m_imageDirectory directly, so
    /// the setter's picTextureInit call is not made.
    /// </summary>
    public static void update()
    {
        UserIndex = UserMgr.getInstance.UserIndex;

        string[] files = Directory.GetFiles(selfIconPathNoName, UserIndex + "$*");
        if (0 != files.Length)
        {
            selfIconPath = files[0];
        }
        else
        {
            selfIconPath = selfIconPathNoName + DEFINE_FILENAME;

        }
        m_imageDirectory = Singleton<IOImageFile>.instance.showPictureWithFile(selfIconPath);
    }

    /// <summary>
    /// Creates the instance once and builds the cache folder from the fourth dot-separated part of
    /// Msg.address, so an address with fewer than four parts throws here. For example, "w.x.y.z"
    /// gives persistentDataPath + "/picCutz/".
    /// </summary>
    public static PictureModel singlen()
    {
        if (m_PictureModel == null)
        {
            m_PictureModel = new PictureModel();

            DEFINE_FILENAME = "define.txt";
            selfIconPathNoName = Application.persistentDataPath + "/picCut" + Msg.address.Split(new char[] { '.' })[3] + "/";

            if (!Directory.Exists(selfIconPathNoName))
            {
                Directory.CreateDirectory(selfIconPathNoName);
            }

        }

        return m_PictureModel;

    }

}
