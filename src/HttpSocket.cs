/*
 * Runs an HTTP request for a URL on a new background thread, and passes the response body, decoded
 * as UTF-8, to a callback on that same thread.
 */
using UnityEngine;
using System.Text;
using System.Threading;
using System;
using System.Net;
using System.IO;
using System.Collections.Generic;

public class HttpSocket : Singleton<HttpSocket>
{
    /// <summary>
    /// 成功下载委托
    /// </summary>
    /// <param name="content">下载内容</param>
    public delegate void OnDownloadSuccess(string content);
    /// <summary>
    /// 失败下载委托
    /// </summary>
    /// <param name="e">错误信息</param>
    public delegate void OnDownloadFailure(Exception e);
    /// <summary>
    /// http请求
    /// </summary>
    /// <param name="url">请求地址</param>
    /// <param name="onDownloadSuccess">成功下载回调函数</param>
    /// <param name="onDownloadFailure">失败下载回调函数</param>
    public Thread Request(string url, OnDownloadSuccess onDownloadSuccess, OnDownloadFailure onDownloadFailure = null)
    {
        // The callbacks run on this worker thread, not on Unity's main thread.
        Thread thread = new Thread(
            () =>
            {
                try
                {
                    // No method is set, so the request is a GET. A non-success status from
                    // GetResponse throws and goes to the failure callback.
                    var webRequest = (HttpWebRequest)WebRequest.Create(url);

                    using (var response = webRequest.GetResponse())
                    // 解决中文汉字传输不全问题
                    using (Stream receiveStream = response.GetResponseStream())
                    {
                    int realLen;
                    var tempList = new List<byte>();
                    do
                    {
                        // Every read appends a full 1024-byte chunk and then trims the part that
                        // was not filled. For example, a read of 300 bytes adds 1024 and removes
                        // 724. The last read returns 0 and removes its whole chunk.
                        byte[] tempArr = new byte[1024];
                        realLen = receiveStream.Read(tempArr, 0, tempArr.Length);
                        tempList.AddRange(tempArr);
                        if (realLen < 1024)
                        {
                            int delLen = 1024 - realLen;
                            tempList.RemoveRange(tempList.Count - delLen, delLen);
                        }
                    } while (realLen > 0);
                    receiveStream.Close();

                    // All bytes are decoded in one go, so a multi-byte character split across two
                    // reads is still decoded correctly.
                    var content = Encoding.UTF8.GetString(tempList.ToArray());
                    // An exception thrown by the success callback is also caught below and
                    // reported through the failure callback.
                    onDownloadSuccess(content);
                    }
                }
                catch (Exception exp)
                {
                    // Without a failure callback, errors are dropped silently.
                    if (onDownloadFailure != null)
                    {
                        onDownloadFailure(exp);
                    }
                }
            });
        // A background thread does not keep the process alive when the application exits.
        thread.IsBackground = true;
        thread.Start();
        // The thread is returned so the caller can check on it or join it.
        return thread;
    }
}
