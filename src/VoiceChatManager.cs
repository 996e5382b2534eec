/*
 * Records microphone audio, sends it to a server and fetches stored voice files into numbered
 * records. RecordStart and RecordEnd capture a mono 8000 Hz clip and return it compressed.
 * Upload_Request posts the bytes as multipart form data on a background thread; on a "Success"
 * reply it sends a socket message and downloads the stored file back into its record. Records live
 * in a sorted map keyed by an increasing index, and the background threads set each record's state
 * and data while callers poll it.
 */
using UnityEngine;
using System.Collections.Generic;
using MoPhoGames.USpeak.Core;
using System.Threading;
using System.Net;
using System.IO;
using System.Text;
using System;
public class VoiceChatManager : Singleton<VoiceChatManager>, ICollectionSingleton {
    public enum RecordState
    {
        InProgress,
        Success,
        Error,
    }
    /// <summary>
    /// state starts as InProgress, the enum's first value, until a thread sets Success or Error;
    /// audioClip decompresses data into a new clip on every read.
    /// </summary>
    public class Record
    {
        public RecordState state;
        public byte[] data;
        public AudioClip audioClip
        {
            get
            {
                return USpeakAudioClipCompressor.DecompressAudioClip(data, 0, 1, false, BandMode.Narrow, 1f);
            }
        }
    }
    private int _frequency = 8000;
    private string _url = "http://203.0.113.15:8001";
    private SortedDictionary<int, Record> _records = new SortedDictionary<int, Record>();

    private int _lengthSec;
    private int _position;
    private AudioClip _recording;
    /// <summary>
    /// The setter only removes: assigning null deletes the record, and any other value is ignored.
    /// Reading a missing index gives null.
    /// </summary>
    public Record this[int index]
    {
        set
        {
            if (value == null)
            {
                _records.Remove(index);
            }
        }
        get
        {
            return _records.ContainsKey(index) ? _records[index] : null;
        }
    }
    private int _loudness;

