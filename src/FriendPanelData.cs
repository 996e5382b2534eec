/// <summary>
/// Caches display data for each friend in the inherited _informations map, keyed by index.
/// UpdateFriendData creates the entry if it is absent, then overwrites every field. The vip and
/// vipLevel enum values index the sprite-name arrays, so they must lie within 0..4 and 0..12, and
/// level becomes "LV." plus the number, e.g. 7 gives "LV.7". VIP.none gets the normal background at
/// alpha 1, while any other VIP value gets the VIP background at alpha 0. iconName is always set to
/// the lover icon.
/// </summary>
public class FriendPanelData : CollectionSingleton<FriendPanelData,FriendPanelData.FriendData, int>
{
	public class FriendData 
	{
        public int index;
		public string nickName;
        public string vip;
        public string vipLevel;
		public string level;
        public string familyName;
        public string photoName;

        public string backgroundSpriteName;
		public float backgroundSpriteAlpha;
		
        public string iconName;
	}

    const string vipBackgroundSpriteName = "huiyuandiban";
	const string normalBackgroundSpriteName = "liebiaoxiaobanzi12";

    string normalIconName = "touxiang";
	string loverIconName = "qinglv";

	string[] vipSpriteName = {"vip1","vip2","vip3","vip4", "vip0"};
    string[] vipLevelSpriteName = { "vipnew1", "vipnew2", "vipnew3", "vipnew4", "vipnew5", "vipnew6", "vipnew7", "vipnew8", "vipnew9", "vipnew10", "vipnew11", "vipnew12", "vipnew0" };
    string levelHeader = "LV.";

    public void UpdateFriendData(int index, string nickName, string photoName, VIP vip, VIP_LEVEL vipLevel, int level, string familyName)
    {
        if (!_informations.ContainsKey(index))
        {
            _informations[index] = new FriendData();
        }

        _informations[index].index = index;
        _informations[index].nickName = nickName;
        _informations[index].vip = vipSpriteName[(int)vip];
        _informations[index].vipLevel = vipLevelSpriteName[(int)vipLevel];
        _informations[index].level = levelHeader + level.ToString();
        _informations[index].familyName = familyName;
        _informations[index].photoName = photoName;
		if(vip != VIP.none)
		{
			_informations[index].backgroundSpriteName = vipBackgroundSpriteName;
			_informations[index].backgroundSpriteAlpha = 0f;
		}
		else
		{
			_informations[index].backgroundSpriteName = normalBackgroundSpriteName;
			_informations[index].backgroundSpriteAlpha = 1f;
		}

        _informations[index].iconName = loverIconName;
    }

	protected override int indexerFieldID
	{
		get { return 1; }
	}
}
