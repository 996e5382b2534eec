/*
 * Reports task or level progress to the Java class com.dataeye.DCTask. begin opens a task id, and
 * complete or fail closes it. Each method is one static Java call, so the caller must pair every
 * begin with exactly one closing call for the same id.
 */
using System;
using UnityEngine;

public class DCTask
{
    private static string JAVA_CLASS = "com.dataeye.DCTask";

    private static AndroidJavaObject task = new AndroidJavaClass(JAVA_CLASS);

    /// <summary>
    /// 	在任务事件开始时调用该方法，请严格保证和下面的结束方法匹配，游戏可以把统计节点放在关卡或者任务开始的时候，把匹配点放在关卡完成的时候。
    /// 同一个Task Id只允许开启一次
    /// </summary>
    /// <param name="taskId">任务ID</param>
    /// <param name="taskType">任务类型，包括主线任务、可选任务和支线任务</param>
    public static void begin(string taskId, DCTaskType taskType)
    {
        // The task type is sent as the enum's integer value, so the enum's numbering has to match
        // what the Java side expects.
        task.CallStatic("begin", taskId, (int)taskType);
    }

    /// <summary>
    /// 	请严格保证和上面的开启方法匹配，游戏可以把统计节点放在关卡或者任务开始的时候，把匹配点放在关卡完成的时候。
    /// 只有匹配成功的Task Id才算有效，完成任务事件
    /// </summary>
    /// <param name="taskId">任务ID</param>
    public static void complete(String taskId)
    {
        task.CallStatic("complete", taskId);
    }

    /// <summary>
    /// 请严格保证和上面的开启方法匹配，游戏可以把统计节点放在关卡或者任务开始的时候，把匹配点放在关卡完成的时候。
    ///  只有匹配成功的Task Id才算有效，失败任务事件
    /// </summary>
    /// <param name="taskId">任务ID</param>
    /// <param name="reason">任务失败的原因</param>
    public static void fail(string taskId, string reason)
    {
        task.CallStatic("fail", taskId, reason);
    }
}
