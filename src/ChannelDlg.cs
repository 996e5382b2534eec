/*
 * Lets the player pick a game channel, grouped by planet, with one planet per page. Start either
 * reuses channel data already in UserMgr.DiServer (community hall state) or sends request 600/6.
 * MSG_PLANETLIST_ACK then reads the planet names and requests 600/8, and MSG_CHANNELLIST_ACK
 * collects channels per planet until a message with endFlag 0 arrives, then hands the dictionary
 * to UserMgr and shows page 1. selectChannel stores the chosen planet and channel in UserMgr and
 * sends 600/11. MSG_GW_CHANNELSEL_ACK then either switches to the community hall scene or closes
 * the dialog with a prompt.
 */
using UnityEngine;
using System.Collections.Generic;

// new protocal : 600-6==>Get all channel

public class ChannelDlg : EventBehaviour
{
	// make transmiting easy
	const int MAX_PLANET = 20;
	
	public GameObject ChannelDrag;
	public GameObject CloseBtn;
	public UILabel LocalLabel;
	
	// allow for multi listen... get all channel    
	private Dictionary<ushort,List<UserMgr.ChannelInfo>> _DiServer = new Dictionary<ushort, List<UserMgr.ChannelInfo>>();
	
	/// <summary>
	/// Filled with exactly MAX_PLANET names by MSG_PLANETLIST_ACK, one per slot.
	/// </summary>
	private string[] PlantName = new string[MAX_PLANET];
	/// <summary>
	/// Count of distinct planet IDs written to PlantArray so far, which is also the next free slot.
	/// </summary>
	private int nPlantNum = 0;

	/// <summary>
	/// Planet IDs in the order they first appear in channel messages, so PlantArray[0] is the first
	/// planet received.
	/// </summary>
	private ushort[] PlantArray = new ushort[MAX_PLANET];

	// page turn
	private int pageMax = 0;
	/// <summary>
	/// Pages are 1-based and pageMax equals the number of planets, so with 3 planets right() stops
	/// at 3 and left() stops at 1.
	/// </summary>
	private int pageCur = 1;
	public UILabel pageLabel;

	public UIDraggablePanel DraggablePanel;
	
	/// <summary>
	/// Captured in Start and restored on every page turn, so each new page starts unscrolled
	/// instead of keeping the previous planet's offset.
	/// </summary>
	private Vector3 panelPos;
	private Vector4 panelClip;

	private void Start()
	{
		panelPos = DraggablePanel.panel.transform.localPosition;
		panelClip = DraggablePanel.panel.clipRange;

        Singleton<ChannelManager>.instance.state = this.gameObject;
		if (ModelLocator.getInstance.CurState == State.StateCommunityHall)
		{
			Singleton<ChannelManager>.instance.show(1);
			// Channel IDs are used as 1-based positions in the planet's list: channel 1 reads
			// index 0 and channel 3 reads index 2.
			LocalLabel.text = UserMgr.getInstance.DiServer[UserMgr.getInstance.wPlanetID][UserMgr.getInstance.wChannelID-1].strChannelName;

			// Two below code must walk together..
			pageMax = UserMgr.getInstance.DiServer.Count;
		}
		else
		{
			// Outside the community hall the data must be fetched; the reply is handled by
			// MSG_PLANETLIST_ACK.
			Singleton<ClientSocket>.instance.SendMessage(600, 6);
		}
	}

	/// <summary>
	/// Maps the grid's selectionIndex through ChannelManager.selectChannel to a planet and channel,
	/// and records both in UserMgr before sending 600/11 with the same pair, so they are already
	/// set when MSG_GW_CHANNELSEL_ACK runs.
	/// </summary>
	public void selectChannel()
	{
		// host chang
		int x = Singleton<ChannelManager>.instance.selectChannel(ChannelDrag.GetComponent<UIResourceGrid>().selectionIndex).plant; 
		int y = Singleton<ChannelManager>.instance.selectChannel(ChannelDrag.GetComponent<UIResourceGrid>().selectionIndex).channel;
		UserMgr.getInstance.wPlanetID = (ushort)x;
		UserMgr.getInstance.wChannelID = (ushort)y;

		Singleton<ClientSocket>.instance.SendMessage(600, 11, (ushort)Singleton<ChannelManager>.instance.selectChannel(ChannelDrag.GetComponent<UIResourceGrid>().selectionIndex).plant,
		                                             (ushort)Singleton<ChannelManager>.instance.selectChannel(ChannelDrag.GetComponent<UIResourceGrid>().selectionIndex).channel);
	}

