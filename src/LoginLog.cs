/*
 * Writes a timestamped plain-text log of device details that it gathers from Android Java helpers.
 * AddDeviceInfo calls four private collectors in a fixed order. Each collector calls a static Java
 * method on BaseUtil through a short-lived AndroidJavaClass and passes the formatted text to
 * AppendLog. AppendLog creates logFile if it is missing and appends one line per message.
 * AppendLog is public, so other code can write its own lines to the same file.
 */
using System;
using System.IO;
using UnityEngine;

public class LoginLog : Singleton<LoginLog>
{
    /// <summary>
    /// Path of the log file; it must be assigned before AppendLog or AddDeviceInfo runs, because
    /// every write goes here.
    /// </summary>
    public string logFile;
    public bool log_flag = true;

    private void AddDeviceName()
    {
        string log = string.Empty;

        using (AndroidJavaClass baseJavaClass = new AndroidJavaClass("com.unity3d.util.BaseUtil"))
            log = "DeviceName:" + baseJavaClass.CallStatic<string>("GetDeviceName");

        AppendLog(log);
    }

    private void AddSystemVersion()
    {
        string log = string.Empty;

        using (AndroidJavaClass baseJavaClass = new AndroidJavaClass("com.unity3d.util.BaseUtil"))
            log = "DeviceVersion:" + baseJavaClass.CallStatic<string>("GetSystemVersion");

        AppendLog(log);
    }

    private void AddNetState()
    {
        string log = string.Empty;
        string temp = string.Empty;
        string[] netTypeAndName = new string[] { "0", string.Empty };

        // isConnected takes the current Unity activity as its argument, so the player class, the
        // activity and the helper class are opened together and disposed together when the block
        // ends.
        using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
        using (AndroidJavaClass baseJavaClass = new AndroidJavaClass("com.unity3d.util.BaseUtil"))
        {
            temp = baseJavaClass.CallStatic<string>("isConnected", playerActivity);
        }
        // The reply is expected in the form "type|name", so "5|name" gives code 5 and
        // "NET_WIFI(name)". Only codes 2 to 5 and 11 read the name part.
        netTypeAndName = temp.Split('|');

        Debug.Log(temp);
        // An empty type field is treated as code 0, which logs NET_NO. A type field that is not a
        // number makes Int32.Parse throw.
        if (string.IsNullOrEmpty(netTypeAndName[0]))
            netTypeAndName[0] = "0";

        switch (Int32.Parse(netTypeAndName[0]))
        {
            case 0:
                log = "NET_NO";
                break;

            case 1:
                log = "NET_UNKNOWN";
                break;

            case 2:
                log = "NET_2G(" + netTypeAndName[1] + ")";
                break;

            case 3:
                log = "NET_3G(" + netTypeAndName[1] + ")";
                break;

            case 4:
                log = "NET_4G(" + netTypeAndName[1] + ")";
                break;

            case 5:
                log = "NET_WIFI(" + netTypeAndName[1] + ")";
                break;
            case 11:
                log = "NET_UNKNOWN(" + netTypeAndName[1] + ")";
                break;
            // Any code not listed above, such as 6 or 10, logs "No phone!".
            default:
                log = "No phone!";break;
        }

        AppendLog(log);
    }

    private void GetDNSAddHostIP()
    {
        string log_1 = string.Empty;
        string log_2 = string.Empty;

        using (AndroidJavaClass baseJavaClass = new AndroidJavaClass("com.unity3d.util.BaseUtil"))
        {
            log_1 = "DNS:" + baseJavaClass.CallStatic<string>("GetAndroidDNS");
            log_2 = "IP:" + baseJavaClass.CallStatic<string>("GetAndroidIP");
        }

        AppendLog(log_1);
        AppendLog(log_2);
    }

    /// <summary>
    /// Appends five lines in this order: device name, system version, network state, DNS, IP.
    /// </summary>
    public void AddDeviceInfo()
    {
        AddDeviceName();
        AddSystemVersion();
        AddNetState();
        GetDNSAddHostIP();
    }

    public void AppendLog(string message)
    {
        try
        {
            if (!File.Exists(logFile))
            {
                // Creates an empty file and releases its writer straight away, so the file is not
                // held open.
                File.CreateText(logFile).Dispose();
            }
            // Each entry is one line: the local time in brackets, then the message, then CRLF.
            File.AppendAllText(logFile, "[" + DateTime.Now + "] " + message + "\r\n");
        }
        catch (Exception e)
        {
            // Any failure, including a logFile that was never set, is passed to LogManager and is
            // not thrown to the caller.
            LogManager.instance.DebugLog(e);
        }

    }



}
