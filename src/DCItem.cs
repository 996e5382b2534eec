/*
 * Forwards item statistics to the Java class com.dataeye.DCItem. buy records a purchase and its
 * currency cost, get records items gained with a reason, and consume records items used up with a
 * reason. Each method makes one static Java call, passing the arguments in the same order as its
 * parameters.
 */
using UnityEngine;

public class DCItem {
    private static string JAVA_CLASS = "com.dataeye.DCItem";

    /// <summary>
    /// Held as a Java class wrapper, and the methods below only call static methods on it.
    /// </summary>
    private static AndroidJavaObject item = new AndroidJavaClass(JAVA_CLASS);

    /// <summary>
    /// 用于玩家购买消费统计
    /// </summary>
    /// <param name="itemId">购买的物品ID，须填写,游戏中该账户下itemId可用数量(即itemBalance)须保持一致</param>
    /// <param name="itemType">物品类型,游戏中该账户下itemId可用数量(即itemBalance)须保持一致</param>
    /// <param name="itemCount">购买数量,购买此物品花费的游戏虚拟币,游戏中该账户下itemId可用数量(即itemBalance)须保持一致</param>
    /// <param name="virturalCurrency">购买此物品花费的游戏虚拟币,一个itemCount对应着virturalCurrency</param>
    /// <param name="currencyType">虚拟币类型,例如砖石</param>

    public static void buy(string itemId, string itemType, int itemCount, int virturalCurrency, string currencyType)
    {
        item.CallStatic("buy", itemId, itemType, itemCount, virturalCurrency, currencyType);
    }


    /// <summary>
    /// 用于玩家获取物品统计
    /// </summary>
    /// <param name="itemId">物品ID</param>
    /// <param name="itemType">物品类型</param>
    /// <param name="itemCount">物品数量</param>
    /// <param name="reason">玩家该物品的原因，例如充值赠送</param>

    public static void get(string itemId, string itemType, int itemCount, string reason)
    {
        item.CallStatic("get", itemId, itemType, itemCount, reason);
    }

    /// <summary>
    /// 消费物品统计
    /// </summary>
    /// <param name="itemId">物品ID</param>
    /// <param name="itemType">物品类型</param>
    /// <param name="itemCount">物品数量</param>
    /// <param name="reason">玩家该物品的原因，例如充值赠送</param>
    public static void consume(string itemId, string itemType, int itemCount, string reason)
    {
        // The Java method called here is named use, not consume, so the C# name differs from the
        // bridged name; the arguments pass through unchanged.
        item.CallStatic("use", itemId, itemType, itemCount, reason);
    }
}
