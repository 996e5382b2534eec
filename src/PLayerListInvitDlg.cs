/*
 * A simpler player list for invitations, with all, friend and nearby tabs. Tab handlers request a
 * list from PlayerInformationManagerNew and record playerType, the acknowledgement methods pass
 * replies to the manager, and players reads the list for the current type. Unlike PLayerListDlg,
 * it clears nothing when the tab changes and leaves playerType as it is when destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class PLayerListInvitDlg : EventBehaviour
{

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
        PlayerInformationManagerNew.instance.parent = gameObject;
	}
	
	void OnActivateAll(bool isActive)
	{
		if(!isActive)
			return;

        PlayerInformationManagerNew.instance.OnXGUserListReq();
        PlayerInformationManagerNew.instance.playerType = PlayerInformationManagerNew.PlayerType.All;
	}

    void XG_USERLIST_ACK(Message message)
    {
        PlayerInformationManagerNew.instance.OnXGUserListAck(message);
    }
    
	void OnActivateFriend(bool isActive)
	{
		if(!isActive)
			return;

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

        PlayerInformationManagerNew.instance.OnXGSearchAroundReq();
        PlayerInformationManagerNew.instance.playerType = PlayerInformationManagerNew.PlayerType.Near;
	}	

    void XG_SEARCH_AROUND_ACK(Message message)
    {
        PlayerInformationManagerNew.instance.OnXGSearchAroundAck(message);
    }

    void OTHER_RECOMMEND_FRIEND_LIST_ACK(Message message)
    {
        PlayerInformationManagerNew.instance.OnXGRecommendListAck(message);
    }

    void OpenUserInfoDlg(GameObject go)
    {
        // A click queries the row's nickname and then closes the window through its ButtonClose
        // child.
        ClientSocket.instance.SendMessage((ushort)Command.MSG_APP, (ushort)Protocol.APP_XG_FRIEND_QUERY_USERINFO, go.transform.parent.Find("NickName").GetComponent<UILabel>().text);
        transform.Find("ButtonClose").SendMessage("OnClick");
    }
}
