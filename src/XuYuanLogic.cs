/*
 * Runs a panel that talks to the server through ClientSocket. Start loads five localized result
 * strings and sends message (2200, 10); the info reply fills InfoData and updates the tip text and
 * PrayCost. The buttons check the remaining count, the isCanXuYuan flag and MCash, then send
 * (2200, 12) with type byte 1 or 2. The prize reply parses a ResultData, changes GCash and MCash
 * locally and asks for info again. Update then moves result.itemList into tempItemList one item
 * per frame, spawning a BaoJi copy for each item whose baoji is above 1, and shifts the three
 * record rows once the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class XuYuanLogic : EventBehaviour
{
	/// <summary>
	/// Field order matches the order of Pop calls in Msg_LOTTERY_GET_PRAY_INFO_ACK.
	/// </summary>
	private class InfoData
	{
		public int hasXuYuan;
		public int allXuYuan;
		public int oneXuYuanDiamond;
		public int oneXuYuanCoin;
		public int moreXuYuanCount;
		public int moreXuYuanDiamond;
		public int moreXuYuanCoin;

		/// <summary>
		/// Builds a one-line text with three of the counters, for logging.
		/// </summary>
		public string to_String ()
		{
			return "hasXuYuan: " + hasXuYuan + "---allXuYuan: " + allXuYuan + "---moreXuYuanCount: " + moreXuYuanCount;
		}
	}
	private InfoData info = new InfoData ();

	private class ItemModel
	{
		public int diamond;
		public int coin;
		public int baoji;
	}
		
	private class ResultData
	{
		/// <summary>
		/// Only allCoin and itemList are reset; ret and xuYuanType are overwritten by the next
		/// parse.
		/// </summary>
		public void Clear ()
		{
			allCoin = 0;
			itemList.Clear ();
		}
		public int ret;
		public byte xuYuanType;
		public int xuYuanCount;
		public int allCoin;
		public List<ItemModel> itemList = new List<ItemModel> ();
	}
	private ResultData result = new ResultData ();
		
	public GameObject 	Root;
		
	public GameObject	LianXuDlg;
	public UILabel		BottomLabel;
	public UILabel		CenterLabel;
	public UILabel		TopLabel;// 可以许愿的次数
	public GameObject	Mask;

	private Dictionary<int, string> resultMap = new Dictionary<int, string> ();
		
	public GameObject 	Record01;
	public GameObject 	BaoJi01;
	public TweenRoll 	Number01;
	public UILabel 		CoinValueLabel01;
	public UILabel 		DiamondValueLabel01;
		
	public GameObject 	Record02;
	public GameObject 	BaoJi02;
	public TweenRoll 	Number02;
	public UILabel 		CoinValueLabel02;
	public UILabel 		DiamondValueLabel02;
		
	public GameObject 	Record03;
	public GameObject 	BaoJi03;
	public TweenRoll 	Number03;
	public UILabel CoinValueLabel03;
	public UILabel DiamondValueLabel03;// 钻石纪录
		
	public string 	PrayCost;
	public GameObject XuYuanChi;
	public UILabel TopTips;
	public GameObject BaoJi;
		
	/// <summary>
	/// Items already taken from result.itemList that wait for the record rows to be updated.
	/// </summary>
	private List<ItemModel> tempItemList = new List<ItemModel> ();
	/// <summary>
	/// Spawned BaoJi copies, kept until their animation stops and then destroyed by Update.
	/// </summary>
	private List<GameObject> tempAnimObject = new List<GameObject> ();

	private bool isCanXuYuan = true;
		
	private bool updateRecord = false;

	/// <summary>
	/// With lastAnimTime, paces type 2 results so each item waits for part of the previous
	/// animation.
	/// </summary>
	private Animation lastAnim;

	private float lastAnimTime;

	void Start ()
	{
		this.resultMap [1] = UserMgr.getInstance.languageReader [LanguageKey.XU_YUAN_LOGIC_START_TIP1];
		this.resultMap [2] = UserMgr.getInstance.languageReader [LanguageKey.XU_YUAN_LOGIC_START_TIP2];
		this.resultMap [3] = UserMgr.getInstance.languageReader [LanguageKey.XU_YUAN_LOGIC_START_TIP3];
		this.resultMap [4] = UserMgr.getInstance.languageReader [LanguageKey.XU_YUAN_LOGIC_START_TIP4];
		this.resultMap [5] = UserMgr.getInstance.languageReader [LanguageKey.XU_YUAN_LOGIC_START_TIP5];
			
		// Asks for the info that fills InfoData; nothing is counted locally until that reply
		// arrives.
		Singleton<ClientSocket>.instance.SendMessage (2200, 10);
	}
		
	/// <summary>
	/// OP_QUEST_PRAY_INFO_ACK
	/// </summary>
	/// <param name="msg">Message.</param>
	public void Msg_LOTTERY_GET_PRAY_INFO_ACK (Message msg)
	{
		msg.Clear ();
		msg.Pop (ref info.hasXuYuan);
		msg.Pop (ref info.allXuYuan);
		msg.Pop (ref info.oneXuYuanDiamond);
		msg.Pop (ref info.oneXuYuanCoin);
		msg.Pop (ref info.moreXuYuanCount);
		msg.Pop (ref info.moreXuYuanDiamond);
		msg.Pop (ref info.moreXuYuanCoin);
			
		this.showXuYuanChiPanel ();
	}
		
	private void showXuYuanChiPanel ()
	{
		// Arguments are remaining and total; allXuYuan 10 and hasXuYuan 3 give 7 and 10.
		TopTips.text = string.Format (UserMgr.getInstance.languageReader [LanguageKey.XU_YUAN_LOGIC_SHOW_XU_YUAN_CHI_PANEL_TIP],
				info.allXuYuan - info.hasXuYuan, info.allXuYuan);
		// PrayCost is only a string formatted from the single cost; nothing here shows it.
		PrayCost = string.Format (UserMgr.getInstance.languageReader [LanguageKey.PRAY_COST], info.oneXuYuanDiamond);
	}
		
	#region 逻辑方法
	void Update ()
	{
		if (lastAnim != null) {
			// Pacing applies only to type 2 results and only after an item with baoji above 1 has
			// set lastAnim.
			if (result.xuYuanType == 2) {
				this.lastAnimTime += Time.deltaTime;
				// Waits a tenth of the length of the state named after the animation's default
				// clip; a 2 second clip makes the next item wait 0.2 seconds.
				if (this.lastAnimTime < this.lastAnim [lastAnim.clip.name].length * 0.1) {
					return;
				}
			}
		}
			
		// The break at the end of the body means at most one item, always index 0, is handled per
		// frame.
		for (int x = 0; x < result.itemList.Count; x++) {
			if (result.itemList [x].baoji > 1) {
				// The template stays inactive outside this block; it is switched on only while the
				// copy is made and positioned.
				BaoJi.SetActive (true);

				GameObject baojiCopy = Instantiate (BaoJi) as GameObject;

				baojiCopy.transform.parent = BaoJi.transform.parent;
				baojiCopy.transform.localPosition = BaoJi.transform.localPosition;
				baojiCopy.transform.localEulerAngles = BaoJi.transform.localEulerAngles;
				baojiCopy.transform.localScale = BaoJi.transform.localScale;

				tempAnimObject.Add (baojiCopy);

				baojiCopy.SetActive (true);

				TweenRoll baojiNumber = (TweenRoll)baojiCopy.GetComponentInChildren<TweenRoll> ();
				baojiNumber.from = result.itemList [x].baoji;
				baojiNumber.to = result.itemList [x].baoji;

				baojiNumber.Reset ();
				baojiNumber.Play (true);

				Transform wenzi = baojiCopy.transform.Find ("wenzi");
				Bounds bounds;
				// Places the number at the right edge of the "wenzi" widget bounds, measured in
				// its parent's space.
				bounds = NGUIMath.CalculateRelativeWidgetBounds (wenzi.parent, wenzi, true, false);
				baojiNumber.gameObject.transform.localPosition = new Vector3 (bounds.max.x, baojiNumber.gameObject.transform.localPosition.y, baojiNumber.gameObject.transform.localPosition.z);

				Animation anim = (Animation)baojiCopy.GetComponentInChildren<Animation> ();
				// Type 1 plays the short clip with no pacing; any other type stores the animation
				// so later items wait for it.
				if (result.xuYuanType == 1) {
					anim.Play ("BaoJi_One");
				} else {
					lastAnim = anim;
					lastAnimTime = 0;
					anim.Play ("BaoJi_More");
				}

				BaoJi.SetActive (false);
			}

			// Moving index 0 to the end of tempItemList keeps the server's item order.
			this.tempItemList.Add (result.itemList [x]);
			result.itemList.RemoveAt (x);

			if (result.itemList.Count == 0) {
				updateRecord = true;
			}

			break;
		}
			
		// Once the last item of the result has been moved, the record rows get all of them at once
		// and the pacing is reset for the next result.
		if (updateRecord) {
			lastAnim = null;
			lastAnimTime = 0;
				
			updateRecordList ();
			tempItemList.Clear ();
			updateRecord = false;
		}
	
		for (int x = 0; x < tempAnimObject.Count; x ++) {
			// Uses the Animation on the copy's root, not the one found in its children at the
			// spawn step.
			Animation anim = tempAnimObject [x].GetComponent<Animation> ();

			if (!anim.isPlaying) {// 如果动画结束，销毁物体释放
				tempAnimObject [x].SetActive (false);
				DestroyImmediate (tempAnimObject [x]);
				tempAnimObject.RemoveAt (x);
			}
		}
	}
		
	#endregion
		
	#region 按键回调函数方法
	// 铅笔输入界面的返回按钮
	void OnCancelButtonClick ()
	{
		LianXuDlg.SetActive (false);
		XuYuanChi.SetActive (true);
	}
		
	// 前往充值的下一步的返回按钮
	void OnFrontReturnButtonClick ()
	{
		LianXuDlg.SetActive (false);
		XuYuanChi.SetActive (true);
	}

	// 点击许愿池多次许愿出现输入界面的按钮
	void OnMoreXuYuanClick ()
	{
		// When hasXuYuan equals allXuYuan no uses remain, so only a prompt is shown.
		if (info.hasXuYuan == info.allXuYuan) {
			PromptDlg.getInstance.init (UserMgr.getInstance.languageReader [LanguageKey.PRAY_NOT_ENOUGH], new Vector3 (0, 90f, -950f), transform.parent.gameObject, -700, 0, null);
			return;
		}

		XuYuanChi.SetActive (false);
		LianXuDlg.SetActive (true);
			
		int reMainXuYuan = info.allXuYuan - info.hasXuYuan;// 代表剩余的许愿次数
		// Takes the smaller of remaining and moreXuYuanCount; 10 total, 7 used and a batch of 5
		// give 3.
		int numCount = (reMainXuYuan > info.moreXuYuanCount) ? info.moreXuYuanCount : reMainXuYuan;
		TopLabel.text = string.Format (UserMgr.getInstance.languageReader [LanguageKey.XU_YUAN_LOGIC_MORE_XU_YUAN_CLICK_TIP], numCount);
		CenterLabel.text = "× " + info.moreXuYuanDiamond;
		BottomLabel.text = "× " + info.moreXuYuanCoin;
	}
		
	// 返回按钮
	void OnReturnButtonClick ()
	{
		Root.SetActive (false);
	}

	// 确定许愿按钮
	void OnOkButtonClick ()
	{
		// Same three checks as OnOneXuYuanClick, but against the multi cost moreXuYuanDiamond.
		if (info.hasXuYuan == info.allXuYuan) {
			PromptDlg.getInstance.init (UserMgr.getInstance.languageReader [LanguageKey.PRAY_NOT_ENOUGH], new Vector3 (0, 90f, -950f), transform.parent.gameObject, -700, 0, null);
			return;
		}
			
		if (!isCanXuYuan) {
			PromptDlg.getInstance.init (UserMgr.getInstance.languageReader[LanguageKey.XU_YUAN_LOGIC_OK_BUTTON_CLICK_TIP], new Vector3 (0, 90f, -950f), transform.parent.gameObject, -700, 0, null);
			return;
		}

		if (UserMgr.getInstance.MCash < info.moreXuYuanDiamond) {
			PromptDlg.getInstance.init (resultMap [2], new Vector3 (0, 90f, -950f), transform.parent.gameObject, -700, 0, null);
			return;
		}
			
		// Set before sending so further clicks only prompt; it is set back to true only in
		// Msg_LOTTERY_GET_PRAY_PRIZE_ACK.
		isCanXuYuan = false;
			
		LianXuDlg.SetActive (false);
		XuYuanChi.SetActive (true);
			
		// The type byte uses the values 1 and 2 that Update and updateUserData test on
		// result.xuYuanType.
		byte[] type = new byte[]{ 2 };
		Singleton<ClientSocket>.instance.SendMessage (2200, 12, type);
	}

	// 点击许愿池的按钮
	void OnOneXuYuanClick ()
	{
		if (info.hasXuYuan == info.allXuYuan) {
			PromptDlg.getInstance.init (UserMgr.getInstance.languageReader [LanguageKey.PRAY_NOT_ENOUGH], new Vector3 (0, 90f, -950f), transform.parent.gameObject, -700, 0, null);
			return;
		}

		if (!isCanXuYuan) {
			PromptDlg.getInstance.init (UserMgr.getInstance.languageReader[LanguageKey.XU_YUAN_LOGIC_OK_BUTTON_CLICK_TIP], new Vector3 (0, 90f, -950f), transform.parent.gameObject, -700, 0, null);
			return;
		}

		if (UserMgr.getInstance.MCash < info.oneXuYuanDiamond) {
			PromptDlg.getInstance.init (resultMap [2], new Vector3 (0, 90f, -950f), transform.parent.gameObject, -700, 0, null);
			return;
		}
			
		isCanXuYuan = false;
			
		byte[] type = new byte[]{ 1 };
		Singleton<ClientSocket>.instance.SendMessage (2200, 12, type);
	}
		
	#endregion
		
	#region 服务器消息返回
	/// <summary>
	/// OP_QUEST_PLAY_PRAY_ACK
	/// </summary>
	/// <param name="msg">Message.</param>
	public void Msg_LOTTERY_GET_PRAY_PRIZE_ACK (Message msg)
	{
		// Asks for fresh info before parsing, so the counters in InfoData are reloaded after every
		// prize reply.
		Singleton<ClientSocket>.instance.SendMessage (2200, 10);
			
		msg.Clear ();
		// Clearing here drops any items from an earlier result that Update has not yet moved.
		result.Clear ();
		// Pop order must be ret, then type and count, then diamond, coin and baoji for each item.
		msg.Pop (ref result.ret);
			
		if (result.ret == 0) {
			msg.Pop (ref result.xuYuanType);
			msg.Pop (ref result.xuYuanCount);
			for (int i = 0; i < result.xuYuanCount; i ++) {
				ItemModel itemModel = new ItemModel ();
				msg.Pop (ref itemModel.diamond);
				msg.Pop (ref itemModel.coin);
				msg.Pop (ref itemModel.baoji);
								
				// Sums the coins for the prompt; items with 100 and 50 coins give 150, shown
				// between resultMap[4] and resultMap[5].
				result.allCoin += itemModel.coin;
				result.itemList.Add (itemModel);
			}
						
			this.updateUserData ();
			PromptDlg.getInstance.init (resultMap [4] + result.allCoin + resultMap [5], new Vector3 (0, 90f, -950f), transform.parent.gameObject, -700, 0, null);
		} else {
			// A non-zero ret indexes resultMap directly; only keys 1 to 5 are filled, so any other
			// value throws KeyNotFoundException.
			PromptDlg.getInstance.init (resultMap [result.ret], new Vector3 (0, 90f, -950f), transform.parent.gameObject, -700, 0, null);
		}

		this.isCanXuYuan = true;
	}
		
	private void updateUserData ()
	{
		// Adds the won coins to GCash and takes off the cost for that type from the last InfoData;
		// any other type changes neither.
		if (result.xuYuanType == 1) {
			UserMgr.getInstance.GCash = UserMgr.getInstance.GCash + result.allCoin;
			UserMgr.getInstance.MCash = UserMgr.getInstance.MCash - info.oneXuYuanDiamond;
		} else if (result.xuYuanType == 2) {
			UserMgr.getInstance.GCash = UserMgr.getInstance.GCash + result.allCoin;
			UserMgr.getInstance.MCash = UserMgr.getInstance.MCash - info.moreXuYuanDiamond;
		}
	}
		
	#endregion
		
	#region 记录展示
	private void updateRecordList ()
	{
		// Row 01 always shows the newest item and row 03 the oldest.
		int rel = tempItemList.Count;
			
		// With three or more items only the last three are shown; with 5 items, indexes 2, 3 and 4
		// go to rows 03, 02 and 01.
		if (rel >= 3) {
			ClearBaoji ();
				
			Record01.SetActive (true);
			Record02.SetActive (true);
			Record03.SetActive (true);
				
			DiamondValueLabel03.text = tempItemList [rel - 3].diamond + string.Empty;
			CoinValueLabel03.text = tempItemList [rel - 3].coin + string.Empty;
			if (tempItemList [rel - 3].baoji > 1) {
				Number03.from = tempItemList [rel - 3].baoji;
				Number03.to = tempItemList [rel - 3].baoji;
				BaoJi03.SetActive (true);
					
				Number03.Reset ();
				Number03.Play (true);
					
				setNumberPosition (BaoJi03, Number03);
			} else {
				// A zero marks the row as having no baoji, so upRecordList's above-1 test does not
				// show it when the row is shifted.
				Number03.from = 0;
				Number03.to = 0;
			}
				
			DiamondValueLabel02.text = tempItemList [rel - 2].diamond + string.Empty;
			CoinValueLabel02.text = tempItemList [rel - 2].coin + string.Empty;
			if (tempItemList [rel - 2].baoji > 1) {
				Number02.from = tempItemList [rel - 2].baoji;
				Number02.to = tempItemList [rel - 2].baoji;
				BaoJi02.SetActive (true);
					
				Number02.Reset ();
				Number02.Play (true);

				setNumberPosition (BaoJi02, Number02);
			} else {
				Number02.from = 0;
				Number02.to = 0;
			}
				
			DiamondValueLabel01.text = tempItemList [rel - 1].diamond + string.Empty;
			CoinValueLabel01.text = tempItemList [rel - 1].coin + string.Empty;
			if (tempItemList [rel - 1].baoji > 1) {
				Number01.from = tempItemList [rel - 1].baoji;
				Number01.to = tempItemList [rel - 1].baoji;
				BaoJi01.SetActive (true);
					
				Number01.Reset ();
				Number01.Play (true);
					
				setNumberPosition (BaoJi01, Number01);
			} else {
				Number01.from = 0;
				Number01.to = 0;
			}
		} else if (rel == 2) {
			// Shifts existing rows down before the new values are written over rows 02 and 01.
			upRecordList ();
				
			Record01.SetActive (true);
			Record02.SetActive (true);
						
			DiamondValueLabel02.text = tempItemList [rel - 2].diamond + string.Empty;
			CoinValueLabel02.text = tempItemList [rel - 2].coin + string.Empty;
			if (tempItemList [rel - 2].baoji > 1) {
				Number02.from = tempItemList [rel - 2].baoji;
				Number02.to = tempItemList [rel - 2].baoji;
				BaoJi02.SetActive (true);
					
				Number02.Reset ();
				Number02.Play (true);
					
				setNumberPosition (BaoJi02, Number02);
			} else {
				Number02.from = 0;
				Number02.to = 0;
			}
			
			DiamondValueLabel01.text = tempItemList [rel - 1].diamond + string.Empty;
			CoinValueLabel01.text = tempItemList [rel - 1].coin + string.Empty;
			if (tempItemList [rel - 1].baoji > 1) {
				Number01.from = tempItemList [rel - 1].baoji;
				Number01.to = tempItemList [rel - 1].baoji;
				BaoJi01.SetActive (true);
					
				Number01.Reset ();
				Number01.Play (true);
					
				setNumberPosition (BaoJi01, Number01);
			} else {
				Number01.from = 0;
				Number01.to = 0;
			}
		} else if (rel == 1) {
			upRecordList ();
				
			Record01.SetActive (true);
						
			DiamondValueLabel01.text = tempItemList [rel - 1].diamond + string.Empty;
			CoinValueLabel01.text = tempItemList [rel - 1].coin + string.Empty;
			
			if (tempItemList [rel - 1].baoji > 1) {
				Number01.from = tempItemList [rel - 1].baoji;
				Number01.to = tempItemList [rel - 1].baoji;
				BaoJi01.SetActive (true);
					
				Number01.Reset ();
				Number01.Play (true);
					
				setNumberPosition (BaoJi01, Number01);
			} else {
				Number01.from = 0;
				Number01.to = 0;
			}
		}
	}
		
	/// <summary>
	/// Shifts rows toward row 03 to make room: for two new items row 02 goes to row 03, for one new
	/// item row 02 goes to 03 and row 01 to 02.
	/// </summary>
	private void upRecordList ()
	{
		ClearBaoji ();
			
		int rel = tempItemList.Count;
		if (rel == 2) {
			// A row label with text means an earlier result filled it, so the row it moves into is
			// shown only then.
			if (DiamondValueLabel02.text != string.Empty) {
				Record03.SetActive (true);
			}
			DiamondValueLabel03.text = DiamondValueLabel02.text;
			CoinValueLabel03.text = CoinValueLabel02.text;
				
			Number03.from = Number02.from;
			Number03.to = Number02.to;
			// The TweenRoll values carry the baoji with the row, and the badge is shown only above
			// 1, as in the other checks.
			if (Number03.from > 1) {
				BaoJi03.SetActive (true);
					
				Number03.Reset ();
				Number03.Play (true);
					
				setNumberPosition (BaoJi03, Number03);
			}
		} else if (rel == 1) {
			if (DiamondValueLabel02.text != string.Empty) {
				Record03.SetActive (true);
			}
			if (DiamondValueLabel01.text != string.Empty) {
				Record02.SetActive (true);
			}
				
			DiamondValueLabel03.text = DiamondValueLabel02.text;
			CoinValueLabel03.text = CoinValueLabel02.text;
				
			Number03.from = Number02.from;
			Number03.to = Number02.to;
			if (Number03.from > 1) {
				BaoJi03.SetActive (true);
					
				Number03.Reset ();
				Number03.Play (true);
					
				setNumberPosition (BaoJi03, Number03);
			}
				
			DiamondValueLabel02.text = DiamondValueLabel01.text;
			CoinValueLabel02.text = CoinValueLabel01.text;
				
			Number02.from = Number01.from;
			Number02.to = Number01.to;
			if (Number02.from > 1) {
				BaoJi02.SetActive (true);
					
				Number02.Reset ();
				Number02.Play (true);
					
				setNumberPosition (BaoJi02, Number02);
			}
		}
			
	}
		
	private void setNumberPosition (GameObject _baoJiCopy, TweenRoll _baoJiNumber)
	{
		Transform wenzi = _baoJiCopy.transform.Find ("wenzi");
		Bounds bounds;
		bounds = NGUIMath.CalculateRelativeWidgetBounds (wenzi.parent, wenzi, true, false);
		// center.x plus half of size.x equals bounds.max.x, the same right edge Update uses for
		// spawned copies.
		_baoJiNumber.gameObject.transform.localPosition = new Vector3 (bounds.center.x + bounds.size.x / 2, _baoJiNumber.gameObject.transform.localPosition.y, _baoJiNumber.gameObject.transform.localPosition.z);
	}

	private void ClearBaoji ()
	{
		// Every badge is hidden first; each row turns its own badge back on only when its value is
		// above 1.
		BaoJi01.SetActive (false);
		BaoJi02.SetActive (false);
		BaoJi03.SetActive (false);
	}
	#endregion
}
