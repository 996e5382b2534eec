/*
 * Drives the VIP purchase panel: showing tier prices and perks, upgrading through in-app purchase,
 * and claiming the platform VIP rewards. Start sends the info requests and subscribes to the
 * StoreKitManager purchase events, and OnDestroy unsubscribes them. GET_VIP_INFO_ACK then rebuilds
 * the platform VIP widgets from the server reply. Tier checkboxes call checkVIP, which records
 * VIPSelect and sets the top-up button. TopUp either asks the user to confirm an upgrade or goes
 * straight to OpenSDK, which starts a StoreKit purchase. While _purchase is set, PanelWaiting
 * stays shown until a purchase event or an ack clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnionAssets.FLE;
using LitJson;
using System;

public class PanelVIP : EventBehaviour {
	public UILabel Labellimit = null;
	public UILabel LabelPrice = null;
	public Transform ToPupbutton = null;
	public GameObject PanelWMVIP = null;
	public GameObject PanelUCVIP = null;
	public GameObject CheckboxUC = null;
	public GameObject CheckboxDiamondMember = null;
	public PopupClose popupClose = null;
	public GameObject PanelNotice = null;
	public UILabel NoticeText = null;
	
	/// <summary>
	/// Tier chosen in the panel, 1 to 4, set only by checkVIP; TopUp, OpenSDK and Recharge use it
	/// as a 1-based index into the price and product arrays.
	/// </summary>
	int VIPSelect = 0;
	/// <summary>
	/// Days left on the current VIP, filled from GET_VIP_INFO_ACK and used for the label and the
	/// upgrade day conversion in TopUp.
	/// </summary>
	int nleftDay = 0;

	public GameObject PanelWaiting = null;
	
	public UILabel LabelNameUC = null;
	public UISprite SpriteUCVIP = null;
	public UIButton ButtonZS = null;
	public UIButton ButtonSC = null;
	public UIButton TopUpButtonUC = null;
	public UIDraggablePanel DraggablePanel = null;
	public UIDraggablePanel DraggableUCPanel = null;
	
	public UILabel LabelGlod = null;
	public UILabel LabelCoin = null;
	public UILabel LabelName = null;
	
	public UISprite SpritePlatform = null;
	public UILabel LabelPlatformname = null;
	public UISpriteAnimation VIPAnimation = null;
	
	public GameObject[] PanelReward = null;
	
	/// <summary>
	/// Read from the language table once, when the component instance is built.
	/// </summary>
	string[] strVIPName = {
		UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_NAME1],
		UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_NAME2],
		UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_NAME3],
		UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_NAME4],
		UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_NAME5]
	};
	
	/// <summary>
	/// Tier prices 1 to 4 copied from byPrice when the component is built, so later byPrice changes
	/// reach checkVIP (which reads byPrice directly) but not this array; index 0 holds tier 1.
	/// </summary>
	int[] nVIPPrice = {
		Singleton<VIPManager>.instance.byPrice[1],
		Singleton<VIPManager>.instance.byPrice[2],
		Singleton<VIPManager>.instance.byPrice[3],
		Singleton<VIPManager>.instance.byPrice[4],
	};
	
	int nSCItem = 210013;
	int nZSItem = 210013;
	
	/// <summary>
	/// One StoreKit product per array index; OpenSDK picks entry VIPSelect - 1.
	/// </summary>
	string[] productIdentifiers = {
		"se.evvara.3usd.mc",
		"se.evvara.20usd.mc",
		"se.evvara.30usd.mc"
	};
	
	/// <summary>
	/// True from OpenSDK until a purchase event or pay ack arrives; OnApplicationPause only toggles
	/// the waiting panel while it is set.
	/// </summary>
	bool _purchase = false;
	
	public PanelVIP()
	{
	}
	
	void Start () {
		// Clicking the checkbox for the current tier runs its OnActivate handler, so the panel
		// opens on the tier the user already owns.
		Transform t = transform.Find("Checkbox" + UserMgr.getInstance.byVIP.ToString());
		if(t != null)
			t.SendMessage("OnClick");
		Singleton<ClientSocket>.instance.SendMessage((int)MSG_TYPE.ACTIVITY_REQ, (int)ACTIVITY_OPT_TYPE.GET_COIN_EXCHANGE_VALUE);
		
		LabelName.text = UserMgr.getInstance.UserName;
		LabelNameUC.text = UserMgr.getInstance.UserName;
		LabelGlod.text = UserMgr.getInstance.GCash.ToString();
		LabelCoin.text = UserMgr.getInstance.MCash.ToString();
		
		VIPAnimation.namePrefix = "vip" + UserMgr.getInstance.byVIP.ToString();
		
		Singleton<ClientSocket>.instance.SendMessage((int)MSG_TYPE.CLIENT_OPT_TYPE_REQ, (int)CLIENT_OPT_TYPE.VIP);
		
		// The UC tab is shown only when platformName is exactly "UC".
		if(Singleton<Platform>.instance.platform.platformName != "UC")
		{
			CheckboxUC.SetActive(false);
		}
		else
		{
			CheckboxUC.SetActive(true);
		}
		
		// These are static events, so the handlers keep this panel referenced until OnDestroy
		// removes them.
		StoreKitManager.purchaseSuccessful += purchaseSuccessful;
		StoreKitManager.purchaseFailed += purchaseFailed;
		StoreKitManager.purchaseCancelled += purchaseCancelled;
	}
	
	
	
	void OnXGAppStorePayAck(Message message)
	{
		message.Clear();
		int errCode = 0;
		// Error code 0 triggers a gift request and a tip; codes 1 and 2 only show a tip; any other
		// code shows nothing, but the waiting state is still cleared below.
		message.Pop<int>(ref errCode);
		switch(errCode)
		{
		case 0:
			Singleton<ClientSocket>.instance.SendMessage((int)MSG_TYPE.GIFT_REQ, (int)GIFT_OPT_TYPE.GET_CLIENT_GIVE_GIFT);
			PromptDlg.getInstance.init(
				UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_XG_APP_STORE_PAY_ACK_TIP1], 
				new Vector3 (0, 90, -250),
				PanelNotice.transform.parent.gameObject,
				0,
				0,
				null);
			break;
		case 1:
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_XG_APP_STORE_PAY_ACK_TIP2], 
				new Vector3 (0, 90, -250),
				PanelNotice.transform.parent.gameObject,
				0,
				0,
				null);
			break;
		case 2:
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_XG_APP_STORE_PAY_ACK_TIP3], 
				new Vector3 (0, 90, -250),
				PanelNotice.transform.parent.gameObject,
				0,
				0,
				null);
			break;
		}
		_purchase = false;
		PanelWaiting.SetActive(false);
	}
	
	void OnXGAppStorePayOKAck(Message message)
	{
		_purchase = false;
		PanelWaiting.SetActive(false);
	}
	
	void purchaseFailed(string error) {
		_purchase = false;
		PanelWaiting.SetActive(false);
	}
	
	void purchaseCancelled(string error) {
		_purchase = false;
		PanelWaiting.SetActive(false);
	}
	
	void purchaseSuccessful(string productIdentifier, string receipt, int quantity) {
		_purchase = false;
		PanelWaiting.SetActive(false);
	}
	void OnDestroy()
	{
		// Unsubscribing here stops the static StoreKit events from calling handlers on a destroyed
		// panel.
		StoreKitManager.purchaseSuccessful -= purchaseSuccessful;
		StoreKitManager.purchaseFailed -= purchaseFailed;
		StoreKitManager.purchaseCancelled -= purchaseCancelled;
	}
	
	// 接收信息
	void GET_VIP_INFO_ACK(Message msg)
	{
		msg.Clear();
		byte type = 0;
		string strExpireStamp = string.Empty;
		byte byVipExpGold = 0;
		byte byJiFen = 0;
		int id = 0, num = 0, prob = 0;
		byte bySilverVIP = 0;
		byte byUCVIP = 0;
		byte byUCPlatformLevel = 0;
		byte byPlatform = 0;
		byte byZSSpecific = 0;
		byte bySCSpecific = 0;
		
		// Fields must be popped in the order the server writes them: tier, days left, expiry
		// stamp, a byte, then a count of reward triples.
		msg.Pop<byte>(ref type).Pop<int>(ref nleftDay).Pop<string>(ref strExpireStamp).Pop<byte>(ref byVipExpGold).Pop<byte>(ref byJiFen);
		// The tier is stored before the checkbox lookup further down, which builds its child path
		// from it.
		UserMgr.getInstance.byVIP = type;
		
		// Each count in this reply prefixes id, num and prob triples; they are read only to move
		// past them, and the same local variables are overwritten each time.
		for(int i = 0; i < byJiFen; i++)
		{
			msg.Pop<int>(ref id).Pop<int>(ref num).Pop<int>(ref prob);
		}
		
		msg.Pop<byte>(ref byPlatform).Pop<byte>(ref byUCVIP).Pop<byte>(ref bySilverVIP).Pop<byte>(ref byUCPlatformLevel);
		// A zero UC flag resets byPlatformVIP to 0; otherwise it becomes the platform code, but
		// platform values other than 1 or 2 leave it unchanged.
		if(byUCVIP == 0)
		{
			UserMgr.getInstance.byPlatformVIP = 0;
		}
		else if (byPlatform == 1)
		{
			UserMgr.getInstance.byPlatformVIP = 1;
		}
		else if(byPlatform == 2)
		{
			UserMgr.getInstance.byPlatformVIP = 2;
		}
		for(int i = 0; i < byUCPlatformLevel; i++)
		{
			msg.Pop<int>(ref id).Pop<int>(ref num).Pop<int>(ref prob);
		}
		// byJiFen is reused as the count for the next two reward lists, each preceded by its claim
		// flag.
		msg.Pop<byte>(ref bySCSpecific).Pop<byte>(ref byJiFen);
		for(int i = 0; i < byJiFen; i++)
		{
			msg.Pop<int>(ref id).Pop<int>(ref num).Pop<int>(ref prob);
		}
		msg.Pop<byte>(ref byZSSpecific).Pop<byte>(ref byJiFen);
		for(int i = 0; i < byJiFen; i++)
		{
			msg.Pop<int>(ref id).Pop<int>(ref num).Pop<int>(ref prob);
		}
		
		// The platform sprite and name label are set only for platform codes 1 and 2; any other
		// code leaves them as they were.
		if(byPlatform == 1)
		{
			this.SpritePlatform.spriteName = "vvvv2";
			LabelPlatformname.text = UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_GET_VIP_INFO_ACK_TIP1];
		}
		else if(byPlatform == 2)
		{
			this.SpritePlatform.spriteName = "360v2";
			LabelPlatformname.text = UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_GET_VIP_INFO_ACK_TIP2];
		}
		
		// Without UC VIP both reward buttons are greyed and their colliders disabled; with it,
		// each is active only when its flag is 1. The top-up button stays clickable in both cases.
		if(byUCVIP == 1)
		{
			SpriteUCVIP.spriteName = "UCVIP";
			TopUpButtonUC.transform.GetChild(1).GetComponent<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_GET_VIP_INFO_ACK_TIP3];
			TopUpButtonUC.GetComponent<BoxCollider>().enabled = true;
			
			if(bySCSpecific == 1)
			{
				ButtonSC.transform.GetChild(1).GetComponent<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_GET_VIP_INFO_ACK_TIP4];
				ButtonSC.transform.GetChild(0).GetComponent<UISlicedSprite>().spriteName = "bt小";
				ButtonSC.GetComponent<BoxCollider>().enabled = true;
			}
			else
			{
				ButtonSC.transform.GetChild(1).GetComponent<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_GET_VIP_INFO_ACK_TIP4];
				ButtonSC.transform.GetChild(0).GetComponent<UISlicedSprite>().spriteName = "灰色按钮";
				ButtonSC.GetComponent<BoxCollider>().enabled = false;
			}
			if(byZSSpecific == 1)
			{
				ButtonZS.transform.GetChild(1).GetComponent<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_GET_VIP_INFO_ACK_TIP4];
				ButtonZS.transform.GetChild(0).GetComponent<UISlicedSprite>().spriteName = "bt小";
				ButtonZS.GetComponent<BoxCollider>().enabled = true;
			}
			else
			{
				ButtonZS.transform.GetChild(1).GetComponent<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_GET_VIP_INFO_ACK_TIP4];
				ButtonZS.transform.GetChild(0).GetComponent<UISlicedSprite>().spriteName = "灰色按钮";
				ButtonZS.GetComponent<BoxCollider>().enabled = false;
			}
			
		}
		else
		{
			SpriteUCVIP.spriteName = "UCVIPGray";
			TopUpButtonUC.transform.GetChild(1).GetComponent<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_GET_VIP_INFO_ACK_TIP5];
			TopUpButtonUC.GetComponent<BoxCollider>().enabled = true;
			
			ButtonZS.transform.GetChild(1).GetComponent<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_GET_VIP_INFO_ACK_TIP4];
			ButtonZS.transform.GetChild(0).GetComponent<UISlicedSprite>().spriteName = "灰色按钮";
			ButtonZS.GetComponent<BoxCollider>().enabled = false;
			
			
			ButtonSC.transform.GetChild(1).GetComponent<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_GET_VIP_INFO_ACK_TIP4];
			ButtonSC.transform.GetChild(0).GetComponent<UISlicedSprite>().spriteName = "灰色按钮";
			ButtonSC.GetComponent<BoxCollider>().enabled = false;
		}
		
		// Re-selects the owned tier now that byVIP is known; note this path includes the "VIP/"
		// parent, unlike the lookup in Start.
		Transform t = transform.Find("VIP/Checkbox" + UserMgr.getInstance.byVIP.ToString());
		if(t != null)
			t.SendMessage("OnClick");
		
		// Tier 0 means no VIP, so no remaining-days text is shown.
		if(type != 0)
			Labellimit.text = string.Format("{0}{1}", nleftDay,UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_GET_VIP_INFO_ACK_TIP6]);
		else
			Labellimit.text = string.Empty;
		
		// byVIPSelect is a one-shot request to open on the UC tab; it is reset before the click so
		// it is consumed once.
		if(UserMgr.getInstance.byVIPSelect == 1)
		{
			UserMgr.getInstance.byVIPSelect = 0;
			CheckboxUC.SendMessage("OnClick");
		}
	}
	
	/// <summary>
	/// OnActivate1 to OnActivate4 are the checkbox callbacks for tiers 1 to 4; they act only when
	/// the box becomes active, not when it is cleared.
	/// </summary>
	void OnActivate1(bool isActivete)
	{
		if(isActivete)
		{
			checkVIP(1);
		}
	}

	void OnActivate2(bool isActivete)
	{
		if(isActivete)
		{
			checkVIP(2);
		}
	}

	void OnActivate3(bool isActivete)
	{
		if(isActivete)
		{
			checkVIP(3);
		}
	}

	void OnActivate4(bool isActivete)
	{
		if(isActivete)
		{
			checkVIP(4);
		}
	}
	
	void OnActivateVIP(bool isActivete)
	{
		if(isActivete)
		{
			PanelWMVIP.SetActive(true);
			PanelUCVIP.SetActive(false);
			
			// Restores the tier type saved by OnActivateUC, so leaving the UC tab returns the
			// description to the last chosen tier.
			Singleton<VIPDesMananger>.instance.VIPType = Singleton<VIPDesMananger>.instance.VIPOldType;
		}
	}
	
	void OnActivateUC(bool isActivete)
	{
		if(isActivete)
		{
			PanelWMVIP.SetActive(false);
			PanelUCVIP.SetActive(true);
			// The current tier type is saved before it is overwritten with 4, the value that
			// stands for the UC description.
			Singleton<VIPDesMananger>.instance.VIPOldType = Singleton<VIPDesMananger>.instance.VIPType;
			Singleton<VIPDesMananger>.instance.VIPType = 4;
			DraggableUCPanel.ResetPosition();
		}
	}
	
	/// <summary>
	/// index must be 1 to 4, and PanelReward must hold at least four panels. All four are hidden,
	/// then the chosen one is shown. VIPType is set to index - 1, so tier 4 gives 3, the value
	/// TopUp refuses.
	/// </summary>
	void checkVIP(int index)
	{
		this.PanelReward[0].SetActive(false);
		this.PanelReward[1].SetActive(false);
		this.PanelReward[2].SetActive(false);
		this.PanelReward[3].SetActive(false);
		
		this.PanelReward[index-1].SetActive(true);
		VIPSelect = index;
		Singleton<VIPDesMananger>.instance.VIPType = index - 1;
		
		// A byPrice entry of -1 means the tier has no price: the price is cleared and the button
		// gets the TIP8 text.
		if(Singleton<VIPManager>.instance.byPrice[index] != -1)
		{
			// Prices are kept in hundredths, so a byPrice of 3000 shows as 30.
			float vipPrice = Singleton<VIPManager>.instance.byPrice[index] / 100f;
			LabelPrice.text = vipPrice.ToString() + UserMgr.getInstance.languageReader [LanguageKey.VIP_PRICE];
			// The button text depends on owned tier versus index: no VIP or a higher owned tier
			// gives TIP5, the same tier TIP3, and a lower owned tier TIP7; the collider is enabled
			// in every branch.
			if(UserMgr.getInstance.byVIP == 0)
			{
				ToPupbutton.GetComponent<BoxCollider>().enabled = true;
				ToPupbutton.Find("Label").GetComponent<UILabel>().text = UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_GET_VIP_INFO_ACK_TIP5];
			}
			else if(UserMgr.getInstance.byVIP == index)
			{
				ToPupbutton.GetComponent<BoxCollider>().enabled = true;
				ToPupbutton.Find("Label").GetComponent<UILabel>().text = UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_GET_VIP_INFO_ACK_TIP3];
			}
			else if(UserMgr.getInstance.byVIP > index)
			{
				ToPupbutton.GetComponent<BoxCollider>().enabled = true;
				ToPupbutton.Find("Label").GetComponent<UILabel>().text = UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_GET_VIP_INFO_ACK_TIP5];
			}
			else
			{
				ToPupbutton.GetComponent<BoxCollider>().enabled = true;
				ToPupbutton.Find("Label").GetComponent<UILabel>().text = UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_GET_VIP_INFO_ACK_TIP7];
			}
		}
		else
		{
			LabelPrice.text = string.Empty;
			ToPupbutton.Find("Label").GetComponent<UILabel>().text = UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_GET_VIP_INFO_ACK_TIP8];
			ToPupbutton.GetComponent<BoxCollider>().enabled = true;
		}
		
		DraggablePanel.ResetPosition();
	}
	
	
	void TopUp()
	{
		// VIPType 3 is set by checkVIP(4), so top-up does nothing while tier 4 is selected; this
		// also keeps OpenSDK from indexing past the three product identifiers.
		if(Singleton<VIPDesMananger>.instance.VIPType == 3)
		{
			return;
		}
		// Upgrading from an owned lower tier converts the remaining days at the price ratio and
		// asks for confirmation; the notice is told to call OpenSDK.
		if(UserMgr.getInstance.byVIP != 0 && VIPSelect > UserMgr.getInstance.byVIP)
		{
			PanelNotice.SetActive(true);
			PanelNotice.SendMessage("SetFunctionName","OpenSDK");
			// Example: 10 days left, owned price 3000, selected price 6000 gives ceil(10 * 0.5) =
			// 5 days. VIPSelect must be 1 to 4 here, since it is also an index into nVIPPrice.
			NoticeText.text = string.Format(UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_TOP_UP_TOP1],Mathf.CeilToInt(nleftDay * ((float)nVIPPrice[UserMgr.getInstance.byVIP - 1] / (float)nVIPPrice[VIPSelect - 1])));
		}
		else if(UserMgr.getInstance.byVIP > VIPSelect)
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_TOP_UP_TOP2], 
				new Vector3 (0, 90, -10),
				this.gameObject,
				-250,
				0,
				null);
		}
		else
			OpenSDK();
	}
	
	void OpenSDK()
	{
		Singleton<LogManager>.instance.DebugLog("On Vip recharge");
		
		// VIPSelect - 1 serves both as the product array index and as the second argument; the
		// result comes back only through the StoreKit events or the pay acks.
		StoreKitBinding.purchaseProduct(productIdentifiers[VIPSelect - 1], VIPSelect - 1);
		PanelWaiting.SetActive(true);
		// Set after showing the waiting panel so OnApplicationPause can hide and re-show it while
		// the store sheet is up.
		_purchase = true;
	}
	
	void Recharge()
	{
		Recharge(null);
	}
	/// <summary>
	/// Builds the platform recharge payload and sends it. Callers with a server-issued token or
	/// order pass authorization; the parameterless overload passes null.
	/// </summary>
	void Recharge(Dictionary<string,object> authorization)
	{
		Dictionary<string, object> tokenData = new Dictionary<string, object>();
		
		if(authorization != null)
			foreach (string key in authorization.Keys) {
				tokenData[key] = authorization[key];
			}
		
		// uid is the userId text after the first underscore: "abc_123" gives "123", and a userId
		// with no underscore is used whole.
		int idx = UserMgr.getInstance.userId.IndexOf("_");
		tokenData["uid"]= idx == -1 ? UserMgr.getInstance.userId : UserMgr.getInstance.userId.Substring(idx + 1,UserMgr.getInstance.userId.Length - idx - 1);
		tokenData["userId"]=UserMgr.getInstance.userId;
		tokenData["userName"]=UserMgr.getInstance.UserName;
		// coins is ten times the tier price, and productId maps tier 1 to 7, tier 2 to 8, and so
		// on.
		tokenData["coins"]=10 * nVIPPrice[VIPSelect - 1];
		tokenData["money"]=nVIPPrice[VIPSelect - 1];
		tokenData["productId"] = 7 + (VIPSelect - 1);
		tokenData["productName"] = strVIPName[VIPSelect];
		
		if(Singleton<Platform>.instance.platform.platformName=="91")
			tokenData["extInfo"] = ModelLocator.getInstance.strIpPort.Split(new char[]{':'})[0] +"*1";
		else if(Singleton<Platform>.instance.platform.platformName == "4399")
			tokenData["extInfo"] = ModelLocator.getInstance.strIpPort.Replace(".", "_").Replace(":", "_") + "_1";
		else
			tokenData["extInfo"] = ModelLocator.getInstance.strIpPort + "*" + UserMgr.getInstance.userId + "*1";
		
		tokenData["serverName"] = Msg.name;
		tokenData["level"] = UserMgr.getInstance.Level;
		tokenData["openId"] = ModelLocator.getInstance.openappid;
		tokenData["accessToken"] = ModelLocator.getInstance.refreshToken;
		tokenData["notify_ip"] = UserMgr.getInstance.testAddress;
		
		// Keeps the amount in UserMgr so code outside this panel can read what was charged.
		UserMgr.getInstance.rechargeMoney = nVIPPrice[VIPSelect - 1];
		
		// The VIP_BUY notice goes out before the platform recharge call, and VIP_RECHARGE after
		// the popup closes; both carry the tier price.
		Singleton<ClientSocket>.instance.SendMessage((int)MSG_TYPE.CLIENT_OPT_TYPE_REQ, (int)CLIENT_OPT_TYPE.VIP_BUY, tokenData["money"]);
		
		Singleton<Platform>.instance.platform.recharge(JsonMapper.ToJson(tokenData));
		
		// The socket's background flag is raised before the panel closes itself through
		// popupClose.
		Singleton<ClientSocket>.instance.background = true;
		
		popupClose.SendMessage("OnClick");
		
		// The cast works because money was stored as an int taken from nVIPPrice.
		Singleton<ClientSocket>.instance.SendMessage((int)MSG_TYPE.CLIENT_OPT_TYPE_REQ, (int)CLIENT_OPT_TYPE.VIP_RECHARGE, (int)tokenData["money"]);
	}
	
	void OnGWRefreshTokenAck(Message message)
	{
		message.Clear();
		int errcode = 0;
		message.Pop<int>(ref errcode);
		if(errcode == 0)
		{
			string acc = string.Empty;
			// The second string is popped straight into ModelLocator.refreshToken, so Recharge
			// below already reads the new token for its accessToken field.
			message.Pop<string>(ref acc).Pop<string>(ref ModelLocator.getInstance.refreshToken);
			Dictionary<string, object> authorization = new Dictionary<string, object>();
			authorization["accessToken"] = acc;
			// Only error code 0 leads to a recharge; any other code shows a single failure tip.
			Recharge(authorization);
		}
		else
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_GW_REFRESH_TOKEN_ACK_TIP],
				new Vector3(0, 90, -250),
				this.PanelNotice.transform.parent.gameObject,
				0,
				0,
				null);
		}
	}
	
	void OnXGPayOrderCheckAck(Message message)
	{
		message.Clear();
		int errcode = 0;
		message.Pop<int>(ref errcode);
		if(errcode == 0)
		{
		 	string order = string.Empty;
			string signature = string.Empty;
			// Order and signature must be popped in this order; the authorization keys are merged
			// into the recharge payload.
			message.Pop<string>(ref order).Pop<string>(ref signature);
			Dictionary<string, object> authorization = new Dictionary<string, object>();
			authorization["order"] = order;
			authorization["signature"] = signature;
			authorization["subtime"] = signature;
			Recharge(authorization);
		}
		else
		{
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_XG_PAY_ORDER_CHECK_ACK_TIP],
				new Vector3(0, 90, -250),
				this.PanelNotice.transform.parent.gameObject,
				0,
				0,
				null);
		}
	}
	
	void enterUCVIP()
	{
		// The panel closes first. The platform is cast to AndroidPlatform only when its name is
		// "UC", and enterVIP is invoked on it.
		popupClose.SendMessage("OnClick");
		if(Singleton<Platform>.instance.platform.platformName=="UC")
		{
			AndroidPlatform and = (AndroidPlatform)Singleton<Platform>.instance.platform;
			and.InvokeMethod("enterVIP");
		}
	}
	
	void OnButtonZSClick()
	{
		// Sends the claim with the current byPlatformVIP and greys the button at once, without
		// waiting for the ack, so it cannot be pressed twice.
		Singleton<ClientSocket>.instance.SendMessage((int)MSG_TYPE.ACTIVITY_REQ, (int)ACTIVITY_OPT_TYPE.GET_UC_VIP_SPECIFIC_REWARD, UserMgr.getInstance.byPlatformVIP);
		ButtonZS.transform.GetChild(1).GetComponent<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_SC_CLICK_TIP];
		ButtonZS.transform.GetChild(0).GetComponent<UISlicedSprite>().spriteName = "灰色按钮";
		ButtonZS.GetComponent<BoxCollider>().enabled = false;
	}
	
	void OnButtonSCClick()
	{
		Singleton<ClientSocket>.instance.SendMessage((int)MSG_TYPE.ACTIVITY_REQ, (int)ACTIVITY_OPT_TYPE.GET_UC_FIRST_PAY_REWARD, UserMgr.getInstance.byPlatformVIP);
		ButtonSC.transform.GetChild(1).GetComponent<UILabel>().text = UserMgr.getInstance.languageReader[LanguageKey.PANEL_VIP_SC_CLICK_TIP];
		ButtonSC.transform.GetChild(0).GetComponent<UISlicedSprite>().spriteName = "灰色按钮";
		ButtonSC.GetComponent<BoxCollider>().enabled = false;
	}
	
	/// <summary>
	/// Result of the specific-reward claim: codes 0 to 2 each show their own tip; other codes show
	/// nothing.
	/// </summary>
	void GET_UC_VIP_SPECIFIC_REWARD_REQ(Message msg)
	{
		msg.Clear();
		byte type = 0, errcode = 0;
		msg.Pop<byte>(ref type).Pop<byte>(ref errcode);
		switch(errcode)
		{
		case 0:
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_UC_VIP_SPECIFIC_REWARD_REQ_TIP1], 
				new Vector3 (0, 90, -10),
				this.gameObject,
				-250,
				0,
				null);
			break;
		case 1:
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_UC_VIP_SPECIFIC_REWARD_REQ_TIP2], 
				new Vector3 (0, 90, -10),
				this.gameObject,
				-250,
				0,
				null);
			break;
		case 2:
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_UC_VIP_SPECIFIC_REWARD_REQ_TIP3], 
				new Vector3 (0, 90, -10),
				this.gameObject,
				-250,
				0,
				null);
			break;
		}
	}
	/// <summary>
	/// Result of the first-pay reward claim: codes 0 to 4 each map to a tip; other codes are
	/// ignored.
	/// </summary>
	void GET_UC_FIRST_PAY_REWARD_ACK(Message msg)
	{
		msg.Clear();
		byte type = 0, errcode = 0;
		msg.Pop<byte>(ref type).Pop<byte>(ref errcode);
		switch(errcode)
		{
		case 0:
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_UC_FIRST_PAY_REWARD_ACK_TIP1], 
				new Vector3 (0, 90, -10),
				this.gameObject,
				-250,
				0,
				null);
			break;
		case 1:
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_UC_FIRST_PAY_REWARD_ACK_TIP2], 
				new Vector3 (0, 90, -10),
				this.gameObject,
				-250,
				0,
				null);
			break;
		case 2:
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_UC_FIRST_PAY_REWARD_ACK_TIP3], 
				new Vector3 (0, 90, -10),
				this.gameObject,
				-250,
				0,
				null);
			break;
		case 3:
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_UC_FIRST_PAY_REWARD_ACK_TIP4], 
				new Vector3 (0, 90, -10),
				this.gameObject,
				-250,
				0,
				null);
			break;
		case 4:
			PromptDlg.getInstance.init(UserMgr.getInstance.languageReader [LanguageKey.PANEL_VIP_UC_FIRST_PAY_REWARD_ACK_TIP5], 
				new Vector3 (0, 90, -10),
				this.gameObject,
				-250,
				0,
				null);
			break;
		}
	}
	void OnAvatarTip()
	{
	}
	
	/// <summary>
	/// Only while a purchase is pending: the waiting panel hides when the app pauses and shows
	/// again on resume.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(!_purchase)
			return;
		PanelWaiting.SetActive(!pause);
	}
}
