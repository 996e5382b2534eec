/*
 * Hosts the player list window, with tabs for friend requests, friends, all players, family,
 * nearby players and recommended players. Each tab handler asks PlayerInformationManagerNew for
 * its list and records the matching playerType, and the players property uses that type to pick
 * the list. Replies arrive through the methods named after each acknowledgement and are passed on
 * to the same manager. OpenUserInfoDlg acts on a clicked row according to the current scene state,
 * and OnDestroy returns playerType to All.
 */
using UnityEngine;
using System.Collections.Generic;

public class PLayerListDlg : EventBehaviour
{
	public GameObject ButtonFriendAddDel;
	public GameObject PanelPlayerList;
	public GameObject PanelWaiting;
	public PopupClose ButtonClose;
	public GameObject SpriteApply;
    /// <summary>
    /// Time of the last recommend-list request; 0 means it has not been stamped yet.
    /// </summary>
    float lastRecommendRefreshTime;

    public List<string> players
    {
        get
        {
            return PlayerInformationManagerNew.instance[PlayerInformationManagerNew.instance.playerType];
        }
    }

    // Use this for initialization
	void Start ()
	{
        // Registers this window with the manager and requests the friend-add list straight away.
        PlayerInformationManagerNew.instance.parent = gameObject;
        PlayerInformationManagerNew.instance.OnXGFriendAddReq();
	}

    void OnEnable()
    {
        // Enabling the window again while on the friend tab refreshes the friend list.
        if (PlayerInformationManagerNew.instance.playerType == PlayerInformationManagerNew.PlayerType.Friend)
            PlayerInformationManagerNew.instance.OnXGFriendListReq();
    }
	
	// Update is called once per frame
	void Update ()
	{
	
        // The apply marker follows the manager's pending apply count every frame.
        if(PlayerInformationManagerNew.instance.m_nApplyCount > 0)
        {
            if(SpriteApply != null)
                SpriteApply.SetActive(true);
        }       
        else
        {       
            if (SpriteApply != null)
                SpriteApply.SetActive(false);
        }

        // On the recommend tab, the code watches for the row of the last player, for example
        // EventPlayerNewInfo : 19 when PlayerCount is 20. Once that row exists, a new recommend
        // list is requested with the waiting panel shown, at most once every 3 s. The first time
        // the row is seen, only the time is stamped.
        if (PlayerInformationManagerNew.instance.playerType == PlayerInformationManagerNew.PlayerType.Recommend)
        {
            string str = "EventPlayerNewInfo : " + (PlayerInformationManagerNew.instance.PlayerCount - 1).ToString();
            Transform tran = PanelPlayerList.transform.FindChild(str);
            if (tran != null)
            {
                if (lastRecommendRefreshTime == 0)
                    lastRecommendRefreshTime = Time.time;

                if ((Time.time - lastRecommendRefreshTime) > 3)
                {
                    PanelWaiting.SetActive(true);
                    lastRecommendRefreshTime = Time.time;
                    ClientSocket.instance.SendMessage((ushort)Command.MSG_NOTICE, (ushort)Protocol.TOOL_OTHER_RECOMMEND_FRIEND_LIST);
                }
            }
        }
	}

	/// <summary>
	/// Every tab handler ignores the deactivation event and shows the add/delete button only for
	/// this friend-add tab. All tabs except recommend clear the recommend list. Each handler sends
	/// its request before recording the new playerType.
	/// </summary>
	void OnActivateFriendAdd(bool isActive)
	{
		if(!isActive)
			return;

        if (ButtonFriendAddDel != null)
            ButtonFriendAddDel.SetActive(true);

		PlayerInformationManagerNew.instance.ClearRecommendList();

        PlayerInformationManagerNew.instance.OnXGFriendAddReq();
        PlayerInformationManagerNew.instance.playerType = PlayerInformationManagerNew.PlayerType.FriendAdd;
	}	 
	
	void OnActivateAll(bool isActive)
	{
		if(!isActive)
			return;

        if (ButtonFriendAddDel != null)
            ButtonFriendAddDel.SetActive(false);

		PlayerInformationManagerNew.instance.ClearRecommendList();

        PlayerInformationManagerNew.instance.OnXGUserListReq();
        PlayerInformationManagerNew.instance.playerType = PlayerInformationManagerNew.PlayerType.All;
	}

    void OnActivateFamily(bool isActive)
    {
        if (!isActive)
            return;

        if (ButtonFriendAddDel != null)
            ButtonFriendAddDel.SetActive(false);

        PlayerInformationManagerNew.instance.ClearRecommendList();
        PlayerInformationManagerNew.instance.OnXGFamilyMemberListReq();
        PlayerInformationManagerNew.instance.playerType = PlayerInformationManagerNew.PlayerType.Family;
    }

    void XG_USERLIST_ACK(Message message)
    {
        PlayerInformationManagerNew.instance.OnXGUserListAck(message);
    }

    void MSG_FAMILY_GET_MEMBER_LIST_ACK(Message message)
    {
        message.Clear();
        // The rest of the message goes to the manager only when the leading int result code is 0.
        // Any other code drops the reply.
        int usResult = 0;
        message.Pop(ref usResult);
        if (usResult == 0)
        {
            PlayerInformationManagerNew.instance.FAMILY_GET_MEMBER_LIST_ACK(message);
        }
    }

