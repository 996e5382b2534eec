/*
 * Runs a compose screen. On start it asks the ComposeManager singleton for reward info, builds the
 * player's avatar from the current parts and loads its idle motions. Server ack handlers pass
 * messages to that manager, then either play a new-open panel animation or fade the NPC panel.
 * Click handlers show a NoticeDlg confirm and use a coroutine to wait for its answer before
 * sending the request. Each popup shown raises PopupMask.popupCount and its close lowers it, so
 * each open and close must pair up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StateCompose : EventBehaviour
{
	/// <summary>
	/// Read by position: 0 NPC panel, 1 new-open panel, 2 the object holding its Animation, 3
	/// complete dialog, 4 picture/help panel. It must hold at least five entries.
	/// </summary>
	public GameObject[] items;

	/// <summary>
	/// OpenCompleteDialog takes the clicked condition's index in this list as the selected
	/// condition; IndexOf gives -1 for an object not in the list.
	/// </summary>
	public List<GameObject> conditions;

	public string[] extraFields;

	public GameObject[] extraItems;

	public GameObject popupParent;

	/// <summary>
	/// The star-effect instance made in OnPanelStarEft; StarEftFinish destroys it.
	/// </summary>
	private GameObject PanelStarEftGo;

	/// <summary>
	/// Holds the cached child components, the avatar parts and the refresh cost and time. The ack
	/// handlers fill cost and time through out and ref arguments.
	/// </summary>
	private StateCompose.ComposeData _composeData = new StateCompose.ComposeData();

	public LanguageKey[] talks = new LanguageKey[]
	{
		LanguageKey.COMPOSE_TALK_00,
		LanguageKey.COMPOSE_TALK_01,
		LanguageKey.COMPOSE_TALK_02,
		LanguageKey.COMPOSE_TALK_03,
		LanguageKey.COMPOSE_TALK_04
	};

	private UIAvatarShow _avatarShow
	{
		get
		{
			// Looks the component up once, on first use, then returns the cached reference.
			if (this._composeData.avatarShow == null)
			{
				this._composeData.avatarShow = base.GetComponentInChildren<UIAvatarShow>();
			}
			return this._composeData.avatarShow;
		}
	}

	private PlayerControl _playerControl
	{
		get
		{
			if (this._composeData.playerControl == null)
			{
				this._composeData.playerControl = base.GetComponentInChildren<PlayerControl>();
			}
			return this._composeData.playerControl;
		}
	}

	private int[] _parts
	{
		get
		{
			return this._composeData.parts;
		}
		set
		{
			this._composeData.parts = value;
		}
	}

	private ComposeManager _composeManager
	{
		get
		{
			return Singleton<ComposeManager>.instance;
		}
	}

	public int userLevel
	{
		get
		{
			return UserMgr.getInstance.Level;
		}
	}

	private int _refreshCost
	{
		get
		{
			return this._composeData.refreshCost;
		}
		set
		{
			this._composeData.refreshCost = value;
		}
	}

	public string refreshTime
	{
		get
		{
			return this._composeData.refreshTime;
		}
	}

	public string language
	{
		get
		{
			return this._composeData.language;
		}
	}

	private GameObject _NPCPanel
	{
		get
		{
			return this.items[0];
		}
	}

	private GameObject _newOpenPanel
	{
		get
		{
			return this.items[1];
		}
	}

	private Animation _newOpenAnimation
	{
		get
		{
			return this.items[2].GetComponent<Animation>();
		}
	}

	private GameObject _completeDailog
	{
		get
		{
			return this.items[3];
		}
	}

	private void Awake()
	{
		if (this.talks.Length != 0)
		{
			// Random.Range with int arguments leaves out the upper bound, so index runs from 0 to
			// Length-1.
			int index = UnityEngine.Random.Range(0, this.talks.Length);
			this._composeData.language = UserMgr.getInstance.languageReader[this.talks[index]];
		}
		// Stays 5 while this screen exists; OnDestroy sets it back to 255.
		Singleton<AchieveManager>.instance.defalutTypeOpening = 5;
	}

	private void Start()
	{
		NoticeDlg.instance.actived = false;
		Popup.popupParent = this.popupParent;
		this._composeManager.OnComposeRewardGetInfoReq();
		this.CreateMyPlayer();
		// State 21 acts as a first-visit flag. When it is 0 the picture panel is shown, the server
		// is told, and the flag is set to 1 locally, so the picture appears only once.
		// CloseNewPicture lowers the popup count raised here.
		if (ModelLocator.getInstance.GetByState(21) == 0)
		{
			this.items[4].SetActive(true);
			Singleton<ClientSocket>.instance.SendMessage(700, 98, new object[]
			{
				21
			});
			ModelLocator.getInstance.SetByState(21, 1);
			PopupMask.popupCount++;
		}
	}

	private void Update()
	{
		// Each frame asks for a random index from 0 to 5, the same range of clips
		// LoadPlayerMotion(6) loads.
		this._playerControl.SendMessage("AnimationCrossFade", UnityEngine.Random.Range(0, 6));
		SingletonBehaviour<AssetUpdate>.instance.UpdateBGMusic();
	}

	private void OnDestroy()
	{
		this._composeManager.Clear();
		MotionMgr.getInstance.DestroyMotionAssets();
		Singleton<AchieveManager>.instance.defalutTypeOpening = 255;
	}

	private void CreateMyPlayer()
	{
		this.CreatePlayer(UserMgr.getInstance.AvatarParts);
	}

	private void CreatePlayer(int[] sourceParts)
	{
		// Adjusts a copy, so the slot 3 changes below don't write into the caller's array.
		int[] array = new int[sourceParts.Length];
		Array.Copy(sourceParts, array, array.Length);
		PlayerField playerField = new PlayerField();
		playerField.PlayerName = UserMgr.getInstance.UserName;
		playerField.parts = array;
		// If the part in slot 2 is a whole coat, slot 3 is cleared; otherwise an empty slot 3 gets
		// the default item 100079.
		if (UserMgr.getInstance.IsWholeCoat(array[2]))
		{
			playerField.parts[3] = 0;
		}
		else if (playerField.parts[3] == 0)
		{
			playerField.parts[3] = 100079;
		}
		this._playerControl.SendMessage("SetSex", UserMgr.getInstance.Gender);
		this._playerControl.SendMessage("SetVIPNewLevel", UserMgr.getInstance.nVIPNew);
		this._playerControl.SendMessage("Create", playerField);
		this._avatarShow.avatar = this._playerControl.player;
		// Gender 1 takes the male idle name and any other value the female one. A non-empty motion
		// name tied to the parts replaces it.
		string text = (UserMgr.getInstance.Gender != 1) ? "woman_daiji" : "man_daiji";
		string motionName = Singleton<AvatarInformationManager>.instance.GetMotionName(playerField.parts);
		text = ((!string.IsNullOrEmpty(motionName)) ? motionName : text);
		if (UserMgr.getInstance.Gender == 1)
		{
			MotionMgr.getInstance.loadDaijiMaleMotionFromResources(this, text);
		}
		else
		{
			MotionMgr.getInstance.loadDaijiFemaleMotionFromResources(this, text);
		}
		base.StartCoroutine(this.LoadPlayerMotion(6));
		// Keeps the caller's array, not the adjusted copy, so later product toggles start from the
		// unadjusted parts.
		this._parts = sourceParts;
	}

	private IEnumerator LoadPlayerMotion(int count)
	{
		int index = 0;
		// A clip that isn't ready yet is retried at the same index on the next frame. The loop
		// ends only once all count clips have been passed to the player.
		while (index != count)
		{
			AnimationClip clip = MotionMgr.getInstance.GetMotion(index, (Gender)UserMgr.getInstance.Gender);
			if (clip != null)
			{
				this._playerControl.SendMessage("LoadPlayerOneMotion", clip);
			}
			else
			{
				yield return 1;
				continue;
			}
			index++;
		}
		yield break;
	}

	private void OnComposeBackClick()
	{
		Preload.PreloadScene(ModelLocator.getInstance.PreState);
	}

	private void OpenCompleteDialog(GameObject condition)
	{
		this._composeManager.selectedConditionIndex = this.conditions.IndexOf(condition);
		this._completeDailog.SetActive(true);
		PopupMask.popupCount++;
	}

	private void CloseCompleteDialog()
	{
		this._completeDailog.SetActive(false);
		PopupMask.popupCount--;
	}

	private void OnComposeConditionCompleteClick()
	{
		this._composeManager.OnComposeCompleteTaskReq();
		this.CloseCompleteDialog();
	}

	private void OnAllComposeCompleteClick()
	{
		// A cost of zero or less shows no prompt and sends nothing.
		if (Singleton<ComposeManager>.instance.selectedProductCost > 0)
		{
			string format = UserMgr.getInstance.languageReader[LanguageKey.COMPOSE_COMPLETE];
			string text = string.Format(format, Singleton<ComposeManager>.instance.selectedProductCost);
			NoticeDlg.instance.ShowNoticeDialog(text, NoticeDlgState.STATE_CHOOSE);
			base.StartCoroutine(this.AllComposeCompleteResult());
		}
	}

	private IEnumerator AllComposeCompleteResult()
	{
		// -1 means the dialog hasn't been answered; it is polled once per frame, and only 0 sends
		// the request.
		while (NoticeDlg.instance.result == -1)
		{
			yield return 1;
		}
		if (NoticeDlg.instance.result == 0)
		{
			this._composeManager.OnComposeCompleteAllTaskReq();
		}
		yield break;
	}

	private void OnComposeProductSelected()
	{
		ShopInformationManager.ShopInformation shopInformation = Singleton<ShopInformationManager>.instance[this._composeManager.selectedProductID];
		if (Singleton<ItemInformationManager>.instance[shopInformation.itemCode].bigType == 0)
		{
			// The part slot is the item's small type modulo 100; for example small type 203 maps
			// to slot 3.
			int num = Singleton<ItemInformationManager>.instance[shopInformation.itemCode].smallType % 100;
			// Toggles the slot. If it already holds the product it goes back to the user's own
			// part, otherwise it takes the product. With own part 500, selecting item 700 gives
			// 700, and selecting it again gives 500.
			this._parts[num] = ((this._parts[num] != shopInformation.itemCode) ? shopInformation.itemCode : UserMgr.getInstance.AvatarParts[num]);
			this.CreatePlayer(this._parts);
		}
	}

	private void OnComposeRewardClick()
	{
		this._composeManager.OnComposeGetRewardReq();
	}

	private void OnComposeRefreshClick()
	{
		string format = UserMgr.getInstance.languageReader[LanguageKey.COMPOSE_REFRESH];
		string text = string.Format(format, this._refreshCost);
		NoticeDlg.instance.ShowNoticeDialog(text, NoticeDlgState.STATE_CHOOSE);
		base.StartCoroutine(this.ComposeRefreshResult());
	}

	private IEnumerator ComposeRefreshResult()
	{
		while (NoticeDlg.instance.result == -1)
		{
			yield return 1;
		}
		if (NoticeDlg.instance.result == 0)
		{
			this._composeManager.OnComposeRefreshReq();
		}
		yield break;
	}

	private void OnComposeRewardGetInfoAck(Message message)
	{
		bool showAnimate;
		this._composeManager.OnComposeRewardGetInfoAck(message, out showAnimate, out this._composeData.refreshCost, out this._composeData.refreshTime);
		// The animation plays only when the manager asks for it, at least one entry is newly
		// opened, and the first-visit picture has already been passed.
		if (showAnimate && this._composeManager.newOpenCount > 0 && ModelLocator.getInstance.GetByState(21) != 0)
		{
			this._newOpenPanel.SetActive(true);
			UIResourceGrid componentInChildren = this._newOpenPanel.GetComponentInChildren<UIResourceGrid>();
			Vector4 clipRange = componentInChildren.panel.clipRange;
			// Sizes the clip area to the number of new entries: 168 for the first and 180 for each
			// extra. Three entries give 180*2+168 = 528 width and 20*2 = 40 softness.
			clipRange.z = (float)(180 * (this._composeManager.newOpenCount - 1) + 168);
			componentInChildren.panel.clipRange = clipRange;
			Vector2 clipSoftness = componentInChildren.panel.clipSoftness;
			clipSoftness.x = (float)(20 * (this._composeManager.newOpenCount - 1));
			componentInChildren.panel.clipSoftness = clipSoftness;
			PopupMask.popupCount++;
			base.StartCoroutine(this.AnimationFinish());
		}
		else
		{
			this.ShowNPCPanel();
		}
		// Runs after either branch, so the scene is shown whether or not the animation plays.
		HideSceneLoad.ShowScene = true;
	}

	private IEnumerator AnimationFinish()
	{
		// Waits for the animation to stop, then closes the panel, lowers the popup count and fades
		// the NPC panel.
		while (this._newOpenAnimation.isPlaying)
		{
			yield return 1;
		}
		this._newOpenPanel.SetActive(false);
		PopupMask.popupCount--;
		this.ShowNPCPanel();
		yield break;
	}

	private void ShowNPCPanel()
	{
		// Tweens the NPC panel's alpha from 1 down to 0 over 3 seconds, with ease-in-out.
		TweenAlpha tweenAlpha = TweenAlpha.Begin(this._NPCPanel, 3f, 0f);
		tweenAlpha.from = 1f;
		tweenAlpha.method = UITweener.Method.EaseInOut;
	}

	private void OnComposeGetRewardAck(Message message)
	{
		this._composeManager.OnComposeGetRewardAck(message);
	}

	private void OnComposeCompleteTaskAck(Message message)
	{
		this._composeManager.OnComposeCompleteTaskAck(message);
	}

	private void OnComposeCompleteAllTaskAck(Message message)
	{
		this._composeManager.OnComposeCompleteAllTaskAck(message);
	}

	private void OnComposeRefreshAck(Message message)
	{
		this._composeManager.OnComposeRefreshAck(message, ref this._composeData.refreshCost, ref this._composeData.refreshTime);
	}

	private void CloseNewPicture()
	{
		this.items[4].SetActive(false);
		PopupMask.popupCount--;
	}

	private void OpenHelpDlg()
	{
		this.items[4].SetActive(true);
		PopupMask.popupCount++;
	}

	private void OnPanelStarEft(GameObject asset, object[] args)
	{
		// The instance goes under the popup parent, and every child takes the parent's layer so it
		// draws with the other popups.
		this.PanelStarEftGo = (UnityEngine.Object.Instantiate(asset) as GameObject);
		this.PanelStarEftGo.transform.parent = Popup.popupParent.transform;
		Transform[] componentsInChildren = this.PanelStarEftGo.GetComponentsInChildren<Transform>();
		Transform[] array = componentsInChildren;
		for (int i = 0; i < array.Length; i++)
		{
			Transform transform = array[i];
			transform.gameObject.layer = Popup.popupParent.gameObject.layer;
		}
		this.PanelStarEftGo.transform.localPosition = new Vector3(0f, 0f, -400f);
		this.PanelStarEftGo.transform.localEulerAngles = new Vector3(0f, 0f);
		this.PanelStarEftGo.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	private void SH_GET_STARFAHSION_ACK(Message msg)
	{
		msg.Clear();
		int num = 0;
		int num2 = 0;
		// Reads the new star fashion value first, then its rank.
		msg.Pop(ref num).Pop(ref num2);
		// Only a rise is handled: an old value of 10 and a new one of 15 give StarAdd 5. The
		// stored values are then updated.
		if (num > UserMgr.getInstance.StarFashion)
		{
			PanelStarEft.StarAdd = num - UserMgr.getInstance.StarFashion;
			PanelStarEft.StarRankAdd = num2 - UserMgr.getInstance.StarFashionRank;
			PanelStarEft.StarRank = num2;
			UserMgr.getInstance.StarFashion = num;
			UserMgr.getInstance.StarFashionRank = num2;
			// A new effect starts only after the previous one has finished; the flag stays false
			// until StarEftFinish runs.
			if (ModelLocator.getInstance.isStarEftFinish)
			{
				base.StartCoroutine(this.obtain());
				ModelLocator.getInstance.isStarEftFinish = false;
			}
		}
	}

	private IEnumerator obtain()
	{
		// Waits 0.8 seconds, then loads the effect prefab from the Data folder, with
		// OnPanelStarEft as the callback.
		yield return new WaitForSeconds(0.8f);
		Singleton<AssetManager<GameObject>>.instance.folder = "Data";
		Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, "SystemOpen/PanelStarEft", "PanelStarEft", new AssetManager<GameObject>.OnLoadFinish(this.OnPanelStarEft), new object[0]);
		yield break;
	}

	private void StarEftFinish()
	{
		// Marks the effect finished so the next rise can show it again, destroys the instance and
		// unloads the prefab.
		ModelLocator.getInstance.isStarEftFinish = true;
		if (this.PanelStarEftGo != null)
		{
			UnityEngine.Object.DestroyImmediate(this.PanelStarEftGo);
		}
		Singleton<AssetManager<GameObject>>.instance.Unload("SystemOpen/PanelStarEft", "PanelStarEft", new AssetManager<GameObject>.OnLoadFinish(this.OnPanelStarEft));
	}

	private class ComposeData
	{
		public int refreshCost;

		public UIAvatarShow avatarShow;

		public PlayerControl playerControl;

		public string refreshTime = string.Empty;

		public string language = string.Empty;

		/// <summary>
		/// Twenty avatar part slots until CreatePlayer replaces the array.
		/// </summary>
		public int[] parts = new int[20];
	}

	/// <summary>
	/// Names the items indices in the same order they are read above.
	/// </summary>
	private enum ItemFlag
	{
		NPCPanel,
		NewOpenPanel,
		NewOpenAnimate,
		CompleteDailog,
		Picture
	}
}
