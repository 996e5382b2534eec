/*
 * Drives the rift chapter map scene. Start sends a refresh request and shows the waiting
 * indicator. The network callbacks then fill the shared RiftData with reset count and state. Once
 * the last mission's details arrive, the scene scrolls to the current chapter and hides the
 * indicator. Clicks on a chapter start a fight or claim a chest through RiftManager. Each static
 * dialog opened here is counted in PopupMask.popupCount, so every open needs a matching close.
 */
using UnityEngine;
using System.Collections;

public class StateRift : EventBehaviour {
	/// <summary>
	/// Each value is an index into staticItems, so the inspector array must follow this order.
	/// </summary>
	enum StaticItemFlag {
		Cloud		= 0,
		Help		= 1,
		Mission		= 2,
		Chest		= 3,
		ChapterRoot	= 4,
		Background	= 5,
		NewPicture	= 6,
	}
	/// <summary>
	/// Holds the per-scene state shared by the properties, the drag handler and the network
	/// callbacks. rightPosition and rigthPositionBG are the leftmost local x values the chapter
	/// strip and the background may be dragged to.
	/// </summary>
	class RiftData {
		public bool firstRequest;
		public int resetTimes;
		public byte state;
		public float rightPosition;
		public float rigthPositionBG;
		public GameObject waiting;
		public Popup popup;
	}

	public int resetTimes {
		get { return _riftData.resetTimes; }
	}
	byte _state {
		get { return _riftData.state; }
	}
	float _rightPosition {
		get { return _riftData.rightPosition; }
		set { _riftData.rightPosition = value; }
	}
	float _rightPositionBG {
		get { return _riftData.rigthPositionBG; }
		set { _riftData.rigthPositionBG = value; }
	}
	Transform currentChapter {
		// The index is clamped to the array. After the final chest raises chapterIndex to
		// chapters.Length, this still returns the last chapter.
		get { return chapters[Mathf.Clamp((int)Singleton<RiftManager>.instance.chapterIndex, 0, chapters.Length - 1)].transform; }
	}
	GameObject currentSign {
		get { return currentChapter.Find("Sign").GetChild(0).gameObject; }
	}
	UITweener cloudClear {
		get { return staticItems[0].GetComponent<UITweener>(); }
	}
	GameObject helpDialog {
		get { return staticItems[1]; }
	}
	GameObject missionDialog {
		get { return staticItems[2]; }
	}
	GameObject chestDialog {
		get { return staticItems[3]; }
	}
	Transform chapterRoot {
		get { return staticItems[4].transform; }
	}
	Transform background {
		get { return staticItems[5].transform; }
	}
	/// <summary>
	/// The object tagged "Waiting" is looked up on first use and its first child is cached. If no
	/// such object exists, the lookup is repeated on each access and the result stays null.
	/// </summary>
	GameObject _waiting {
		get {
			if(_riftData.waiting == null) {
				GameObject go = GameObject.FindWithTag("Waiting");
				_riftData.waiting = go == null ? null : go.transform.GetChild(0).gameObject;
			}
			return _riftData.waiting;
		}
	}
	Popup _popupDialog {
		get {
			if(_riftData.popup == null) {
				_riftData.popup = GetComponent<Popup>();
			}
			return _riftData.popup;
		}
	}

	public GameObject[] chapters;
	public GameObject[] staticItems;
	public string[] extraFields;
	public GameObject[] extraItems;

	RiftData _riftData = new RiftData();

