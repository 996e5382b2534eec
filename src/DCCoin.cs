/*
 * Forwards virtual-currency statistics to the Java class com.dataeye.DCCoin through Unity's
 * Android bridge. setCoinNum reports the current balance, and lost or gain records one spending or
 * earning event together with the balance left afterwards. Each method makes one static Java call
 * and passes its arguments unchanged.
 */
using UnityEngine;

public class DCCoin
{
    private static string JAVA_CLASS = "com.dataeye.DCCoin";

    /// <summary>
    /// Created by the static initializer the first time DCCoin is used; every method calls static
    /// methods through this one wrapper.
    /// </summary>
    private static AndroidJavaObject coin = new AndroidJavaObject(JAVA_CLASS);

    /// <summary>
    /// 系统必须调用
    /// 用于设置应用当前拥有虚拟币的数量
    /// </summary>
    /// <param name="num">游戏中该账户拥有虚拟币的数量</param>
    public static void setCoinNum(int num)
    {
        coin.CallStatic("setCoinNum", num);
    }

    /// <summary>
    /// 用于统计虚拟币支出事件 和 gain时二选一
    /// </summary>
    /// <param name="id">可选:若不填写此参数，则由SDK随机生成唯一ID,作为内部唯一标识</param>
    /// <param name="lost">id消费的虚拟币数量,此数量消费后剩余的虚拟币数量（left）必须保持一致</param>
    /// <param name="left">消费行为发生后，虚拟币剩余量,此数量消费后剩余的虚拟币数量（left）必须保持一致</param>
    public static void lost(string id, int lost, int left)
    {
        coin.CallStatic("lost", id, lost, left);
    }

    /// <summary>
    /// 用于统计虚拟币收入事件 和 lost时二选一
    /// </summary>
    /// <param name="id">可选:若不填写此参数，则由SDK随机生成唯一ID,作为内部唯一标识</param>
    /// <param name="gain">通过某种方式获取虚拟币的数目,此数量消费后剩余的虚拟币数量（left）必须保持一致</param>
    /// <param name="left">获取行为发生后，虚拟币剩余量,此数量消费后剩余的虚拟币数量（left）必须保持一致</param>
    public static void gain(string id, int gain, int left)
    {
        coin.CallStatic("gain", id, gain, left);
    }
}
