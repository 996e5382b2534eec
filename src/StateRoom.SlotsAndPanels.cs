/*
 * Handles room-side server replies (slot open/close, bans, chat, level-ups, invites, badge counts)
 * and drives the room's popups for scene choice, song choice, music volume, tools and check-in.
 * Every handler calls Clear on the message and then pops its fields in a fixed order, so that
 * order must match what the server sends. Handlers share the _DiUser map from slot to user, the
 * by_MySlot/by_MasterSlot pair that limits some actions to the host, and the PopupMask.popupCount
 * counter, which opening code raises and closing code lowers. The number of play slots depends on
 * byRoomType: 2 when it is 1, otherwise 4.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Common;
using Network;
using Audio;

/// <summary>
/// 进入房间统一控制
/// </summary>
public partial class StateRoom : EventBehaviour
{
	#region Network
	/// <summary>
	/// Reads slot, state and host flag. State 0 means the slot was vacated, 1 means the host closed
	/// it, 2 means the host opened it. Slots below the play-slot limit hold room players and higher
	/// ones hold spectators; for example, with byRoomType 1, slot 3 goes to DestroyLookPlayer.
	/// </summary>
	void MSG_RM_SLOTCTRL_ACK(Message msg)
	{
		msg.Clear();
		byte bySlot = 0, byState = 0, bIsHost = 0;
		msg.Pop(ref bySlot).Pop(ref byState).Pop(ref bIsHost);
		// The vacated slot is reset to Open with no nickname for both play and spectator slots.
		if (byState == 0)
		{
            if (bySlot < ((ModelLocator.getInstance.byRoomType == 1) ? 2 : 4))
            {
                DestroyRoomPlayer(bySlot);

                OpenSlotState(bySlot, true);  //打开 
            }
            else
            {
                DestroyLookPlayer(bySlot);
            }

			Singleton<LookPlayerInformationManager>.instance[bySlot].LKState = LookPlayerInformationManager.LookPlayerState.Open;
		    Singleton<LookPlayerInformationManager>.instance[bySlot].LKNickName = String.Empty;
		

		    // When the host flag is set, the room type falls back to 0, and a loaded "wscene" is
		    // swapped for the waiting-room scene.
		    if (bIsHost == 1)
		    {
		         ModelLocator.getInstance.byRoomType = 0;

		         if (GameObject.Find("wscene(Clone)") != null)
		         {
		             GameObject.DestroyImmediate(GameObject.Find("wscene(Clone)"));
		             Singleton<AssetManager<GameObject>>.instance.Unload("wscene", OnSceneLoadFinish);
		
					chuanName = "lovegirl_waitingroom";
					// folder is a field on the shared asset manager, so it must be set before
					// LoadAsset or the asset is looked up in whatever folder was set last.
					Singleton<AssetManager<GameObject>>.instance.folder = "Scene3D";
					Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, chuanName, OnSceneLoadFinish, new object[] { false });
		             Singleton<LogManager>.instance.DebugLogWarning("Loading Room 3D");
		         }
		    }
            // Runs for every vacated slot; removing a key that is not in the dictionary just
            // returns false.
            _DiUser.Remove(bySlot);
		}
		else if (byState == 1)  //房主关闭位置
		{
			Singleton<LookPlayerInformationManager>.instance[bySlot].LKState = LookPlayerInformationManager.LookPlayerState.Close;
            if (bySlot < ((ModelLocator.getInstance.byRoomType == 1) ? 2 : 4))
            {
                // Only play slots below startLookPlayer get the closed visual; the look-info state
                // above is updated for every slot.
                if (bySlot < Singleton<LookPlayerInformationManager>.instance.startLookPlayer)
                {
                    OpenSlotState(bySlot, false);

                    // The closed-slot marker is toggled only if it carries a MeshRenderer.
                    if (CloseSlotGo[bySlot].GetComponent<MeshRenderer>() != null)
                    {
                        CloseSlotGo[bySlot].SetActive(true);
                    }
                }
            }
		}
		else if (byState == 2)  //房主开启
		{
			Singleton<LookPlayerInformationManager>.instance[bySlot].LKState = LookPlayerInformationManager.LookPlayerState.Open;

            if (bySlot < ((ModelLocator.getInstance.byRoomType == 1) ? 2 : 4))
            {
                if (bySlot < Singleton<LookPlayerInformationManager>.instance.startLookPlayer)
                {
                    OpenSlotState(bySlot, true);

                    if (CloseSlotGo[bySlot].GetComponent<MeshRenderer>() != null)
                    {
                        CloseSlotGo[bySlot].SetActive(false);
                    }
                }
            }
		}
		// The spectator count is refreshed after every state, including states other than 0 to 2.
		LabelLookOnnum.text = Singleton<LookPlayerInformationManager>.instance.LookOnNum().ToString(); 
	}

	/// <summary>
	/// The payload is not read; any ban reply starts the leave sequence.
	/// </summary>
	void RM_BAN_ACK(Message msg)
	{
		msg.Clear();
		StartCoroutine(BanOutRoom());
	}

	/// <summary>
	/// Pops nickname, a byte and the content in that order; the nickname is only logged and the
	/// content goes to the chat label.
	/// </summary>
	private void MSG_CHATT_ACK(Message msg)
	{
		msg.Clear();
		string str = string.Empty;
		string strC = string.Empty;
		byte bRelax = 0;
		
		msg.Pop(ref str).Pop(ref bRelax).Pop(ref strC);
		Singleton<LogManager>.instance.DebugLogWarning("nick=" + str + "_strContent=" + strC);
		StartCoroutine(ShowChatContent(strC));
	}
	#endregion

	/// <summary>
	/// Shows the ban prompt, waits 2 seconds so it can be read, then marks the move from room to
	/// lobby and starts preloading the lobby scene.
	/// </summary>
	IEnumerator BanOutRoom()
	{
		PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_233],
			new Vector3(0, 90.0f, -250.0f),
			PanelNotice.transform.parent.gameObject, 0, 0);

		yield return new WaitForSeconds(2);
		ModelLocator.getInstance.PreState = State.StateRoom;
		ModelLocator.getInstance.CurState = State.StateLobby;
		ModelLocator.getInstance.LoadName = "StateLobby";
		StartCoroutine(Preload.PreloadScene());
	}

	/// <summary>
	/// Each call blanks the label 2 seconds after it started, even if a newer message has replaced
	/// the text in the meantime.
	/// </summary>
	IEnumerator ShowChatContent(string str)
	{
		ChatContent.text = str;
		yield return new WaitForSeconds(2);
		ChatContent.text = string.Empty;
	}

	void SelectSceneDlg()
	{
        // In room type 1 the scene dialog never opens, for host or guest.
        if (ModelLocator.getInstance.byRoomType == 1)
        {
            //...亲子模式点选场景无效
            return;
        }

		// Only the host opens the dialog; the popupCount increment is balanced by CloseSceneDlg.
		if (by_MySlot == by_MasterSlot)
		{
			PanelScene.SetActive(true);
			PopupMask.popupCount++;
		}
	}

    //点击设置音量
	void OpenPanelMusic()
	{
		PanelMusic.SetActive(true);

		// Init runs after activation so the sound control starts from the current settings while
		// the lobby extension is hidden.
		PanelMusic.GetComponent<SoundControl>().Init();
		ExtendLobby.SetActive(false);
    }

    private void OnXG_GVLIVE_ACK(Message message)
    {
        message.Clear();

        Int32 val = -1;
      
        message.Pop(ref val);

        // Only a value of 1 shows the live button; any other value leaves it in its current state.
        if (val == 1)
        {
            btnPlatform.SetActive(true);

            btnPlatform.GetComponentInChildren<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.MENU_BUTTON_TV_LIVE];
        }
    }

    void OpenPanelNiuDan()
    {
        // Lowers the popup count without opening anything here.
        PopupMask.popupCount--;

        ExtendLobby.SetActive(false);
    }

	void CloseMusicPanel()
	{
        // scrollValue in 0..1 is scaled to a byte percentage and truncated; for example 0.756
        // gives 75.6, stored as 75.
        UIScrollBar MusicUIS = musicControl.GetComponent<UIScrollBar>();

        byte bMusicVolume = (byte)(MusicUIS.scrollValue * 100);

        // Only the music volume goes to the server, together with the current invite flag; the
        // sound volume is only stored locally below.
        Singleton<ClientSocket>.instance.SendMessage((ushort)NETWORK_CMD.CMD_GX, (byte)CMD_GX.CMD_GX_SET_PROPERTY_REQ, bMusicVolume, UserMgr.getInstance.byForbidInvite);

        PanelMusic.SetActive(false);

        UIScrollBar SoundUIs = soundControl.GetComponent<UIScrollBar>();

        byte bSoundVolume = (byte)(SoundUIs.scrollValue * 100);

        UserMgr.getInstance.BGVolume = bMusicVolume;
        UserMgr.getInstance.SoundVolume = bSoundVolume;
        UserMgr.getInstance.byForbidInvite = UserMgr.getInstance.byForbidInvite;

        // Local settings are written after the user values are updated, so they persist the new
        // volumes.
        UserMgr.getInstance.WriteGameSetting();
    }

    void CloseSceneDlg()
    {
        PanelScene.SetActive(false);
        PopupMask.popupCount--;
    }

    /// <summary>
    /// Hides all eight scene buttons and shows exactly one. Room type 1 shows button 5, a random
    /// map shows button 6, index 5 shows button 7, and any other index shows its own button (index
    /// 3 shows button 3). An index above 7 throws.
    /// </summary>
    void SetSceneBtn(int index)
    {
        SceneBtn[0].SetActive(false);
        SceneBtn[1].SetActive(false);
        SceneBtn[2].SetActive(false);
        SceneBtn[3].SetActive(false);
        SceneBtn[4].SetActive(false);
        SceneBtn[5].SetActive(false);
        SceneBtn[6].SetActive(false);
        SceneBtn[7].SetActive(false);

        if (ModelLocator.getInstance.byRoomType == 1)
        {
            SceneBtn[5].SetActive(true);
        }
        else if (ModelLocator.getInstance.byIsMapRand == 1)
        {
            SceneBtn[6].SetActive(true);
        }
        else if (index == 5)
        {
            SceneBtn[7].SetActive(true);
        }
        else
        {
            SceneBtn[index].SetActive(true);
        }
    }
    /// <summary>
    /// Guests get a notice and nothing is sent; only the host may send a ban request.
    /// </summary>
    void BanPlayer(GameObject player)
    {
        if (by_MySlot != by_MasterSlot)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_234], new Vector3(0, 90.0f, -250.0f), PanelNotice.transform.parent.gameObject, 0, 0);
            return;
        }
        byte banSlot = 0;
        // Searches play slots 0 to 3 for a user whose nickname equals the clicked object's name;
        // if none matches, banSlot stays 0 and the request names slot 0.
        for (int i = 0; i < 4; i ++)
        {
            if (_DiUser.ContainsKey(i) && _DiUser[i].strNick != String.Empty && _DiUser[i].strNick == player.name)
            {
                banSlot = (byte)i;
                break;
            }
        }
        Singleton<ClientSocket>.instance.SendMessage((ushort)NETWORK_CMD.CMD_AB, (byte)CMD_AB.CMD_AB_CMD_RM_BAN_REQ, banSlot, (byte)0);
    }

    /// <summary>
    /// Host-only. Opens the song panel and scrolls both pickers to the current choice.
    /// </summary>
    void OpenSongSelDlg(GameObject go)
    {
        if (by_MySlot == by_MasterSlot)
        {
            PanelSongBase.SetActive(true);
            // Each entry is 256 units wide, so the panel moves left and its clip window moves
            // right by the same amount; for SceneIndex 2 the x position is -762 and the clip x is
            // 512.
            DragSceneSelect.transform.localPosition = new Vector3(-250 - 256 * ModelLocator.getInstance.SceneIndex, DragSceneSelect.transform.localPosition.y, DragSceneSelect.transform.localPosition.z);
            DragSceneSelect.GetComponent<UIPanel>().clipRange = new Vector4(0 + 256 * ModelLocator.getInstance.SceneIndex, DragSceneSelect.GetComponent<UIPanel>().clipRange.y, DragSceneSelect.GetComponent<UIPanel>().clipRange.z, DragSceneSelect.GetComponent<UIPanel>().clipRange.w);
            DragModelSelect.transform.localPosition = new Vector3(-250 - 256 * ModelLocator.getInstance.by_SongDifficulty, DragModelSelect.transform.localPosition.y, DragModelSelect.transform.localPosition.z);
            DragModelSelect.GetComponent<UIPanel>().clipRange = new Vector4(0 + 256 * ModelLocator.getInstance.by_SongDifficulty, DragModelSelect.GetComponent<UIPanel>().clipRange.y, DragModelSelect.GetComponent<UIPanel>().clipRange.z, DragModelSelect.GetComponent<UIPanel>().clipRange.w);
            // Loads or reapplies the song list for the current category before the panel is shown.
            MSG_GX_SONG_STAR_INFO_REQ();
            Singleton<NormalStateManager>.instance.state = this.gameObject;
            PopupMask.popupCount++;

            // Moves the clicked button and its parent to the "2D" layer.
            go.transform.parent.gameObject.layer = LayerMask.NameToLayer("2D");
            go.layer = LayerMask.NameToLayer("2D");
        }
    }

    /// <summary>
    /// Linear search by display title; returns the value from GetSongNameByIndex for the first
    /// match, or 0 when no title matches.
    /// </summary>
    int GetSongID(string name)
    {
        for (int i = 0; i < Singleton<MusicInfoManager>.instance.count; i++)
        {
            if (Singleton<MusicInfoManager>.instance.GetSongTitleByIndex(i) == name)
            {
                return Singleton<MusicInfoManager>.instance.GetSongNameByIndex(i);
            }
        }

        return 0;
    }

    void ExitGame()
    {
        Application.Quit();
    }

    void OpenPartnerDlg()
    {
        ExtendLobby.SetActive(false);
    }

    void ChooseSongClick(GameObject go)
    {
        // The song index is the text after the last colon of the parent's name; for "song:12" that
        // is 12. With no colon, LastIndexOf gives -1 and the whole name is parsed. A non-numeric
        // name makes int.Parse throw.
        string resourcename = go.transform.parent.name;
        int index = resourcename.LastIndexOf(":");
        string name = resourcename.Substring(index + 1, resourcename.Length - index - 1);

        m_nSongIndex = int.Parse(name);
        // Every entry is reset to "Empty" and only the chosen index gets the selected marker, so
        // at most one entry is highlighted.
        for (int i = 0; i < backpackContentsSelect.stringContents.Count; i++)
        {
            backpackContentsSelect.stringContents[i] = "Empty";
        }
        backpackContentsSelect.stringContents[m_nSongIndex] = "xuanzhong1";
        musicTypeState = musicTypeStateCur;
        // Index 0 takes the current category's random mode; any other index is a fixed song.
        if (m_nSongIndex == 0)
        {
            ModelLocator.getInstance.byIsMusicRand = musicTypeState;
        }
        else
        {
            ModelLocator.getInstance.byIsMusicRand = SongType.NoRandom;
        }
        // Each branch clears the selection lists of the other three categories and keeps the one
        // for the current category; for ALL that kept list is sSongSelect. NoSelect clears none of
        // them.
        if (musicTypeState == SongType.ALL)
        {
            for (int i = 0; i < sSongSelectNew.Count(); i++)
            {
                sSongSelectNew[i] = "Empty";
            }
            for (int i = 0; i < sSongSelectDiff.Count(); i++)
            {
                sSongSelectDiff[i] = "Empty";
            }
            for (int i = 0; i < sSongSelectEasy.Count(); i++)
            {
                sSongSelectEasy[i] = "Empty";
            }
          
        }
        else if (musicTypeState == SongType.NEW)
        {
            for (int i = 0; i < sSongSelect.Count(); i++)
            {
                sSongSelect[i] = "Empty";
            }
            for (int i = 0; i < sSongSelectDiff.Count(); i++)
            {
                sSongSelectDiff[i] = "Empty";
            }
            for (int i = 0; i < sSongSelectEasy.Count(); i++)
            {
                sSongSelectEasy[i] = "Empty";
            }
           
        }
        else if (musicTypeState == SongType.EASY)
        {
            for (int i = 0; i < sSongSelect.Count(); i++)
            {
                sSongSelect[i] = "Empty";
            }
            for (int i = 0; i < sSongSelectNew.Count(); i++)
            {
                sSongSelectNew[i] = "Empty";
            }
            for (int i = 0; i < sSongSelectDiff.Count(); i++)
            {
                sSongSelectDiff[i] = "Empty";
            }
        }
        else if (musicTypeState == SongType.DIFF)
        {
            for (int i = 0; i < sSongSelect.Count(); i++)
            {
                sSongSelect[i] = "Empty";
            }
            for (int i = 0; i < sSongSelectNew.Count(); i++)
            {
                sSongSelectNew[i] = "Empty";
            }
            for (int i = 0; i < sSongSelectEasy.Count(); i++)
            {
                sSongSelectEasy[i] = "Empty";
            }
        }
        // When the click comes from the guide layer, the choice is confirmed at once, and for
        // guide step 8 the start button's ForceGuide is enabled to lead to the next step.
        if (go.layer == LayerMask.NameToLayer("GUIDE"))
        {
            OnPanelSongBaseOK();
            if (UserMgr.getInstance._nID == 8)
            {
                BtnStart.GetComponent<ForceGuide>().enabled = true;
            }
        }

    }

    void CloseSongPanel()
    {
        PanelSongBase.SetActive(false);
        // Resetting refreshCount makes the grid rebuild on the next open.
        backpackGridSong.refreshCount = 0;
        // During guide step 8 the popup count is left as it is and the start button is moved to
        // the GUIDE layer instead.
        if (UserMgr.getInstance._nID != 8)
        {
            PopupMask.popupCount--;
        }
        else
        {
            BtnStart.layer = LayerMask.NameToLayer("GUIDE");
        }
    }

    private void MSG_TASK_GET_UNDONE_LIST_ACK(Message msg)
    {
        msg.Clear();

        Int32 count = 0;
        Int32 taskID = 0;

        // The first task id is read only when the count is positive; otherwise 0 is stored, which
        // means no accepted task.
        msg.Pop(ref count);

        if (count > 0)
        {
            msg.Pop(ref taskID);
        }

        UserMgr.getInstance.isAcceptTaskID = taskID;
        

        // Shows the achievement badge with "1" only when the mail-state reply reported no new
        // tasks, so it does not overwrite that count.
        if (nTaskNew == 0 && UserMgr.getInstance.isAcceptTaskID > 0)
        {
            RedBallAch.SetActive(true);
            AchCount.gameObject.SetActive(true);
            RedBallAch.transform.localScale = new Vector3(25, 24, 1);
            AchCount.text = "1";
        }

    }

	private void MSG_ML_MAILSTATE_ACK(Message msg)
	{   
		 msg.Clear();

        Int32 u = 0;
        Int32 m = 0;
        Int32 achieveNum = 0;
        byte taskNew = 0;
        Int32 mailGoldIsGet = 0;
        byte mCheck = 0;
        byte m_o_d = 0;
        Int32 dailyTaskNotComplete = 0;

        // Pops eight fields in this exact order; u, achieveNum and m_o_d are read only to keep the
        // later fields aligned.
        msg.Pop(ref u).Pop(ref m).Pop(ref achieveNum).Pop(ref taskNew).Pop(ref mailGoldIsGet).Pop(ref mCheck).Pop(ref m_o_d).Pop(ref dailyTaskNotComplete);

        Int32 all = 0;
        // The total badge sums mail, new tasks, check and incomplete daily tasks; for example 3 +
        // 1 + 0 + 2 gives 6.
        all = m + taskNew + mCheck + dailyTaskNotComplete;

        // The guide bubble is hidden and the bag guide turned off only when the bubble exists,
        // there are new tasks and the gold field equals 1002.
        if (GameObject.Find("UI Root (2D)/Camera/Anchor - TopLeft/Panel/3(Clone)") != null && taskNew > 0 && mailGoldIsGet == 1002)
        {
            GameObject.Find("UI Root (2D)/Camera/Anchor - TopLeft/Panel/3(Clone)").SetActive(false);
            if (BagBtn != null && BagBtn.GetComponent<NewGuideSecond>() != null)
            {
                BagBtn.GetComponent<NewGuideSecond>().enabled = false;
            }
            NewGuideSecond.notShow = false;
        }

        // The check badge is hidden on every reply, whatever mCheck is.
        RedBallCheck.SetActive(false);   
        CheckCount.gameObject.SetActive(false);

        if (m > 0) //邮件
        {
            RedBallMail.SetActive(true);
            MailCount.gameObject.SetActive(true);
            // Counts above 9 need two digits, so the badge is widened from 25 to 37.
            if (m > 9)
            {
                RedBallMail.transform.localScale = new Vector3(37, 24, 1);
            }
            else
            {
                RedBallMail.transform.localScale = new Vector3(25, 24, 1);
            }
            
            MailCount.text = m.ToString();
        }
        else
        {
            RedBallMail.SetActive(false);   
            MailCount.gameObject.SetActive(false);
        }

        // nTaskNew is kept for MSG_TASK_GET_UNDONE_LIST_ACK, which checks it before showing its
        // own badge.
        nTaskNew = taskNew;
        if (taskNew > 0)
        {
            RedBallAch.SetActive(true);
            AchCount.gameObject.SetActive(true);
            if (taskNew > 9)
            {
                RedBallAch.transform.localScale = new Vector3(37, 24, 1);
            }
            else
            {
                RedBallAch.transform.localScale = new Vector3(25, 24, 1);
            }

            AchCount.text = taskNew.ToString();
        }
        else
        {
            RedBallAch.SetActive(false);
            AchCount.gameObject.SetActive(false);
        }
        if (dailyTaskNotComplete > 0)
        {
            RedBallDailyTask.SetActive(true);
            DailyTaskCount.gameObject.SetActive(true);
            if (dailyTaskNotComplete > 9)
            {
                RedBallDailyTask.transform.localScale = new Vector3(37, 24, 1);
            }
            else
            {
                RedBallDailyTask.transform.localScale = new Vector3(25, 24, 1);
            }
            DailyTaskCount.text = dailyTaskNotComplete.ToString();
        }
        else
        {
            RedBallDailyTask.SetActive(false);
            DailyTaskCount.gameObject.SetActive(false);
        }

        if (all > 0)
        {

            RedBall.SetActive(true);
            UnreadCount.gameObject.SetActive(true);
            if (all > 9)
            {
                RedBall.transform.localScale = new Vector3(37, 24, 1);
            }
            else
            {
                RedBall.transform.localScale = new Vector3(25, 24, 1);
            }
            UnreadCount.text = all.ToString();
        }
        else
        {
            RedBall.SetActive(false);
            UnreadCount.gameObject.SetActive(false);
        }
        // With the system shield set, the gift icon and label are hidden; they are never re-shown
        // here.
        if (UserMgr.getInstance.isShieldSystem)
        {
            GiftSptrite.SetActive(false);
            GiftLabel.gameObject.SetActive(false);
        }
	}  

	void OnAchieveGetPrizeAck(Message message)
	{
		message.Clear();

		Int32 val = 0;
		message.Pop(ref val);

        // Result codes 0 to 5 each show one prompt; any other code shows nothing.
        switch (val)
		{
			case 0:
				PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_236],
					new Vector3(0, 90.0f, -250.0f),
					PanelNotice.transform.parent.gameObject, 0, 0);
			break;
			case 1:
				PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_237],
					new Vector3(0, 90.0f, -250.0f),
					PanelNotice.transform.parent.gameObject, 0, 0);
			break;
			case 2:
                // Code 2 puts the selected achievement's title before the reward text, using a
                // fallback text when no information is found for that id.
                AchievementInformationManager.AchievementInformation ai = Singleton<AchievementInformationManager>.instance[Singleton<AchievementManager>.instance.selectedAchievementID];
                PromptDlg.getInstance.init((ai == null ? UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_239] : ai.title) +
                UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_238],
					new Vector3(0, 90.0f, -250.0f),
					PanelNotice.transform.parent.gameObject, 0, 0);
			break;
			case 3:
				PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_240],
					new Vector3(0, 90.0f, -250.0f),
					PanelNotice.transform.parent.gameObject, 0, 0);
			break;
			case 4:
				PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_241],
					new Vector3(0, 90.0f, -250.0f),
					PanelNotice.transform.parent.gameObject, 0, 0);
			break;
			case 5:
				PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_242],
   					new Vector3(0, 90.0f, -250.0f),
   					PanelNotice.transform.parent.gameObject, 0, 0);
			break;
			default:
			break;
		}  
  
	}

    void OpenToolDlg()
    {
        PanelTool.SetActive(true);
  
        PanelTool.SendMessage("OnStart");

        ExtendLobby.SetActive(false);

        // Input moves from the base camera to the bag camera; both the camera and its UICamera are
        // switched.
        CameraBase.enabled = false;
        UICamera cameraBase = CameraBase.gameObject.GetComponent<UICamera>();
        cameraBase.enabled = false;

        CameraBag.enabled = true;
        UICamera cameraBag = CameraBag.gameObject.GetComponent<UICamera>();
        // The event mask is the single bit for the "BAG" layer; if that layer is 9, the mask is
        // 2^9 = 512.
        cameraBag.eventReceiverMask = (int)Mathf.Pow(2, LayerMask.NameToLayer("BAG"));
        cameraBag.enabled = true;

        // Turns off PopupMask.autoCheckUp while the tool panel is open.
        PopupMask.autoCheckUp = false;
    }

    void CloseToolDlg()
    {
    }

    void OpenCheckinDlg()
    {
        PanelCheckIn.SetActive(true);
        PanelCheckIn.SendMessage("OnStart");
        ExtendLobby.SetActive(false);
        // Lowers the popup count rather than raising it while the check-in panel opens.
        PopupMask.popupCount--;
    }


    private void MSG_XG_USER_UPDATE_NOTIFY_ACK(Message msg)
    {
        msg.Clear();
        string strNickName = string.Empty;
        UInt16 bLevelOld = 0; ;
        UInt16 bLevelNew = 0;

        // Pops nickname, old level and new level; only the new level is used.
        msg.Pop(ref strNickName).Pop(ref bLevelOld).Pop(ref bLevelNew);

        int index = -1;
        // Finds the slot of the user who levelled up by nickname; index stays -1 when that user is
        // not in the room.
        foreach(int slot in _DiUser.Keys)
        {
            if (_DiUser[slot].strNick == strNickName)
            {
                index = slot;
                break;
            }
        }

        if (index != -1)
        {
            // The "shenji" list is created before loading so the load callback has a list to add
            // the effect to.
            if (!assetTable.ContainsKey("shenji"))
            {
                assetTable["shenji"] = new List<GameObject>();
            }
            Singleton<AssetManager<GameObject>>.instance.folder = "EffectPrefab";
            // The effect is placed half a unit above that slot's player model.
            Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, "shenji", OnGameObjectLoadFinish, new object[] { "OnUpgradeLoadFinish", player[index].transform.localPosition + new Vector3(0, 0.5f) });
        }

        if (strNickName == UserMgr.getInstance.UserName)
        {
            // The level-up effect and system-open request run only when isLevelClick is false; the
            // level itself is always updated.
            if (!isLevelClick)
            {
                Singleton<SystemOpenManager>.instance.SystemOpenPopType = 0;
                OpenLevelupEffect();
                Singleton<ClientSocket>.instance.SendMessage((ushort)NETWORK_CMD.CMD_GX, (byte)CMD_GX.CMD_GX_SET_SYSTEM_OPEN_REQ);
            }
            UserMgr.getInstance.Level = bLevelNew;
            DCAccount.setLevel(bLevelNew);
        }
    }

    void MSG_XG_INVITE_ACK(Message msg)
    {
        msg.Clear();
        int type = 0;
        msg.Pop(ref type);
        // Invite result types 1 to 4 each show one prompt; other types show nothing.
        if (type == 1)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_243], new Vector3(0, 90.0f, -250.0f), PanelNotice.transform.parent.gameObject, 0, 0);
        }
        else if (type == 2)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_244], new Vector3(0, 90.0f, -250.0f), PanelNotice.transform.parent.gameObject, 0, 0);
        }
        else if (type == 3)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_245], new Vector3(0, 90.0f, -250.0f), PanelNotice.transform.parent.gameObject, 0, 0);
        }
        else if (type == 4)
        {
            PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_246], new Vector3(0, 90.0f, -250.0f), PanelNotice.transform.parent.gameObject, 0, 0);
        }
    }

    void MSG_RM_TALK_PATH_ACK(Message msg)
    {
        msg.Clear();

        string path = string.Empty;
        msg.Pop(ref path);

        // Backslashes become forward slashes, so "a\b" becomes "a/b", before the path is stored
        // for uploads.
        UserMgr.getInstance.strUploadPath = path.Replace("\\", "/");
        PanelWaiting.SetActive(false);
        HideSceneLoad.ShowScene = true;
    }


    void MSG_GX_SONG_STAR_INFO_REQ()
    {
        // With no category chosen yet, the waiting panel is shown and the list is requested from
        // the server; otherwise the current category's filter is reapplied locally with true.
        if (musicTypeStateCur == SongType.NoSelect)
        {
            PanelWaiting.SetActive(true);
            Singleton<ClientSocket>.instance.SendMessage((ushort)NETWORK_CMD.CMD_SM, (byte)CMD_SM.CMD_SM_PRACTICE_MUSIC_UPDATE_REQ);
        } 
        else if (musicTypeStateCur == SongType.ALL)
        {
            OnMusicTypeSekectAll(true);
        }
        else if (musicTypeStateCur == SongType.NEW)
        {
            OnMusicTypeSekectNew(true);
        }
        else if (musicTypeStateCur == SongType.EASY)
        {
            OnMusicTypeSekectEasy(true);
        }
        else if (musicTypeStateCur == SongType.DIFF)
        {
            OnMusicTypeSekectDiff(true);
        }
    }
}
