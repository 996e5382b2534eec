/*
 * Keeps VIP level rows decoded from a binary blob, keyed by their Lv field, plus per-slot reward
 * records with localized description lines. streamReader rebuilds the level table from scratch,
 * and GetVIPLevle maps an experience value onto it. AddRewardInfo fills a caller's RewardInfo
 * descriptions before storing it. getRewardInfo and the indexer return null for unknown keys.
 */
using System;
using System.Collections.Generic;

public class VIPNewManager : StateManager<VIPNewManager>,ICollectionSingleton
{
	public int nReceive;//是否可以领取奖励

	private Dictionary<int, VIPNewInfo> _VIPNewInfos = new Dictionary<int, VIPNewInfo>();
	public class VIPNewInfo
	{
		public int Lv;
		public int cost;
		public int power;
		public int gold;
		public int buypower;
		public int refresh;
		public int goldadd;
		public int reborn;
		public int restart;
		public int eggshow;
		public int egg;
		public int friend;
		public int photo;
		public int strengthen;
		public int sweep;
		public string gift = string.Empty;
	}

	/// <summary>奖品内部类，itemID,时间，数量</summary>
	public class ItemInfo
	{
		public int nItemcode;
		public int nTimes = -1;
		public int nDays = -1;
	}

	public class RewardInfo
	{
		public byte byState;//0 不可领取，1 可以领取，2 已完成
		/// <summary>详情</summary>
		public List<ItemInfo> itemInfos = new List<ItemInfo>();
		public string[] strDes = new string[]{string.Empty,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty};
	}

	public bool hasReceive
	{
		get
		{
			if(nReceive>0)return true;
			return false;
		}
	}

	public VIPNewInfo this[int bySlot]
	{
		get
		{
			return _VIPNewInfos.ContainsKey(bySlot) ? _VIPNewInfos[bySlot] : null;
		}
	}

	public void clear()
	{
		_VIPNewInfos.Clear();
	}

	private LanguageKey[] lk = new LanguageKey[]{LanguageKey.VIPNEW_DES_00,LanguageKey.VIPNEW_DES_01,LanguageKey.VIPNEW_DES_02,LanguageKey.VIPNEW_DES_03,LanguageKey.VIPNEW_DES_04,LanguageKey.VIPNEW_DES_05,LanguageKey.VIPNEW_DES_06,LanguageKey.VIPNEW_DES_07,LanguageKey.VIPNEW_DES_08,LanguageKey.VIPNEW_DES_09,LanguageKey.VIPNEW_DES_10,LanguageKey.VIPNEW_DES_11,LanguageKey.VIPNEW_DES_12};

	private Dictionary<int,RewardInfo> _VIPNewInfosReward = new Dictionary<int, RewardInfo>();

	public void AddRewardInfo(int nSlot,RewardInfo rewardInfo)
	{
		if(!_VIPNewInfosReward.ContainsKey(nSlot))
		{
			_VIPNewInfosReward[nSlot] = new RewardInfo();
		}

		// The slot picks one of thirteen language keys, so nSlot must be 0–12. The text is split
		// on ';' and at most seven pieces are copied, so "a;b;c" fills strDes 0–2 and leaves the
		// rest as they were.
		string[] strdes = UserMgr.getInstance.languageReader[lk[nSlot]].Split(new char[]{';'});
		for (int i = 0; i != strdes.Length && i != 7; i++)
		{
			rewardInfo.strDes[i] = strdes[i];
		}

		_VIPNewInfosReward[nSlot] = rewardInfo;
	}

	public RewardInfo getRewardInfo(int nSlot)
	{
		return _VIPNewInfosReward.ContainsKey(nSlot) ? _VIPNewInfosReward[nSlot] : null;
	}

	/// <summary>
	/// Returns the highest key from Count-1 down to 1 whose cost is at most expvalue, which
	/// requires keys 0..Count-1 with no gaps. With costs 0, 100 and 500, an expvalue of 300 gives 1
	/// and 50 gives 0.
	/// </summary>
	public int GetVIPLevle(int expvalue)
	{
		for (int i = _VIPNewInfos.Count - 1; i > 0; i--)
		{
			if(expvalue >= _VIPNewInfos[i].cost)
			{
				return i;
			}
		}

		return 0;
	}

	public int VIPNewCount 
	{
		get
		{
			return _VIPNewInfos.Count;
		}
	}
	
	public byte[] streamReader
	{
		set 
		{
			_VIPNewInfos.Clear();
			byte[] buffer = value;
			int pos = 0;
			int num = BytesReader.ReadInt32(buffer, ref pos);
			int innerLength = BytesReader.ReadInt32(buffer, ref pos);
			byte[] innerBuffer = new byte[innerLength];
			for (int i = 0; i < innerLength; i++)
			{
				innerBuffer[i] = BytesReader.ReadUInt8(buffer, ref pos);
			}
			for (int i = 0; i < num; i++)
			{
				VIPNewInfo info = new VIPNewInfo();
				if (BytesReader.readFields<VIPNewInfo>(info, buffer, ref pos, innerBuffer, innerLength) == true)
				{
					// A repeated Lv keeps the later row, and a failed read adds no entry.
					_VIPNewInfos[info.Lv] = info;
				}
			}
		}
	}
}
