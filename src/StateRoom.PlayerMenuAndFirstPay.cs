/*
 * Handles room packets and clicks for seat changes, level and charm updates, the menus over
 * dancers and spectators, invite settings, guide steps and the first-pay offer. Each ack handler
 * clears the Message and pops its fields in a fixed order, so the pop order must match the packet
 * exactly. Requests go out through ClientSocket.SendMessage with a major and minor code. A click
 * stores its target (selectSlot, InteractiveName, selectnum), and later menu buttons and acks read
 * it. Popups are counted in PopupMask.popupCount: opening one adds to it and closing one
 * subtracts.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using System.Security;

#region class StateRoom
public partial class StateRoom : EventBehaviour
{
#region Prive方法

	private void RM_LEVEL_UP_INFO_ACK(Message msg) 
	{
		byte bySlot = 0;
        byte byCharmLevel = 0;
        short Level = 0;
        short newLevel = 0;
        byte byOptState = 0;
        msg.Clear();
		msg.Pop(ref bySlot).Pop(ref byCharmLevel).Pop(ref Level).Pop(ref newLevel);
     
        UserMgr.getInstance._byCharmLevel = byCharmLevel;
		// A real level change updates the level, opens the level-up popup through
		// OpenLevelupEffect and reports the new level to DCAccount.
		if (Level != newLevel)
		{
			isLevelClick = true;
			UserMgr.getInstance.Level = newLevel;
            Singleton<SystemOpenManager>.instance.SystemOpenPopType = 0;
            OpenLevelupEffect();
            UserMgr.getInstance.Level = newLevel;
            //玩家升级
            DCAccount.setLevel(UserMgr.getInstance.Level);
           
        }
        else if (bySlot != byCharmLevel && !isLevelClick)
        {
            // This branch runs only while isLevelClick is false, and it sets the flag, so later
            // packets skip it while the flag stays set.
            isLevelClick = true;
            // The key is created before loading, so assetTable already holds the entry when
            // OnGameObjectLoadFinish adds the spawned copy.
            if (!assetTable.ContainsKey("meili0024"))
                assetTable["meili0024"] = new List<GameObject>();
            Singleton<AssetManager<GameObject>>.instance.folder = "EffectPrefab";
            // The "OnLevelUpLoadFinish" tag makes OnGameObjectLoadFinish place the effect over my
            // dancer.
            Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, "meili0024", OnGameObjectLoadFinish, new object[] { "OnLevelUpLoadFinish" });
            // A wedding room (type 1) has two dancer seats and other rooms have four. A spectator
            // has no charm label to update.
            if ((ModelLocator.getInstance.byRoomType == 1 && UserMgr.getInstance.MySlot < 2)
            || (ModelLocator.getInstance.byRoomType != 1 && UserMgr.getInstance.MySlot < 4))
            {

                playerCharmDes[UserMgr.getInstance.MySlot].GetComponent<PlayerCharm>().SetOtherPlayerData(UserMgr.getInstance._byCharmLevel);
            }

        }
	}
	#region 升级特效
	private void OnClickCharmkOK()
	{
		// Subtracts the count that opening the popup added.
		PopupMask.popupCount--;	
		PanelCharmUp.SetActive(false);
	}
	#endregion
	private void OnClickCharmkinviteResume()
	{
        PopupMask.popupCount--;		
		Panelinvite.SetActive(false);
	}
	#region 邀请设置
	public void Init()
	{	
		// byForbidInvite 0 shows inviteOnBtutton and any other value shows inviteOffBtutton.
		// inviteOff and inviteOn keep the same pairing.
		if(UserMgr.getInstance.byForbidInvite == 0)
		{
			inviteOffBtutton.SetActive(false);			
			inviteOnBtutton.SetActive(true);
		}
		else {
			inviteOffBtutton.SetActive(true);
			inviteOnBtutton.SetActive(false);
		}
	}
	private void inviteOff()
	{
		UserMgr.getInstance.byForbidInvite = 0;
		inviteOffBtutton.SetActive(false);
		inviteOnBtutton.SetActive(true);

		// Sends the background volume together with the invite flag, so both settings travel in
		// the same 700/27 request.
		Singleton<ClientSocket>.instance.SendMessage(700, 27, (byte)UserMgr.getInstance.BGVolume, UserMgr.getInstance.byForbidInvite);
	}
	private void inviteOn()
	{
		UserMgr.getInstance.byForbidInvite = 1;
		inviteOffBtutton.SetActive(true);
		inviteOnBtutton.SetActive(false);

		Singleton<ClientSocket>.instance.SendMessage(700, 27, (byte)UserMgr.getInstance.BGVolume,UserMgr.getInstance.byForbidInvite);
	}
	#endregion

	public byte selectSlot
	{
		get
		{
			// The unboxing cast needs selectedItem to hold a boxed byte. With no selection the
			// slot falls back to 0.
			if(slotContents!= null && slotContents.selectedItem != null)
			{
				return (byte)slotContents.selectedItem;
			}
			return 0;
		}
	}
	public LookPlayerInformationManager.LookPlayerInformation selectLookPlayer
	{
		get
		{
			return Singleton<LookPlayerInformationManager>.instance[selectSlot];
		}
	}
	private void OnLookOnListClick(GameObject go)
	{
		// The sprite name picks the action. "User" opens the spectator's menu. "Open" and "Close"
		// send 1000/12 with 1 or 2, and OnKickoutClick sends the same message with 0.
		if (go.GetComponent<UISprite>().spriteName == "User")
		{
			// Hides every other pop menu first, so only the selected spectator's menu is shown.
			Singleton<LookPlayerInformationManager>.instance.HideAllPopMenu();
			selectLookPlayer.isPopMenu = true;
			PopupMask.autoCheckUp = false;
			PopupMask.popupCount++;
		}
		else if (go.GetComponent<UISprite>().spriteName == "Open")
		{
			Singleton<ClientSocket>.instance.SendMessage(1000, 12, selectSlot, 1);
		}
		else if (go.GetComponent<UISprite>().spriteName == "Close")
		{
			Singleton<ClientSocket>.instance.SendMessage(1000, 12, selectSlot, 2);
		}
	}
	private void OnKickoutClick(GameObject go)
	{
		// Undoes the popup state that the "User" branch of OnLookOnListClick set.
		Singleton<ClientSocket>.instance.SendMessage(1000, 12, selectSlot, (byte)0);
		PopupMask.popupCount--;
		Singleton<LookPlayerInformationManager>.instance[selectSlot].isPopMenu = false;
		PopupMask.autoCheckUp = true;
	}
	private IEnumerator OnViewClick(GameObject go)
	{
		Singleton<LookPlayerInformationManager>.instance[selectSlot].isPopMenu = false;
		PopupMask.autoCheckUp = true;
	    UserMgr.getInstance.byUserCoupleState = 0;
        UserMgr.getInstance.byStatePlayerInfo = 2;
		PopupMask.popupCount--;
		// Opens the info panel first, then waits 0.3 s before requesting the player's details.
		// selectLookPlayer is read after the wait, so it uses the selection at that moment.
		ButtonGender.SendMessage("OnClick");
		yield return new WaitForSeconds(0.3f);
		Singleton<ClientSocket>.instance.SendMessage(700, 9, selectLookPlayer.LKNickName);
		UserMgr.getInstance.TargetName = selectLookPlayer.LKNickName;
	}
	private void OnSwitchClick(GameObject go)
	{
		// In a wedding room no request is sent. The notice text depends on whether MySlot is past
		// the two dancer seats.
		if (ModelLocator.getInstance.byRoomType == 1)
		{
			PanelNotice.gameObject.SetActive(true);
			PanelNotice.GetComponent<NoticeDlg>().showDlgState(NoticeDlgState.STATE_OK_ONLY);

			if(UserMgr.getInstance.MySlot > 1)
			{
				NoticeText.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_SWITCH_CLICK_TIP1];
			}
			else
			{
				NoticeText.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_SWITCH_CLICK_TIP2];
			}

			PopupMask.popupCount++;
		}
		else
		{
			Singleton<ClientSocket>.instance.SendMessage(1000, 22);
		}
	}
	/// <summary>
	/// iResult 0 means a seat change happened. Results 1 to 4 each show their own prompt. The
	/// spectator count label is refreshed on every result.
	/// </summary>
	private void RM_CHANGE_STATE_ACK(Message msg)
	{
		msg.Clear();
		int iResult = 0;
		msg.Pop(ref iResult);

		byte bySlot = 0;
		byte byCharmLevel = 0;
		byte byMasterSlot = 0;
		int djItemCode = 0;

		if (iResult == 0)
		{
			// The second byte is the slot being moved to. bySlot is the slot being moved from.
			msg.Pop(ref bySlot).Pop(ref byCharmLevel).Pop(ref byMasterSlot).Pop(ref djItemCode);

			by_MasterSlot = byMasterSlot;
            UserMgr.getInstance.MasterSlot = byMasterSlot;

			int playerMaxCount;
			// Room types 0 and 2 have four dancer seats. Any other type has two and shows
			// MarryCondition.
			if (ModelLocator.getInstance.byRoomType == 0 || ModelLocator.getInstance.byRoomType == 2)
			{
				playerMaxCount = 4;
				MarryCondition.SetActive(false);
			}
			else
			{
				playerMaxCount = 2;
				MarryCondition.SetActive(true);
			}


			if (by_MySlot < playerMaxCount)
			{
				if (byMasterSlot == by_MySlot)
				{
					Master[by_MySlot].spriteName = "Master";
				}
				else
				{
					Master[by_MySlot].spriteName = "Empty";
				}
			}
			Master[byMasterSlot].spriteName = "Master";
			// Example: room type 0, bySlot 1, target 5. Since 5 > 3, a dancer moves to the
			// spectators. A target of 2 would take the else branch instead (spectator to seat).
			if (byCharmLevel > playerMaxCount - 1)
			{
				// The spectator info, _lookPlayer and _DiUser are all updated so each keeps
				// matching the new slot layout. The moved User's bySlot is rewritten to the target
				// slot.
				Singleton<LookPlayerInformationManager>.instance.swap(bySlot, byCharmLevel);
				if (bySlot < playerMaxCount)
				{
                    _DiUser.Remove(bySlot);
				}
                User user = new User();
                user = _lookPlayer[bySlot];
                _lookPlayer[bySlot] = _lookPlayer[byCharmLevel];
                user.bySlot = byCharmLevel;
                _lookPlayer[byCharmLevel] = user;
				DestroyRoomPlayer(bySlot);

				// Removes the first child of the seat's transform, where OnDJLoadFinish parents
				// the DJ item.
				if (player[bySlot].transform.childCount > 0)
				{
					DestroyImmediate(player[bySlot].transform.GetChild(0).gameObject);
				}

				DestroyRoomPlayer(bySlot);
				SetLookPlayer(byCharmLevel);
				// The seat left behind shows its free-seat marker again.
				OpenSlotState(bySlot,true);


			}
			else
			{
				// A pop menu still open for the spectator who left is closed, and the popup count
				// is reset to 0.
				if(Singleton<LookPlayerInformationManager>.instance[bySlot].isPopMenu)
				{
					Singleton<LookPlayerInformationManager>.instance[bySlot].isPopMenu = false;
					PopupMask.popupCount = 0;
				}
				Singleton<LookPlayerInformationManager>.instance.swap(bySlot, byCharmLevel);
                User user = new User();
                user = _lookPlayer[bySlot];
                _lookPlayer[bySlot] = _lookPlayer[byCharmLevel];
                user.bySlot = byCharmLevel;
                _lookPlayer[byCharmLevel] = user;

                // The new dancer goes into _DiUser with the DJ item from this packet, which the
                // foot-effect check below reads.
                _DiUser[byCharmLevel] = _lookPlayer[byCharmLevel];
                _DiUser[byCharmLevel].dwDJItemcode = djItemCode;
				DestroyLookPlayer(bySlot);
				SetRoomPlayer(byCharmLevel);
				if (djItemCode != 0)
				{
                    // The DJ item is loaded only for a slot within the room's seat count, with the
                    // dancer's transform as its parent.
                    if (byCharmLevel < (ModelLocator.getInstance.byRoomType == 1 ? 2 : 4))
                    {
                        Singleton<AssetManager<GameObject>>.instance.folder = "AvatarPart/Prefabs";
                        Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, djItemCode.ToString(), OnDJLoadFinish, new object[] { player[byCharmLevel].transform });
                    }
				}

                // A VIP tier whose strFoothalo entry is "0" has no foot effect. A player with an
                // equipped foot halo also gets none.
                if (Singleton<VIPManager>.instance.strFoothalo[_DiUser[byCharmLevel].byVIP] != "0" && !UserMgr.getInstance.isEquipFootHalo(_DiUser[byCharmLevel]))
				{
					LoadFootEffect(byCharmLevel);
				}
				OpenSlotState(byCharmLevel,false);
				
			}

			int playmax = 0;
			// playmax reads _byRoomType and stays 0 for any type other than 0, 1 or 2, and in that
			// case the seat loop below does nothing.
			if (ModelLocator.getInstance._byRoomType == 0 || ModelLocator.getInstance._byRoomType == 2)
			{
				playmax = 4;
			}
			else if (ModelLocator.getInstance._byRoomType == 1)
			{
				playmax = 2;
			}
			
			if (Singleton<LookPlayerInformationManager>.instance[byMasterSlot].LKNickName == UserMgr.getInstance.UserName)
			{
				BtnStart.SetActive(true);
				BtnReady.SetActive(false);
				BtnCancel.SetActive(false);
				BtnReadyGray.SetActive(false);
				ButtonEnter.SetActive(false);
				ButtonLookOn.SetActive(true);
				ButtonInvite.SetActive(true);
				Charge.SetActive(true);
				ChargeOff.SetActive(false);

                UserMgr.getInstance.MySlot = UserMgr.getInstance.MasterSlot;
			}
			if (Singleton<LookPlayerInformationManager>.instance[byCharmLevel].LKNickName == UserMgr.getInstance.UserName)
			{
				by_MySlot = byCharmLevel;
				BtnStart.SetActive(false);
				BtnReady.SetActive(false);
				BtnCancel.SetActive(false);
				BtnReadyGray.SetActive(true);
   
				ButtonEnter.SetActive(true);
				ButtonLookOn.SetActive(false);
				ChargeOff.SetActive(true);
				Charge.SetActive(false);

				for (byte i = 0; i < playmax; i++)
				{
					if (Singleton<LookPlayerInformationManager>.instance[i].LKNickName == UserMgr.getInstance.UserName)
					{
						BtnStart.SetActive(false);
						BtnReady.SetActive(true);
						BtnCancel.SetActive(false);
						BtnReadyGray.SetActive(false);

						ButtonEnter.SetActive(false);
						ButtonLookOn.SetActive(true);
						Charge.SetActive(true);
						ChargeOff.SetActive(false);
					}
				}
			}
			else if (Singleton<LookPlayerInformationManager>.instance[bySlot].LKNickName == UserMgr.getInstance.UserName)
			{
				by_MySlot = bySlot;
			}
			// Repeats the host marker update now that by_MySlot may have changed. The host's ready
			// sprite is cleared because the host does not ready up.
			if (by_MySlot < playerMaxCount)
			{
				if (byMasterSlot == by_MySlot)
				{
					Master[by_MySlot].spriteName = "Master";
				}
				else
				{
					Master[by_MySlot].spriteName = "Empty";
				}
			}
			Master[byMasterSlot].spriteName = "Master";
			Ready[byMasterSlot].spriteName = "Empty";
			if (UserMgr.getInstance.MySlot == bySlot)
			{
                UserMgr.getInstance.MySlot = byCharmLevel;
			}
		}
		else if (iResult == 1)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_CHANGE_STATE_ACK_TIP1], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, (byte)0, 0, null);
			PopupMask.popupCount++;
		}
		else if (iResult == 2)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_CHANGE_STATE_ACK_TIP2], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, (byte)0, 0, null);
			PopupMask.popupCount++;
		}
		else if (iResult == 3)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_CHANGE_STATE_ACK_TIP3], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, (byte)0, 0, null);
			PopupMask.popupCount++;
		}
		else if (iResult == 4)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_CHANGE_STATE_ACK_TIP4], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, (byte)0, 0, null);
			PopupMask.popupCount++;
		}
		LabelLookOnnum.text = Singleton<LookPlayerInformationManager>.instance.LookOnNum().ToString();
	}
	#region TaskOnline
 
    private void OpenTaskOnline()
    {
        PanelTaskOnline.SetActive(true);
        ExtendLobby.SetActive(false);
        PopupMask.popupCount++;
    }

 
	private void MSG_GUIDE_GET_STEP_ID_ACK(Message msg)
	{
		int nBigStepID = 0;
		int nSmallStepID = 0;
		int nID = 0;//新手引导的ID
		byte tasksize = 0;
		int taskID = 0;//task_id
		msg.Clear();
		// Only the last task ID of the list is kept, because each pop overwrites taskID. An empty
		// list leaves it at 0.
		msg.Pop(ref nBigStepID).Pop(ref nSmallStepID).Pop(ref nID).Pop(ref tasksize);
		for (byte i = 0; i < tasksize; i++)
		{
            msg.Pop(ref taskID);
		}
        UserMgr.getInstance._nBigStepID = nBigStepID;
        UserMgr.getInstance._nSmallStepID = nSmallStepID;
        UserMgr.getInstance._nID = nID;
		TaskMgr.getInstance.nTaskID = taskID;

		//处理任务
		if (nID == 1)
		{
			UserMgr.getInstance._nID = 3;
		}
		else if (nID == 23)
		{
			UserMgr.getInstance._nID = 25;
		}
		if (UserMgr.getInstance._nID == 35)
		{
			UserMgr.getInstance._nID = 37;
		}
	}

	#endregion
	private IEnumerator OpenUserInfoDialog(GameObject player)
	{
		// A click on a spectator (parent name containing "Look") does nothing. A click on my own
		// dancer opens my info panel.
		if(player.transform.parent.name.IndexOf("Look") != -1)
		{
			yield return null;
		}
		else if (player.name == UserMgr.getInstance.UserName)
		{
            UserMgr.getInstance.byUserCoupleState = 0;
            UserMgr.getInstance.byStatePlayerInfo = 0;
			ButtonGender.SendMessage("OnClick");
			yield return new WaitForSeconds(0.3f);
			UserMgr.getInstance.TargetName = UserMgr.getInstance.UserName;
		}
		else
		{
			isInteractive = true;
			InteractiveName = player.name;
			// The seat comes from the parent's name, for example "Player3" gives 2. A parent name
			// with other text makes int.Parse throw.
			selectnum = int.Parse(player.transform.parent.name.Replace("Player", string.Empty)) - 1;
            
			// The detail ack sees isInteractive set here and then shows the menu at
			// Interactive[selectnum].
			Singleton<ClientSocket>.instance.SendMessage(700, 9, player.name);
		}
        Singleton<NormalStateManager>.instance.state = gameObject;
    }
 private void MG_MRGAPP_REQ()
 {
	 // With no player chosen only a prompt is shown and the 3000/0 request is not sent.
	 if(InteractiveName == string.Empty)
	 {
		 PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_441],new Vector3(0,90,-250),PanelNotice.transform.parent.gameObject,0,0,null);
		 return;
	 }
	 Singleton<ClientSocket>.instance.SendMessage(3000, 0, InteractiveName);
 }
	void MSG_MG_MRGAPP_ACK(Message msg)
	{
		msg.Clear();
		int num = 0;
		string name = string.Empty;
		msg.Pop(ref num).Pop(ref name);
		// Results 0 to 5 each show their own prompt. Any other value shows nothing.
		if(num == 0)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_442],new Vector3(0,90,-250),PanelNotice.transform.parent.gameObject,(byte)0,0,null);
		}
		else if(num == 1)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_MG_MRGAPP_ACK_TIP1],new Vector3(0,90,-250),PanelNotice.transform.parent.gameObject,(byte)0,0,null);
		}
		else if(num == 2)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_MG_MRGAPP_ACK_TIP2],new Vector3(0,90,-250),PanelNotice.transform.parent.gameObject,(byte)0,0,null);
		}else if(num == 3)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_MG_MRGAPP_ACK_TIP3],new Vector3(0,90,-250),PanelNotice.transform.parent.gameObject,(byte)0,0,null);
		}else if(num == 4)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_446],new Vector3(0,90,-250),PanelNotice.transform.parent.gameObject,(byte)0,0,null);
		}else if(num == 5)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_ROOM_MG_MRGAPP_ACK_TIP4],new Vector3(0,90,-250),PanelNotice.transform.parent.gameObject,(byte)0,0,null);
		}
	}
	private void OnAddFriendClick()
	{
		// 700/23 adds the chosen player as a friend and OnDelFriendClick's 700/25 removes one.
		// Both close the menu and lower the popup count.
		Singleton<ClientSocket>.instance.SendMessage(700, 23, InteractiveName);
		PopupMask.popupCount--;
		Interactive[selectnum].SetActive(false);
	}
	private void OnChatClick()
	{
		if (null == PanelChat) return;
		PanelChat.gameObject.SetActive(true);
		// "Inital" is sent before SetPlayer so the chat panel is set up before the target is
		// given.
		PanelChat.SendMessage("Inital");
		
		PanelChat.SetPlayer(InteractiveName);
		Interactive[selectnum].SetActive(false);
		PopupMask.popupCount--;
	}
	private void OnDelFriendClick()
	{
		Singleton<ClientSocket>.instance.SendMessage(700, 25, InteractiveName);
		PopupMask.popupCount--;
		Interactive[selectnum].SetActive(false);
	}
	private void OnAFlowerClick()
	{
		// The wardrobe request reads PlayerInfoName, so it has to be set first.
		UserMgr.getInstance.PlayerInfoName = InteractiveName;
		Singleton<BackpackManager>.instance.OnHoWardrobeItemReq();
		Interactive[selectnum].SetActive(false);
	}
	private void OnInKickoutClick()
	{
		// Only the host may kick. Anyone else gets a prompt and the menu closes.
		if (by_MySlot != by_MasterSlot)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_234], new Vector3(0, 90, -250), PanelNotice.transform.parent.gameObject, (byte)0, 0, null);
			PopupMask.popupCount--;
			Interactive[selectnum].SetActive(false);
			return;
		}
		byte byslot = 0;
        // Finds the seat by matching the stored nickname among seats 0 to 3 in _DiUser.
        for (int i = 0; i < 4; i++)
        {
            if (_DiUser.ContainsKey(i) && _DiUser[i].strNick != string.Empty && _DiUser[i].strNick == InteractiveName)
            {
                byslot = (byte)i;
                break;
            }
        }
			Singleton<ClientSocket>.instance.SendMessage(1000, 12, byslot, (byte)0);
			PopupMask.popupCount--;
			Interactive[selectnum].SetActive(false);
	}
	private void OnInterFamilyClick()
	{
		Singleton<ClientSocket>.instance.SendMessage(5500, 8, InteractiveName);
	}
	private IEnumerator OnInterViewClick()
	{
		Interactive[selectnum].SetActive(false);
	    UserMgr.getInstance.byUserCoupleState = 0;
        UserMgr.getInstance.byStatePlayerInfo = 2;
		PopupMask.popupCount--;
		ButtonGender.SendMessage("OnClick");
		yield return new WaitForSeconds(0.3f);
		Singleton<ClientSocket>.instance.SendMessage(700, 9, InteractiveName);
		// Besides the 700/9 detail request, this also sends 5000/58 for the same name, which the
		// spectator menu's view does not.
		Singleton<ClientSocket>.instance.SendMessage(5000, 58, InteractiveName);
		UserMgr.getInstance.TargetName = InteractiveName;
	}
	private void OnPupUpClick()
	{
		Interactive[selectnum].SetActive(false);
		PopupMask.popupCount--;
	}
	private void MSG_XG_USERDETAIL_ACK(Message msg)
	{
		msg.Clear();
		int dwResult = 0;
		int dwUserIndex = 0;
		string strSID = string.Empty;
		string strNick = string.Empty;
		byte bySex = 0;
		ushort sLevel = 0;
		int nExp = 0;
		int nCash = 0;
		int nScore = 0;
		int nRCash = 0;
		int nRanking = 0;
		int nEntertainment = 0;

		msg.Pop(ref dwResult);
		// isFriend is reset first, so a failed lookup shows the add-friend button.
		isFriend = 0;
		if(dwResult == 0)
		{
			byte byVIP = 0;
			int dwGMLev = 0;
			int CUP = 0;
			byte byCadastral = 0;
			string strInfo1 = string.Empty;
			string strInfo2 = string.Empty;
			string strInfo3 = string.Empty;
			string strInfo4 = string.Empty;
			string strInfo5 = string.Empty;
			byte byInfo1 = 0;
			int nInfo1 = 0;
			byte byInfo2 = 0;
			string strCoupleNick = string.Empty;
			ushort wInfo1 = 0;
			ushort wInfo2 = 0;
			ushort wInfo3 = 0;
			ushort wInfo4 = 0;
			ushort wInfo5 = 0;
			ushort wInfo6 = 0;
			int nInfo2 = 0;
			int nInfo3 = 0;
			byte byInfo3 = 0;
			int nInfo4 = 0;
			int nInfo5 = 0;
			int nInfo6 = 0;
			int nInfo7 = 0;
			int nInfo8 = 0;
			int nInfo9 = 0;
			int nlen = 0;
			// The fields must be popped in exactly this order to reach nlen and the fields after
			// it, even though most of them are not used here.
			msg.Pop(ref dwUserIndex).Pop(ref strSID).Pop(ref strNick).Pop(ref bySex).Pop(ref byVIP).Pop(ref byCadastral).Pop(ref dwGMLev)
				.Pop(ref strInfo1).Pop(ref strInfo2).Pop(ref strInfo3).Pop(ref strInfo4).Pop(ref strInfo5)
				.Pop(ref byInfo1).Pop(ref sLevel).Pop(ref nExp).Pop(ref nCash).Pop(ref nScore).Pop(ref nRCash).Pop(ref nRanking)
				.Pop(ref nEntertainment).Pop(ref CUP).Pop(ref nInfo1)
				.Pop(ref byInfo2).Pop(ref strCoupleNick).Pop(ref wInfo1).Pop(ref wInfo2).Pop(ref wInfo3).Pop(ref wInfo4).Pop(ref wInfo5).Pop(ref wInfo6)
				.Pop(ref nInfo2).Pop(ref nInfo3).Pop(ref byInfo3).Pop(ref nInfo4).Pop(ref nInfo5).Pop(ref nInfo6).Pop(ref nInfo7).Pop(ref nInfo8)
				.Pop(ref nInfo9).Pop(ref nlen);
			int temp = 0;
			int temp1 = 0;
			// The nlen pairs are read and dropped only to move the read position to isFriend.
			for(int i=0;i<nlen;i++)
			{
				msg.Pop(ref temp1).Pop(ref temp);
			}
			byte temp2 = 0;
			byte temp3 = 0;
			ushort USERBANK = 0;
			ushort CUPBANK = 0;
			int meili = 0;
			msg.Pop(ref isFriend).Pop(ref temp2).Pop(ref temp3).Pop(ref USERBANK).Pop(ref CUPBANK).Pop(ref meili);


            // Only details about myself update the couple nickname and RCash.
            if (UserMgr.getInstance.UserName == strNick)
            {

                UserMgr.getInstance.strCoupleNick = strCoupleNick;
                UserMgr.getInstance.RCash = nRCash;
            }

		}
        // Runs only for a request made by OpenUserInfoDialog. The flag is cleared so view requests
        // don't reopen the menu.
        if (isInteractive )
        {
            isInteractive = false;
            if (isFriend == 1)
            {
                Interactive[selectnum].transform.Find("ButtonAddFriend").gameObject.SetActive(false);
                Interactive[selectnum].transform.Find("ButtonDelFriend").gameObject.SetActive(true);
            }
            else
            {
                Interactive[selectnum].transform.Find("ButtonAddFriend").gameObject.SetActive(true);
                Interactive[selectnum].transform.Find("ButtonDelFriend").gameObject.SetActive(false);
            }
            // Activates the chosen seat's menu and hides the others.
            foreach (GameObject go in Interactive)
            {
                go.SetActive(go == Interactive[selectnum]);
            }
        }
		// The popup count rises on every detail ack, including failed ones.
		PopupMask.popupCount++;

	}
 
	private void MSG_GUIDE_GET_SET_ID_ACK(Message msg)
	{
		msg.Clear();

		byte result = 0;
		msg.Pop(ref result);
	}
    private void OnNoticeTipUseClick()
    {
        PanelToolDlg.SendMessage("OnNoticeTipUseClick");
    }
    private void OnNoticeTipUnUseClick()
    {
        PanelToolDlg.SendMessage("OnNoticeTipUnUseClick");
    }
    private void SetRingPic(int slot, int level)
	{
		// Levels 0 to 14 become two-digit sprite names, for example 7 gives "07". Any other level
		// leaves the ring picture as it is.
		if (level >= 0 && level <= 14)
		{
			ringPic[slot].gameObject.SetActive(true);
            ringPic[slot].spriteName = level.ToString().PadLeft(2, '0');
		}
	}

    private void HideRingPic(int slot)
    {
        ringPic[slot].gameObject.SetActive(false);
    }
    private void OpenFirstDlg()
    {
        // Asks for the first-pay state. XG_CHECK_FIRST_PAY_ACK fills the panel.
        Singleton<ClientSocket>.instance.SendMessage(700, 119);
        PanelFirst.SetActive(true);
        PopupMask.popupCount++;
    }
    private void OnFirstClose()
    {
        PanelFirst.SetActive(false);
        PopupMask.popupCount--;
    }
    private void XG_CHECK_FIRST_PAY_ACK(Message msg)
    {
        msg.Clear();
        byte result=0;
        int num = 0;
        int[] itemcode=new int[5];
        int[] itemNum=new int[5];
        int[] itemDay=new int[5];

        msg.Pop(ref result).Pop(ref num);
        UserMgr.getInstance.byFirstPayState = result;
        // Every entry is popped so the read position stays aligned, but only the first five are
        // kept.
        for (int i = 0; i < num; i++)
        {
            int code = 0;
            int count = 0;
            int day = 0;
            msg.Pop(ref code).Pop(ref count).Pop(ref day);
            if (i < itemcode.Length)
            {
                itemcode[i] = code;
                itemNum[i] = count;
                itemDay[i] = day;
            }
        }
        // Clamps num to the five stored slots. A bubble sort then orders the entries by item code,
        // moving each count and day with its code. For example, codes 30, 10, 20 become 10, 20,
        // 30.
        num = Mathf.Min(num, itemcode.Length);
        for (int i = 0; i < num - 1; i++)
        {
            for (int j = 0; j < num - i - 1; j++)
            {
                if (itemcode[j] > itemcode[j + 1])
                {
                    int temp = itemcode[j + 1];
                    itemcode[j + 1] = itemcode[j];
                    itemcode[j] = temp;

                    int temp1 = itemNum[j + 1];
                    itemNum[j + 1] = itemNum[j];
                    itemNum[j] = temp1;

                    int temp2 = itemDay[j + 1];
                    itemDay[j + 1] = itemDay[j];
                    itemDay[j] = temp2;
                }
            }
        }
        for (int i = 0; i < num; i++)
        {
            PanelFirstPayPic[i].resourceName = itemcode[i].ToString();
            PanelFirstPayName[i].text = Singleton<ItemInformationManager>.instance[itemcode[i]].itemName;
            // -1 marks a missing count or duration. Both -1 uses TIP1. A count of -1 uses TIP2
            // with the days. A day of -1 appends "x" and the count. With both set, only the name
            // is shown.
            if (itemNum[i] == -1 && itemDay[i] == -1)
            {
                PanelFirstPayName[i].text += UserMgr.getInstance.languageReader[LanguageKey.STATE_COMMUNITY_HALL_CHECK_FIRST_PAY_ACK_TIP1];
            }
            else if(itemNum[i] == -1)
            {
                PanelFirstPayName[i].text += string.Format(UserMgr.getInstance.languageReader[LanguageKey.STATE_COMMUNITY_HALL_CHECK_FIRST_PAY_ACK_TIP2], itemDay[i]);
            }
            else if(itemDay[i]==-1)
            {
                PanelFirstPayName[i].text += "\nx" + itemNum[i];
            }
        }
        // Result 0 shows the top-up button and 1 shows the claim button. Any other value changes
        // neither.
        if (result == 0)
        {
            FirstPayChongzhi.SetActive(true);
            FirstPayLingqu.SetActive(false);
        }
        else if (result == 1)
        {
            FirstPayChongzhi.SetActive(false);
            FirstPayLingqu.SetActive(true);
        }
    }
    private void OnFirstTopUp()
    {
        PanelFirst.SetActive(false);
    }
    private void OnFirstReceive()
    {
        // Sends the claim request as 700/116 with byte 1 and the string "0".
        Singleton<ClientSocket>.instance.SendMessage(700, 116, (byte)1, "0");
    }
#endregion
}
#endregion
