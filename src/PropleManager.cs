using UnityEngine;
using System.Collections.Generic;
public class PropleManager : Singleton<PropleManager>
{
    /// <summary>
    /// 首冲状态  0：未购买 1：待领取 2：已领取
    /// </summary>
    public byte firstPayState = 0;
    /// <summary>
    /// 礼包充值数字
    /// </summary>
    public int rechargeNum=-1;
    /// <summary>
    /// 礼包物品个数
    /// </summary>
    public int count=-1;
    /// <summary>
    /// 包里物品的itemId
    /// </summary>
    public List<int> itemcode = new List<int>();
    /// <summary>
    /// 使用timelimits>0,datelimits=-1
    /// </summary>
    public List<int> timelimits = new List<int>();
    /// <summary>
    /// 使用datelimits>0,timelimits=-1
    /// </summary>
    public List<int> datelimits = new List<int>();
    /// <summary>
    /// 礼包状态 0：未领取 1：已领取 2：过期.一直未领取禁止后续购买活动类商城内容
    /// </summary>
    public int state = -1;
    /// <summary>
    /// 礼包购买后到期时间
    /// </summary>
    public string expiredTime = string.Empty;

    public void Clear()
    {
        itemcode.Clear();
        timelimits.Clear();
        datelimits.Clear();
    }
}
