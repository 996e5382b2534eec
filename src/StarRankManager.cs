using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 星级排行榜管理类
/// </summary>
public class StarRankManager : Singleton<StarRankManager>, ICollectionSingleton
{
    //私有变量
    private Dictionary<int, StarRankInformation> _starRankInformations = new Dictionary<int, StarRankInformation>();
    //当前的页数
    public int curPage = 0;
    //最大的页数
    public int maxPage = 0;
    //每页的最大数量
    public const int MAX_COUNT = 50;

    //通过索引获得星级排行对象
    public StarRankInformation this[int index]
    {
        get
        {
            return _starRankInformations.ContainsKey(index) ? _starRankInformations[index] : null;
        }
    }

    //获得记录集中的对象数量
    public int count
    {
        get { return _starRankInformations.Count; }
    }

    //添加记录集的内容
    public void addInfomation(int index, string nickname, byte vip, byte vipNew, int starfashion, int place)
    {
        if (!_starRankInformations.ContainsKey(index))
        {
            _starRankInformations[index] = new StarRankInformation();
        }

        _starRankInformations[index].nickname = nickname;
        _starRankInformations[index].vip = vip;
        _starRankInformations[index].vipNew = vipNew;
        _starRankInformations[index].starfashion = starfashion;
        _starRankInformations[index].place = place + 1;
    }
    /// <summary>
    /// 星级排行对象数据
    /// </summary>
    public class StarRankInformation
    {
        //角色昵称
        public string nickname = string.Empty;
        //VIP等级
        public byte vip = 0;
        //新VIP等级
        public byte vipNew = 0;
        //星级数值
        public int starfashion = 0;
        //名次
        public int place = 0;

        //排行对象底色的Sprite
        public string itemListBack 
        {
            get
            {
                if (place == 1)
                    return "no1";
                else if (place == 2 || place == 3)
                    return "no2";
                else
                    return "no3";
            }
        }
        //排行对象背景的Sprite
        public string itemTitleBack 
        {
            get
            {
                if (place == 1)
                    return "t1";
                else if (place == 2)
                    return "t2";
                else if (place == 3)
                    return "t3";
                else
                    return "cir";
            }
        }
        //排行对象的底色3个状态
        public string itemListEditBack
        {
            get
            {
                if (place == 1)
                    return "back1";
                else if (place == 2 || place == 3)
                    return "back2";
                else
                    return "backother";
            }
        }
        //当前名次
        public string itemIndex
        {
            get
            {
                return (place <= 3) ? string.Empty : place.ToString();
            }
        }
        //VIP图标名
        public string itemVIP
        {
            get
            {
                return "vip" + vip.ToString();
            }
        }
        //新VIP图标名
        public string itemVIPNew
        {
            get
            {
                return "vipnew" + vipNew.ToString();
            }
        }
    }
}