	void MSG_GW_CHANNELSEL_ACK(Message msg)
	{
		msg.Clear();
		
		int Channelresult = 0;
		msg.Pop(ref Channelresult);
		// Any nonzero result closes the dialog first; codes 1 to 6 then show a localized prompt,
		// and other nonzero codes only close it.
		if (Channelresult != 0)
		{
			CloseBtn.SendMessage("Close");
		}
		
		switch (Channelresult)
		{
		// On success the current state is saved as PreState, the state and LoadName become the
		// community hall, and the scene preload coroutine starts only after they are set.
		case 0:
			Singleton<ClientSocket>.instance.still = true;

			ModelLocator.getInstance.PreState = ModelLocator.getInstance.CurState;
			ModelLocator.getInstance.CurState = State.StateCommunityHall;
			ModelLocator.getInstance.LoadName = "StateCommunityHall";
			
			StartCoroutine(Preload.PreloadScene());
			break;
		case 1 :
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_170], new Vector3(0f,90f,-250f) ,this.transform.parent.parent.gameObject); return;
		case 2:
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_171], new Vector3(0f,90f,-250f) ,this.transform.parent.parent.gameObject); return;
		case 3:
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_172], new Vector3(0f,90f,-250f) ,this.transform.parent.parent.gameObject); return;
		case 4:
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_173], new Vector3(0f,90f,-250f) ,this.transform.parent.parent.gameObject); return;
		case 5:
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_174], new Vector3(0f,90f,-250f) ,this.transform.parent.parent.gameObject); return;
		case 6:
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.CHANNEL_DLG_CHANNELSEL_ACK_TIP1], new Vector3(0f,90f,-250f) ,this.transform.parent.parent.gameObject); return;
		}

	}
	
	void MSG_PLANETLIST_ACK(Message msg)
	{
		// In the community hall Start already used UserMgr data, so list replies are ignored
		// there.
		if (ModelLocator.getInstance.CurState == State.StateCommunityHall)
			return;

		string tempName = string.Empty;
		
		msg.Clear();
		
		// Always pops MAX_PLANET strings, whatever the number of planets in use.
		for (int i=0; i<MAX_PLANET; ++i)
		{
			PlantName[i] = string.Empty;
			
			msg.Pop(ref tempName);
			PlantName[i] = tempName;
		}

		/// pop names finish to row list for 600-8
		Singleton<ClientSocket>.instance.SendMessage(600, 8);
	}

	void MSG_CHANNELLIST_ACK(Message msg)
	{
		if (ModelLocator.getInstance.CurState == State.StateCommunityHall)
			return;

		/// get all input
		msg.Clear();

		int totalChannel = 0;
		byte endFlag = 0;

		// The header is a record count followed by an end flag; totalChannel records of seven
		// fields each follow.
		msg.Pop(ref totalChannel).Pop(ref endFlag);
		
		ushort wPlanetID = 0;
		ushort wChannelID = 0;
		string strChannelName = string.Empty;
		int nMaxUser = 0;
		int nCurUser = 0;
		int nExpMulti = 0;
		int nGBMulti = 0;
		
		for (int i=0; i<totalChannel; ++i)
		{
			msg.Pop(ref wPlanetID).Pop(ref wChannelID).Pop(ref strChannelName).Pop(ref nMaxUser).Pop(ref nCurUser).Pop(ref nExpMulti).Pop(ref nGBMulti);

			UserMgr.ChannelInfo tempChannel = new UserMgr.ChannelInfo();
			tempChannel.wPlanetID = wPlanetID;
			tempChannel.wChannelID = wChannelID;
			tempChannel.strChannelName = strChannelName;
			tempChannel.nMaxUser = nMaxUser;
			tempChannel.nCurUser = nCurUser;
			tempChannel.nExpMulti = nExpMulti;
			tempChannel.nGBMulti = nGBMulti;
			
			// A new planet gets an empty list and its ID is appended to PlantArray, keeping
			// first-seen order.
			if(!_DiServer.ContainsKey(wPlanetID))
			{
				_DiServer.Add(wPlanetID, new List<UserMgr.ChannelInfo>());
				PlantArray[nPlantNum++] = wPlanetID;
			}
			_DiServer[wPlanetID].Add(tempChannel);
			
		}
		// Channels accumulate in _DiServer across messages and are published only when endFlag is
		// 0; for example, a reply of 10 records with endFlag 1 and then 5 with endFlag 0 publishes
		// all 15 at once.
		if(endFlag == 0)
		{
			// debug info

			for(int i=0; i<_DiServer[PlantArray[0]].Count; ++i)
			{
				UserMgr.ChannelInfo[] temp = _DiServer[PlantArray[0]].ToArray();
				UserMgr.ChannelInfo tempCC = temp[i];
			}
	
			UserMgr.getInstance.DiServer.Clear();
			// After this, UserMgr holds the same dictionary instance as _DiServer rather than a
			// copy.
			UserMgr.getInstance.DiServer = _DiServer;

			// invoke message to change things
			pageMax = UserMgr.getInstance.DiServer.Count;
			Singleton<ChannelManager>.instance.show(1);
			LocalLabel.text = UserMgr.getInstance.DiServer[UserMgr.getInstance.wPlanetID][UserMgr.getInstance.wChannelID-1].strChannelName;
			 
		}
	}

	private void left()
	{  
		if (pageCur == 1)
			return;
		
		DraggablePanel.panel.transform.localPosition = panelPos;
		DraggablePanel.panel.clipRange = panelClip;
		
		pageCur--;
		pageLabel.text = pageCur.ToString();
		Singleton<ChannelManager>.instance.show(pageCur);
	}
	
	private void right()
	{
		if (pageCur == pageMax)
			return;
		
		DraggablePanel.panel.transform.localPosition = panelPos;
		DraggablePanel.panel.clipRange = panelClip;
		
		pageCur++;
		pageLabel.text = pageCur.ToString();
		Singleton<ChannelManager>.instance.show(pageCur);
	}

}
