/*
 * Monthly sign-in dialog. Start hides the reward panel, finds StateCommunityHall on the UIRoot,
 * saves the popup mask's depthOffset and requests 5000/28. MONTH_GIFT_GET_INGO_ACK fills
 * CheckmonthManger with today's date and day states and lays out the reward buttons. getReward
 * either sends the claim 5000/30 or forwards the selected day's item code as OnMonthTips, and
 * MONTH_GIFT_GET_REWARD_ACK shows the reward panel on success. Opening help or the reward sets the
 * mask depthOffset to -0.89, and closing them or disabling the dialog restores the saved value.
 */
using UnityEngine;
using System.Collections;

public class CheckMonthDlg : EventBehaviour
{

	/// <summary>
	/// The sprite cur month.
	/// </summary>
	public UISprite SpriteCurMonth;

	public GameObject PanelHelp;
	public UILabel LabelTotalSign;
	public GameObject PanelReward;
	public UILabel LabelReward;
	public ResourceLoad resourceReward;
	public GameObject RewardOK;
	public GameObject RewardVIP;
	public GameObject LabelVIP;

	/// <summary>
	/// The mask depthOffset read in Start, restored whenever a popup closes.
	/// </summary>
	float depth;
	StateCommunityHall state_CommunityHall;


	// Use this for initialization
	void Start ()
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		
		PanelReward.SetActive(false);
		
		state_CommunityHall = root.GetComponent<StateCommunityHall>();
		depth = state_CommunityHall.PopupMaskPanel.GetComponent<UIAnchor>().depthOffset;