	public void OnActivateFriend(bool isActive)
	{
		if(!isActive)
			return;

        if (ButtonFriendAddDel != null)
            ButtonFriendAddDel.SetActive(false);

		PlayerInformationManagerNew.instance.ClearRecommendList();

        PlayerInformationManagerNew.instance.OnXGFriendListReq();
        PlayerInformationManagerNew.instance.playerType = PlayerInformationManagerNew.PlayerType.Friend;
	}
	
    void XG_FRIENDLIST_ACK(Message message)
    {
        PlayerInformationManagerNew.instance.OnXGFriendListAck(message);
    }
	
	void OnActivateAround(bool isActive)
	{
		if(!isActive)
			return;

        if (ButtonFriendAddDel != null)
            ButtonFriendAddDel.SetActive(false);

		PlayerInformationManagerNew.instance.ClearRecommendList();

        PlayerInformationManagerNew.instance.OnXGSearchAroundReq();
        PlayerInformationManagerNew.instance.playerType = PlayerInformationManagerNew.PlayerType.Near;
	}	
	
	void OnActivateRecommend(bool isActive)
	{
		if(!isActive)
			return;

        if (ButtonFriendAddDel != null)
            ButtonFriendAddDel.SetActive(false);

        PlayerInformationManagerNew.instance.OnXGRecommendList();
        PlayerInformationManagerNew.instance.playerType = PlayerInformationManagerNew.PlayerType.Recommend;
	}

    void XG_SEARCH_AROUND_ACK(Message message)
    {
        PlayerInformationManagerNew.instance.OnXGSearchAroundAck(message);
    }

    void OTHER_RECOMMEND_FRIEND_LIST_ACK(Message message)
    {
        // Hides the waiting panel that the periodic refresh in Update shows.
        PanelWaiting.SetActive(false);
        PlayerInformationManagerNew.instance.OnXGRecommendListAck(message);
    }

    void XG_FRIEND_APPLY_LIST_ACK(Message message)
    {
        PlayerInformationManagerNew.instance.XG_FRIEND_APPLY_LIST_ACK(message);
    }

    //打开玩家个人资料
    void OpenUserInfoDlg(GameObject go)
    {
        // The nickname is read from the clicked object's parent. This friend-add step does not end
        // the method: the scene-state branches below still run afterwards.
        if (PlayerInformationManagerNew.instance.playerType == PlayerInformationManagerNew.PlayerType.FriendAdd)
        {
            PlayerInformationManagerNew.instance.clearFriendAdd();
            PlayerInformationManagerNew.instance[go.transform.parent.Find("NickName").GetComponent<UILabel>().text].panelActivity = true;
        }
        //结婚处
        if(ModelLocator.getInstance.CurState == State.StateMarry)
        {
            // In the marriage state, the name is handed to ancestors through SelectMarryName and
            // the window closes itself by clicking its PopupClose.
            UserMgr.getInstance.TargetName =  go.transform.parent.Find("NickName").GetComponent<UILabel>().text;
            gameObject.SendMessageUpwards("SelectMarryName");
            //Close
            base.transform.GetComponentInChildren<PopupClose>().SendMessage("OnClick");
        }
        //花园赠送
        else if(ModelLocator.getInstance.CurState == State.StateGarden)
        {
            // In the garden state, the nickname is sent along with the bag item code and the
            // flower count, and then the window closes.
            ClientSocket.instance.SendMessage((ushort)Command.MSG_APP, (ushort)Protocol.TOOL_GARDEN_PLANT_GENERATE, go.transform.parent.Find("NickName").GetComponent<UILabel>().text,
                UserMgr.getInstance.BagItemcode, UserMgr.getInstance.FlowerCount);
            ButtonClose.SendMessage("OnClick");
        }
        else
        {
            // In any other state, the profile image and user info are requested for the nickname.
            // isPlayerIsMine is set by whether CompareTo matches the player's own username.
            UserMgr.getInstance.byUserCoupleState = 0;
            UserMgr.getInstance.TargetName = go.transform.parent.Find("NickName").GetComponent<UILabel>().text;
            ClientSocket.instance.SendMessage((ushort)Command.MSG_APP, (ushort)Protocol.APP_IMAGE_DATA_REQ, UserMgr.getInstance.TargetName);
            // A row that holds a 2(Clone) child also asks the enclosing PlayerInfo to open its
            // list view.
            if (go.transform.parent.Find("2(Clone)") != null)
            {
                PlayerInfo playerInfo = NGUITools.FindInParents<PlayerInfo>(gameObject);
                if (playerInfo != null)
                    playerInfo.SendMessage("OpenPanelListViewDirectly");
            }
            if (UserMgr.getInstance.TargetName.CompareTo(UserMgr.getInstance.username) == 0)
            {
                SocialInfoManager.instance.isPlayerIsMine = true;
                ClientSocket.instance.SendMessage((ushort)Command.MSG_NOTICE, (int)Protocol.APP_XG_FRIEND_QUERY_USERINFO, UserMgr.getInstance.TargetName);
            }
            else
            {
                SocialInfoManager.instance.isPlayerIsMine = false;
                ClientSocket.instance.SendMessage((ushort)Command.MSG_NOTICE, (int)Protocol.APP_XG_FRIEND_QUERY_USERINFO, UserMgr.getInstance.TargetName);
            }
        }
    }

    void OnDestroy()
    {
        // Resets the shared type so the next window does not open on this window's tab.
        PlayerInformationManagerNew.instance.playerType = PlayerInformationManagerNew.PlayerType.All;
    }
}
