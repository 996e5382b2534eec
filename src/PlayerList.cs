/*
 * Drives the player list popup: it lists all players or friends, opens a chosen player's info
 * panel or invites them, and runs the flower-sending dialogs. The All and Friend checkboxes call
 * CheckAllList or CheckFriendList, which clear the row grid and its dictionary and send a list
 * request to the server. A click on a row reaches OpenUserInfoDlg, which maps the row to a
 * nickname and acts by game state: send a flower in the garden, invite while inviting, fill the
 * couple name when marrying, or else open PanelInfo. The flower path is OpenFlowerBag, then
 * ChooseSeedPlant or ChooseSeedPlantM, then the count buttons, then SendOK or DressUp, with
 * MSG_XG_SEND_FLOWER_ACK reporting the outcome. Each open and close of a panel shifts the shared
 * PopupMask.popupCount up or down by one, so the calls that open and close a panel have to stay
 * paired.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Code.GameData.Data.TimeTask;

public class PlayerList : EventBehaviour
{
	private const int MAX_FRIENDCOUNT = 200;
	
	#region GameObject
	public GameObject PanelPlayerList;
	
	public GameObject PanelNotice;
	
	public GameObject PanelInfo;
	
	public GameObject PanelWaiting;
	
	public GameObject PanelTool;

    public GameObject ExtendLobby;
	
	public GameObject Grid;
	
	public GameObject addFriend;
	
	public GameObject delFriend;

    public GameObject PanelGuideUserInfo;
	#endregion	
	
	#region TextObject
	public UILabel NoticeText;
	
	public UICheckbox CheckAll;
	
	public UICheckbox CheckFriend;
	
	public UICheckbox CheckFamily;
	#endregion
	
	/// <summary>
	/// Set by CheckAllList and cleared by CheckFriendList. Together with FriendListCheck it decides
	/// which dictionary OpenUserInfoDlg reads a nickname from, and whether anything is sent in the
	/// garden.
	/// </summary>
	private bool AllListCheck = false;
	
	private bool FriendListCheck = false;
	
	#region Field
	/// <summary>
	/// Data for one list row. It is a struct, so reading it from a dictionary yields a copy, and
	/// changing a field only takes effect if the whole value is stored back under its key.
	/// </summary>
	struct PlayerListInfo
	{
		public string strNick;
		public ushort wLevel;
		public byte bySex;
		
		/// <summary>
		/// Flase In line ,True  Offline
		/// </summary>
		public bool offline;

        public byte byVIP;

        public int userIndex;

        public string strHeadTime;
    }
	/// <summary>
	/// Friend rows keyed by row index, which is the number that OpenUserInfoDlg parses from a row's
	/// name. CheckFriendList empties it.
	/// </summary>
	private Dictionary<int,PlayerListInfo> _DiPlayerListInfo = new Dictionary<int, PlayerListInfo>();
	/// <summary>
	/// Rows of the all-players list, keyed by row index. CheckAllList, OpenPlayerList and
	/// StartInvite empty it. In invite mode its Count also serves as the bound for a clicked index.
	/// </summary>
	private Dictionary<int,PlayerListInfo> _DiPlayerChannelInfo = new Dictionary<int, PlayerListInfo>();
	/// <summary>
	/// Per-row widget caches filled by the SetItem methods. Each has 200 slots, so a row index
	/// above 199 throws IndexOutOfRangeException.
	/// </summary>
	private UILabel[] LblPlayerName = new UILabel[200];
	private UILabel[] LblPlayerLv = new UILabel[200];
	private GameObject[] Female = new GameObject[200];
	private GameObject[] Male = new GameObject[200];
	private GameObject[] Couple = new GameObject[200];
	#endregion
	
	#region Send Flower
	#region GameObject
	public GameObject PanelList;
	
	public GameObject PanelSeed;
	
	public GameObject PanelSend;

    public GameObject PanelSendM;

	public UILabel CharmValue;

	#endregion
	
	#region Send Flower Field
	public GridIntContents seedContents;
	
	public GridIntContents seedCounts;

	public UIInput FlowerCount;

    public UIInput FlowerCountM;

	/// <summary>
	/// Charm per flower, indexed by the last decimal digit of the item code. For example, item
	/// 800004 gives 800004 % 10 = 4, which is "120", so sending 2 of them shows 2 * 120 = 240.
	/// </summary>
	private readonly string[] CHARM_VALUE = new string[] {
		string.Empty,
		"10",
		"20",
		"60",
		"120",
		"300",
		"60",
		"120",
		"300"
	};

	private UIResourceGrid _backpackGridSeed;

	/// <summary>
	/// Looks up the UIResourceGrid on seedContents the first time and caches it. It returns null
	/// while seedContents is unassigned.
	/// </summary>
	private UIResourceGrid backpackGridSeed
	{
		get
		{
			if (seedContents == null)
			{
				return null;
			}
			if (_backpackGridSeed == null)
			{
				_backpackGridSeed = seedContents.GetComponent<UIResourceGrid>();
			}
			return _backpackGridSeed;
		}
	}

	#region 下面是南瓜精灵-衣服

	public GameObject btnSendM;
	
	public GameObject btnPlusM;
	
	public GridIntContents seedContentsM;
	
	public GridIntContents seedCountsM;

	private UIResourceGrid _backpackGridSeedM;
	
	/// <summary>
	/// The same lazy cache as backpackGridSeed, but for the M grid built from seedContentsM.
	/// </summary>
	private UIResourceGrid backpackGridSeedM
	{
		get
		{
			if (seedContentsM == null)
			{
				return null;
			}
			if (_backpackGridSeedM == null)
			{
				_backpackGridSeedM = seedContentsM.GetComponent<UIResourceGrid>();
			}
			return _backpackGridSeedM;
		}
	}

	/// <summary>
	/// True after ChooseSeedPlantM and false after ChooseSeedPlant. AddFlower uses it to pick which
	/// item and count lists cap the amount.
	/// </summary>
	private bool IsPanelSendM;

	/// <summary>
	/// Stays false until the list has been opened once. After that, OpenPlayerList and StartInvite
	/// rebuild the all-players list on each open instead of keeping the old rows.
	/// </summary>
	private bool InviteUserList;
	
	#endregion
	
	#endregion
	#endregion
	
	
	/// <summary>
	/// Reset to 0 whenever the all-players list is rebuilt.
	/// </summary>
	private int UserListIndex = 0;
	
	private int MarryListIndex = 0;

    /// <summary>
    /// Set by DressUp so that the next send-flower acknowledgement shows the TIP1 text. The
    /// acknowledgement clears it again.
    /// </summary>
    private bool isDressUp = false;

    public GameObject InviteBtn;

    public UIInput coupleName;

    /// <summary>
    /// Recorded when a list mode is chosen and passed to PanelInfo's ShowPanelInfo when a player's
    /// details are opened.
    /// </summary>
    private PlayerInformationManager.PlayerType _playerType = PlayerInformationManager.PlayerType.None;

	
	void Start()
	{
        // Registers this object as the NormalStateManager's current state. OpenPlayerList
        // registers it again on each open.
        Singleton<NormalStateManager>.instance.state = gameObject;
    }

	
	void Update()
	{
		
	}
	
	/// <summary>
	/// 关闭winman
	/// </summary>
	private void ClosePlayerList()
	{
		// Both branches hide the panel. Only invite mode also clears isInvite, so the next click
		// on a row is no longer treated as an invitation.
		if(UserMgr.getInstance.isInvite)
		{
			PanelPlayerList.SetActive(false);
			UserMgr.getInstance.isInvite = false;
		}
		else
		{
			PanelPlayerList.SetActive(false);
		}
        // Pairs with the increment made by StartInvite, StartSendList or a caller that opened the
        // list.
        PopupMask.popupCount--;
	}

	/// <summary>  
	/// 打开好友列表 
    /// </summary>
    private void OpenPlayerList()
	{
        // In the marry state it only checks the Friend box and returns, so the all-list rebuild
        // below is skipped.
        Singleton<NormalStateManager>.instance.state = gameObject;
		PanelPlayerList.SetActive(true);
        if (ExtendLobby != null)
        {
            ExtendLobby.SetActive(false);
        }
		CheckFriend.enabled = true;
		CheckFamily.enabled = true;
		CheckFriend.gameObject.SetActive(true);
		CheckFamily.gameObject.SetActive(true);
        if (ModelLocator.getInstance.CurState == State.StateMarry)
        {
            CheckFriend.isChecked = true;
            return;
        }
        // The first open skips the rebuild. On later opens the rows and the channel dictionary are
        // cleared. If All is already checked the refresh runs directly, and otherwise the box is
        // only checked.
        if (InviteUserList)
        {
            ClearGridList();
            _DiPlayerChannelInfo.Clear();
            UserListIndex = 0;
            if (CheckAll.isChecked)
            {
                CheckAllList(true);
            }
            else
            {
                CheckAll.isChecked = true;
            }
        }
        InviteUserList = true;
	}
	
	
	private void StartInvite()
	{
		// Only the player whose slot equals the master slot can start an invite. Anyone else
		// returns before the panel is shown or the popup count changes.
		if(UserMgr.getInstance.MySlot != UserMgr.getInstance.MasterSlot)
		{
			return;
		}
		PanelPlayerList.SetActive(true);
		
		// The All state is read before it is forced on, because the refresh decision further down
		// depends on whether All was checked already.
		bool allWasChecked = CheckAll != null && CheckAll.isChecked;
		if(CheckAll != null)
		{
			CheckAll.isChecked = true;
		}
		if(CheckFamily != null)
		{
			CheckFamily.enabled = false;
		}
		
		if(CheckFamily !=null)
		{
			CheckFamily.gameObject.SetActive(false);
		}
		
		UserMgr.getInstance.isInvite = true;
        PopupMask.popupCount++;
		
		// On a repeat open with All already checked, the grid and channel data are cleared and the
		// user list is requested straight away with an empty argument array. Otherwise All is only
		// checked.
		if (InviteUserList && CheckAll != null && allWasChecked)
		{
			ClearGridList();
			_DiPlayerChannelInfo.Clear();
			UserListIndex = 0;
			Singleton<ClientSocket>.instance.SendMessage((int)GAME_COMMAND.C_TO_GS_F2, (int)SUB_COMMAND.SUB_CL_XG_USERLIST, new object[0]);
		}
		else if(CheckAll != null)
		{
			CheckAll.isChecked = true;	
		}

		InviteUserList = true;
	}
	#region Send Flower
	/// <summary>
	/// Opens the list for picking a flower recipient: Friend is enabled, Family is hidden and
	/// invite mode is cleared. The existing rows are not refreshed.
	/// </summary>
	private void StartSendList()
	{
        PanelPlayerList.SetActive(true);
        CheckFriend.enabled = true;
        CheckFamily.enabled = false;
        CheckFriend.gameObject.SetActive(true);
        CheckFamily.gameObject.SetActive(false);
        UserMgr.getInstance.isInvite = false;
        PopupMask.popupCount++;
	}
	#endregion

	/// <summary>
	/// 查看好友相关信息
	/// </summary>
	private void SelectPlayer(GameObject go)
	{
	}
	
	#region Protocol
	/// <summary>
	/// 更换频道
	/// </summary>
	private void MSG_XG_CHANNELADD_ACK(Message msg)
	{
		msg.Clear();
		
		string strGamename = string.Empty;
		ushort wChannelid = 0;
		byte byChannelpwd = 0;
		// Values are popped in this fixed order, a string, then a ushort, then a byte, and the
		// order has to match how the message was written.
		msg.Pop(ref strGamename)
			.Pop(ref wChannelid)
				.Pop(ref byChannelpwd);
	}
	
	/// <summary>
	/// 离开频道
	/// </summary>
	private void MSG_XG_CHANNELLEAVE_ACK(Message msg)
	{
		msg.Clear();
		
		string strManname = string.Empty;
		msg.Pop(ref strManname);
	}
	
	/// <summary>
	/// 获取任意指定玩家详细信息
	/// </summary>
	private void MSG_OTHER_GET_HEAD_ACK(Message msg)
	{
		// Passes the message unchanged to PlayerInformationManagerNew.
		Singleton<PlayerInformationManagerNew>.instance.MSG_OTHER_GET_HEAD_ACK(msg);
	}
	
	/// <summary>
	/// 添加好友
	/// </summary>
	private void MSG_XG_FRIENDADD_ACK(Message msg)
	{
		msg.Clear();
		
		// Results are shown only in the room or lobby state. In any other state the message is
		// dropped.
		if(ModelLocator.getInstance.CurState != State.StateRoom && ModelLocator.getInstance.CurState != State.StateLobby)
		{
			return;
		}
		string friendname = string.Empty;
		int byretcode = 0;
		// The friend name is popped before the int result code. Code 0 places the name between two
		// localized texts, codes 1 to 7 each show a fixed text, and any other code shows nothing.
		msg.Pop(ref friendname).Pop(ref byretcode);
		if(byretcode == 0)
		{
			PromptDlg.getInstance.init( UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_286] +  friendname +  UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_287], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
		}
		else if(byretcode == 1)
		{
			PromptDlg.getInstance.init( UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_288], new Vector3(0,90, -250), PanelNotice.transform.parent.gameObject);
		}
		else if(byretcode == 2)
		{
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_289], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
		}
		else if(byretcode == 3)
		{
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_290], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
		}
		else if(byretcode == 4)
		{
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_291], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
		}
		else if(byretcode == 5)
		{
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_292], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
		}
		else if(byretcode == 6)
		{
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_293], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
		}
		else if(byretcode == 7)
		{
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_294], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
        }
	}
	
	/// <summary>
	/// 删除好友
	/// </summary>
	private void MSG_XG_FRIENDDEL_ACK(Message msg)
	{
		msg.Clear();
		
		// Unlike the add handler, this one acts only in the room state. It maps codes 0 to 3 to
		// prompts and shows nothing for other codes.
		if(ModelLocator.getInstance.CurState != State.StateRoom)
		{
			return;
		}
		string friendname = string.Empty;
		int byretcode = 0;
		msg.Pop(ref friendname).Pop(ref byretcode);
		if(byretcode == 0)
		{
			PromptDlg.getInstance.init( UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_295] + friendname + UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_296], new Vector3(0,90, -250), PanelNotice.transform.parent.gameObject);
		}
		else if(byretcode == 1)
		{
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_297], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
		}
		else if(byretcode == 2)
		{
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_298], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
		}
		else if(byretcode == 3)
		{
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_299], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
        }
	}	
	#endregion

	
	#region WinMan
	/// <summary>
	/// 性别图标赋值
	/// </summary>
	private void SetItemPlayerSex(int index,byte sex)
	{
		// Each row's icons are looked up by full hierarchy path with the row index in the name.
		// GameObject.Find returns null for a missing or inactive object, and SetActive then
		// throws. Sex 0 shows Female, 1 shows Male and 2 shows Couple. Any other value leaves the
		// icons as they were.
		Female[index] = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelPlayerList/PanelList/Grid/EventPlayer_"+index+"/Female");
		Male[index] = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelPlayerList/PanelList/Grid/EventPlayer_"+index+"/Male");
		Couple[index] = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelPlayerList/PanelList/Grid/EventPlayer_"+index+"/Couple");
		
		if(sex == 0)
		{
			Female[index].SetActive(true);
			Male[index].SetActive(false);
			Couple[index].SetActive(false);
		}
		else if(sex == 1)
		{
			Female[index].SetActive(false);
			Male[index].SetActive(true);
			Couple[index].SetActive(false);
		}
		else if(sex == 2)
		{
			Female[index].SetActive(false);
			Male[index].SetActive(false);
			Couple[index].SetActive(true);
		}
	}
	
	/// <summary>
	/// 玩家名字赋值
	/// </summary>
	private void SetItemPlayerName(int index,string name)
	{
		// The label is looked up again and re-cached on every call, so a renamed row object breaks
		// this path lookup.
		LblPlayerName[index] = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelPlayerList/PanelList/Grid/EventPlayer_"+index+"/NickName").GetComponent<UILabel>();
		LblPlayerName[index].text = name;
	}
	
	/// <summary>
	/// 玩家级别赋值
	/// </summary>
	private void SetItemPlayerLv(int index,ushort lv)
	{
		LblPlayerLv[index] = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelPlayerList/PanelList/Grid/EventPlayer_"+index+"/Level").GetComponent<UILabel>();
		LblPlayerLv[index].text = lv.ToString();
	}
	
	/// <summary>
	/// 玩家在线状态
	/// </summary>
	private void SetItemPlayerState(int index,bool offline)
	{
		UISprite sprite = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelPlayerList/PanelList/Grid/EventPlayer_"+index+"/Button/Background").GetComponent<UISprite>();
		// The row's sprite name is taken from localized text, chosen by the offline flag.
		sprite.spriteName = offline ? UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_300] : UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_301];
	}
	
	
	#region 控制单选框状态
	
	/// <summary>
	/// 与服务器交互显示数据
	/// </summary>
	private void CheckAllList(bool mChecked)
	{
		// An unchecked event does nothing. Only checking the box rebuilds the list.
		if (mChecked)
		{
			ClearGridList();
			_DiPlayerChannelInfo.Clear();
			#region 使UITableGrid位置回到最上方
			// Moves the scrolled grid container back to local y = 37 while keeping x and z, so a
			// new list starts at the top.
			PanelList.transform.GetChild(0).localPosition = new Vector3(PanelList.transform.GetChild(0).localPosition.x,37f,PanelList.transform.GetChild(0).localPosition.z);
			#endregion
			// Requests the all-players list and shows the waiting panel. AllListCheck and
			// FriendListCheck are switched so that later clicks read _DiPlayerChannelInfo.
			Singleton<ClientSocket>.instance.SendMessage((int)GAME_COMMAND.C_TO_GS_F2, (int)SUB_COMMAND.SUB_CL_XG_USERLIST);
			PanelWaiting.SetActive(true);
			AllListCheck = true;
			FriendListCheck = false;
			UserListIndex = 0;
			_playerType = PlayerInformationManager.PlayerType.All;
		}
	}
	
	/// <summary>
	/// 与服务器交互显示数据
	/// </summary>
	private void CheckFriendList(bool mChecked)
	{
		if (mChecked)
		{
			UserMgr.getInstance.CheckFriend = true;
			ClearGridList();
			// Only the friend dictionary is cleared here, and UserListIndex is left as it is,
			// whereas CheckAllList clears the channel dictionary and resets the index.
			_DiPlayerListInfo.Clear();
			#region 使UITableGrid位置回到最上方
			PanelList.transform.GetChild(0).localPosition = new Vector3(PanelList.transform.GetChild(0).localPosition.x,37f,PanelList.transform.GetChild(0).localPosition.z);
			#endregion
				Singleton<ClientSocket>.instance.SendMessage((int)GAME_COMMAND.C_TO_GS_F2, (int)SUB_COMMAND.SUB_CL_XG_FRIENDLIST);
			PanelWaiting.SetActive(true);
			AllListCheck = false;
			FriendListCheck = true;

			_playerType = PlayerInformationManager.PlayerType.Friend;
		}
	}
	
	/// <summary>
	/// 与服务器交互显示数据
	/// </summary>
	private void CheckFamilyList(bool mChecked)
	{
		// Only clears the rows. No request is sent for this tab.
		if (mChecked)
		{
			ClearGridList();
		}
	}
	#endregion
	
	/// <summary>
	/// 清除Grid列表
	/// </summary>
	private void ClearGridList()
	{
		// The count is taken once. Each pass removes child 0, and because DestroyImmediate
		// detaches it at once, the next child moves up to index 0.
		int childCount = Grid.transform.childCount;
		for(int i = 0; i < childCount; ++i)
		{
			DestroyImmediate(Grid.transform.GetChild(0).gameObject);
		}
	}
	
	/// <summary>
	/// 选择打开的玩家信息
	/// </summary>
	private IEnumerator OpenUserInfoDlg(GameObject go)
	{
		// The row index comes from the parent's name. "EventPlayer_12" gives "12", and a name such
		// as "Item 5" gives "5" from the text after the last space. A name with neither form ends
		// the coroutine. int.Parse throws if the remaining text is not a number.
		string temp = go.transform.parent.name;
		int index = 0;
		if(temp.IndexOf("EventPlayer_") != -1)
		{
			index = temp.LastIndexOf("_");
			temp = temp.Substring(index+1,temp.Length-(index+1));
		}
		else if(temp.IndexOf(" ") != -1)
		{
			index = temp.LastIndexOf(" ");
			temp = temp.Substring(index+1,temp.Length-(index+1));
		}
		else
		{
			yield break;
		}
		index = int.Parse(temp);
        // In the garden a click sends the current flower item and count to the clicked player,
        // reading the nickname from whichever list mode is active. If neither mode flag is set,
        // nothing is sent, but the list still closes.
        if (ModelLocator.getInstance.CurState == State.StateGarden)
        {
            //将好友自动设为被赠送人
            if (AllListCheck)
            {
                Singleton<ClientSocket>.instance.SendMessage((int)GAME_COMMAND.C_TO_GS_F7, (int)SUB_COMMAND.SUB_CL_SCENE_SEND_FLOWER, _DiPlayerChannelInfo[index].strNick, UserMgr.getInstance.BagItemcode, UserMgr.getInstance.FlowerCount);
            }
            else if (FriendListCheck)
            {
                Singleton<ClientSocket>.instance.SendMessage((int)GAME_COMMAND.C_TO_GS_F7, (int)SUB_COMMAND.SUB_CL_SCENE_SEND_FLOWER, _DiPlayerListInfo[index].strNick, UserMgr.getInstance.BagItemcode, UserMgr.getInstance.FlowerCount);
            }
            ClosePlayerList();
            yield break;
        }
		if(UserMgr.getInstance.isInvite)
		{
			// An index at or above the channel row count shows TIP1. Inviting yourself shows a
			// separate prompt. The invite is sent only when guide state 2 is non-zero and the row
			// is online, and isInvite is then cleared so that one invite is sent per opening.
			if(_DiPlayerChannelInfo.Count <= index)
			{
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.PLAYER_LIST_OPEN_USER_INFO_DLG_TIP1], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
            }
			else if(UserMgr.getInstance.UserName == _DiPlayerChannelInfo[index].strNick)
			{
                PromptDlg.getInstance.init( UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_302], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
            }
			else if(ModelLocator.getInstance.GetByState(2) != 0)
			{
				if(!_DiPlayerChannelInfo[index].offline)
				{
					Singleton<ClientSocket>.instance.SendMessage((int)GAME_COMMAND.C_TO_GS_F8, (int)SUB_COMMAND.SUB_CL_HO_TEAM_INVITE_OTHER_PLAYER_REQ, _DiPlayerChannelInfo[index].strNick);
					UserMgr.getInstance.isInvite = false;
				}
				else
				{
                    PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.PLAYER_LIST_OPEN_USER_INFO_DLG_TIP2], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
                }
			}
			else
			{
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.PLAYER_LIST_OPEN_USER_INFO_DLG_TIP3], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
            }
		}
		else if(ModelLocator.getInstance.CurState == State.StateMarry)
		{
			// In the marry state the clicked nickname is only copied into coupleName. Nothing is
			// sent to the server.
			if(AllListCheck)
			{
				coupleName.text = _DiPlayerChannelInfo[index].strNick;
			}
			else if(FriendListCheck)
			{
				coupleName.text = _DiPlayerListInfo[index].strNick;
			}
		}
		else
		{
			// Shows PanelInfo and counts it as a popup. The player-info request and the name are
			// sent only after a 0.3 second wait. Which dictionary is read depends on the checkbox
			// state at that moment.
			PanelInfo.SetActive(true);
			PanelInfo.SendMessage("ShowPanelInfo", _playerType);
            PopupMask.popupCount++;
            yield return new WaitForSeconds(0.3f);
			if(CheckAll.isChecked)
			{
				Singleton<ClientSocket>.instance.SendMessage((int)GAME_COMMAND.C_TO_GS_F7, (int)SUB_COMMAND.SUB_CL_XG_PLAYER_INFO,_DiPlayerChannelInfo[index].strNick);
				PanelInfo.SendMessage("SendPlayerName",(object)_DiPlayerChannelInfo[index].strNick);
			}
			else if(CheckFriend.isChecked)
			{
				Singleton<ClientSocket>.instance.SendMessage((int)GAME_COMMAND.C_TO_GS_F7, (int)SUB_COMMAND.SUB_CL_XG_PLAYER_INFO,_DiPlayerListInfo[index].strNick);
				PanelInfo.SendMessage("SendPlayerName",(object)_DiPlayerListInfo[index].strNick);
			}
		}
		// Runs after any branch that did not exit early, including the one that waited, so the
		// list stays visible during the 0.3 second pause.
		ClosePlayerList();
	}
	#region Send Flower

	/// <summary>
	/// 打开送花界面
	/// 送花窗口-选花
	/// </summary>
	private void OpenFlowerBag()
	{
		// In the garden this dialog is blocked unless a search is active. The same guard begins
		// most of the flower methods below.
		if(ModelLocator.getInstance.CurState == State.StateGarden && !UserMgr.getInstance.IsSearch)
		{
			return;
		}
        // A NewMailDlg under this object is closed before the seed panel opens.
        if(GetComponentInChildren<NewMailDlg>() != null)
        {
            GetComponentInChildren<NewMailDlg>().SendMessage("CloseDlg");
        }
		// The panel is shown and counted before the parts lookup, so a null parts list returns
		// with the panel already shown and counted.
		PanelSeed.SetActive(true);
        PopupMask.popupCount++;
		List<int> listAllTitleParts = null;
		BackpackManager.PartType type = new BackpackManager.PartType();
		type.bigType = (byte)BackpackManager.BackpackBigType.transaction;//道具
		type.smallType = (int)BackpackManager.BackpackSmallType.flower;//鲜花
		listAllTitleParts = Singleton<BackpackManager>.instance.GetParts(type);

		if (listAllTitleParts == null)
		{
			return;
		}
		
		List<int> list = new List<int>();
		List<int> count = new List<int>();
		
		List<int> list2 = new List<int>();
		List<int> count2 = new List<int>();
        // Owned items with codes up to 800005 go to the regular grid, and their counts come from
        // each entry's times. Codes that the BackpackManager indexer returns null for are skipped.
        for (int i = 0; i < listAllTitleParts.Count; i++)
        {
            if (listAllTitleParts[i] <= 800005)
            {
                if (Singleton<BackpackManager>.instance[listAllTitleParts[i]] != null)
                {
                    list.Add(listAllTitleParts[i]);
                    count.Add(Singleton<BackpackManager>.instance[listAllTitleParts[i]].times);
                }
            }
        }
		
		
		seedContents.intContents = list;
		seedCounts.intContents = count;
		backpackGridSeed.refreshCount = list.Count;
		
		// 南瓜精灵
		for (int i = 0; i < listAllTitleParts.Count; i++)
		{
			// Only codes from 800006 to 800008 go to the M grid. Codes above 800008 end up in
			// neither grid.
			if (listAllTitleParts[i] >= 800006 && listAllTitleParts[i] <= 800008)
			{
				if (Singleton<BackpackManager>.instance[listAllTitleParts[i]] != null)
				{
					list2.Add(listAllTitleParts[i]);
					count2.Add(Singleton<BackpackManager>.instance[listAllTitleParts[i]].times);
				}
			}
		}
		
		seedContentsM.intContents = list2;
		seedCountsM.intContents = count2;
		backpackGridSeedM.refreshCount = list2.Count;
	}

	private void MSG_HO_WARDROBEITEM_ACK(Message msg)
	{
		// The wardrobe data is passed to BackpackManager when a search is active, in the rank
		// state, or outside the garden while the tool panel is hidden. The flower bag then opens,
		// except in the community hall or while isStrength is set.
		if(UserMgr.getInstance.IsSearch ||
		   (ModelLocator.getInstance.CurState == State.StateRank) ||
		   ((ModelLocator.getInstance.CurState != State.StateGarden) && !PanelTool.activeSelf))
		{
			Singleton<BackpackManager>.instance.OnHoWardrobeItemAck(msg);
		    if (ModelLocator.getInstance.CurState != State.StateCommunityHall && !ModelLocator.getInstance.isStrength)
		    {
		        OpenFlowerBag();		        
		    }
		}
	}

	/// <summary>
	/// 送花窗口-属性设置
	/// </summary>
	private void ChooseSeedPlant(GameObject go)
	{
		if(ModelLocator.getInstance.CurState == State.StateGarden && !UserMgr.getInstance.IsSearch)
		{
			return;
		}
		// The item code is the seedContents entry at the position of the clicked transform within
		// the grid.
		int itemcode = (int)seedContents[backpackGridSeed.IndexOf(go.transform)];

		PanelSeed.SetActive(false);
		PanelSend.SetActive(true);

		ResourceLoad loadcomponent = PanelSend.GetComponentInChildren<ResourceLoad>();
		loadcomponent.resourceName = itemcode.ToString();
		UserMgr.getInstance.BagItemcode = itemcode;
		
		// FlowerCount is re-pointed at the PanelSend input each time. ChooseSeedPlantM points it
		// at the PanelSendM input instead, so AddFlower and PlusFlower edit whichever panel was
		// opened last.
		FlowerCount = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelSend/Input").GetComponent<UIInput>();
		FlowerCount.text = "1";
		
		CharmValue = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelSend/LabelCharm").GetComponent<UILabel>();
		// The label starts at the charm for one item, for example 800002 % 10 = 2, which gives
		// "20".
		CharmValue.text = CHARM_VALUE[UserMgr.getInstance.BagItemcode % 10];
		
		UserMgr.getInstance.FlowerCount = 1;
		IsPanelSendM = false;
	}

	/// <summary>
	/// 送花窗口-属性设置（南瓜精灵）
	/// </summary>
	private void ChooseSeedPlantM(GameObject go)
	{
		// In the garden without a search, the M send and plus buttons are only moved to z = -1,
		// and the method returns without opening the panel.
		if(ModelLocator.getInstance.CurState == State.StateGarden && !UserMgr.getInstance.IsSearch)
		{
			Vector3 temp = btnSendM.transform.position;
			temp.z = -1;
			btnSendM.transform.position = temp;
			
			temp = btnPlusM.transform.position;
			temp.z = -1;
			btnPlusM.transform.position = temp;
			return;
		}
		int itemcode = (int)seedContentsM[backpackGridSeedM.IndexOf(go.transform)];
		
		PanelSeed.SetActive(false);
		PanelSendM.SetActive(true);
		
		ResourceLoad loadcomponent = PanelSendM.GetComponentInChildren<ResourceLoad>();
		loadcomponent.resourceName = itemcode.ToString();
		UserMgr.getInstance.BagItemcode = itemcode;
		
		FlowerCount = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelSendM/Input").GetComponent<UIInput>();
		FlowerCount.text = "1";
		
		// Both count inputs and both stored counts start at 1, because SendOK sends FlowerCount
		// while DressUp sends FlowerCountM.
		FlowerCountM.text = "1";
		
		CharmValue = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelSendM/LabelCharm").GetComponent<UILabel>();
		CharmValue.text = CHARM_VALUE[UserMgr.getInstance.BagItemcode % 10];
		
		UserMgr.getInstance.FlowerCount = 1;
		UserMgr.getInstance.FlowerCountM = 1;
		IsPanelSendM = true;
	}

	#region 送花窗口-数量限制
	/// <summary>
	/// 送花窗口-数量限制（减少）
	/// </summary>
	private void PlusFlower()
	{
		// Despite its name this lowers the count by one. A value of 0 or less is set to "0" and
		// the method returns, so the count never drops below 0. Going from "1" to "0" leaves the
		// charm label at 0.
		if(ModelLocator.getInstance.CurState == State.StateGarden && !UserMgr.getInstance.IsSearch)
		{
			return;
		}
		if(int.Parse(FlowerCount.text) <= 0)
		{
			FlowerCount.text = "0";
			return;
		}
		FlowerCount.text = (int.Parse(FlowerCount.text) - 1).ToString();
		
		UserMgr.getInstance.FlowerCount = int.Parse(FlowerCount.text);
		
		CharmValue.text = (int.Parse(FlowerCount.text) * int.Parse(CHARM_VALUE[UserMgr.getInstance.BagItemcode % 10])).ToString();
	}
	
	
	/// <summary>
	/// 送花窗口-数量限制（增加）
	/// </summary>
	private void AddFlower()
	{
		if(ModelLocator.getInstance.CurState == State.StateGarden && !UserMgr.getInstance.IsSearch)
		{
			return;
		}

		//读玩家花朵
        if(!IsPanelSendM)
        {
            // The cap is the owned count of the selected item. If the code is not in the list,
            // GetSubIndex gives 0 and the first entry's count is used. If the count list is empty,
            // the cap is 0.
            int temp = GetSubIndex(seedContents.intContents, UserMgr.getInstance.BagItemcode);
            int count = 0;
            if (seedCounts.intContents.Count > temp)
            {
                count = seedCounts.intContents[temp];
            }
            // At or above the cap the text is set to the cap, and the charm label and stored count
            // are left as they are. For example, owning 3 with "3" shown keeps it at 3.
            if (int.Parse(FlowerCount.text) >= count)
            {
                FlowerCount.text = count.ToString();
                return;
            }
        }
        else
        {
            int temp = GetSubIndex(seedContentsM.intContents, UserMgr.getInstance.BagItemcode);
            int count = 0;
            if (seedCountsM.intContents.Count > temp)
            {
                count = seedCountsM.intContents[temp];
            }
            if (int.Parse(FlowerCount.text) >= count)
            {
                FlowerCount.text = count.ToString();
                return;
            }
        }
		
		string temp2 = (int.Parse(FlowerCount.text) + 1).ToString();
		FlowerCount.text = temp2;
		
		// The charm shown is count times the per-item value. For example, 4 of item 800001 shows 4
		// * 10 = 40.
		CharmValue.text = (int.Parse(FlowerCount.text) * int.Parse(CHARM_VALUE[UserMgr.getInstance.BagItemcode % 10])).ToString();
		
		UserMgr.getInstance.FlowerCount = int.Parse(FlowerCount.text);
	}
	
	
	//下面是南瓜精灵
	
	/// <summary>
	/// 送花窗口-数量限制（减少）
	/// </summary>
	private void PlusFlowerM()
	{
		if(ModelLocator.getInstance.CurState == State.StateGarden && !UserMgr.getInstance.IsSearch)
		{
			return;
		}
		// The M counterpart of PlusFlower. It lowers FlowerCountM by one and stops at 0.
		if(int.Parse(FlowerCountM.text) <= 0)
		{
			FlowerCountM.text = "0";
			return;
		}
		FlowerCountM.text = (int.Parse(FlowerCountM.text) - 1).ToString();
		
		UserMgr.getInstance.FlowerCountM = int.Parse(FlowerCountM.text);
		
		CharmValue.text = (int.Parse(FlowerCountM.text) * int.Parse(CHARM_VALUE[UserMgr.getInstance.BagItemcode % 10])).ToString();
	}
	
	
	/// <summary>
	/// 送花窗口-数量限制（增加）
	/// </summary>
	private void AddFlowerM()
	{
		if(ModelLocator.getInstance.CurState == State.StateGarden && !UserMgr.getInstance.IsSearch)
		{
			return;
		}
		
		//读玩家花朵
		int temp = GetSubIndex(seedContentsM.intContents, UserMgr.getInstance.BagItemcode);
		int count = 0;
		if(seedCountsM.intContents.Count > temp)
		{
			count = seedCountsM.intContents[temp];
		}
		if(int.Parse(FlowerCountM.text) >= count)
		{
			FlowerCountM.text = count.ToString();
			return;
		}
		
		
		FlowerCountM.text = (int.Parse(FlowerCountM.text) + 1).ToString();
		
		CharmValue.text = (int.Parse(FlowerCountM.text) * int.Parse(CHARM_VALUE[UserMgr.getInstance.BagItemcode % 10])).ToString();
		
		UserMgr.getInstance.FlowerCountM = int.Parse(FlowerCountM.text);
	}
	
	
	#endregion

	
	/// <summary>
	/// 得到itemcode 在遍历List容器中的下标
	/// </summary>
	private int GetSubIndex(List<int> temp, int itemcode)
	{
		// A linear search for the first position equal to itemcode. When the code is absent it
		// returns 0, which callers cannot tell apart from a match at position 0.
		for(int i=0; i < (temp).Count; ++i)
		{
			if((temp)[i] == itemcode)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// 关闭送花窗口
	/// </summary>
	private void ClosePanelSend()
	{
		if(ModelLocator.getInstance.CurState == State.StateGarden && !UserMgr.getInstance.IsSearch)
		{
			return;
		}
		PanelSend.SetActive(false);
        PopupMask.popupCount--;
    }	
	
	private void ClosePanelSendM()
	{
		if(ModelLocator.getInstance.CurState == State.StateGarden && !UserMgr.getInstance.IsSearch)
		{
			return;
		}
		PanelSendM.SetActive(false);
		PopupMask.popupCount--;
	}
	
	/// <summary>
	/// 确定要赠送
	/// </summary>
	private void SendOK()
	{
		if(ModelLocator.getInstance.CurState == State.StateGarden && !UserMgr.getInstance.IsSearch)
		{
			return;
		}
		// Both send panels are closed and each close lowers the popup count, then a single
		// increment follows.
		ClosePanelSend();
		
		ClosePanelSendM();
		
		PopupMask.popupCount++;

		// While guide state 9 is still 0, the guide step 9 is reported before the flower is sent.
		if(ModelLocator.getInstance.GetByState(9) == 0)
		{
			Singleton<ClientSocket>.instance.SendMessage((int)GAME_COMMAND.C_TO_GS_F5, (int)SUB_COMMAND.SUB_CL_SET_GUIDE_STEP, 9);
		}

		// The recipient is UserMgr's PlayerInfoName, and the amount is the regular FlowerCount,
		// not FlowerCountM.
		Singleton<ClientSocket>.instance.SendMessage((int)GAME_COMMAND.C_TO_GS_F7, (int)SUB_COMMAND.SUB_CL_SCENE_SEND_FLOWER, UserMgr.getInstance.PlayerInfoName, UserMgr.getInstance.BagItemcode, UserMgr.getInstance.FlowerCount);
	}
	
	
	/// <summary>
	/// 送花窗口-关闭按钮
	/// </summary>
	private void CloseSeedDlg()
	{
		if(ModelLocator.getInstance.CurState == State.StateGarden && !UserMgr.getInstance.IsSearch)
		{
			return;
		}
		// The backing fields are used so that closing never triggers the lazy GetComponent lookup.
		// Only grids that were built get their refreshCount zeroed.
		if(_backpackGridSeed != null)
		{
			_backpackGridSeed.refreshCount = 0;
		}
		
		if(_backpackGridSeedM != null)
		{
			_backpackGridSeedM.refreshCount = 0;
		}
		
		PanelSeed.SetActive(false);
		PopupMask.popupCount--;
    }

	
	void MSG_XG_SEND_FLOWER_ACK(Message msg)
	{
		if(ModelLocator.getInstance.CurState == State.StateGarden && !UserMgr.getInstance.IsSearch)
		{
			return;
		}
		msg.Clear();
		string toName = string.Empty;
		int itemcode = 0;
		int times = 0;
		int retcode = 0;
		// Popped in the order name, item code, times, result code. On success the message shows
		// times multiplied by the item's charm, for example 3 of item 800005 gives 3 * 300 = 900.
		msg.Pop(ref toName).Pop(ref itemcode).Pop(ref times).Pop(ref retcode);
		if(retcode == 0)
		{
            if (isDressUp)
            {
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.PLAYER_LIST_XG_SEND_FLOWER_ACK_TIP1] + ((int)(times * int.Parse(CHARM_VALUE[itemcode % 10]))).ToString(), new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
            }
            else
            {
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.PLAYER_LIST_XG_SEND_FLOWER_ACK_TIP2] + ((int)(times * int.Parse(CHARM_VALUE[itemcode % 10]))).ToString(), new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
            }
		}
		else if(retcode == 1)
		{
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_305], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
		}
		else if(retcode == 2)
		{
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_306], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
		}
		else if(retcode == 3)
		{
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_307], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
		}
		else if(retcode == 4)
		{
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_308], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
        }

        // Cleared after every result code, so each DressUp affects only one acknowledgement.
        isDressUp = false;
	}
    #region 装扮南瓜精灵
    /// <summary>
    /// Sends the chosen M item to the player's own UserName, using FlowerCountM as the amount, and
    /// marks the send so that the acknowledgement uses TIP1.
    /// </summary>
    private void DressUp()
    {
        if (ModelLocator.getInstance.CurState == State.StateGarden && !UserMgr.getInstance.IsSearch)
        {
            return;
        }
        ClosePanelSendM();
        isDressUp = true;
        Singleton<ClientSocket>.instance.SendMessage((int)GAME_COMMAND.C_TO_GS_F7, (int)SUB_COMMAND.SUB_CL_SCENE_SEND_FLOWER, UserMgr.getInstance.UserName, UserMgr.getInstance.BagItemcode, UserMgr.getInstance.FlowerCountM);
    }

    #endregion

    #region GuideFlow
    /// <summary>
    /// 更新新手引导
    /// </summary>
    /// <returns>The new step.</returns>
    private IEnumerator UpdateNewStep()
    {
        // Yielding a plain value waits one frame before the guide checks run.
        yield return 10;

        // The checks are tried in order and only the first match acts. Task 4 with guide states 7
        // and 8 shows the guide panel, and tasks 5 or 6 with the next pair of guide states turn on
        // the highlight effect of the Friend checkbox.
        if (Singleton<TaskManager>.instance[4] != null && Singleton<TaskManager>.instance[4].state == TaskManager.TaskState.Incompleted &&
           ModelLocator.getInstance.GetByState(7) == (int)GuideFlowState.TaskLoginFriend &&
           ModelLocator.getInstance.GetByState(8) == (int)GuideFlowState.Complete)
        {   
            PanelGuideUserInfo.SetActive(true);
        }
        else if (Singleton<TaskManager>.instance[5] != null && Singleton<TaskManager>.instance[5].state == TaskManager.TaskState.Incompleted &&
           ModelLocator.getInstance.GetByState(8) == (int)GuideFlowState.TaskFriend &&
           ModelLocator.getInstance.GetByState(9) == (int)GuideFlowState.Complete) //任务-添加好友
        {
            CheckFriend.GetComponent<ButtonEftRound>().enabled = true;
        }
        else if (Singleton<TaskManager>.instance[6] != null && Singleton<TaskManager>.instance[6].state == TaskManager.TaskState.Incompleted &&
            ModelLocator.getInstance.GetByState(9) == (int)GuideFlowState.TaskFriendGiveFlowers &&
            ModelLocator.getInstance.GetByState(10) == (int)GuideFlowState.Complete) //任务-好友送花
        {
            CheckFriend.GetComponent<ButtonEftRound>().enabled = true;
        }
    }
	#endregion

    /// <summary>
    /// 选择打开的玩家信息
    /// </summary>
    private IEnumerator OpenUserInfoDlg(string selnickname)
    {
        // A name that contains both "[" and "]" and is longer than 8 characters has its first 8
        // characters removed before use.
        if (selnickname.IndexOf("[") != -1 && selnickname.IndexOf("]") != -1 && selnickname.Length > 8)
        {
            selnickname = selnickname.Substring(8, selnickname.Length - 8);
        }

        // This overload takes the nickname directly, so it needs no row index and no dictionary
        // lookup. In the garden both list modes send the same nickname.
        if (ModelLocator.getInstance.CurState == State.StateGarden)
        {
            //将好友自动设为被赠送人
            if (AllListCheck)
            {
                Singleton<ClientSocket>.instance.SendMessage((int)GAME_COMMAND.C_TO_GS_F7, (int)SUB_COMMAND.SUB_CL_SCENE_SEND_FLOWER, selnickname, UserMgr.getInstance.BagItemcode, UserMgr.getInstance.FlowerCount);
            }
            else if (FriendListCheck)
            {
                Singleton<ClientSocket>.instance.SendMessage((int)GAME_COMMAND.C_TO_GS_F7, (int)SUB_COMMAND.SUB_CL_SCENE_SEND_FLOWER, selnickname, UserMgr.getInstance.BagItemcode, UserMgr.getInstance.FlowerCount);
            }
            ClosePlayerList();
            yield break;
        }

        if (UserMgr.getInstance.isInvite)
        {
            if (UserMgr.getInstance.UserName == selnickname)
            {
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_302], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
            }
            else if (ModelLocator.getInstance.GetByState(2) != 0)
            {
                // The online check here asks PlayerInformationManagerNew by nickname, instead of
                // reading a row's offline flag as the GameObject overload does.
                if (Singleton<PlayerInformationManagerNew>.instance[selnickname].state == PlayerInformationManagerNew.State.Online)
                {
                    Singleton<ClientSocket>.instance.SendMessage((int)GAME_COMMAND.C_TO_GS_F8, (int)SUB_COMMAND.SUB_CL_HO_TEAM_INVITE_OTHER_PLAYER_REQ, selnickname);
                    UserMgr.getInstance.isInvite = false;
                }
                else
                {
                    PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.PLAYER_LIST_OPEN_USER_INFO_DLG_TIP2], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
                }
            }
            else
            {
                PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.PLAYER_LIST_OPEN_USER_INFO_DLG_TIP3], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject);
            }
        }
        else if (ModelLocator.getInstance.CurState == State.StateMarry)
        {
            coupleName.text = selnickname;
        }
        else
        {
            // Same sequence as the row overload: show and count PanelInfo, wait 0.3 seconds, then
            // request the info only if All or Friend is checked.
            PanelInfo.SetActive(true);
            PanelInfo.SendMessage("ShowPanelInfo", _playerType);
            PopupMask.popupCount++;
            yield return new WaitForSeconds(0.3f);
            if (CheckAll.isChecked)
            {
                Singleton<ClientSocket>.instance.SendMessage((int)GAME_COMMAND.C_TO_GS_F7, (int)SUB_COMMAND.SUB_CL_XG_PLAYER_INFO, selnickname);
                PanelInfo.SendMessage("SendPlayerName", (object)selnickname);
            }
            else if (CheckFriend.isChecked)
            {
                Singleton<ClientSocket>.instance.SendMessage((int)GAME_COMMAND.C_TO_GS_F7, (int)SUB_COMMAND.SUB_CL_XG_PLAYER_INFO, selnickname);
                PanelInfo.SendMessage("SendPlayerName",(object)selnickname);
            }
        }
        ClosePlayerList();
    }
    #endregion
    #endregion

    #region Send Flower
    /// <summary>
    /// While a count button is held, repeats come every firstInteval seconds and each repeat adds
    /// firstInteval to the held time. Once that time reaches inteval, after about 15 repeats, the
    /// faster secondInteval is used.
    /// </summary>
    private static float inteval = 3f;

    private static float firstInteval = 0.2f;

    private static float secondInteval = 0.05f;
	
	/// <summary>
	/// Press flags that keep the matching repeat coroutine looping. The release handlers clear
	/// them.
	/// </summary>
	private bool isOnPressAddFlower = false;
	private bool isOnPressPlusFlower = false;
	
	private bool isOnPressAddFlowerM = false;
	private bool isOnPressPlusFlowerM = false;
	
	/// <summary>
	/// Held time for each button. It grows only during the slow phase and is reset to 0 on release.
	/// </summary>
	private float allFlowerTimeAddFlower = 0.0f;
	private float allFlowerTimePlusFlower = 0.0f;
	
	private float allFlowerTimeAddFlowerM = 0.0f;
	private float allFlowerTimePlusFlowerM = 0.0f;
	
	
	
	private IEnumerator CallBackOnPressAddFlower()
	{
		// The check runs before every step, so after the flag is cleared at most one more wait
		// passes before the loop ends. The frame's deltaTime is subtracted from each wait.
		while (isOnPressAddFlower)
		{
			AddFlower();
			if (allFlowerTimeAddFlower >= inteval)
			{
				yield return new WaitForSeconds(secondInteval - Time.deltaTime);
			}
			else 
			{
				allFlowerTimeAddFlower += firstInteval;
				yield return new WaitForSeconds(firstInteval - Time.deltaTime);
			}
		}
	}
	
	private IEnumerator CallBackOnPressPlusFlower()
	{
		// The same hold-to-repeat loop as CallBackOnPressAddFlower, driving PlusFlower.
		while (isOnPressPlusFlower)
		{
			PlusFlower();
			if (allFlowerTimePlusFlower >= inteval)
			{
				yield return new WaitForSeconds(secondInteval - Time.deltaTime);
			}
			else 
			{
				allFlowerTimePlusFlower += firstInteval;
				yield return new WaitForSeconds(firstInteval - Time.deltaTime);
			}
		}
	}
	
	
	
	private IEnumerator CallBackOnPressAddFlowerM()
	{
		// The same hold-to-repeat loop, driving AddFlowerM.
		while (isOnPressAddFlowerM)
		{
			AddFlowerM();
			if (allFlowerTimeAddFlowerM >= inteval)
			{
				yield return new WaitForSeconds(secondInteval - Time.deltaTime);
			}
			else 
			{
				allFlowerTimeAddFlowerM += firstInteval;
				yield return new WaitForSeconds(firstInteval - Time.deltaTime);
			}
		}
	}
	
	private IEnumerator CallBackOnPressPlusFlowerM()
	{
		// The same hold-to-repeat loop, driving PlusFlowerM.
		while (isOnPressPlusFlowerM)
		{
			PlusFlowerM();
			if (allFlowerTimePlusFlowerM >= inteval)
			{
				yield return new WaitForSeconds(secondInteval - Time.deltaTime);
			}
			else 
			{
				allFlowerTimePlusFlowerM += firstInteval;
				yield return new WaitForSeconds(firstInteval - Time.deltaTime);
			}
		}
	}
	
	
	
	
	// 鼠标/手指释放
	private void AddFlowerOnRelease()
	{
		// Clearing the flag ends the loop, and resetting the time makes the next hold start at the
		// slow rate again.
		isOnPressAddFlower = false;
		allFlowerTimeAddFlower = 0.0f;
	}
	
	private void PlusFlowerOnRelease()
	{
		isOnPressPlusFlower = false;
		allFlowerTimePlusFlower = 0.0f;
	}
	
	private void AddFlowerMOnRelease()
	{
		isOnPressAddFlowerM = false;
		allFlowerTimeAddFlowerM = 0.0f;
	}
	
	private void PlusFlowerMOnRelease()
	{
		isOnPressPlusFlowerM = false;
		allFlowerTimePlusFlowerM = 0.0f;
	}
	
	// 鼠标/手指按下
	private void AddFlowerOnPress()
	{
		isOnPressAddFlower = true;
		// Any loop already started by name is stopped first, so only one loop per button adds or
		// removes, however many press events arrive. StopCoroutine by string only stops coroutines
		// that were started by that string.
		StopCoroutine("CallBackOnPressAddFlower");
		StartCoroutine("CallBackOnPressAddFlower");
	}
	
	private void PlusFlowerOnPress()
	{
		// Restarts the decrease loop for the regular count.
		isOnPressPlusFlower = true;
		StopCoroutine("CallBackOnPressPlusFlower");
		StartCoroutine("CallBackOnPressPlusFlower");
	}
	
	private void AddFlowerMOnPress()
	{
		isOnPressAddFlowerM = true;
		// Restarts the increase loop for the M count.
		StopCoroutine("CallBackOnPressAddFlowerM");
		StartCoroutine("CallBackOnPressAddFlowerM");
	}
	
	private void PlusFlowerMOnPress()
	{
		// Restarts the decrease loop for the M count.
		isOnPressPlusFlowerM = true;
		StopCoroutine("CallBackOnPressPlusFlowerM");
		StartCoroutine("CallBackOnPressPlusFlowerM");
	}
	#endregion
}
