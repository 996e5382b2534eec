using UnityEngine;

/// <summary>
/// CHAT_CHANNEL.Room  1
/// CHAT_CHANNEL.Family  2
/// CHAT_CHANNEL.Lover 3
/// </summary>
public class ChatPanelData : CollectionSingleton<ChatPanelData, ChatPanelData.ChatData, int>
{	
	public class ChatData
	{
		public int id;
		
		public string notReadCount;
		public float notReadSpriteAlpha;
		
		public string iconName;
		public string vip;
		public string nickName;
		public string vipLevel;
		public string chatContent;
		public string time;
		public string photoName;
		public string backgroundName;
		public float background2Alpha;
	}

	private string[] channelSpriteName = {"btlaba", "fangjianannjiu", "jiazu", "qinglv","touxiang"};
    private string[] vipSpriteName = {"vip1", "vip2", "vip3", "vip4", "Empty"};
	private string[] vipLevelSpriteName = {"vipnew1", "vipnew2", "vipnew3", "vipnew4", "vipnew5", "vipnew6", "vipnew7", "vipnew8", "vipnew9", "vipnew10", "vipnew11", "vipnew12", "Empty"};

	private const string channelLoudSpeakerSpriteName = "labadiban";
	private const string vipBackgroundSpriteName = "labadiban";
	private const string normalBackgroundSpriteName1 = "liebiaoxiaobanzi12";
	private const string normalBackgroundSpriteName2 = "zhuangshi0";
	private const string notReadSpriteName = "weidudiban";

	private const int loudSpeakerId = 0;
	private const int roomId = 1;
	private const int familyId = 2;
	private const int loverId = 3;
	private const int whisperBaseId = 4;

	protected override int indexerFieldID
	{
		get
		{
			return roomId;
		}
	}

	public void UpdateChatData(CHAT_CHANNEL channel, string chatContent, int notReadCount, string time, string photoName = null, int whisperIndex = 0)
	{
		int index = 0;
		if(channel == CHAT_CHANNEL.System)
			index = loudSpeakerId;
        else if(channel == CHAT_CHANNEL.Room)
			index = roomId;
		else if(channel == CHAT_CHANNEL.Family)
			index = familyId;
		else if(channel == CHAT_CHANNEL.Whisper)
			index = loverId;
		
		if(!_informations.ContainsKey(index))
		{
			_informations[index] = new ChatData();
		}
		
		_informations[index].iconName = channelSpriteName[(int)channel];
		if(channel == CHAT_CHANNEL.System)
		{
			_informations[index].backgroundName = channelLoudSpeakerSpriteName;
			_informations[index].background2Alpha = 0;
			
		}
		else
		{
			_informations[index].backgroundName = normalBackgroundSpriteName1;
			_informations[index].background2Alpha = 1;
		}
		_informations[index].time = time;
		_informations[index].photoName = photoName;
		if(notReadCount > 0)
		{
			_informations[index].notReadCount = notReadCount > 99 ? "99" : notReadCount.ToString();
			_informations[index].notReadSpriteAlpha = 1;
		}
		else
		{
			_informations[index].notReadCount = string.Empty;
			_informations[index].notReadSpriteAlpha = 0;
		}
	}
	
	public void UpdateChatData(CHAT_CHANNEL channel, string nickName, VIP vip, VIP_LEVEL vipLevel, int notReadCount, string chatContent, string time, string photoName = null, int whisperIndex = 0)
	{
		int index = 0;
		if(channel == CHAT_CHANNEL.System)
			index = loudSpeakerId;
		else if(channel == CHAT_CHANNEL.Room)
			index = roomId;
		else if(channel == CHAT_CHANNEL.Family)
			index = familyId;
		else if(channel == CHAT_CHANNEL.Lover)
			index = loverId;
		else if(channel == CHAT_CHANNEL.Whisper)
			index = whisperBaseId + whisperIndex;

		if(!_informations.ContainsKey(index))
		{
			_informations[index] = new ChatData();
		}

		_informations[index].iconName = channelSpriteName[(int)channel];
		if(channel == CHAT_CHANNEL.System)
		{
			_informations[index].backgroundName = channelLoudSpeakerSpriteName;
			_informations[index].background2Alpha = 0;
		}
		else if(vip != VIP.none)
		{
			_informations[index].backgroundName = vipBackgroundSpriteName;
			_informations[index].background2Alpha = 0;
			
		}
		else
		{
			_informations[index].backgroundName = normalBackgroundSpriteName1;
			_informations[index].background2Alpha = 1;
		}
		_informations[index].nickName = nickName;
		_informations[index].vip = vipSpriteName[(int)vip];
		_informations[index].vipLevel = vipLevelSpriteName[(int)vipLevel];
		_informations[index].chatContent = chatContent;
		_informations[index].time = time;
		_informations[index].photoName = photoName;
		if(notReadCount > 0)
		{
			_informations[index].notReadCount = notReadCount > 99 ? "99" : notReadCount.ToString();
			_informations[index].notReadSpriteAlpha = 1;
		}
		else
		{
			_informations[index].notReadCount = string.Empty;
			_informations[index].notReadSpriteAlpha = 0;
		}
	}

	public void ClearInfo()
	{
		_informations.Clear();
	}
}