		Singleton<ClientSocket>.instance.SendMessage(5000, 28);
	}

	void MONTH_GIFT_GET_INGO_ACK(Message msg)
	{
		msg.Clear();
		
		int year = 0;
		int month = 0;
		int day = 0;
		byte bVipLevel = 0;
		byte bStatus = 0;
		int nItemCode = 0;

		msg.Pop(ref year).Pop(ref month).Pop(ref day).Pop(ref bVipLevel).Pop(ref bStatus);

		Singleton<CheckmonthManger>.instance.nCurYear = year;
		Singleton<CheckmonthManger>.instance.nCurMonth = month;
		Singleton<CheckmonthManger>.instance.nCurDay = day;
		Singleton<CheckmonthManger>.instance.bVIPLevel = bVipLevel;
		// Every day before today is marked state 1 and today takes the server status; on day 1 the
		// loop body never runs.
		for(int i = 1; i < day; ++i)
		{
			Singleton<CheckmonthManger>.instance[i].byState = 1;
		}
		Singleton<CheckmonthManger>.instance[day].byState = bStatus;

		SpriteCurMonth.spriteName = month.ToString();
		
		// The shown count drops by one when today's status is 0: day 10 with status 0 shows 9,
		// otherwise 10.
		LabelTotalSign.text = string.Format(UserMgr.getInstance.languageReader[LanguageKey.CHECK_MONTH_DLG_GIFT_GET_INGO_ACK_TIP], 
		                                    Singleton<CheckmonthManger>.instance.nCurMonth, Singleton<CheckmonthManger>.instance.nCurDay - (bStatus == 0?1:0));

		// If no VIP we char the panel
		if (UserMgr.getInstance.byVIP != 0 || !Singleton<CheckmonthManger>.instance[Singleton<CheckmonthManger>.instance.nCurDay].isVIP )
		{
			// With byVIP nonzero or a non-VIP reward today, only the OK button shows, centred at x
			// 0; otherwise OK moves right and the VIP button appears on its left.
			RewardOK.transform.localPosition = new Vector3(0,RewardOK.transform.localPosition.y,RewardOK.transform.localPosition.z);
			RewardVIP.SetActive(false);
		}
		else
		{
			RewardOK.transform.localPosition = new Vector3(97.7f,RewardOK.transform.localPosition.y,RewardOK.transform.localPosition.z);
			RewardVIP.transform.localPosition = new Vector3(-85.4f,RewardVIP.transform.localPosition.y,RewardVIP.transform.localPosition.z);
			RewardVIP.SetActive(true);
		}
	}

	/// <summary>
	/// Gets the reward.
	/// </summary>
	void getReward()
	{
		// selectionIndex is 0-based while the manager is indexed by day, so the +1 maps grid slot
		// 0 to day 1; only a day whose canCheck equals this marker sends the claim, and the claim
		// always carries today's date.
		if (Singleton<CheckmonthManger>.instance[transform.GetComponentInChildren<UIResourceGrid>().selectionIndex+1].canCheck == "xuanzhong1")
		{
			Singleton<ClientSocket>.instance.SendMessage(5000, 30, 
			                                             Singleton<CheckmonthManger>.instance.nCurYear, Singleton<CheckmonthManger>.instance.nCurMonth, Singleton<CheckmonthManger>.instance.nCurDay);
		}
		else
		{
			SendMessageUpwards("OnMonthTips", Singleton<CheckmonthManger>.instance[transform.GetComponentInChildren<UIResourceGrid>().selectionIndex+1].nItemCode);
		}
	}

	void MONTH_GIFT_GET_REWARD_ACK(Message msg)
	{
		int result = 0;

		msg.Clear();
		msg.Pop(ref result);

		switch(result)
		{
		case 0:
			// On success the sign-in list 700/113 is requested again, and today is marked state 2
			// further down.
			Singleton<ClientSocket>.instance.SendMessage(700, 113);//请求签到列表
			
			state_CommunityHall.PopupMaskPanel.GetComponent<UIAnchor>().depthOffset = -0.89f;
			PanelReward.SetActive(true);

			if (Singleton<CheckmonthManger>.instance[Singleton<CheckmonthManger>.instance.nCurDay].isVIP)
			{
				LabelVIP.SetActive(true);
			}
			else
			{
				LabelVIP.SetActive(false);
			}
			
			LabelReward.text = Singleton<ItemInformationManager>.instance[Singleton<CheckmonthManger>.instance[Singleton<CheckmonthManger>.instance.nCurDay].nItemCode].itemName
				+ Singleton<CheckmonthManger>.instance[Singleton<CheckmonthManger>.instance.nCurDay].RewardTime;
			resourceReward.resourceName = Singleton<CheckmonthManger>.instance[Singleton<CheckmonthManger>.instance.nCurDay].nItemCode.ToString();
			
			LabelTotalSign.text = string.Format(UserMgr.getInstance.languageReader[LanguageKey.CHECK_MONTH_DLG_GIFT_GET_REWARD_ACK_TIP1], Singleton<CheckmonthManger>.instance.nCurMonth, Singleton<CheckmonthManger>.instance.nCurDay);
			
			Singleton<CheckmonthManger>.instance[Singleton<CheckmonthManger>.instance.nCurDay].byState = 2;
			break;
		default:
			// Result 1 maps to TIP2; the empty entry at index 0 is never reached, because result 0
			// is handled above.
			string[] strState = {string.Empty
								, UserMgr.getInstance.languageReader[LanguageKey.CHECK_MONTH_DLG_GIFT_GET_REWARD_ACK_TIP2]
			};
			PromptDlg.getInstance.init(strState[result],
			                           new Vector3(0f,90f,-250f) ,this.transform.parent.parent.gameObject);
			break;
		}
	}
	#region Help and reward button
	/// <summary>
	/// Opens the help.
	/// </summary>
	void OpenHelp()
	{		
		state_CommunityHall.PopupMaskPanel.GetComponent<UIAnchor>().depthOffset = -0.89f;

		PanelHelp.SetActive(true);
	}
	
	/// <summary>
	/// Closes the help.
	/// </summary>
	IEnumerator CloseHelp()
	{
		// Restores the mask depth, waits one frame, then hides the help panel.
		state_CommunityHall.PopupMaskPanel.GetComponent<UIAnchor>().depthOffset = depth;

		yield return 1;

		PanelHelp.SetActive(false);
	}
	
	/// <summary>
	/// Closes the reward.
	/// </summary>
	void CloseReward()
	{
		PanelReward.SetActive(false);
		state_CommunityHall.PopupMaskPanel.GetComponent<UIAnchor>().depthOffset = depth;
		
	}
	#endregion

	void OnDisable()
	{
		// state_CommunityHall is set only in Start, so a disable before Start skips the restore.
		if(state_CommunityHall != null)
		{
			state_CommunityHall.PopupMaskPanel.GetComponent<UIAnchor>().depthOffset = depth;
		}
	}
}