	// Use this for initialization
	void Start () {
		// The refresh request starts the chain that ends in OnTuiTuNPCDetailAck. firstRequest
		// makes that first scroll immediate. When model state 22 is still 0, the NewPicture panel
		// is shown once and state 22 is set to 1. The popup count is raised here by hand and
		// lowered again in CloseNewPicture.
		NoticeDlg.instance.actived = false;
		_riftData.firstRequest = true;
		Singleton<RiftManager>.instance.OnTuiTuRefreshReq();
		StartWaiting();
		if(ModelLocator.getInstance.GetByState(22) == 0) {
			staticItems[(int)StaticItemFlag.NewPicture].SetActive(true);
			Singleton<ClientSocket>.instance.SendMessage(700, 98, new object[]{22});
			ModelLocator.getInstance.SetByState(22, 1);
			++PopupMask.popupCount;
		}
	}
    /// <summary>
    /// Runs every frame. It closes the mission dialog when the popup mask is selected and keeps
    /// background music going: it loads the current song when no BGMusic object exists, and reloads
    /// it when the existing source has stopped.
    /// </summary>
    void Update() {
        if (PopupMask.selected && missionDialog.activeInHierarchy) {
            OnRiftMissionClose();
        }
        int curSongId = Singleton<MusicInfoManager>.instance.BgmSongID();
        GameObject bgGo = GameObject.FindGameObjectWithTag("BGMusic");
        if (bgGo == null) {
            SingletonBehaviour<AssetUpdate>.instance.LoadBGMusicByID(curSongId, false);
            UserMgr.getInstance.nSongID = curSongId;
        } else {
            AudioSource audio = bgGo.GetComponent<AudioSource>();
            if (!audio.isPlaying)
                SingletonBehaviour<AssetUpdate>.instance.LoadMusicByID(audio, curSongId, false);
        }
    }

	void OnDestroy() {
		Singleton<RewardsManager>.instance.Clear();
	}
	
	/// <summary>
	/// Dragging is ignored until MoveToCurrentChapter has set a right position at least 10 units
	/// left of 0, meaning the strip is wider than the screen.
	/// </summary>
	void OnDrag(Vector2 delta) {
		if(-_rightPosition < 10) {
			return;
		}
		// The background scrolls at the ratio of its range to the strip's range. For example, with
		// _rightPosition -400, _rightPositionBG -200 and a drag of 20, the background moves 10 and
		// the strip moves 20, each clamped between its limit and 0.
		float pos = Mathf.Clamp(background.localPosition.x + delta.x * _rightPositionBG / _rightPosition, _rightPositionBG, 0);
		background.localPosition = new Vector3(pos, background.localPosition.y, background.localPosition.z);
		pos = Mathf.Clamp(chapterRoot.localPosition.x + delta.x, _rightPosition, 0);
		chapterRoot.localPosition = new Vector3(pos, chapterRoot.localPosition.y, chapterRoot.localPosition.z);
	}

//[UI Callbacks]
	void OnBackClick() {
		Preload.PreloadScene (State.StateCommunityHall);

		Singleton<RiftManager>.instance.Clear ();
	}

	void SwitchStaticDialog(StaticItemFlag flag, bool active) {
		SwitchStaticDialog(staticItems[(int)flag], active);
	}
	void SwitchStaticDialog(int id, bool active) {
		SwitchStaticDialog(staticItems[id], active);
	}
	/// <summary>
	/// Opening raises PopupMask.popupCount and turns off autoCheckUp, while closing only lowers the
	/// count. Calls must pair, or the count drifts.
	/// </summary>
	void SwitchStaticDialog(GameObject staticItem, bool active) {
		staticItem.SetActive(active);
		if(active) {
			++PopupMask.popupCount;
			PopupMask.autoCheckUp = false;
		}
		else {
			--PopupMask.popupCount;
		}
	}
	void StartWaiting() {
		if(_waiting != null) {
			_waiting.SetActive(true);
		}
	}
	void EndWaiting() {
		if(_waiting != null) {
			_waiting.SetActive(false);
		}
	}

	/// <summary>
	/// Opens the NewPicture panel, the same one Start may show, rather than the Help item.
	/// </summary>
	void OnHelpClick() {
		SwitchStaticDialog(StaticItemFlag.NewPicture, true);
	}

	void OnHelpClose() {
		SwitchStaticDialog(StaticItemFlag.NewPicture, false);
	}