    private int _lastPosition;
    /// <summary>
    /// The loudness reached by a full-scale signal: 20·log10(25000) ≈ 87.96, stored as 87.
    /// </summary>
    public readonly int maxLoudness = (int)(20f * Mathf.Log10(25000));
    /// <summary>
    /// Reads only the samples recorded since the previous read and takes half the peak-to-peak
    /// swing as the level. It returns 20·log10(level²·25000), so a level of 0.1 gives 20·log10(250)
    /// ≈ 47.96, stored as 47, and a level of 1 gives 87. With no new samples, or with samples all
    /// on one side of zero, the last value is returned.
    /// </summary>
    public int loudness
    {
        get
        {
            if (!Microphone.IsRecording(null))
            {
                _loudness = 0;
                return 0;
            }

            var position = Microphone.GetPosition(null);
            var size = position - _lastPosition;
            if (size < 1)
            {
                return _loudness;
            }
            float[] recordData = new float[size];
            _recording.GetData(recordData, _lastPosition);
            _lastPosition = position;

            if (Mathf.Max(recordData) < 0 || Mathf.Min(recordData) > 0)
            {
                return _loudness;
            }

            float level = (Mathf.Max(recordData) - Mathf.Min(recordData)) * 0.5f;

            _loudness = (int)(20f * Mathf.Log10(level * level * 25000));
            return _loudness;
        }
    }
    public float loudnessRatio
    {
        // Negative values read as 0, and the 0.1 factor maps the full-scale 87 to 0.1; a loudness
        // of 47 gives about 0.054.
        get { return loudness < 0 ? 0 : loudness * 0.1f / maxLoudness; }
    }
    public void Clear()
    {
        _records.Clear();
    }
    /// <summary>
    /// Starts a non-looping clip of lengthSec seconds. _position is preset to the full sample count
    /// (5 seconds give 40000), so a clip that filled up and stopped on its own is still taken whole
    /// by RecordEnd.
    /// </summary>
    public void RecordStart(int lengthSec)
    {
        _recording = Microphone.Start(null, false, lengthSec, _frequency);
        _loudness = 0;
        _lastPosition = 0;
        _lengthSec = lengthSec;
        _position = lengthSec * _frequency;
    }
    /// <summary>
    /// Keeps only the first _position samples, copied into a mono clip before compression. It
    /// returns null when nothing was recorded, and it resets _position, so a second call also
    /// returns null.
    /// </summary>
    public byte[] RecordEnd()
    {
        if (Microphone.IsRecording(null))
        {
            _position = Microphone.GetPosition(null);
            Microphone.End(null);
        }
        _loudness = 0;
        if (_position == 0)
        {
            return null;
        }

        float[] data = new float[_position];
        _recording.GetData(data, 0);
        AudioClip temp = AudioClip.Create("Temp", _position, 1, _frequency, false, false);
        temp.SetData(data, 0);
        _position = 0;

        int length;
        return USpeakAudioClipCompressor.CompressAudioClip(temp, out length, BandMode.Narrow, 1f);
    }
    /// <summary>
    /// Returns the new record index at once while the upload runs on a background thread. The index
    /// is one more than the last key, which is the largest because the map is sorted: keys 1 and 4
    /// give 5, and an empty map gives 1.
    /// </summary>
    public int Upload_Request(byte[] data, string path, string filename, string nickname = null,byte voiceType = 255)
    {
        int index = 0;
        if(_records.Count == 0)
        {
            index = 1;
        }else{
            var maxKey = 0;
            foreach(var kv in _records)
            {
                maxKey = kv.Key;
            }

            index = maxKey + 1;
        }
        _records[index] = new Record();

        string savaName = path + "/" + filename;

       var thread =  new Thread(()=> {    //StartCoroutine에서는 안되고, new Thread에서
            // The body is the form header, then the data in 512-byte writes, then a closing
            // boundary. Write buffering is off, so ContentLength must equal the sum of the three.
            string boundary = "----------" + 1;

            var beginBoundary = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

            var sb = new System.Text.StringBuilder();
            sb.Append("--" + boundary + "\r\n");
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

            string headerTemplate = sb.ToString();
            var headerbytes = Encoding.UTF8.GetBytes(headerTemplate);

            System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(new System.Uri(UserMgr.getInstance.ReadPatchInfo(PatchDlg.PatchIndex).charaddress + "/Default.aspx"));
            webRequest.Method = "POST";
            webRequest.AllowWriteStreamBuffering = (false);
            // 300000 ms, five minutes.
            webRequest.Timeout = (300000);
            webRequest.ContentType = "multipart/form-data; boundary=" + boundary;
            webRequest.ContentLength = data.Length + headerbytes.Length + beginBoundary.Length;

            Stream stream = null;
            System.Net.WebResponse webResponse = null;
            try
            {
                int chunkLength = 512;
                int offset = 0;
                stream = webRequest.GetRequestStream();
                stream.Write(headerbytes, 0, headerbytes.Length);
                while (offset != data.Length)
                {
                    int partLength = Math.Min(data.Length - offset, chunkLength);
                    stream.Write(data, offset, partLength);
                    offset += partLength;
                }
                stream.Write(beginBoundary, 0, beginBoundary.Length);
                stream.Close();
                webResponse = webRequest.GetResponse();
                Stream s = webResponse.GetResponseStream();
                StreamReader streamReader = new StreamReader(s);
                var response = streamReader.ReadLine();
                s.Close();
                streamReader.Close();
                // Only a first line of exactly "Success" counts. Without a nickname the socket
                // message carries just the file name; with one it also carries voiceType and
                // nickname. The same record is then filled by downloading the saved file.
                if (response == "Success")
                {
                    if (string.IsNullOrEmpty(nickname))
                    {
                        Singleton<ClientSocket>.instance.SendMessage(1000, 18, filename);
                    }
                    else
                    {
                        Singleton<ClientSocket>.instance.SendMessage(700, 92, voiceType,nickname,filename);
                    }
                   DownloadFile(index, savaName);
                }
                else if (_records.ContainsKey(index))
                {
                    _records[index].state = RecordState.Error;
                }
            }
            catch (Exception e)
            {
                // The record may have been removed through the indexer while the request ran, so
                // its state is set only when the key still exists.
                if (_records.ContainsKey(index))
                {
                    _records[index].state = RecordState.Error;
                }
                Singleton<LogManager>.instance.DebugLogException(e);
            }
            finally
            {
                if (stream != null) stream.Close();
                if (webResponse != null) webResponse.Close();
            }
        });
        thread.IsBackground = (true);
        thread.Start();
        return index;
    }
  /// <summary>
  /// Allocates the next index the same way Upload_Request does and starts fetching the stored file
  /// into that record. The caller polls the record by the returned index.
  /// </summary>
  public int DownloadFile(string filename)
{
int index = 0;
if(_records.Count == 0)
{
   index = 1;
}else{
   var maxKey = 0;
   foreach(var kv in _records)
   {
       maxKey = kv.Key;
   }

   index = maxKey + 1;
}
_records[index] = new Record();
DownloadFile(index, filename);
return index;
}

   /// <summary>
   /// Fetches the file from the SaveDir folder under the server address and gathers the body in
   /// 512-byte reads. A short read is copied into a trimmed array, so no stale bytes are added. The
   /// record gets its data and Success only if it still exists.
   /// </summary>
   public void DownloadFile(int index, string filename)
    {
        new Thread(() =>
        {
            System.Net.WebResponse webResponse = null;
            Stream stream = null;
            try
            {
                System.Net.WebRequest webRequest = System.Net.WebRequest.Create(UserMgr.getInstance.ReadPatchInfo(PatchDlg.PatchIndex).charaddress + "/SaveDir/" + filename); 
                webResponse = webRequest.GetResponse();
                stream = webResponse.GetResponseStream();
                List<byte> result = new List<byte>();

                byte[] datas = new byte[512];
                int readCount;
                do
                {
                    readCount = stream.Read(datas, 0, 512);
                    byte[] datas2 = datas;
                    if (readCount != 512)
                    {
                        datas2 = new byte[readCount];
                        Array.Copy(datas, datas2, readCount);
                    }
                    result.AddRange(datas2);
                } while (readCount > 0);
                if (_records.ContainsKey(index))
                {
                    _records[index].data = result.ToArray();
                    _records[index].state = RecordState.Success;
                }
                stream.Close();
            }
            catch(Exception e)
            {
                if (_records.ContainsKey(index))
                {
                    _records[index].state = RecordState.Error;
                }
                Singleton<LogManager>.instance.DebugLogException(e);
            }
            finally
            {
                if (stream != null) stream.Close();
                if (webResponse != null) webResponse.Close();
            }
        }){IsBackground = true}.Start();
    }
}
