/*
 * Runs the room screen's per-frame work and its menu handlers. Each frame, Update places the four
 * players' name tags over their 3D models and pins premium effects to their bones. It also drives
 * idle motions, ducks or resumes background music around the room's own audio, reloads the
 * background song near its end, and releases character assets whose instances are gone. It then
 * hands the song, model and reward picker arrows to MusicPanelUpdate. OnDestroy releases every
 * loaded asset in a fixed order, and the menu methods share PopupMask.popupCount to track open
 * popups.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class StateRoom : EventBehaviour {

	void Update()
	{
		if(NoticeDlg.instance == null)
			NoticeDlgInstance();
        //캐릭터 이름 위치
		for(int i = 0; i < 4; i++)
		{
			// Tag placement waits until the label has a font and every sprite under the head icon
			// has an atlas.
			bool bDoing = true;
			if(name[i].font == null)
			{
				bDoing = false;
			}
			foreach(UISprite u in playerHeadIcons[i].GetComponentsInChildren<UISprite>()){
				if(u.atlas == null)
				{
					bDoing = false;
				}
			}
			if(bDoing)
			{
				// Takes a point 0.7 units above the player, projects it through the 3D camera to
				// the screen, and then maps it into the UI camera's world space.
				Vector3 head = CameraBase.ScreenToWorldPoint(Camera3D.WorldToScreenPoint(player[i].transform.position + new Vector3(0,0.7f)));

				Bounds labelBound = NGUIMath.CalculateAbsoluteWidgetBounds(name[i].transform.parent,false,false);
				Bounds spriteBound = NGUIMath.CalculateAbsoluteWidgetBounds(playerHeadIcons[i],false,false);
				// Only x changes: the label group shifts by the gap between its bounds centre and
				// the icon's centre, so the name is centred on the icon.
				name[i].transform.parent.position = new Vector3((spriteBound.center.x-labelBound.center.x) + name[i].transform.parent.position.x
				                                                ,name[i].transform.parent.position.y
				                                                ,name[i].transform.parent.position.z);

				// x snaps to the head point, and y moves by the gap between the head point and the
				// label group's bottom edge; for example, head.y 1.2 and a bottom of 1.0 raise the
				// icon by 0.2.
				playerHeadIcons[i].position = new Vector3(head.x, head.y - (labelBound.min.y) + playerHeadIcons[i].position.y,playerHeadIcons[i].position.z);
			}
            //프리미엄
			foreach(Transform t in player[i].GetComponentsInChildren<Transform>())
			{
				// Effects follow only occupied slots, and a table entry of "0" for the user's VIP
				// level skips that effect.
				if(_DiUser.ContainsKey(i))
				{
					if(t.name == "Bip01 Footsteps" && VIPManager.instance.strFoothalo[_DiUser[i].byVIP] != "0" && FootEffect[i] != null)
					{
						// The foot effect takes the footsteps bone's x and z but the player root's
						// y, so it stays on the floor.
						FootEffect[i].transform.position = new Vector3(t.position.x, player[i].transform.position.y, t.position.z);
					}
					if(t.name == "Bip01 L Finger0" && VIPManager.instance.strHandhalo[_DiUser[i].byVIP] != "0" && HandEffectL[i] != null)
					{
						HandEffectL[i].transform.position = t.position;
					}
					if(t.name == "Bip01 R Finger0" && VIPManager.instance.strHandhalo[_DiUser[i].byVIP] != "0" && HandEffectR[i] != null)
					{
						HandEffectR[i].transform.position = t.position;
					}
				}
			}
		}

		// The level click flag clears once the AnimiteBoom sprite animation has stopped.
		if(isLevelClick && !AnimiteBoom.GetComponent<UISpriteAnimation>().isPlaying)
        {
			isLevelClick = false;
		}

        // Random.Range excludes its upper int bound, so one index from 0 to 5 is shared by every
        // slot this frame.
        int aniNum = Random.Range(0, 6);
		for (int i = 0; i < 4; i++)
		{
			if (playerControl[i] != null)
			{
				playerControl[i].SendMessage("IsPlayingAnim");
			}

			// A motion is sent only for an occupied slot with a non-empty nick; bySex 0 takes the
			// female branch and 1 the male branch.
			if(playerControl[i] != null && _DiUser.ContainsKey(i) && _DiUser[i].bySex == 0 && (_DiUser[i].strNick != string.Empty))
			{
				string m = ModelLocator.getInstance.GetFemaleMotion(aniNum);
				playerControl[i].SendMessage("AnimationCrossFade", aniNum);
			}
			else if(playerControl[i] != null && _DiUser.ContainsKey(i) && _DiUser[i].bySex == 1 && _DiUser[i].strNick != string.Empty)
			{
				string m = ModelLocator.getInstance.GetMaleMotion(aniNum);
				playerControl[i].SendMessage("AnimationCrossFade", aniNum);
			}
		}

		// The Android back key opens the notice panel with ExitGame as its confirm function.
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
			PanelNotice.SetActive(true);
			PanelNotice.SendMessage( "SetFunctionName","ExitGame");
			NoticeText.text = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_197];

		}

        if (PopupMask.selected)
        {
			ClosePopup();
		}

		if (!PanelChat.gameObject.activeInHierarchy)
		{
			PanelChat.UpdateRecordingLoudness();
		}

		// _volume doubles as a flag where 0 means nothing is saved. While the room's audio plays,
		// the background volume is stored and silenced; once it stops, the volume is restored and
		// the flag resets.
		if(audioSource.GetComponent<AudioSource>() != null)
		{
			GameObject obj = GameObject.FindGameObjectWithTag("BGMusic");

			if(obj != null && Mathf.Approximately(_volume,0f) && audioSource.isPlaying)
			{
				_volume = obj.GetComponent<AudioSource>().volume;
				obj.GetComponent<AudioSource>().volume = 0f;
            }

			else if(obj != null && !Mathf.Approximately(_volume,0f) && !audioSource.isPlaying)
			{
				obj.GetComponent<AudioSource>().volume = _volume;
				_volume = 0f;
            }
		}
		// Only the room master sees the invite button.
		if(UserMgr.getInstance.MySlot == UserMgr.getInstance.MasterSlot)
			ButtonInvite.SetActive(true);
		else
			ButtonInvite.SetActive(false);


        int nBgmSongId = MusicInfoManager.instance.BgmSongID();
        GameObject obj2 = GameObject.FindGameObjectWithTag("BGMusic");

        if (obj2 != null)
        {
            AudioSource bgmAudio = obj2.GetComponent<AudioSource>();

            // Reloads the background song once playback passes 99% of the clip, for example after
            // 198 s of a 200 s clip. The length check avoids dividing by zero, and isPrepareSong
            // blocks this while StartMusic is loading.
            if (bgmAudio.clip != null && bgmAudio.clip.length > 0f && bgmAudio.time / bgmAudio.clip.length > 0.99f && !isPrepareSong)
            {
                AssetUpdate.instance.LoadMusicByID(bgmAudio, nBgmSongId, false);
            }
            // Any object tagged VIPMusic mutes the background song.
            if (GameObject.FindGameObjectWithTag("VIPMusic") != null)
            {
                obj2.GetComponent<AudioSource>().mute = true;
            }
            else
            {
                obj2.GetComponent<AudioSource>().mute = false;
            }
        }
        //캐릭터 에셋 풀기
        foreach(var d in assetTable.Keys)
		{
			// Destroyed instances are pruned from each list, and a list that ends up empty has its
			// asset unloaded and its key removed.
			if(assetTable[d] == null || assetTable[d].Count == 0)
				continue;
			assetTable[d].RemoveAll(delegate(GameObject obj) { return obj == null; });
			if(assetTable[d].Count==0)
			{
				AssetManager<GameObject>.instance.Unload(d, OnGameObjectLoadFinish);
				assetTable.Remove(d);
				// Enumeration stops right after the table changes, so at most one asset is
				// released per frame.
				break;
			}
		}

		MusicPanelUpdate();
	}

	void MusicPanelUpdate()
	{
        if (!PanelSongBase.activeInHierarchy)
            return;

		if(DragSceneSelect.centeredObject != null)
		{
			// The digit at index 11 of the centred scene's name is its position from 0 to 6, and
			// the arrow on an end is hidden. int.Parse throws if that character isn't a digit.
			string str = DragSceneSelect.centeredObject.name.Substring(11, 1);
			int rand = int.Parse(str);
			if(rand == 0)
				SceneLeft.SetActive(false);
			else
				SceneLeft.SetActive(true);
			if(rand == 6)
				SceneRight.SetActive(false);
			else
				SceneRight.SetActive(true);
		}

		if(DragModelSelect.centeredObject == null)
		{
			// With nothing centred, the arrows follow the stored difficulty, and middle values
			// leave them as they are.
			int nModelIndex = (int)ModelLocator.getInstance.by_SongDifficulty;
			
			if(nModelIndex == (ModeIndex.Length-1))
			{
				ModelLeft.SetActive(true);
				ModelRight.SetActive(false);
			}
			else if(nModelIndex == 0)
			{
				ModelLeft.SetActive(false);
				ModelRight.SetActive(true);
			}
		}

		if(DragModelSelect.centeredObject != null)
		{
			string str = DragModelSelect.centeredObject.name.Substring(0, 1);
			int rand = int.Parse(str);
			if(rand == 0)
				ModelLeft.SetActive(false);
			else
				ModelLeft.SetActive(true);
			if(rand == (int)ModeIndex.Length-1)
				ModelRight.SetActive(false);
			else
				ModelRight.SetActive(true);

		}

		if(DragRewardSelect.centeredObject != null)
		{
			// Reward positions run from 1 to 3, read from the name's second character.
			string str = DragRewardSelect.centeredObject.name.Substring(1, 1);
			int rand = int.Parse(str);
			if(rand == 1)
				RewardLeft.SetActive(false);
			else
				RewardLeft.SetActive(true);
			if(rand == 3)
				RewardRight.SetActive(false);
			else
				RewardRight.SetActive(true);
		}

	}

	/// <summary>
	/// Loads Music/&lt;song&gt;.mp3 from persistent data and plays it once. If loading fails, the
	/// previously assigned clip is played, and isPrepareSong is true only while the load is
	/// pending.
	/// </summary>
	IEnumerator StartMusic(int rand,AudioSource audiosource)
	{
		string songfilename = MusicInfoManager.instance.GetSongNameByIndex(rand) + ".mp3";
		isPrepareSong = true;
		using(WWW www = new WWW("file:///"+Application.persistentDataPath + "/Music/" + songfilename))
		{
			yield return www;
			if(www.error == null)
			{
				audiosource.clip = www.audioClip;
			}
			audiosource.Play();
			audiosource.loop=false;
			isPrepareSong = false;
		}
	}

    //퇴장시 에셋 풀기
	void OnDestroy()
	{
		// Releases assets in steps: instances are destroyed before their source asset is unloaded.
		VoiceChatManager.instance.Clear();

		if( chuan != null )
			DestroyImmediate(chuan);
		AssetManager<GameObject>.instance.Unload(chuanName, OnSceneLoadFinish);

		// step1. DJ 악기 에셋 언로드
		foreach(int index in _DiUser.Keys)
		{
			// Room type 1 has two player slots and the others have four, so DJ instruments are
			// unloaded only for slots below that count.
			int maxUserCount = (ModelLocator.getInstance.byRoomType == 1) ? 2 : 4;

			if (_DiUser[index].bySlot < maxUserCount && _DiUser[index].dwDJItemcode != 0)
				AssetManager<GameObject>.instance.Unload(_DiUser[index].dwDJItemcode.ToString(), OnDJLoadFinish);
		}

		// step2. 효과 UNload
		foreach(GameObject foot in FootEffect)
			if( foot != null )
				DestroyImmediate(foot);
		foreach(GameObject handL in HandEffectL)
			if( handL != null )
				DestroyImmediate(handL);
		foreach(GameObject handR in HandEffectR)
			if( handR != null )
				DestroyImmediate(handR);
		// The shared foot and hand effect assets are unloaded once, after all their instances are
		// gone.
		AssetManager<GameObject>.instance.Unload("jiaoxia_yinfu_p3", OnFootEffectLoadFinish);
		AssetManager<GameObject>.instance.Unload("tuoweiyangpin2", OnHandEffectLoadFinish);

		// step3. 캐릭터 Unload
		foreach(var d in assetTable.Keys)
		{
			if(assetTable[d] != null)
				foreach(GameObject g in assetTable[d])
					if( g != null )
						DestroyImmediate(g);
			// Each key is unloaded even when its list is null.
			AssetManager<GameObject>.instance.Unload(d, OnGameObjectLoadFinish);
		}

		// step4. 모션 Unload
		MotionMgr.getInstance.DestroyMotionAssets();

		// step5. 음악 원상 복구
		GameObject obj = GameObject.FindGameObjectWithTag("BGMusic");
		// Background music is unmuted because Update may have left it muted for VIP music.
		if(obj != null)
			obj.GetComponent<AudioSource>().mute = false;
	}

	void ClosePopup()
	{
		// The counter drops only when the menu was actually open, which keeps popupCount matched
		// to real popups.
		if (this.selectLookPlayer != null  && this.selectLookPlayer.isPopMenu)
		{
			this.selectLookPlayer.isPopMenu = false;
			--PopupMask.popupCount;
		}
	}
	
	void ExtendClick(GameObject go)
	{
		// GameObject.Find returns only active objects, so a miss means the lobby panel is hidden.
		// The panel toggles, and the counter moves with it.
		if (GameObject.Find("UI Root (2D)/Camera/Anchor - TopLeft/Panel/ExtendLobby") == null)
		{
            this.ExtendLobby.SetActive(true);
			PopupMask.popupCount++;
		}
		else
		{
			this.ExtendLobby.SetActive(false);
			PopupMask.popupCount--;
		}
		if(UserMgr.getInstance._nID == 10)
		{
			go.layer = LayerMask.NameToLayer("2D");
		}
	}

	void OpenForceDlg()
	{
		ModelLocator.getInstance.isStrength = true;
		OpenCabinetDlgBase();
		
	}

	void OpenMyBag()
	{
		ModelLocator.getInstance.isStrength = false;
		OpenCabinetDlgBase();
		
	}

    void OpenCabinetDlgBase()
    {
		// Room type 1 never opens the cabinet.
		if(ModelLocator.getInstance.byRoomType == 1)
		{
			return;
		}

        PanelCabinet.transform.parent.gameObject.SetActive(true);
		PanelCabinet.SetActive(true);
		PanelCabinet.SendMessage("OnStart", true);
		this.ExtendLobby.SetActive(false);
		// popupCount resets to 0 because the lobby panel and other popups give way to the cabinet.
		PopupMask.popupCount = 0;

		// Input moves from the base UI camera to the bag camera, which receives only the BAG
		// layer. The mask is 2 raised to the layer index; for example, layer 9 gives 512.
		this.CameraBase.enabled = false;
		UICamera uiCamera = this.CameraBase.gameObject.GetComponent<UICamera>();
		uiCamera.enabled = false;
		this.CameraBag.enabled = true;
		UICamera uiBagCamera = this.CameraBag.gameObject.GetComponent<UICamera>();     
		uiBagCamera.eventReceiverMask = (int)Mathf.Pow(2f, LayerMask.NameToLayer("BAG"));
		uiBagCamera.enabled = true;
		PopupMask.autoCheckUp = false;


		foreach(UICheckbox toggle in QualityCheck.GetComponentsInChildren<UICheckbox>())
		{
			toggle.SetState(false);
		}
	}
}