	/// <summary>
	/// With resets left, shows a choice dialog with the reset cost filled in and waits for the
	/// answer in ResetResult. Otherwise it shows an error prompt placed 250 units below center.
	/// </summary>
	void OnResetClick() {
		if(_riftData.resetTimes > 0) {
			string strNoticeDialog = UserMgr.getInstance.languageReader[LanguageKey.RIFT_DES_01];
			strNoticeDialog = string.Format(strNoticeDialog, Singleton<RiftManager>.instance.rebornCost);
			NoticeDlg.instance.ShowNoticeDialog(strNoticeDialog, NoticeDlgState.STATE_CHOOSE);
			StartCoroutine(ResetResult());
		}
		else {
			PromptDlg.getInstance.initSimpleByTag(LanguageKey.RIFT_ERR_01, -250f);
		}
	}
	/// <summary>
	/// Polls NoticeDlg.result each frame while it is -1. A result of 0 means confirm and sends a
	/// reset request with argument 1.
	/// </summary>
	IEnumerator ResetResult() {
		while(NoticeDlg.instance.result == -1) {
			yield return 1;
		}
		if(NoticeDlg.instance.result == 0) {
			Singleton<RiftManager>.instance.OnTuiTuResetReq(1);
			StartWaiting();
		}
	}
	/// <summary>
	/// Records the current state as PreState before switching to the shop state, then starts
	/// loading the shop scene in a coroutine.
	/// </summary>
	void OnRiftShopClick() {
		if (ModelLocator.getInstance.CurState == State.StateRoom) {
			Singleton<ClientSocket>.instance.SendMessage(1000, 3);
		}
		ModelLocator.getInstance.ShopType = 2;
		ModelLocator.getInstance.PreState = ModelLocator.getInstance.CurState;
		ModelLocator.getInstance.CurState = State.StateShop;
		ModelLocator.getInstance.LoadName = "Shopping Mall";
		StartCoroutine(Preload.PreloadScene());
		Singleton<ClientSocket>.instance.SendMessage(5000, 72, 2);
	}
	/// <summary>
	/// The dialog is activated before its bounds are measured. If no camera renders the clicked
	/// object's layer, the dialog stays open where it was.
	/// </summary>
	void OnRiftMissionClick(GameObject go) {
		SwitchStaticDialog(missionDialog, true);

		Camera cam = NGUITools.FindCameraForLayer(go.layer);
		if(cam == null) {
			Singleton<LogManager>.instance.DebugLogError("Camera For " + go.name + "Not Find");
			return;
		}
		Vector3 viewportPos = cam.WorldToViewportPoint(go.transform.position);

		Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(missionDialog.transform, false, false);
		Vector3 missionDialogPos = missionDialog.transform.position;
		// When the clicked object is in the left half of the viewport, the dialog's left edge is
		// moved to the object's x. Otherwise its right edge is. Vertically, the dialog's center is
		// aligned with the object.
		missionDialogPos.x += go.transform.position.x - (viewportPos.x < 0.5f ? bounds.min.x : bounds.max.x);
		missionDialogPos.y += go.transform.position.y - bounds.center.y;
		missionDialog.transform.position = missionDialogPos;
	}
	void OnRiftMissionClose() {
		SwitchStaticDialog(missionDialog, false);
	}
	/// <summary>
	/// In state 0, a fight needs a resurrection. With none left, the mission dialog closes and a
	/// notice is shown. Otherwise the player confirms the cost in PKResult. Any other state starts
	/// the fight at once.
	/// </summary>
	void OnRiftPKClick() {
		if(_state == 0) {
			if(Singleton<RiftManager>.instance.resurrectTimes == 0) {
				SwitchStaticDialog(missionDialog, false);
				NoticeDlg.instance.ShowNoticeDialog(LanguageKey.RIFT_PK_01, NoticeDlgState.STATE_OK_ONLY);
			}
			else {
				string strNoticeDialog = UserMgr.getInstance.languageReader[LanguageKey.RIFT_PK_00];
				strNoticeDialog = string.Format(strNoticeDialog, Singleton<RiftManager>.instance.rebornCost);
				NoticeDlg.instance.ShowNoticeDialog(strNoticeDialog, NoticeDlgState.STATE_CHOOSE);
				StartCoroutine(PKResult());
			}
		}
		else {
			Singleton<RiftManager>.instance.OnTuiTuStartReq();
			StartWaiting();
		}
	}
	IEnumerator PKResult() {
		while(NoticeDlg.instance.result == -1) {
			yield return 1;
		}
		if(NoticeDlg.instance.result == 0) {
			Singleton<RiftManager>.instance.OnTuiTuStartReq();
			StartWaiting();
		}
	}
	/// <summary>
	/// Claiming a chest sends the same start request as a fight. The reply is handled in
	/// OnTuiTuGetChestAck.
	/// </summary>
	void OnRiftChestClick() {
		Singleton<RiftManager>.instance.OnTuiTuStartReq();
		StartWaiting();
	}
	void OnRiftChestClose() {
		SwitchStaticDialog(StaticItemFlag.Chest, false);
		chestDialog.gameObject.SetActive(false);
	}

//[internal interface]
	void MoveToCurrentChapter(bool immediate = false) {
		// Picks a strip offset that centers the current chapter, clamped so neither end of the
		// strip leaves a gap on screen. It records the drag limits and marks the current chapter.
		Camera cam = NGUITools.FindCameraForLayer(currentChapter.gameObject.layer);
		Bounds rootBounds = NGUIMath.CalculateAbsoluteWidgetBounds(chapterRoot, false, false);
		Bounds chapterBounds = NGUIMath.CalculateAbsoluteWidgetBounds(currentChapter, false, false);
		// Despite its name, this is the world position of the screen center. Subtracting the
		// chapter center from it gives the shift that would center the chapter.
		Vector3 screenLeftBottomInWorldPos = cam.ScreenToWorldPoint(new Vector3(Screen.width / 2.0f, Screen.height / 2.0f));
		// These two points are where the strip's left and right edges would land after centering
		// the chapter.
		Vector3 currentPosInWorld = new Vector3(rootBounds.min.x + screenLeftBottomInWorldPos.x - chapterBounds.center.x, rootBounds.center.y);
		Vector3 rightMinPosInWorld = new Vector3(rootBounds.max.x + screenLeftBottomInWorldPos.x - chapterBounds.center.x, rootBounds.center.y);
		Vector3 lastPosInScreen = cam.WorldToScreenPoint(currentPosInWorld);
		Vector3 rightMinPosInScreen = cam.WorldToScreenPoint(rightMinPosInWorld);
		Vector3 newPosInWorld = chapterRoot.position;
		// If the right edge would end up inside the screen, the strip's right edge is pinned to
		// the screen edge and the cloud tween plays forward with its collider off. If the left
		// edge would leave the screen, the chapter is simply centered. Otherwise the left edge is
		// pinned to screen x 0 and the cloud tween plays back with its collider on.
		if(rightMinPosInScreen.x < Screen.width) {
			Vector3 rightMaxPosInWorld = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height / 2.0f));
			newPosInWorld += new Vector3(rightMaxPosInWorld.x - rootBounds.max.x, 0.0f);
			cloudClear.Play(true);
			cloudClear.GetComponent<Collider>().enabled = false;
		}
		else if(lastPosInScreen.x < 0.0f) {
			newPosInWorld += new Vector3(screenLeftBottomInWorldPos.x - chapterBounds.center.x, 0.0f);
		}
		else {
			Vector3 leftMinPosInWorld = cam.ScreenToWorldPoint(new Vector3(0.0f, Screen.height / 2.0f));
			newPosInWorld += new Vector3(leftMinPosInWorld.x - rootBounds.min.x, 0.0f);
			cloudClear.Play(false);
			cloudClear.GetComponent<Collider>().enabled = true;
		}
		Vector3 newPosInLocal = chapterRoot.parent.InverseTransformPoint(newPosInWorld);
		// Shifts of 10 local units or less are skipped. Then neither position nor the stored drag
		// limits change.
		if(Mathf.Abs(chapterRoot.localPosition.x - newPosInLocal.x) > 10.0f) {
			if(immediate) {
				chapterRoot.localPosition = newPosInLocal;
			}
			else {
				TweenPosition tp = TweenPosition.Begin(chapterRoot.gameObject, 0.5f, newPosInLocal);
				tp.method = UITweener.Method.EaseInOut;
			}
			Bounds backBuonds = NGUIMath.CalculateAbsoluteWidgetBounds(background);
			Vector3 backPosInWorld = background.position;
			Vector3 screenRightBottomInWorldPos = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height / 2.0f));
			// The background's right edge is aligned with the screen's right edge. That is its
			// leftmost allowed position, which becomes the drag limit below.
			backPosInWorld += new Vector3(screenRightBottomInWorldPos.x - backBuonds.max.x, 0.0f);
			Vector3 backPosInLocal = background.parent.InverseTransformPoint(backPosInWorld);
			if(immediate) {
				background.localPosition = backPosInLocal;
			}
			else {
				TweenPosition tp = TweenPosition.Begin(background.gameObject, 0.5f, backPosInLocal);
				tp.method = UITweener.Method.EaseInOut;
			}
			_rightPosition = newPosInLocal.x;
			_rightPositionBG = backPosInLocal.x;
		}

		// While chapters remain, the current sign bobs 5 units up and down and the chapter
		// collider is enabled so it can be clicked.
		if(Singleton<RiftManager>.instance.chapterIndex < chapters.Length) {
			currentSign.SetActive(true);
			TweenPosition tween = TweenPosition.Begin(currentSign, 0.3f, currentSign.transform.localPosition + new Vector3(0.0f, 5.0f));
			tween.duration = 0.3f;
			tween.method = UITweener.Method.EaseOut;
			tween.style = UITweener.Style.PingPong;
			currentChapter.GetComponent<Collider>().enabled = true;
		}
		// Every fourth chapter (indices 3, 7, …) holds a chest. Chests of finished groups are
		// shown opened, so chapterIndex 9 gives 9/4 = 2 and sets chapters 3 and 7 to their last
		// frame.
		for(int chapterIdx = 0; chapterIdx != Singleton<RiftManager>.instance.chapterIndex / 4; chapterIdx++) {
			UISpriteAnimation chestOpen = chapters[(chapterIdx + 1) * 4 - 1].GetComponentInChildren<UISpriteAnimation>();
			chestOpen.EndFrame();
		}
	}

