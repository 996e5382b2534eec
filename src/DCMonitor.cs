/*
 * Passes one monitoring record to the Java class com.dataeye.DCMonitor in a single static call: a
 * name, a description, a success flag and a duration in milliseconds.
 */
using UnityEngine;

public class DCMonitor
{
    private static string JAVA_CLASS = "com.dataeye.DCMonitor";

    private static AndroidJavaObject monitor = new AndroidJavaObject(JAVA_CLASS);

    /// <summary>
    /// 添加一个监控统计
    /// </summary>
    /// <param name="monitorName">监控名称</param>
    /// <param name="callDesc">具体业务描述，比如CallDesc:”登陆“</param>
    /// <param name="isSucc">具体业务是否成功，比如IsSucc:true</param>
    /// <param name="duration">具体业务花费时间,单位毫秒，比如Duration:10</param>
    public static void addMonitor(string monitorName, string callDesc, bool isSucc, long duration)
    {
        monitor.CallStatic("addMonitor",monitorName,callDesc,isSucc,duration);
    }
}
