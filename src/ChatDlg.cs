/*
 * Shows the gold and diamond balances from UserMgr every frame and toggles a chat, friend and
 * recent panel. While a panel is shown, its refresh method runs every invokeFrequency seconds and
 * pushes this component's public message fields, unchanged, into the matching panel-data
 * singleton. Back hides the whole dialog and cancels all three refreshes.
 */
using UnityEngine;

//发送消息时获取该信息，刷新ScrollView
public class ChatDlg : MonoBehaviour
{
	#region Temp Message
	public UILabel labelGold;
	public UILabel labelDiamond;
	
	public GameObject panelChat;
	public GameObject panelFriend;
	public GameObject panelRecent;

	public CHAT_CHANNEL channel;
	public string nickName;
	public VIP vip;
	public VIP_LEVEL vipLevel;
	public string htmlContent;
	public string time;

	public int notRead;

	public int index;
	public int level;
	public string familyName;
	public string photoName;
    #endregion

	/// <summary>
	/// Repeat period in seconds; each refresh also runs immediately, because the start delay passed
	/// to InvokeRepeating is 0.
	/// </summary>
	float invokeFrequency = 1f;

	void Start()
	{
	}
	
	void Update()
	{
		labelGold.text = UserMgr.getInstance.GCash.ToString();
		labelDiamond.text = UserMgr.getInstance.MCash.ToString();
	}
	
	//Button
	public void OnButtonChatClick(bool check)
	{
		if(check)
		{
			panelChat.SetActive(true);
			InvokeRepeating("RefreshChatPanelData", 0f, invokeFrequency);
		}
		else
		{
			// Only an active panel is hidden and has its refresh cancelled, so unchecking an
			// already hidden panel does nothing.
			if(panelChat.activeSelf)
			{
				panelChat.SetActive(false);
				CancelInvoke("RefreshChatPanelData");
			}
		}
	}

	public void OnButtonFriendClick(bool check)
	{
		if(check)
		{
			panelFriend.SetActive(true);
			InvokeRepeating("RefreshFriendPanelData", 0f, invokeFrequency);
		}
		else
		{
			if(panelFriend.activeSelf)
			{
				panelFriend.SetActive(false);
				CancelInvoke("RefreshFriendPanelData");
			}
		}
	}

	public void OnButtonRecentClick(bool check)
	{
		if(check)
		{
			panelRecent.SetActive(true);
			InvokeRepeating("RefreshRecentPanelData", 0f, invokeFrequency);
		}
		else
		{
			if(panelRecent.activeSelf)
			{
				panelRecent.SetActive(false);
				CancelInvoke("RefreshRecentPanelData");
			}
		}
	}
	
	public void OnButtonFlowerClick(bool check)
	{
	}
	
	/// <summary>
	/// CancelInvoke works by method name, so these strings must match the refresh methods below
	/// exactly.
	/// </summary>
	public void OnButtonBackClick()
	{
		gameObject.SetActive(false);
		CancelInvoke("RefreshRecentPanelData");
		CancelInvoke("RefreshFriendPanelData");
		CancelInvoke("RefreshChatPanelData");
	}
	
	void RefreshChatPanelData()
	{
		Singleton<ChatPanelData>.instance.UpdateChatData(channel, nickName, vip, vipLevel, notRead, htmlContent, time);
	}
	
	void RefreshFriendPanelData()
	{
		Singleton<FriendPanelData>.instance.UpdateFriendData(index, nickName, photoName, vip, vipLevel, level, familyName);
	}

	void RefreshRecentPanelData()
	{
		Singleton<RecentPanelData>.instance.UpdateRecentData(index, htmlContent, photoName);
	}
}