//[Net Messages]
	void OnTuiTuRefreshAck(Message message) {
		// The sign and collider stay off until MoveToCurrentChapter re-enables them. Results 0 and
		// 2 are accepted, and any other result goes to the error handler.
		currentSign.SetActive(false);
		currentChapter.GetComponent<Collider>().enabled = false;
		int result = Singleton<RiftManager>.instance.OnTuiTuRefreshAck(message, out _riftData.resetTimes, out _riftData.state);
		if(result != 0 && result != 2) {
			ShowDataErrorDialog(result);
		}
	}
	void OnTuiTuNPCDetailAck(Message message) {
		int index;
		int result = Singleton<RiftManager>.instance.OnTuiTuNPCDetailAck(message, out index);
		if(result == 0) {
			// Only the reply for the last mission, missionCount - 1, finishes the load. The first
			// load jumps straight to the chapter, and later loads tween there.
			if(index == Singleton<RiftManager>.instance.missionCount - 1) {
				MoveToCurrentChapter(_riftData.firstRequest);
				_riftData.firstRequest = false;
				HideSceneLoad.ShowScene = true;
				EndWaiting();

				// A changed role level from the server updates the user's level and opens the
				// system-open panel through the attached Popup.
				if (Singleton<RiftManager>.instance.roleLevel != UserMgr.getInstance.Level) {
					UserMgr.getInstance.Level = Singleton<RiftManager>.instance.roleLevel;
					if (_popupDialog != null) {
						_popupDialog.resource.resourcePath = "SystemOpen/PanelSystemOpen";
						_popupDialog.OnClick();
					}
				}
			}
		}
		else {
			ShowDataErrorDialog(result);
		}
	}
	/// <summary>
	/// Only result 2 is treated as an error here.
	/// </summary>
	void OnTuiTuResetAck(Message message) {
		int result = Singleton<RiftManager>.instance.OnTuiTuResetAck(message);
		if(result == 2) {
			ShowDataErrorDialog(result);
		}
	}
	/// <summary>
	/// Recovers from a bad server result by sending a reset request with argument 0 and spending
	/// one local reset. Once resetTimes is below 0, it instead shows an error notice whose
	/// confirmation leaves the scene.
	/// </summary>
	void ShowDataErrorDialog(int errorCode) {
		if(_riftData.resetTimes < 0) {
			Singleton<LogManager>.instance.DebugLogError("Rift Error Code :" + errorCode);
			HideSceneLoad.ShowScene = true;
			NoticeDlg.instance.ShowNoticeDialog(LanguageKey.RIFT_ERR_00, NoticeDlgState.STATE_OK_ONLY);
			StartCoroutine(DataErrorResult());
			EndWaiting();
		}
		else {
			Singleton<RiftManager>.instance.OnTuiTuResetReq(0);
			--_riftData.resetTimes;
		}
	}
	/// <summary>
	/// A result of 0 means the player confirmed, which returns to the community hall the same way
	/// the back button does.
	/// </summary>
	IEnumerator DataErrorResult() {
		while(NoticeDlg.instance.result == -1) {
			yield return 1;
		}
		if(NoticeDlg.instance.result == 0) {
			OnBackClick();
		}
	}
	/// <summary>
	/// The waiting indicator is hidden whatever the result. On success, the chest animation plays
	/// before ChestOpened runs, or ChestOpened runs directly when the chapter has no sprite
	/// animation.
	/// </summary>
	void OnTuiTuGetChestAck(Message message) {
		int result = Singleton<RiftManager>.instance.OnTuiTuEndAck(message);
		if(result == 0) {
			UISpriteAnimation chestOpen = currentChapter.GetComponentInChildren<UISpriteAnimation>();
			if(chestOpen == null) {
				ChestOpened();
			}
			else {
				chestOpen.isEnabled = true;
				StartCoroutine(ChestOpenFinish(chestOpen));
			}
		}

		EndWaiting();
	}
	IEnumerator ChestOpenFinish(UISpriteAnimation chestOpen) {
		while(chestOpen.isPlaying) {
			yield return 1;
		}
		ChestOpened();
	}
	/// <summary>
	/// The sign and collider are turned off before chapterIndex is raised, so they apply to the
	/// chapter just cleared. The following animated move marks the next chapter.
	/// </summary>
	void ChestOpened() {
		currentSign.SetActive(false);
		currentChapter.GetComponent<Collider>().enabled = false;
		Singleton<RiftManager>.instance.chapterIndex++;
		SwitchStaticDialog(StaticItemFlag.Chest, true);
		MoveToCurrentChapter();
	}
	/// <summary>
	/// On success, the room type is set to 0 before loading the fight scene. On failure, only the
	/// waiting indicator is hidden.
	/// </summary>
	void OnTuiTuStartAck(Message message) {
		int result = Singleton<RiftManager>.instance.OnTuiTuStartAck(message);
		if(result == 0) {
			ModelLocator.getInstance.byRoomType = 0;
			//进入战斗
			Preload.PreloadScene(State.StateRiftGame);
		}
		else {
			EndWaiting();
		}
	}
	/// <summary>
	/// Closes the panel shown by Start and undoes its popup count increment.
	/// </summary>
	void CloseNewPicture() {
		staticItems[(int)StaticItemFlag.NewPicture].SetActive(false);
		--PopupMask.popupCount;
	}
}
