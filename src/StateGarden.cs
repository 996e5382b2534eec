/*
 * Runs the garden screen: on Start it asks the server for the slot count and then the flower
 * pages, and builds parallel per-slot lists of item codes, remaining seconds and countdown text,
 * with one extra trailing cell coded 800000 that offers a new slot for sale. Update ticks those
 * countdowns once per real second. Clicks on slots lead to harvesting, to the study panel for
 * planting, or to buying a slot, and each server reply patches the same lists and refreshes the
 * grid. The seed-bag, send and search panels share BagItemcode, the FlowerCount inputs and
 * UserMgr.IsSearch, which makes most input handlers return early while search is open. Opening a
 * popup raises PopupMask.popupCount and closing one lowers it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StateGarden : EventBehaviour
{
	public GameObject PanelSeed;
	public GameObject PanelStudy;
	public GameObject PanelNotice;
	public GameObject PanelHelp;
	public GameObject PanelWaiting;
	public GameObject PanelSearch;
	public GameObject PanelInfo;
	public GameObject PanelSend;
	public GameObject PanelSendM;
	public GameObject PanelGuide;
	public GameObject PanelGuideStudy;
	public GameObject PanelGuideWillGet;
	public GameObject PanelGuideGet;
	public GameObject PanelGuideBag;
	public UILabel NoticeText;
	public GridIntContents backpackContents;
	public GridStringContents backpackContentsTime;
	private UIResourceGrid _backpackGrid;
	public int m_nEmptyNum;
	public int m_nFlowerNum;
	public int m_nSeedNum;
	/// <summary>
	/// Number of purchased slots. Most per-slot lists hold exactly this many entries plus the
	/// trailing buy cell, so Update and the reply handlers compare list lengths against it.
	/// </summary>
	public ushort m_wNowSlotNum;
	public string m_sMyName;
	private byte m_byGardenType;
	private ushort m_usSlot;
	private float UpdateTime1;
	private float UpdateTime2;
	private bool SendUpdateGarden;
	/// <summary>
	/// Set to 1 before each flower-info request. The last byte of every flower page overwrites it,
	/// and 0 means the final page has arrived.
	/// </summary>
	private byte byHasMore;
	/// <summary>
	/// True until the first flower page of a request is handled, so only that page rebuilds the
	/// per-slot lists and the later pages just fill them in.
	/// </summary>
	private bool isFirstFlowerPage;
	/// <summary>
	/// Stays false until a flower page has arrived. Until then CountDown returns an empty string,
	/// so no countdown shows before data exists.
	/// </summary>
	private bool GetFlowerTime;
	/// <summary>
	/// Makes sure the harvest guide panel opens at most once per scene, even though CountDown runs
	/// every second for each finished slot.
	/// </summary>
	private bool ShowGuideGet;
	public GridIntContents backpackContentsStudy;
	public GridIntContents backpackContentsMaterial0;
	public GridIntContents backpackContentsMaterial1;
	public GridIntContents backpackContentsMaterial2;
	public GridStringContents StudyMaterial0;
	public GridStringContents StudyMaterial1;
	public GridStringContents StudyMaterial2;
	public GridStringContents GCashFlower;
	private UIResourceGrid _backpackGridStudy;
	public int FlowerMaterial0;
	public int FlowerMaterial1;
	public int FlowerMaterial2;
	public string Material0;
	public string Material1;
	public string Material2;
	public string LabelGCash;
	public bool FlowerCanUpdate;
	public bool FlowerNotUpdate;
	private bool IsPanelSendM;
	/// <summary>
	/// Charm per flower, indexed by the last decimal digit of the item code (BagItemcode % 10). For
	/// example, a code ending in 4 gives "120", and sending 3 of it shows 360. Index 0 is empty, so
	/// int.Parse would fail for a code ending in 0.
	/// </summary>
	private readonly string[] CHARM_VALUE = new string[]
	{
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
	private int PreTime;
	public UIInput FlowerCount;
	public UIInput FlowerCountM;
	public UILabel CharmValue;
	private int BagItemcode;
	public GridIntContents seedContents;
	public GridIntContents seedCounts;
	private UIResourceGrid _backpackGridSeed;
	public GridIntContents seedContentsM;
	public GridIntContents seedCountsM;
	private UIResourceGrid _backpackGridSeedM;
	public GridByteContents playerGender;
	public GridStringContents playerNick;
	public GridushortContents playerLevel;
	public GridIntContents playerGBCharm;
	public GridIntContents playerMBCharm;
	private UIResourceGrid _backpackGridPlayer;
	public UILabel countDown;
	private int endTime;
	private int currentTime;
	private int startTime;
	private int second;
	private int minute;
	/// <summary>
	/// Written by CountDown for whichever slot it formatted last. AddHour reads it as an upper
	/// bound, so that bound tracks the last slot ticked, not a chosen one.
	/// </summary>
	private int hour;
	private string printTimeH;
	private string printTimeM;
	private string printTimeS;
	private string stringEndTime;
	public UILabel AccHour;
	public int AddBall;
	public UILabel AccHourGarden;
	public ushort PreSlot;
	public byte PreLevel;
	public ushort CurSlot;
	public byte CurLevel;
	public int UserLevel;
	public int UseGCash;
	public bool CanUpdateGarden;
	public bool NotUpdateGarden;
	public StateGuide guide;
	/// <summary>
	/// Per-slot records keyed by slot index, with the buy cell stored under key m_wNowSlotNum.
	/// Dictionary.Add throws on a repeated key, so entries are added only when a key is known to be
	/// new.
	/// </summary>
	private Dictionary<int, StateGarden.FlowerInfomation> flowerinfos = new Dictionary<int, StateGarden.FlowerInfomation>();
	private bool isDressUp;
	public UISprite gender;
	public GameObject PanelExitGame;
	public GameObject ButtonPlayerList;
	public GameObject popupParent;
	private bool isOnPressAddFlower;
	private bool isOnPressPlusFlower;
	private bool isOnPressAddFlowerM;
	private bool isOnPressPlusFlowerM;
	private float allFlowerTimeAddFlower;
	private float allFlowerTimePlusFlower;
	private float allFlowerTimeAddFlowerM;
	private float allFlowerTimePlusFlowerM;
	/// <summary>
	/// Hold-to-repeat timing: steps of firstInteval seconds are counted up until their sum reaches
	/// inteval, and after that steps come every secondInteval seconds.
	/// </summary>
	private static float inteval = 3f;
	private static float firstInteval = 0.2f;
	private static float secondInteval = 0.05f;
	/// <summary>
	/// realTime value at the last countdown tick. Update compares against it to fire once per
	/// elapsed second.
	/// </summary>
	private float realTimeLate;
	/// <summary>
	/// Item code per slot, followed by 800000 for the buy cell. It becomes the contents of the main
	/// backpack grid once the final page arrives.
	/// </summary>
	private List<int> itemCodesFlower = new List<int>();
	/// <summary>
	/// Remaining seconds per slot, in the same order as itemCodesFlower. CountDown lowers each
	/// entry by one per tick while it is above 1.
	/// </summary>
	private List<int> timeFlower = new List<int>();
	private List<string> sTimeFlower = new List<string>();
	/// <summary>
	/// Wall-clock seconds wrapped into a 0..100000 window: 10,000,000 ticks make one second, and
	/// the modulo keeps the float small enough to hold fractions.
	/// </summary>
	private float realTime
	{
		get
		{
			return (float)(DateTime.UtcNow.Ticks / 10000000.0 % 100000.0);
		}
	}
	/// <summary>
	/// Lazily fetches and caches the UIResourceGrid beside backpackContents. It returns null while
	/// the contents object is unassigned. The four properties below follow the same pattern for
	/// their own grids.
	/// </summary>
	private UIResourceGrid backpackGrid
	{
		get
		{
			if (this.backpackContents == null)
			{
				return null;
			}
			if (this._backpackGrid == null)
			{
				this._backpackGrid = this.backpackContents.GetComponent<UIResourceGrid>();
			}
			return this._backpackGrid;
		}
	}
	private UIResourceGrid backpackGridSeed
	{
		get
		{
			if (this.seedContents == null)
			{
				return null;
			}
			if (this._backpackGridSeed == null)
			{
				this._backpackGridSeed = this.seedContents.GetComponent<UIResourceGrid>();
			}
			return this._backpackGridSeed;
		}
	}
	private UIResourceGrid backpackGridSeedM
	{
		get
		{
			if (this.seedContentsM == null)
			{
				return null;
			}
			if (this._backpackGridSeedM == null)
			{
				this._backpackGridSeedM = this.seedContentsM.GetComponent<UIResourceGrid>();
			}
			return this._backpackGridSeedM;
		}
	}
	private UIResourceGrid backpackGridPlayer
	{
		get
		{
			if (this.playerGender == null)
			{
				return null;
			}
			if (this._backpackGridPlayer == null)
			{
				this._backpackGridPlayer = this.playerGender.GetComponent<UIResourceGrid>();
			}
			return this._backpackGridPlayer;
		}
	}
	private UIResourceGrid backpackGridStudy
	{
		get
		{
			if (this.backpackContentsStudy == null)
			{
				return null;
			}
			if (this._backpackGridStudy == null)
			{
				this._backpackGridStudy = this.backpackContentsStudy.GetComponent<UIResourceGrid>();
			}
			return this._backpackGridStudy;
		}
	}
	/// <summary>
	/// Hands the notice and waiting panels to the recharge classes and the popup parent to Popup.
	/// Awake runs before any Start, so these statics are set before other scripts use them.
	/// </summary>
	private void Awake()
	{
		RechargeDialog.PanelNotice = this.PanelNotice;
		RechargeDialog.PanelWaiting = this.PanelWaiting;
		RechargeAppStore.PanelNotice = this.PanelNotice;
		RechargeAppStore.PanelWaiting = this.PanelWaiting;
		this.NoticeDlgInstance();
		Popup.popupParent = this.popupParent;
	}
	private void Start()
	{
		// Loops the background music and plays or pauses it according to the user's music setting
		// stored in UserMgr.
		GameObject gameObject = GameObject.FindGameObjectWithTag("BGMusic");
		if (gameObject != null)
		{
			gameObject.GetComponent<AudioSource>().loop = true;
			if (UserMgr.getInstance.isMusicPlaying)
			{
				gameObject.GetComponent<AudioSource>().Play();
			}
			else
			{
				gameObject.GetComponent<AudioSource>().Pause();
			}
		}
		// Registers this object as the current state, then asks for the wardrobe items so the seed
		// counts exist before the seed bag opens.
		Singleton<NormalStateManager>.instance.state = base.gameObject;
		Singleton<BackpackManager>.instance.OnHoWardrobeItemReq();
		this.UpdateTime1 = Time.time;
		this.UpdateTime2 = Time.time;
		this.SendUpdateGarden = true;
		this.m_sMyName = UserMgr.getInstance.UserName;
		this.byHasMore = 1;
		this.isFirstFlowerPage = true;
		// Starts the load chain. The garden-info reply brings the slot count and triggers the
		// paged flower request, and the final flower page hides the waiting panel shown just
		// below.
		Singleton<ClientSocket>.instance.SendMessage(700, 43, new object[0]);
		Singleton<ClientSocket>.instance.SendMessage(4400, 0, new object[0]);
		this.PanelWaiting.SetActive(true);
		this.PreTime = Mathf.CeilToInt(Time.fixedTime);
		UserMgr.getInstance.IsSearch = false;
		// Guide state 5 still at 0 means this guide step has not been done, so the guide panel
		// opens right away.
		if (ModelLocator.getInstance.GetByState(5) == 0)
		{
			this.PanelGuide.SetActive(true);
		}
		Singleton<ClientSocket>.instance.SendMessage(700, 103, new object[0]);
		base.StartCoroutine(this.UpdateNewStep());
		NewGuideSecond.showTips = true;
	}
	private void FixedUpdate()
	{
	}
	private void LateUpdate()
	{
		// Passes the waiting panel to ClientSocket on every frame, after all Update calls have
		// run.
		Singleton<ClientSocket>.instance.SwitchWaiting(this.PanelWaiting);
	}
	private void Update()
	{
		// Rebuilds the NoticeDlg link if the instance was cleared, for example after a scene
		// object was destroyed.
		if (NoticeDlg.instance == null)
		{
			this.NoticeDlgInstance();
		}
		if (Time.time - this.UpdateTime1 > 300f)
		{
			this.UpdateTime1 = Time.time;
		}
		// Fires once at least one second has passed, with +100000 handling the wrap of realTime.
		// Example: late = 99999.5 and now = 1.0 gives (1.0 - 99999.5 + 100000) % 100000 = 1.5, so
		// it ticks.
		if ((this.realTime - this.realTimeLate + 100000f) % 100000f >= 1f)
		{
			// Leaves the tick pending (realTimeLate is not updated) until timeFlower holds one
			// entry per slot plus the buy cell. This avoids indexing past the list during a page
			// rebuild or a slot purchase.
			if (this.timeFlower.Count - 1 != this.m_wNowSlotNum)
			{
				return;
			}
			for (int i = 0; i < this.m_wNowSlotNum; i++)
			{
				this.backpackContentsTime.stringContents[i] = this.CountDown(this.timeFlower[i], i);
			}
			this.realTimeLate = this.realTime;
		}
		// Every 60 seconds SendUpdateGarden is flipped; both branches invert it.
		if (Time.time - this.UpdateTime2 > 60f)
		{
			if (this.SendUpdateGarden)
			{
				this.SendUpdateGarden = !this.SendUpdateGarden;
			}
			else
			{
				this.SendUpdateGarden = !this.SendUpdateGarden;
			}
			this.UpdateTime2 = Time.time;
		}
		// On Android the Escape (back) key opens the notice panel and sets its function name to
		// ExitGame, so confirming it quits.
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
		{
			this.PanelNotice.SetActive(true);
			this.PanelNotice.SendMessage("SetFunctionName", "ExitGame");
			this.NoticeText.text = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_197];
		}
	}
	/// <summary>
	/// Closes only the first open panel in the order seed, study, info, search. The popup count is
	/// lowered by one but never below zero.
	/// </summary>
	private void ClosePopup()
	{
		if (this.PanelSeed.activeSelf)
		{
			this.PanelSeed.SetActive(false);
		}
		else if (this.PanelStudy.activeSelf)
		{
			this.PanelStudy.SetActive(false);
		}
		else if (this.PanelInfo.activeSelf)
		{
			this.PanelInfo.SetActive(false);
		}
		else if (this.PanelSearch.activeSelf)
		{
			this.PanelSearch.SetActive(false);
			UserMgr.getInstance.IsSearch = false;
		}
		if (PopupMask.popupCount > 0)
		{
			PopupMask.popupCount--;
		}
	}
	private void GoToCommunityHall()
	{
		GameObject gameObject = GameObject.FindGameObjectWithTag("BGMusic");
		if (gameObject != null)
		{
			gameObject.GetComponent<AudioSource>().loop = false;
		}
		ModelLocator.getInstance.PreState = State.StateGarden;
		ModelLocator.getInstance.CurState = State.StateCommunityHall;
		ModelLocator.getInstance.LoadName = "StateCommunityHall";
		base.StartCoroutine(Preload.PreloadScene());
	}
	/// <summary>
	/// Handles a click on a garden cell. The cell's item code picks the action: 0 means an empty
	/// slot and opens the study panel, a finished timer harvests, and 800000 is the buy cell.
	/// </summary>
	private void OpenSeedDlg(GameObject go)
	{
		int num = (int)this.backpackContents[this.backpackGrid.IndexOf(go.transform)];
		if (num == 0)
		{
			this.OpenPanelStudy();
			return;
		}
		// The slot index is read from the parent object's name after the colon, so a parent named
		// "Pot:3" maps to slot 3. A name without a colon throws here.
		string s = go.transform.parent.name.Split(new char[]
		{
			':'
		})[1];
		ushort num2 = ushort.Parse(s);
		// Harvest is requested only when the slot's countdown label matches the localized text for
		// key 76.
		if (this.backpackContentsTime.stringContents[(int)num2] == UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_76])
		{
			this.HarvestFlower(num2);
		}
		if (num == 800000)
		{
			// Purchases stop above 50 slots. The price key uses the next slot count: with 5 slots
			// owned it reads "gardenpot_open_price_6".
			if (this.m_wNowSlotNum > 50)
			{
				PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_77], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
				return;
			}
			string value = Singleton<GlobalManager>.instance["gardenpot_open_price_" + (this.m_wNowSlotNum + 1).ToString()].value;
			this.NoticeText.text = string.Format(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_78], value);
			this.PanelNotice.SetActive(true);
			// Only arms the notice panel with SlotBuyReq as its function name. The purchase
			// request is sent when that panel calls it.
			this.PanelNotice.SendMessage("SetFunctionName", "SlotBuyReq");
		}
	}
	/// <summary>
	/// Resets refreshCount through the cached fields, not the properties, so it never creates a
	/// grid reference that was not already fetched. The popup count is lowered without a floor.
	/// </summary>
	private void CloseSeedDlg()
	{
		if (this._backpackGridSeed != null)
		{
			this._backpackGridSeed.refreshCount = 0;
		}
		if (this._backpackGridSeedM != null)
		{
			this._backpackGridSeedM.refreshCount = 0;
		}
		this.PanelSeed.SetActive(false);
		UserMgr.getInstance.IsSearch = false;
		PopupMask.popupCount--;
	}
	/// <summary>
	/// Lowers one slot's remaining seconds by one and formats them as HH:MM:SS. Example: startTime
	/// 3725 gives endTime 3724, which is 1 h 2 m 4 s, shown as "01:02:04".
	/// </summary>
	private string CountDown(int startTime, int i)
	{
		if (!this.GetFlowerTime)
		{
			return string.Empty;
		}
		this.endTime = startTime - 1;
		if (this.endTime >= 2147483647)
		{
			this.endTime = 0;
		}
		// A timer at zero or below returns the localized text for key 79 and leaves timeFlower[i]
		// unchanged, so it returns the same text on every later tick.
		if (this.endTime <= 0)
		{
			this.endTime = 0;
			// The harvest guide opens only when guide state 6 is done, state 7 is not, the guide
			// has not been shown yet and the slot had a nonzero timer.
			if (ModelLocator.getInstance.GetByState(6) == 1 && ModelLocator.getInstance.GetByState(7) == 0 && !this.ShowGuideGet && startTime != 0)
			{
				this.ShowGuideGet = true;
				this.PanelGuideGet.SetActive(true);
			}
			return UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_79];
		}
		this.timeFlower[i] = this.endTime;
		this.second = this.endTime % 60;
		this.minute = this.endTime / 60 % 60;
		// Hours wrap at 24 because of the modulo, so the display never shows more than 23 hours.
		this.hour = this.endTime / 3600 % 24;
		if (this.hour < 10)
		{
			this.printTimeH = "0";
		}
		else
		{
			this.printTimeH = string.Empty;
		}
		if (this.minute < 10)
		{
			this.printTimeM = ":0";
		}
		else
		{
			this.printTimeM = ":";
		}
		if (this.second < 10)
		{
			this.printTimeS = ":0";
		}
		else
		{
			this.printTimeS = ":";
		}
		this.stringEndTime = this.printTimeH + this.hour + this.printTimeM + this.minute + this.printTimeS + this.second;
		return this.stringEndTime;
	}
	private void GoToShop()
	{
		ModelLocator.getInstance.PreState = State.StateGarden;
		ModelLocator.getInstance.CurState = State.StateShop;
		ModelLocator.getInstance.LoadName = "Shopping Mall";
		base.StartCoroutine(Preload.PreloadScene());
	}
	/// <summary>
	/// Lowers the hour input by one, stopping at 0. int.Parse throws if the label is not numeric.
	/// </summary>
	private void PlusHour()
	{
		if (int.Parse(this.AccHour.text) > 0)
		{
			this.AccHour.text = (int.Parse(this.AccHour.text) - 1).ToString();
		}
	}
	private void AddHour()
	{
		// Raises the hour input only while it stays below both the number of item 800063 in the
		// backpack and the last formatted hour + 1.
		if (Singleton<BackpackManager>.instance[800063] != null && int.Parse(this.AccHour.text) < Singleton<BackpackManager>.instance[800063].times && int.Parse(this.AccHour.text) < this.hour + 1)
		{
			this.AccHour.text = (int.Parse(this.AccHour.text) + 1).ToString();
		}
	}
	/// <summary>
	/// Builds the study panel: for each flower recipe it lists the product, its three material IDs
	/// and "name have/need" labels, and tells GardenManager whether the recipe can be made now.
	/// </summary>
	private void OpenPanelStudy()
	{
		// During task 3, with guide state 6 not done, opening the study panel also shows its guide
		// overlay.
		if (Singleton<TaskManager>.instance[3] != null && Singleton<TaskManager>.instance[3].state == TaskManager.TaskState.Incompleted && ModelLocator.getInstance.GetByState(6) == 0)
		{
			this.PanelGuideStudy.SetActive(true);
		}
		Singleton<FlowerInfo>.instance.AddFlowerInfomation();
		this.PanelStudy.SetActive(true);
		List<int> list = new List<int>();
		List<int> list2 = new List<int>();
		List<int> list3 = new List<int>();
		List<int> list4 = new List<int>();
		List<string> list5 = new List<string>();
		List<string> list6 = new List<string>();
		List<string> list7 = new List<string>();
		for (int i = 0; i < Singleton<FlowerInfo>.instance.GetFlowerManagerCount(); i++)
		{
			list.Add(Singleton<FlowerInfo>.instance[i].nItemcode);
			list2.Add(Singleton<FlowerInfo>.instance[i].nMaterialIDA);
			list3.Add(Singleton<FlowerInfo>.instance[i].nMaterialIDB);
			list4.Add(Singleton<FlowerInfo>.instance[i].nMaterialIDC);
			string itemName = Singleton<ItemInformationManager>.instance[Singleton<FlowerInfo>.instance[i].nMaterialIDA].itemName;
			string text;
			// A material missing from the backpack counts as 0. Example: needing 3 while holding 2
			// gives "Name 2/3".
			if (Singleton<BackpackManager>.instance[Singleton<FlowerInfo>.instance[i].nMaterialIDA] == null)
			{
				text = string.Concat(new object[]
				{
					itemName,
					" ",
					0,
					"/",
					Singleton<FlowerInfo>.instance[i].byMaterialNumA
				});
			}
			else
			{
				text = string.Concat(new object[]
				{
					itemName,
					" ",
					Singleton<BackpackManager>.instance[Singleton<FlowerInfo>.instance[i].nMaterialIDA].times,
					"/",
					Singleton<FlowerInfo>.instance[i].byMaterialNumA
				});
			}
			list5.Add(text);
			itemName = Singleton<ItemInformationManager>.instance[Singleton<FlowerInfo>.instance[i].nMaterialIDB].itemName;
			if (Singleton<BackpackManager>.instance[Singleton<FlowerInfo>.instance[i].nMaterialIDB] == null)
			{
				text = string.Concat(new object[]
				{
					itemName,
					" ",
					0,
					"/",
					Singleton<FlowerInfo>.instance[i].byMaterialNumB
				});
			}
			else
			{
				text = string.Concat(new object[]
				{
					itemName,
					" ",
					Singleton<BackpackManager>.instance[Singleton<FlowerInfo>.instance[i].nMaterialIDB].times,
					"/",
					Singleton<FlowerInfo>.instance[i].byMaterialNumB
				});
			}
			list6.Add(text);
			// The third material is optional: when ItemInformationManager has no entry for it, the
			// label list gets an empty string to keep all lists the same length.
			if (Singleton<ItemInformationManager>.instance[Singleton<FlowerInfo>.instance[i].nMaterialIDC] != null)
			{
				itemName = Singleton<ItemInformationManager>.instance[Singleton<FlowerInfo>.instance[i].nMaterialIDC].itemName;
				if (Singleton<BackpackManager>.instance[Singleton<FlowerInfo>.instance[i].nMaterialIDC] == null)
				{
					text = string.Concat(new object[]
					{
						itemName,
						" ",
						0,
						"/",
						Singleton<FlowerInfo>.instance[i].byMaterialNumC
					});
				}
				else
				{
					text = string.Concat(new object[]
					{
						itemName,
						" ",
						Singleton<BackpackManager>.instance[Singleton<FlowerInfo>.instance[i].nMaterialIDC].times,
						"/",
						Singleton<FlowerInfo>.instance[i].byMaterialNumC
					});
				}
				list7.Add(text);
			}
			else
			{
				list7.Add(string.Empty);
			}
			text = string.Empty;
			// A recipe can be made only when A and B are both present in the needed amounts and,
			// if C exists, C is present in its amount too. Any shortfall registers the recipe as
			// not makeable.
			if (Singleton<BackpackManager>.instance[Singleton<FlowerInfo>.instance[i].nMaterialIDA] == null || Singleton<BackpackManager>.instance[Singleton<FlowerInfo>.instance[i].nMaterialIDB] == null || Singleton<BackpackManager>.instance[Singleton<FlowerInfo>.instance[i].nMaterialIDA].times < Singleton<FlowerInfo>.instance[i].byMaterialNumA || Singleton<BackpackManager>.instance[Singleton<FlowerInfo>.instance[i].nMaterialIDB].times < Singleton<FlowerInfo>.instance[i].byMaterialNumB)
			{
				Singleton<GardenManager>.instance.AddFlowerInfo(Singleton<FlowerInfo>.instance[i].nItemcode, false, text, false);
			}
			else
			{
				if (Singleton<ItemInformationManager>.instance[Singleton<FlowerInfo>.instance[i].nMaterialIDC] != null)
				{
					if (Singleton<BackpackManager>.instance[Singleton<FlowerInfo>.instance[i].nMaterialIDC] == null || Singleton<BackpackManager>.instance[Singleton<FlowerInfo>.instance[i].nMaterialIDC].times < Singleton<FlowerInfo>.instance[i].byMaterialNumC)
					{
						Singleton<GardenManager>.instance.AddFlowerInfo(Singleton<FlowerInfo>.instance[i].nItemcode, false, text, false);
						continue;
					}
				}
				Singleton<GardenManager>.instance.AddFlowerInfo(Singleton<FlowerInfo>.instance[i].nItemcode, true, text, false);
			}
		}
		this.backpackContentsStudy.intContents = list;
		this.backpackContentsMaterial0.intContents = list2;
		this.backpackContentsMaterial1.intContents = list3;
		this.backpackContentsMaterial2.intContents = list4;
		this.StudyMaterial0.stringContents = list5;
		this.StudyMaterial1.stringContents = list6;
		this.StudyMaterial2.stringContents = list7;
		// Setting refreshCount to the recipe count makes the grid redraw with the lists assigned
		// just above.
		this.backpackGridStudy.refreshCount = list.Count;
		PopupMask.popupCount++;
	}
	private void ClosePanelStudy()
	{
		// Closing runs through a coroutine so the panel turns off on a later frame rather than
		// during the click handler.
		base.StartCoroutine(this.WaitClosePanelStudy());
	}
	/// <summary>
	/// Result 0 carries the slot count. Other result codes are read and ignored.
	/// </summary>
	private void MSG_XG_GARDEN_INFO_ACK(Message msg)
	{
		int num = 0;
		ushort num2 = 0;
		msg.Clear();
		msg.Pop<int>(ref num);
		if (num == 0)
		{
			msg.Pop<ushort>(ref num2);
			// Resets paging before asking for the flower pages. m_wNowSlotNum is assigned right
			// after, and the page handler sizes its lists from it.
			this.FlowerInfoReq();
			this.m_wNowSlotNum = num2;
		}
		else if (num == 1)
		{
		}
	}
	private void FlowerInfoReq()
	{
		this.byHasMore = 1;
		this.isFirstFlowerPage = true;
		Singleton<ClientSocket>.instance.SendMessage(700, 47, new object[0]);
	}
	/// <summary>
	/// Handles one page of flower data. The first page rebuilds every per-slot structure with empty
	/// entries, each page then fills the slots it names, and the final page appends the buy cell
	/// and binds the lists to the grids.
	/// </summary>
	private void MSG_XG_GARDEN_FLOWER_INFO_ACK(Message msg)
	{
		this.GetFlowerTime = true;
		int num = 0;
		ushort key = 0;
		int item = 0;
		int item2 = 0;
		msg.Clear();
		msg.Pop<int>(ref num);
		this.m_nFlowerNum = num;
		// The flower count is taken from this page alone. Example: 4 slots and 2 flowers on the
		// page give m_nEmptyNum 2.
		this.m_nEmptyNum = this.m_wNowSlotNum - this.m_nFlowerNum;
		if (this.isFirstFlowerPage)
		{
			this.isFirstFlowerPage = false;
			this.flowerinfos.Clear();
			this.itemCodesFlower = new List<int>();
			this.timeFlower = new List<int>();
			this.sTimeFlower = new List<string>();
			for (int i = 0; i < (int)this.m_wNowSlotNum; i++)
			{
				this.itemCodesFlower.Add(0);
				this.timeFlower.Add(0);
				this.sTimeFlower.Add(" ");
				this.flowerinfos.Add(i, new StateGarden.FlowerInfomation());
				this.flowerinfos[i].wSlot = (ushort)i;
				this.flowerinfos[i].nItemCode = 0;
				this.flowerinfos[i].nHarvestTime = 0;
			}
		}
		for (int j = 0; j < num; j++)
		{
			msg.Pop<ushort>(ref key).Pop<int>(ref item).Pop<int>(ref item2);
			// Entries for slots outside 0..m_wNowSlotNum-1 are read, so the message stays aligned,
			// but not stored.
			if (this.flowerinfos.ContainsKey((int)key))
			{
				this.itemCodesFlower[(int)key] = item;
				this.timeFlower[(int)key] = item2;
				this.flowerinfos[(int)key].wSlot = key;
				this.flowerinfos[(int)key].nItemCode = item;
				this.flowerinfos[(int)key].nHarvestTime = item2;
			}
		}
		msg.Pop<byte>(ref this.byHasMore);
		// Only the final page appends the 800000 buy cell and binds the lists. Until then the grid
		// keeps showing its previous contents.
		if (this.byHasMore == 0)
		{
			this.itemCodesFlower.Add(800000);
			this.timeFlower.Add(0);
			this.sTimeFlower.Add(" ");
			if (!this.flowerinfos.ContainsKey((int)this.m_wNowSlotNum))
			{
				this.flowerinfos.Add((int)this.m_wNowSlotNum, new StateGarden.FlowerInfomation());
			}
			this.flowerinfos[(int)this.m_wNowSlotNum].wSlot = this.m_wNowSlotNum;
			this.flowerinfos[(int)this.m_wNowSlotNum].nItemCode = 800000;
			this.flowerinfos[(int)this.m_wNowSlotNum].nHarvestTime = 0;
			this.backpackContents.intContents = this.itemCodesFlower;
			this.backpackContentsTime.stringContents = this.sTimeFlower;
			this.backpackGrid.refreshCount = this.itemCodesFlower.Count;
		}
		this.PanelWaiting.SetActive(false);
		// The first page received also ends the scene-loading screen.
		HideSceneLoad.ShowScene = true;
	}
	/// <summary>
	/// Handles a click in the study grid. During task 3, with guide state 6 not done, it first
	/// reports guide step 6 to the server and shows the will-get guide, and then it sends the plant
	/// request with the chosen item code.
	/// </summary>
	private void FlowerPlantReq(GameObject go)
	{
		int num = (int)this.backpackContentsStudy[this.backpackGridStudy.IndexOf(go.transform)];
		if (Singleton<TaskManager>.instance[3] != null && Singleton<TaskManager>.instance[3].state == TaskManager.TaskState.Incompleted && ModelLocator.getInstance.GetByState(6) == 0)
		{
			Singleton<ClientSocket>.instance.SendMessage(700, 98, new object[]
			{
				6
			});
			this.PanelGuideWillGet.SetActive(true);
		}
		Singleton<ClientSocket>.instance.SendMessage(700, 49, new object[]
		{
			num
		});
		this.PanelWaiting.SetActive(true);
	}
	/// <summary>
	/// Result 0 carries slot, item code and timer. These go into the main grid's contents and
	/// timeFlower, and then the backpack is reloaded and the study panel closes. Codes 1 to 4 each
	/// show their own prompt.
	/// </summary>
	private void MSG_XG_GARDEN_FLOWER_GET_ACK(Message msg)
	{
		this.PanelWaiting.SetActive(false);
		int num = 0;
		ushort num2 = 0;
		int item = 0;
		int item2 = 0;
		msg.Clear();
		msg.Pop<int>(ref num);
		if (num == 0)
		{
			msg.Pop<ushort>(ref num2).Pop<int>(ref item).Pop<int>(ref item2);
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_80], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
			// Writes into the grid's contents list directly, so the cell changes only after
			// refreshCount is set on the next line.
			this.backpackContents.intContents[(int)num2] = item;
			this.timeFlower[(int)num2] = item2;
			this.backpackGrid.refreshCount = this.backpackContents.intContents.Count;
			this.m_nFlowerNum++;
			Singleton<BackpackManager>.instance.OnHoWardrobeItemReq();
			this.m_nEmptyNum = this.m_wNowSlotNum - this.m_nFlowerNum;
			this.ClosePanelStudy();
			DCItem.get(item.ToString(), "0", 1, "花园种植");
		}
		else if (num == 1)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_81], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
		}
		else if (num == 2)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_82], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
		}
		else if (num == 3)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_83], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
		}
		else if (num == 4)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_84], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
		}
	}
	private IEnumerator WaitClosePanelStudy()
	{
		// Waiting zero seconds still defers the rest to a later frame.
		yield return new WaitForSeconds(0f);
		if (UserMgr.getInstance.NewPlayerStep == 45)
		{
			this.guide.ShowTipTool();
		}
		this.PanelStudy.SetActive(false);
		PopupMask.popupCount--;
		yield break;
	}
	private void SlotBuyReq()
	{
		Singleton<ClientSocket>.instance.SendMessage(700, 59, new object[0]);
	}
	/// <summary>
	/// Result 0 carries the new slot count and the index of the old buy cell. The former buy cell
	/// becomes an empty slot and the buy cell moves one index later.
	/// </summary>
	private void MSG_XG_GARDEN_SLOT_BUY_ACK(Message msg)
	{
		int num = 0;
		ushort num2 = 0;
		ushort num3 = 0;
		msg.Clear();
		msg.Pop<int>(ref num);
		if (num == 0)
		{
			msg.Pop<ushort>(ref num2).Pop<ushort>(ref num3);
			this.m_wNowSlotNum = num2;
			// m_wNowSlotNum already holds the new count here, so this price key matches the one
			// shown in OpenSeedDlg, which used the old count + 1.
			int num5 = int.Parse(Singleton<GlobalManager>.instance["gardenpot_open_price_" + this.m_wNowSlotNum].value);
			UserMgr.getInstance.MCash -= num5;
			this.backpackContents.intContents[(int)num3] = 0;
			// Example: 5 slots give a list of 6 cells (0..4 plus the buy cell at 5). With a reply
			// of 6 and 5, cell 5 becomes 0, the Add makes index 6 exist and it becomes 800000.
			this.backpackContents.intContents.Add((int)num2);
			this.backpackContents.intContents[(int)num2] = 800000;
			this.backpackGrid.refreshCount = this.backpackContents.intContents.Count;
			this.timeFlower.Add(0);
			this.sTimeFlower.Add(" ");
			this.backpackContentsTime.stringContents = this.sTimeFlower;
			if (UserMgr.getInstance.NewPlayerStep == 50)
			{
				this.guide.ShowTipTool();
			}
			// Key num2 equals the new slot count, which flowerinfos does not hold yet, so Add does
			// not clash.
			this.flowerinfos.Add((int)num2, new StateGarden.FlowerInfomation());
			this.flowerinfos[(int)num2].wSlot = num3;
			this.flowerinfos[(int)num2].nItemCode = 800000;
			this.flowerinfos[(int)num2].nHarvestTime = 0;
			this.m_nEmptyNum = this.m_wNowSlotNum - this.m_nFlowerNum;
		}
		else if (num == 1)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_85], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
		}
		else if (num == 2)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_86], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
		}
	}
	private void FlowerStateReq(int nItemcode, byte byLev)
	{
		Singleton<ClientSocket>.instance.SendMessage(700, 69, new object[]
		{
			nItemcode,
			byLev
		});
	}
	/// <summary>
	/// Result 0 is followed by three material IDs with their needed amounts and a cost value. The
	/// handler stores the IDs, builds "name have/need" labels and marks the flower as upgradable.
	/// </summary>
	private void MSG_XG_GARDEN_FLOWER_STATE_ACK(Message msg)
	{
		int num = 0;
		byte b = 0;
		int num2 = 0;
		int num3 = 0;
		int value = 0;
		int num4 = 0;
		byte b2 = 0;
		int num5 = 0;
		byte b3 = 0;
		int num6 = 0;
		byte b4 = 0;
		int value2 = 0;
		msg.Clear();
		msg.Pop<int>(ref num).Pop<byte>(ref b).Pop<int>(ref num2);
		string text;
		if (num2 == 0)
		{
			msg.Pop<int>(ref num3).Pop<int>(ref value).Pop<int>(ref num4).Pop<byte>(ref b2).Pop<int>(ref num5).Pop<byte>(ref b3).Pop<int>(ref num6).Pop<byte>(ref b4).Pop<int>(ref value2);
			this.FlowerMaterial0 = num4;
			this.FlowerMaterial1 = num5;
			this.FlowerMaterial2 = num6;
			text = Singleton<ItemInformationManager>.instance[num4].itemName;
			int num7;
			if (Singleton<BackpackManager>.instance[num4] == null)
			{
				num7 = 0;
			}
			else
			{
				num7 = Singleton<BackpackManager>.instance[num4].times;
			}
			this.Material0 = string.Concat(new object[]
			{
				text,
				" ",
				num7,
				"/",
				b2
			});
			text = Singleton<ItemInformationManager>.instance[num5].itemName;
			if (Singleton<BackpackManager>.instance[num5] == null)
			{
				num7 = 0;
			}
			else
			{
				num7 = Singleton<BackpackManager>.instance[num5].times;
			}
			this.Material1 = string.Concat(new object[]
			{
				text,
				" ",
				num7,
				"/",
				b3
			});
			// Material2 changes only when the third material exists, so otherwise it keeps the
			// label from the previous reply.
			if (Singleton<ItemInformationManager>.instance[num6] != null)
			{
				text = Singleton<ItemInformationManager>.instance[num6].itemName;
				if (Singleton<BackpackManager>.instance[num6] == null)
				{
					num7 = 0;
				}
				else
				{
					num7 = Singleton<BackpackManager>.instance[num6].times;
				}
				this.Material2 = string.Concat(new object[]
				{
					text,
					" ",
					num7,
					"/",
					b4
				});
			}
			this.LabelGCash = value.ToString();
			this.FlowerCanUpdate = true;
			this.FlowerNotUpdate = !this.FlowerCanUpdate;
		}
		else if (num2 == 1)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_87], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
		}
		else if (num2 == 2)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_88], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
		}
	}
	/// <summary>
	/// Refuses the request on the client once 10 flowers are counted, without contacting the
	/// server.
	/// </summary>
	private void PlantFlowerReq(int nItemcode, ushort wSlot)
	{
		if (this.m_nFlowerNum >= 10)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_89], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
			return;
		}
		Singleton<ClientSocket>.instance.SendMessage(700, 73, new object[]
		{
			nItemcode,
			wSlot
		});
	}
	/// <summary>
	/// Result 0 carries the slot and new item code. The slot's cell is updated, the seed panel
	/// closes and the popup count drops, and the wardrobe is reloaded whatever the result.
	/// </summary>
	private void MSG_XG_GARDEN_PLANT_FLOWER_ACK(Message msg)
	{
		int num = 0;
		ushort num2 = 0;
		ushort key = 0;
		int num3 = 0;
		byte b = 0;
		int num4 = 0;
		int num5 = 0;
		msg.Clear();
		msg.Pop<int>(ref num);
		if (num == 0)
		{
			msg.Pop<ushort>(ref num2).Pop<ushort>(ref key).Pop<int>(ref num3).Pop<byte>(ref b).Pop<int>(ref num4).Pop<int>(ref num5);
			this.backpackContents.intContents[(int)num2] = num3;
			this.backpackGrid.refreshCount = this.backpackContents.intContents.Count;
			this.m_nFlowerNum++;
			this.PanelSeed.SetActive(false);
			if (UserMgr.getInstance.NewPlayerStep == 46)
			{
				this.guide.ShowTipTool();
			}
			PopupMask.popupCount--;
		}
		else if (num == 1)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_90], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
		}
		else if (num == 2)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_91], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
		}
		Singleton<BackpackManager>.instance.OnHoWardrobeItemReq();
	}
	/// <summary>
	/// Opens the send panel for the clicked seed. The input and charm label are found by full
	/// hierarchy path, so renaming any object on that path makes Find return null.
	/// </summary>
	private void ChooseSeedPlant(GameObject go)
	{
		int num = (int)this.seedContents[this.backpackGridSeed.IndexOf(go.transform)];
		this.PanelSeed.SetActive(false);
		this.PanelSend.SetActive(true);
		ResourceLoad componentInChildren = this.PanelSend.GetComponentInChildren<ResourceLoad>();
		componentInChildren.resourceName = num.ToString();
		this.BagItemcode = num;
		UserMgr.getInstance.BagItemcode = this.BagItemcode;
		this.FlowerCount = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelSend/Input").GetComponent<UIInput>();
		this.FlowerCount.text = "1";
		this.CharmValue = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelSend/LabelCharm").GetComponent<UILabel>();
		this.CharmValue.text = this.CHARM_VALUE[UserMgr.getInstance.BagItemcode % 10];
		UserMgr.getInstance.FlowerCount = 1;
		this.IsPanelSendM = false;
	}
	/// <summary>
	/// Works like ChooseSeedPlant for the second seed grid, but FlowerCount is pointed at
	/// PanelSendM's input and the separate FlowerCountM input is reset too.
	/// </summary>
	private void ChooseSeedPlantM(GameObject go)
	{
		if (UserMgr.getInstance.IsSearch)
		{
			return;
		}
		int num = (int)this.seedContentsM[this.backpackGridSeedM.IndexOf(go.transform)];
		this.PanelSeed.SetActive(false);
		this.PanelSendM.SetActive(true);
		ResourceLoad componentInChildren = this.PanelSendM.GetComponentInChildren<ResourceLoad>();
		componentInChildren.resourceName = num.ToString();
		this.BagItemcode = num;
		UserMgr.getInstance.BagItemcode = this.BagItemcode;
		this.FlowerCount = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelSendM/Input").GetComponent<UIInput>();
		this.FlowerCount.text = "1";
		this.FlowerCountM.text = "1";
		this.CharmValue = GameObject.Find("UI Root (2D)/Camera/Anchor - Center/PanelSendM/LabelCharm").GetComponent<UILabel>();
		this.CharmValue.text = this.CHARM_VALUE[UserMgr.getInstance.BagItemcode % 10];
		UserMgr.getInstance.FlowerCount = 1;
		UserMgr.getInstance.FlowerCountM = 1;
		this.IsPanelSendM = true;
	}
	/// <summary>
	/// Ignored while search is open. Otherwise it updates the backpack and counts the parts of type
	/// 1/4 whose code is below 800022 as seeds.
	/// </summary>
	private void MSG_HO_WARDROBEITEM_ACK(Message msg)
	{
		if (UserMgr.getInstance.IsSearch)
		{
			return;
		}
		Singleton<BackpackManager>.instance.OnHoWardrobeItemAck(msg);
		BackpackManager.PartType tag = new BackpackManager.PartType();
		tag.bigType = 1;
		tag.smallType = 4;
		this.m_nSeedNum = 0;
		if (Singleton<BackpackManager>.instance.GetParts(tag) != null)
		{
			for (int i = 0; i < Singleton<BackpackManager>.instance.GetParts(tag).Count; i++)
			{
				if (Singleton<BackpackManager>.instance.GetParts(tag)[i] < 800022)
				{
					this.m_nSeedNum++;
				}
			}
		}
	}
	private void OpenHelpDlg()
	{
		this.PanelHelp.SetActive(true);
		PopupMask.popupCount++;
	}
	private void CloseHelpDlg()
	{
		this.PanelHelp.SetActive(false);
		PopupMask.popupCount--;
	}
	private void ExitGame()
	{
		Application.Quit();
	}
	/// <summary>
	/// While IsSearch is set, most send, count and wardrobe handlers in this class return early,
	/// and ClosePanelSearch clears the flag.
	/// </summary>
	private void OpenPanelSearch()
	{
		this.PanelSearch.SetActive(true);
		Singleton<ClientSocket>.instance.SendMessage(700, 88, new object[0]);
		PopupMask.popupCount++;
		UserMgr.getInstance.IsSearch = true;
		Singleton<NormalStateManager>.instance.state = base.gameObject;
	}
	private void ClosePanelSearch()
	{
		this.backpackGridPlayer.refreshCount = 0;
		this.PanelSearch.SetActive(false);
		PopupMask.popupCount--;
		UserMgr.getInstance.IsSearch = false;
	}
	/// <summary>
	/// Reads a count byte, then that many nine-field player records in a fixed order. Each record
	/// is read even when skipped, so the message stays aligned.
	/// </summary>
	private void MSG_XG_SEARCH_AROUND_ACK(Message msg)
	{
		List<byte> list = new List<byte>();
		List<string> list2 = new List<string>();
		List<ushort> list3 = new List<ushort>();
		List<int> list4 = new List<int>();
		List<int> list5 = new List<int>();
		List<int> list6 = new List<int>();
		List<string> list7 = new List<string>();
		msg.Clear();
		byte b = 0;
		string item = string.Empty;
		byte item2 = 0;
		ushort item3 = 0;
		int item4 = 0;
		int item5 = 0;
		byte item6 = 0;
		int item7 = 0;
		string item8 = string.Empty;
		int item9 = 0;
		msg.Pop<byte>(ref b);
		for (byte b2 = 0; b2 < b; b2 += 1)
		{
			msg.Pop<string>(ref item).Pop<byte>(ref item2).Pop<ushort>(ref item3).Pop<int>(ref item4).Pop<int>(ref item5).Pop<byte>(ref item6).Pop<int>(ref item7).Pop<string>(ref item8).Pop<int>(ref item9);
			// Only players whose level is 90 or more are listed.
			if (item3 >= 90)
			{
				// The first int after the level goes to the list bound to playerMBCharm, and the
				// second goes to playerGBCharm.
				list5.Add(item4);
				list2.Add(item);
				list.Add(item2);
				list3.Add(item3);
				list4.Add(item5);
				list6.Add(item6);
				list7.Add(item8);
			}
		}
		this.playerNick.stringContents = list2;
		this.playerGender.byteContents = list;
		this.playerLevel.ushortContents = list3;
		this.playerGBCharm.intContents = list4;
		this.playerMBCharm.intContents = list5;
		this.backpackGridPlayer.refreshCount = list5.Count;
	}
	/// <summary>
	/// Opens the info panel for the clicked player's nickname, requests that player's data by name
	/// and passes the name to the panel.
	/// </summary>
	private void SelectPlayer(GameObject go)
	{
		string text = (string)this.playerNick[this.backpackGridPlayer.IndexOf(go.transform)];
		this.PanelInfo.SetActive(true);
		this.PanelSearch.SetActive(false);
		PopupMask.popupCount++;
		Singleton<ClientSocket>.instance.SendMessage(700, 9, new object[]
		{
			text
		});
		this.PanelInfo.SendMessage("SendPlayerName", text);
	}
	/// <summary>
	/// Splits the part-type 1/4 items into two grids: codes up to 800005 go to the send grid, and
	/// 800006 to 800008 go to the M grid. Items missing from the backpack are left out.
	/// </summary>
	private void OpenFlowerBag()
	{
		this.PanelSeed.SetActive(true);
		PopupMask.popupCount++;
		List<int> list = null;
		BackpackManager.PartType tag = new BackpackManager.PartType();
		tag.bigType = 1;
		tag.smallType = 4;
		list = Singleton<BackpackManager>.instance.GetParts(tag);
		// With no parts of this type the panel stays open with its previous grid contents.
		if (list == null)
		{
			return;
		}
		List<int> list2 = new List<int>();
		List<int> list3 = new List<int>();
		List<int> list4 = new List<int>();
		List<int> list5 = new List<int>();
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] <= 800005 && Singleton<BackpackManager>.instance[list[i]] != null)
			{
				list2.Add(list[i]);
				list3.Add(Singleton<BackpackManager>.instance[list[i]].times);
			}
		}
		this.seedContents.intContents = list2;
		this.seedCounts.intContents = list3;
		this.backpackGridSeed.refreshCount = list2.Count;
		for (int j = 0; j < list.Count; j++)
		{
			if (list[j] >= 800006 && list[j] <= 800008 && Singleton<BackpackManager>.instance[list[j]] != null)
			{
				list4.Add(list[j]);
				list5.Add(Singleton<BackpackManager>.instance[list[j]].times);
			}
		}
		this.seedContentsM.intContents = list4;
		this.seedCountsM.intContents = list5;
		this.backpackGridSeedM.refreshCount = list4.Count;
	}
	private void HarvestFlower(ushort temp)
	{
		Singleton<ClientSocket>.instance.SendMessage(700, 90, new object[]
		{
			temp
		});
	}
	/// <summary>
	/// Result 0 clears the harvested slot in flowerinfos, in the contents list and in its label,
	/// then reloads the backpack. Codes 1 and 2 show prompts.
	/// </summary>
	private void MSG_XG_GARDEN_HARVEST_FLOWER_ACK(Message msg)
	{
		msg.Clear();
		int num = 0;
		ushort key = 0;
		int value = 0;
		msg.Pop<int>(ref num);
		if (num == 0)
		{
			msg.Pop<ushort>(ref key).Pop<int>(ref value);
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_92], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
			Singleton<BackpackManager>.instance.OnHoWardrobeItemReq();
			this.flowerinfos[(int)key].wSlot = key;
			this.flowerinfos[(int)key].nItemCode = 0;
			this.flowerinfos[(int)key].nHarvestTime = 0;
			this.backpackContents.intContents[(int)key] = 0;
			this.backpackContentsTime.stringContents[(int)key] = string.Empty;
			this.backpackGrid.refreshCount = this.itemCodesFlower.Count;
			this.m_nEmptyNum++;
			this.m_nFlowerNum--;
			// When guide state 6 is done and state 7 is not, the bag guide is shown, and a
			// coroutine later reports step 7.
			if (ModelLocator.getInstance.GetByState(6) == 1 && ModelLocator.getInstance.GetByState(7) == 0)
			{
				this.PanelGuideBag.SetActive(true);
				base.StartCoroutine(this.WaitForSixSeconds());
			}
		}
		else if (num == 1)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_93], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
		}
		else if (num == 2)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_94], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
		}
	}
	/// <summary>
	/// Repeats AddFlower while the button is held. About fifteen 0.2 s steps come first, adding up
	/// to 3 s, and then steps come every 0.05 s. Subtracting deltaTime shortens each wait by the
	/// current frame's duration. The three coroutines below follow the same scheme.
	/// </summary>
	private IEnumerator CallBackOnPressAddFlower()
	{
		while (this.isOnPressAddFlower)
		{
			this.AddFlower();
			if (this.allFlowerTimeAddFlower >= StateGarden.inteval)
			{
				yield return new WaitForSeconds(StateGarden.secondInteval - Time.deltaTime);
				continue;
			}
			this.allFlowerTimeAddFlower += StateGarden.firstInteval;
			yield return new WaitForSeconds(StateGarden.firstInteval - Time.deltaTime);
		}
		yield break;
	}
	private IEnumerator CallBackOnPressPlusFlower()
	{
		while (this.isOnPressPlusFlower)
		{
			this.PlusFlower();
			if (this.allFlowerTimePlusFlower >= StateGarden.inteval)
			{
				yield return new WaitForSeconds(StateGarden.secondInteval - Time.deltaTime);
				continue;
			}
			this.allFlowerTimePlusFlower += StateGarden.firstInteval;
			yield return new WaitForSeconds(StateGarden.firstInteval - Time.deltaTime);
		}
		yield break;
	}
	private IEnumerator CallBackOnPressAddFlowerM()
	{
		while (this.isOnPressAddFlowerM)
		{
			this.AddFlowerM();
			if (this.allFlowerTimeAddFlowerM >= StateGarden.inteval)
			{
				yield return new WaitForSeconds(StateGarden.secondInteval - Time.deltaTime);
				continue;
			}
			this.allFlowerTimeAddFlowerM += StateGarden.firstInteval;
			yield return new WaitForSeconds(StateGarden.firstInteval - Time.deltaTime);
		}
		yield break;
	}
	private IEnumerator CallBackOnPressPlusFlowerM()
	{
		while (this.isOnPressPlusFlowerM)
		{
			this.PlusFlowerM();
			if (this.allFlowerTimePlusFlowerM >= StateGarden.inteval)
			{
				yield return new WaitForSeconds(StateGarden.secondInteval - Time.deltaTime);
				continue;
			}
			this.allFlowerTimePlusFlowerM += StateGarden.firstInteval;
			yield return new WaitForSeconds(StateGarden.firstInteval - Time.deltaTime);
		}
		yield break;
	}
	/// <summary>
	/// Clearing the flag ends the hold loop at its next check, and resetting the sum makes the next
	/// press start slow again.
	/// </summary>
	private void AddFlowerOnRelease()
	{
		this.isOnPressAddFlower = false;
		this.allFlowerTimeAddFlower = 0f;
	}
	private void PlusFlowerOnRelease()
	{
		this.isOnPressPlusFlower = false;
		this.allFlowerTimePlusFlower = 0f;
	}
	private void AddFlowerMOnRelease()
	{
		this.isOnPressAddFlowerM = false;
		this.allFlowerTimeAddFlowerM = 0f;
	}
	private void PlusFlowerMOnRelease()
	{
		this.isOnPressPlusFlowerM = false;
		this.allFlowerTimePlusFlowerM = 0f;
	}
	/// <summary>
	/// Starts and stops the coroutine by name, because StopCoroutine(string) only stops coroutines
	/// that were started with a string. This way a second press never runs two loops.
	/// </summary>
	private void AddFlowerOnPress()
	{
		this.isOnPressAddFlower = true;
		base.StopCoroutine("CallBackOnPressAddFlower");
		base.StartCoroutine("CallBackOnPressAddFlower");
	}
	private void PlusFlowerOnPress()
	{
		this.isOnPressPlusFlower = true;
		base.StopCoroutine("CallBackOnPressPlusFlower");
		base.StartCoroutine("CallBackOnPressPlusFlower");
	}
	private void AddFlowerMOnPress()
	{
		this.isOnPressAddFlowerM = true;
		base.StopCoroutine("CallBackOnPressAddFlowerM");
		base.StartCoroutine("CallBackOnPressAddFlowerM");
	}
	private void PlusFlowerMOnPress()
	{
		this.isOnPressPlusFlowerM = true;
		base.StopCoroutine("CallBackOnPressPlusFlowerM");
		base.StartCoroutine("CallBackOnPressPlusFlowerM");
	}
	/// <summary>
	/// Lowers the count by one, stopping at 0, and recomputes charm as count × CHARM_VALUE.
	/// Example: 4 → 3 with a code ending in 2 gives 60.
	/// </summary>
	private void PlusFlower()
	{
		if (UserMgr.getInstance.IsSearch)
		{
			return;
		}
		if (int.Parse(this.FlowerCount.text) <= 0)
		{
			this.FlowerCount.text = "0";
			return;
		}
		this.FlowerCount.text = (int.Parse(this.FlowerCount.text) - 1).ToString();
		this.CharmValue.text = (int.Parse(this.FlowerCount.text) * int.Parse(this.CHARM_VALUE[UserMgr.getInstance.BagItemcode % 10])).ToString();
		UserMgr.getInstance.FlowerCount = int.Parse(this.FlowerCount.text);
	}
	private void AddFlower()
	{
		if (UserMgr.getInstance.IsSearch)
		{
			return;
		}
		if (!this.IsPanelSendM)
		{
			// The cap is the held amount of the selected seed. When the seed is not in the list,
			// GetSubIndex returns 0 and the first entry's amount is used, and an empty list gives
			// a cap of 0.
			int subIndex = this.GetSubIndex(this.seedContents.intContents, this.BagItemcode);
			int num = 0;
			if (this.seedCounts.intContents.Count > subIndex)
			{
				num = this.seedCounts.intContents[subIndex];
			}
			// At or over the cap the input is clamped to the cap and nothing else changes.
			if (int.Parse(this.FlowerCount.text) >= num)
			{
				this.FlowerCount.text = num.ToString();
				return;
			}
		}
		else
		{
			int subIndex2 = this.GetSubIndex(this.seedContentsM.intContents, this.BagItemcode);
			int num2 = 0;
			if (this.seedCountsM.intContents.Count > subIndex2)
			{
				num2 = this.seedCountsM.intContents[subIndex2];
			}
			if (int.Parse(this.FlowerCount.text) >= num2)
			{
				this.FlowerCount.text = num2.ToString();
				return;
			}
		}
		string text = (int.Parse(this.FlowerCount.text) + 1).ToString();
		this.FlowerCount.text = text;
		this.CharmValue.text = (int.Parse(text) * int.Parse(this.CHARM_VALUE[UserMgr.getInstance.BagItemcode % 10])).ToString();
		UserMgr.getInstance.FlowerCount = int.Parse(this.FlowerCount.text);
	}
	/// <summary>
	/// Works like PlusFlower but on FlowerCountM and UserMgr.FlowerCountM.
	/// </summary>
	private void PlusFlowerM()
	{
		if (UserMgr.getInstance.IsSearch)
		{
			return;
		}
		if (int.Parse(this.FlowerCountM.text) <= 0)
		{
			this.FlowerCountM.text = "0";
			return;
		}
		this.FlowerCountM.text = (int.Parse(this.FlowerCountM.text) - 1).ToString();
		UserMgr.getInstance.FlowerCountM = int.Parse(this.FlowerCountM.text);
		this.CharmValue.text = (int.Parse(this.FlowerCountM.text) * int.Parse(this.CHARM_VALUE[UserMgr.getInstance.BagItemcode % 10])).ToString();
	}
	private void AddFlowerM()
	{
		if (UserMgr.getInstance.IsSearch)
		{
			return;
		}
		int subIndex = this.GetSubIndex(this.seedContentsM.intContents, this.BagItemcode);
		int num = 0;
		if (this.seedCountsM.intContents.Count > subIndex)
		{
			num = this.seedCountsM.intContents[subIndex];
		}
		if (int.Parse(this.FlowerCountM.text) >= num)
		{
			this.FlowerCountM.text = num.ToString();
			return;
		}
		this.FlowerCountM.text = (int.Parse(this.FlowerCountM.text) + 1).ToString();
		UserMgr.getInstance.FlowerCountM = int.Parse(this.FlowerCountM.text);
		this.CharmValue.text = (int.Parse(this.FlowerCountM.text) * int.Parse(this.CHARM_VALUE[UserMgr.getInstance.BagItemcode % 10])).ToString();
	}
	/// <summary>
	/// Linear search for the first index holding itemcode. It returns 0, not -1, when nothing
	/// matches, which is a valid index.
	/// </summary>
	private int GetSubIndex(List<int> temp, int itemcode)
	{
		for (int i = 0; i < temp.Count; i++)
		{
			if (temp[i] == itemcode)
			{
				return i;
			}
		}
		return 0;
	}
	/// <summary>
	/// Sets the popup count to zero instead of lowering it by one, clearing any stacked popups.
	/// </summary>
	private void ClosePanelSend()
	{
		this.PanelSend.SetActive(false);
		PopupMask.popupCount = 0;
		UserMgr.getInstance.IsSearch = false;
	}
	private void ClosePanelSendM()
	{
		this.PanelSendM.SetActive(false);
		PopupMask.popupCount = 0;
		UserMgr.getInstance.IsSearch = false;
	}
	/// <summary>
	/// Outside search it closes both send panels, sets the player-info state fields on UserMgr and
	/// sends OnClick to the player-list button.
	/// </summary>
	private void SendOK()
	{
		if (UserMgr.getInstance.IsSearch)
		{
		}
		else
		{
			this.ClosePanelSend();
			this.ClosePanelSendM();
			UserMgr.getInstance.byUserCoupleState = 0;
			UserMgr.getInstance.byStatePlayerInfo = 1;
			this.ButtonPlayerList.SendMessage("OnClick");
		}
	}
	/// <summary>
	/// Sends the gift request using the user's name, the chosen item code and the M count.
	/// isDressUp records this path so the reply picks the matching message.
	/// </summary>
	private void DressUp()
	{
		if (UserMgr.getInstance.IsSearch)
		{
		}
		else
		{
			this.ClosePanelSendM();
			this.isDressUp = true;
			Singleton<ClientSocket>.instance.SendMessage(700, 84, new object[]
			{
				UserMgr.getInstance.UserName,
				UserMgr.getInstance.BagItemcode,
				UserMgr.getInstance.FlowerCountM
			});
		}
	}
	/// <summary>
	/// Reads name, item code, count and result. Result 0 shows a message with charm = count ×
	/// CHARM_VALUE[code % 10] and subtracts the count from the backpack stack, removing the entry
	/// when it reaches zero.
	/// </summary>
	private void MSG_XG_SEND_FLOWER_ACK(Message msg)
	{
		UserMgr.getInstance.IsSearch = false;
		msg.Clear();
		string text = string.Empty;
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		msg.Pop<string>(ref text).Pop<int>(ref num).Pop<int>(ref num2).Pop<int>(ref num3);
		if (num3 == 0)
		{
			if (this.isDressUp)
			{
				PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_GARDEN_XG_SEND_FLOWER_ACK_TIP1] + num2 * int.Parse(this.CHARM_VALUE[num % 10]), new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
			}
			else
			{
				PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.STATE_GARDEN_XG_SEND_FLOWER_ACK_TIP2] + num2 * int.Parse(this.CHARM_VALUE[num % 10]), new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
			}
			if (Singleton<BackpackManager>.instance[num] != null)
			{
				// The cast to short follows the type of times. A count at or above the stack size
				// empties the stack instead of making it negative.
				if (Singleton<BackpackManager>.instance[num].times > (short)num2)
				{
					Singleton<BackpackManager>.instance[num].times -= (short)num2;
				}
				else
				{
					Singleton<BackpackManager>.instance[num].times = 0;
				}
				if (Singleton<BackpackManager>.instance[num].times == 0)
				{
					Singleton<BackpackManager>.instance[num] = null;
				}
			}
		}
		else if (num3 == 1)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_97], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
		}
		else if (num3 == 2)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_98], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
		}
		else if (num3 == 3)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_99], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
		}
		else if (num3 == 4)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_100], new Vector3(0f, 90f, -250f), this.PanelNotice.transform.parent.gameObject, 0, 0, null);
		}
		// Both paths clear isDressUp and then send the follow-up request, whatever the result.
		this.isDressUp = false;
		Singleton<ClientSocket>.instance.SendMessage(1900, 2, new object[0]);
	}
	/// <summary>
	/// On success it marks guide state b as done, destroys every object tagged BtnEft, disables
	/// ButtonEftRound components under the main camera, and rechecks whether the guide panel is
	/// needed.
	/// </summary>
	private void MSG_XG_NEW_PLAYER_UPDATE_ACK(Message msg)
	{
		msg.Clear();
		byte b = 0;
		int num = 0;
		msg.Pop<byte>(ref b).Pop<int>(ref num);
		if (num == 0)
		{
			ModelLocator.getInstance.SetByState(b, 1);
			GameObject[] array = GameObject.FindGameObjectsWithTag("BtnEft");
			for (int i = 0; i < array.Length; i++)
			{
				GameObject obj = array[i];
				UnityEngine.Object.Destroy(obj);
			}
			ButtonEftRound[] componentsInChildren = Camera.main.GetComponentsInChildren<ButtonEftRound>();
			for (int j = 0; j < componentsInChildren.Length; j++)
			{
				ButtonEftRound buttonEftRound = componentsInChildren[j];
				buttonEftRound.enabled = false;
			}
			base.StartCoroutine(this.UpdateNewStep());
		}
	}
	private void MSG_XG_EVERYDAY_SIGN_PRIZE_INFO_ACK(Message msg)
	{
		msg.Clear();
	}
	private IEnumerator UpdateNewStep()
	{
		// Yielding a plain value in a Unity coroutine waits one frame, so the task check runs on
		// the next frame.
		yield return 10;
		if (Singleton<TaskManager>.instance[3] != null && Singleton<TaskManager>.instance[3].state == TaskManager.TaskState.Incompleted && ModelLocator.getInstance.GetByState(6) == 0)
		{
			this.PanelGuide.SetActive(true);
		}
		yield break;
	}
	private IEnumerator WaitForSixSeconds()
	{
		// Reports guide step 7 nine seconds after the bag guide appears.
		yield return new WaitForSeconds(9f);
		Singleton<ClientSocket>.instance.SendMessage(700, 98, new object[]
		{
			7
		});
		yield break;
	}
	private void MSG_GUIDE_GET_STEP_ID_ACK(Message msg)
	{
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		byte b = 0;
		int nTaskID = 0;
		msg.Clear();
		// Reads the three step IDs and then b task IDs. Only the last task ID is kept, and 0 is
		// kept when b is 0.
		msg.Pop<int>(ref num).Pop<int>(ref num2).Pop<int>(ref num3).Pop<byte>(ref b);
		for (byte b2 = 0; b2 < b; b2 += 1)
		{
			msg.Pop<int>(ref nTaskID);
		}
		UserMgr.getInstance._nBigStepID = num;
		UserMgr.getInstance._nSmallStepID = num2;
		UserMgr.getInstance._nID = num3;
		TaskMgr.getInstance.nTaskID = nTaskID;
		// Step ID 29 is stored as 31.
		if (UserMgr.getInstance._nID == 29)
		{
			UserMgr.getInstance._nID = 31;
		}
	}
	private void MSG_GUIDE_GET_SET_ID_ACK(Message msg)
	{
		msg.Clear();
		byte b = 0;
		msg.Pop<byte>(ref b);
	}
	private void NoticeDlgInstance()
	{
		NoticeDlg.instance = this.PanelNotice.GetComponent<NoticeDlg>();
	}
	/// <summary>
	/// One garden slot's record: slot index, item code (0 for empty, 800000 for the buy cell) and
	/// harvest time as received.
	/// </summary>
	public class FlowerInfomation
	{
		public ushort wSlot;
		public int nItemCode;
		public int nHarvestTime;
	}
}
