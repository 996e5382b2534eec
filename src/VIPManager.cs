/*
 * Holds two kinds of VIP data: per-level privilege tables decoded from a binary blob, and per-slot
 * VIPInfo entries with progress, reward state and up to three rewards. The streamReader setter
 * fills the parallel public arrays, so index i of every array describes the same row.
 * AddChannelInfo creates or updates a VIPInfo under a slot key, and the indexer returns it or
 * null. clear empties only those entries and leaves the arrays untouched. VIPInfo's string
 * properties format its fields for display through the static tables and the item and language
 * lookups.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The fifteen public arrays start with five entries each and are only resized together in
/// streamReader, so equal indices always refer to the same row.
/// </summary>
public class VIPManager : StateManager<VIPManager>, ICollectionSingleton
{
	/// <summary>获得下一级各种奖励</summary>
	private Dictionary<int, VIPInfo> _VIPInfo = new Dictionary<int, VIPInfo>();

	/// <summary>需要值</summary>
	public int[] byPrice = new int[5];

	/// <summary>开启聊天字体颜色修改, true：可以修改</summary>
	public bool[] isChat = new bool[5];
	/// <summary>每日赠送礼花个数</summary>
	public int[] nGifts = new int[5];
	/// <summary>开启动画表情, true：可以使用</summary>
	public bool[] isExpression = new bool[5];
	/// <summary>开启全屏模板, 值：颜色</summary>
	public string[] strColor = new string[5];
	/// <summary>付费标识, true：是VIP用户</summary>
	public bool[] isPaid = new bool[5];
	/// <summary>足部特效资源, 值：ID</summary>
	public string[] strFoothalo = new string[5];
	/// <summary>列表卡片背景特效解锁ID, 默认开启, true 可以使用</summary>
	public bool[] isListBack = new bool[5];
	/// <summary>用户进入房间音乐, true 可以使用默认的音乐</summary>
	public bool[] isRoomIntoMusic = new bool[5];
	/// <summary>手部走动额外特效图片, 默认解锁</summary>
	public string[] strHandhalo = new string[5];
	/// <summary>自定义玩家眨眼配置ID, true 可以使用</summary>
	public bool[] isWaitMotion = new bool[5];
	/// <summary>房间列表优先显示等级</summary>
	public bool[] isRoomsListTop = new bool[5];
	/// <summary>可以创建VIP房间, true 创建</summary>
	public bool[] isVIPRoom = new bool[5];
	//喇叭背景
	public string[] strLabaBack = new string[5];
	//VIP等级的，权限和礼包的描述
	public string[] strDes = new string[5];

	/// <summary>
	/// Read directly by VIPInfo.rights using VIPInfo.index, so index must stay within 0–9; a larger
	/// value throws IndexOutOfRangeException.
	/// </summary>
	static string[] strsrights = new string[]{string.Empty,"1","2","3","4","5","6","7","8","9"};
	/// <summary>
	/// Read by VIPInfo.gifts in the same way, with the same 0–9 range.
	/// </summary>
	static string[] strsgifts = new string[]{string.Empty,"1","2","3","4","5","6","7","8","9"};

	public static int[] nVipLevelTab = new int[] { 0, 1, 50, 100, 200, 500, 1000, 2000, 5000, 10000 };

	/// <summary>vip信息内部类,VIP等级，vip等级描述，当前经验值，领取状态</summary>
	public class VIPInfo
	{
		/// <summary>VIP等级</summary>
		public byte index;
		
		/// <summary>当前vip经验值</summary>
		public int nowValue;

		/// <summary>获取礼包状态,0 没有下一级，1 可以领取，2 领取完成，3 不可领取</summary>
		public byte RewardState;
		/// <summary>可以领取礼物的数量</summary>
		public byte RewardCount;

		/// <summary>窗口实例</summary>
		public GameObject parent;
		/// <summary>详情</summary>
		public ItemCode[] RewardLists = new ItemCode[3];
		
		/// <summary>VIP等级数字显示</summary>
		public string indexVipNum { get { return "VNum" + index; } }
		
		/// <summary>vipN 枚举</summary>
		public string indexVip { get { return "vip" + index; } }
		
		/// <summary>权限</summary>
		public string rights { get { return strsrights[index]; } }

		/// <summary>Gifts</summary>
		public string gifts { get { return strsgifts[index]; } }
		/// <summary>第一个奖品ID</summary>
		public string RewardItem0 { get { if(RewardLists[0] != null) return RewardLists[0].nItemcode.ToString(); return string.Empty; } }
		/// <summary>第二个奖品ID</summary>
		public string RewardItem1 { get { if(RewardLists[1] != null) return RewardLists[1].nItemcode.ToString(); return string.Empty; } }
		/// <summary>第三个奖品ID</summary>
		public string RewardItem2 { get { if(RewardLists[2] != null) return RewardLists[2].nItemcode.ToString(); return string.Empty; } }

		/// <summary>第一个奖品名称</summary>
		public string RewardItemName0 { get { if(RewardLists[0] != null) return Singleton<ItemInformationManager>.instance[RewardLists[0].nItemcode].itemName; return string.Empty; } }
		/// <summary>第二个奖品名称</summary>
		public string RewardItemName1 { get { if(RewardLists[1] != null) return Singleton<ItemInformationManager>.instance[RewardLists[1].nItemcode].itemName; return string.Empty; } }
		/// <summary>第三个奖品名称</summary>
		public string RewardItemName2 { get { if(RewardLists[2] != null) return Singleton<ItemInformationManager>.instance[RewardLists[2].nItemcode].itemName; return string.Empty; } }

		/// <summary>第一个奖品数量 /天</summary>
		public string RewardCount0
		{
			// Picks the text by which of nTimes and nDays is -1. Both at -1 gives the
			// VIP_MANAGER_REWARD_1 text. Only nTimes at -1 gives the day count followed by the
			// VIP_MANAGER_REWARD_2 text, so nDays 7 gives "7" plus that text. Only nDays at -1
			// gives "X3" for nTimes 3. Neither at -1 gives an empty string.
			get
			{
				if(RewardLists[0] == null) return string.Empty;
				// The combined check must come before the single checks; otherwise a reward with
				// both fields at -1 would be shown as "-1" days.
				if(RewardLists[0].nTimes == -1 && RewardLists[0].nDays == -1) return UserMgr.getInstance.languageReader[LanguageKey.VIP_MANAGER_REWARD_1];
				if(RewardLists[0].nTimes == -1) return RewardLists[0].nDays.ToString() + UserMgr.getInstance.languageReader[LanguageKey.VIP_MANAGER_REWARD_2];
				if(RewardLists[0].nDays == -1) return "X" +RewardLists[0].nTimes.ToString();
				return string.Empty;
			}
		}
		/// <summary>第二个奖品数量而</summary>
		public string RewardCount1
		{
			// Same rules as RewardCount0, applied to the second reward.
			get
			{
				if(RewardLists[1] == null) return string.Empty;
				if(RewardLists[1].nTimes == -1 && RewardLists[1].nDays == -1) return UserMgr.getInstance.languageReader[LanguageKey.VIP_MANAGER_REWARD_1];
				if(RewardLists[1].nTimes == -1) return RewardLists[1].nDays.ToString() + UserMgr.getInstance.languageReader[LanguageKey.VIP_MANAGER_REWARD_2]; 
				if(RewardLists[1].nDays == -1) return "X" +RewardLists[1].nTimes.ToString();
				return string.Empty;
			}
		}
		/// <summary>第三个奖品数量</summary>
		public string RewardCount2
		{
			// Same rules, applied to the third reward.
			get
			{
				if(RewardLists[2] == null) return string.Empty;
				if(RewardLists[2].nTimes == -1 && RewardLists[2].nDays == -1) return UserMgr.getInstance.languageReader[LanguageKey.VIP_MANAGER_REWARD_1];
				if(RewardLists[2].nTimes == -1) return RewardLists[2].nDays.ToString() + UserMgr.getInstance.languageReader[LanguageKey.VIP_MANAGER_REWARD_2];
				if(RewardLists[2].nDays == -1) return "X" +RewardLists[2].nTimes.ToString();
				return string.Empty;
			}
		}
	}

	/// <summary>奖品内部类，itemID,时间</summary>
	public class ItemCode
	{
		public int nItemcode;
		/// <summary>
		/// A value of -1 in nTimes or nDays marks that measure as absent, which the RewardCount
		/// properties depend on.
		/// </summary>
		public int nTimes;
		public int nDays;
	}

	/// <summary>
	/// The level arrays filled by streamReader are not reset here.
	/// </summary>
	public void clear()
	{
		_VIPInfo.Clear();
	}
	
	/// <summary>
	/// On first use of bySlot this creates the entry; later calls overwrite the same object field
	/// by field, so a reference obtained earlier from the indexer sees the new values.
	/// </summary>
	public void AddChannelInfo(int bySlot, int nowValue, byte index, byte RewardState,byte RewardCount, ItemCode[] RewardLists, GameObject parent)
	{
		if(!_VIPInfo.ContainsKey(bySlot))
		{
			_VIPInfo[bySlot] = new VIPInfo();
		}
		_VIPInfo[bySlot].nowValue = nowValue;
		_VIPInfo[bySlot].index = index;
		_VIPInfo[bySlot].RewardState = RewardState;
		_VIPInfo[bySlot].RewardCount = RewardCount;
		_VIPInfo[bySlot].parent = parent;

		// Copies into the entry's fixed three-element array. More than three rewards throws
		// IndexOutOfRangeException, and a null array throws NullReferenceException. With fewer
		// than three, the remaining positions keep what an earlier call stored.
		for (int i = 0; i < RewardLists.Length; i++)
		{
			_VIPInfo[bySlot].RewardLists[i] = RewardLists[i];
		}
	}
	
	/// <summary>
	/// Counts slot entries, not rows in the level arrays.
	/// </summary>
	public int VIPCount 
	{
		get
		{
			return _VIPInfo.Count;
		}
	}

	public VIPInfo this[int bySlot]
	{
		get
		{
			return _VIPInfo.ContainsKey(bySlot) ? _VIPInfo[bySlot] : null;
		}
	}
	/// <summary>
	/// Target object for BytesReader.readFields. Each parsed row is copied into the public arrays,
	/// with its integer flags turned into bools.
	/// </summary>
	private class ReadHelper
	{
		/** VIP权限增加 **/
		
		/// <summary>需要充值金额</summary>
		public int price = 0;
		
		/// <summary>需要经验值</summary>
		public int exp = 0;
		
		/// <summary>需要金币值</summary>
		public int gold = 0;
		
		/// <summary>开启聊天字体颜色修改, 1：可以修改</summary>
		public int remind = 0;
		
		/// <summary>每日赠送礼花个数</summary>
		public int dailyReward = 0;
		
		/// <summary>开启动画表情, 1：可以使用</summary>
		public int face = 0;
		
		/// <summary>付费标识, 1：是VIP用户</summary>
		public int pay = 0;
		
		/// <summary>列表卡片背景特效解锁ID, 默认开启, 1开启</summary>
		public int listback = 0;
		
		/// <summary>用户进入房间音乐, 1可以使用默认的音乐</summary>
		public int se = 0;
		
		/// <summary>自定义玩家眨眼配置ID, 值可以使用</summary>
		public int motion = 0;
		
		/// <summary>房间列表优先显示等级</summary>
		public int roomList = 0;
		
		/// <summary>可以创建VIP房间, 1 创建</summary>
		public int scene = 0;
		
		/// <summary>用户进入房间时宣言，支持多次调用，1为开启</summary>
		public int login = 0;
		
		/// <summary>开启全屏模板, 值：颜色</summary>
		public string color = string.Empty;
		
		/// <summary>足部特效资源, 值：ID</summary>
		public string foot = string.Empty;
		
		/// <summary>手部走动额外特效图片, 默认解锁</summary>
		public string handShow = string.Empty;
		
		/// <summary> 喇叭背景 </summary>
		public string noticeBack = string.Empty;

		public string desc = string.Empty;
	}


	/// <summary>
	/// Expects a 32-bit row count, then a 32-bit length and that many bytes kept as innerBuffer,
	/// then the rows, each read by readFields together with innerBuffer.
	/// </summary>
	public byte[] streamReader
	{
		set 
		{
			byte[] buffer = value;
			int pos = 0;
			int num = BytesReader.ReadInt32(buffer, ref pos);
			// The arrays only grow. With num 8, all fifteen become length 8 and keep their first
			// five values. With num 3 they keep their current size, and entries from index 3 on
			// keep earlier values.
			if (num > byPrice.Length)
			{
				System.Array.Resize(ref byPrice, num);
				System.Array.Resize(ref nGifts, num);
				System.Array.Resize(ref isChat, num);
				System.Array.Resize(ref isExpression, num);
				System.Array.Resize(ref strColor, num);
				System.Array.Resize(ref isPaid, num);
				System.Array.Resize(ref strFoothalo, num);
				System.Array.Resize(ref isListBack, num);
				System.Array.Resize(ref isRoomIntoMusic, num);
				System.Array.Resize(ref strHandhalo, num);
				System.Array.Resize(ref isWaitMotion, num);
				System.Array.Resize(ref isRoomsListTop, num);
				System.Array.Resize(ref isVIPRoom, num);
				System.Array.Resize(ref strLabaBack, num);
				System.Array.Resize(ref strDes, num);
			}
			int innerLength = BytesReader.ReadInt32(buffer, ref pos);
			byte[] innerBuffer = new byte[innerLength];
			// Reading byte by byte also advances pos past the inner block, so the row reads start
			// right after it.
			for (int i = 0; i < innerLength; i++)
			{
				innerBuffer[i] = BytesReader.ReadUInt8(buffer, ref pos);
			}
			for (int i = 0; i < num; i++)
			{
				ReadHelper data = new ReadHelper();
				// pos is shared across rows, so each read continues where the previous one
				// stopped. When readFields returns false, slot i keeps its previous values.
				if (BytesReader.readFields<ReadHelper>(data, buffer, ref pos, innerBuffer, innerLength) == true)
				{
					byPrice[i] = data.price;
					nGifts[i] = data.dailyReward;
					// Only the exact value 1 enables a flag; 0, 2 or any other number gives false.
					isChat[i] = data.remind == 1 ? true : false;
					isExpression[i] = data.face == 1 ? true : false;
					strColor[i] = data.color;
					isPaid[i] = data.pay == 1 ? true : false;
					strFoothalo[i] = data.foot;
					isListBack[i] = data.listback == 1 ? true : false;	
					isRoomIntoMusic[i] = data.se == 1 ? true : false;
					strHandhalo[i] = data.handShow;
					isWaitMotion[i] = data.motion == 1 ? true : false;
					isRoomsListTop[i] = data.roomList == 1 ? true : false;
					isVIPRoom[i] = data.scene == 1 ? true : false;
					strLabaBack[i] = data.noticeBack;
					strDes[i] = data.desc;
				}
			}
		}
	}
}
