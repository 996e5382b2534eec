/*
 * Routes platform SDK callbacks, each delivered as a JSON string, to matching static events, and
 * runs the recharge-confirmation loop and connection overlay each frame. Every public On* entry
 * point forwards its string through OnHandler, so a callback with no subscribers is dropped.
 * Logout and logoff successes first move the model to the login state and start a scene preload,
 * then notify subscribers. A successful pay acknowledgement sets _request, which makes Update
 * resend a status message every five seconds until the store acknowledgement, a disconnect or the
 * login state clears it.
 */
using UnityEngine;
using System;
using MyJSON;

public class PlatformListener : SingletonBehaviour<PlatformListener> {

	public delegate void Handler(string json);

	public static event Handler OnInitSuccessHandler;
	public static event Handler OnErrorHandler;
	public static event Handler OnLoginSuccessHandler;
	public static event Handler OnLoginErrorHandler;
	public static event Handler OnInfoSuccessHandler;
	public static event Handler OnInfoErrorHandler;
	public static event Handler OnMemberCenterBackHandler;
	public static event Handler OnMemberCenterErrorHandler;
	public static event Handler OnRechargeSuccessHandler;
	public static event Handler OnRechargeErrorHandler;
	public static event Handler OnLogoutSuccessHandler;
	public static event Handler OnLogoutErrorHandler;
	public static event Handler OnLogoffSuccessHandler;
	public static event Handler OnLogoffErrorHandler;
	public static event Handler OnAntiAddictionQueryHandler;
	public static event Handler OnAntiAddictionErrorHandler;
	public static event Handler OnVipViewBackHandler;
	public static event Handler OnTakePhotoSuccessHandler;
	public static event Handler OnTakePhotoErrorHandler;

	public GameObject rechargeTitle;
	public UILabel rechargeHint;
	public GameObject panelMask;

	private int _dot;
	private string _rechargeWord;
	private long _ticks;
	private bool _request;
	private float _checkTime;

	/// <summary>
	/// Seconds since DateTime's epoch, taken modulo 100000 so the float stays small enough to keep
	/// sub-second precision; it wraps roughly every 27.8 hours.
	/// </summary>
	private float _realTime {
		get {
			return (float)(DateTime.UtcNow.Ticks / 1e7 % 100000d);
		}
	}

	public void OnInitSuccess(string json) {
		OnHandler(OnInitSuccessHandler, json);
	}

	public void OnError(string json) {
		OnHandler(OnErrorHandler, json);
	}

	public void OnLoginSuccess(string json) {
		OnHandler(OnLoginSuccessHandler, json);
	}

	public void OnLoginError(string json) {
		OnHandler(OnLoginErrorHandler, json);
	}

	public void OnInfoSuccess(string json) {
		OnHandler(OnInfoSuccessHandler, json);
	}

	public void OnInfoError(string json) {
		OnHandler(OnInfoErrorHandler, json);
	}

	public void OnMemberCenterBack(string json) {
		OnHandler(OnMemberCenterBackHandler, json);
	}

	public void OnMemberCenterError(string json) {
		OnHandler(OnMemberCenterErrorHandler, json);
	}

	public void OnRechargeSuccess(string json) {
		RechargeSwitch();
		OnHandler(OnRechargeSuccessHandler, json);
	}

	public void OnRechargeError(string json) {
		OnHandler(OnRechargeErrorHandler, json);
	}

	public void OnLogoutSuccess(string json) {
		// Only leaves for the login scene when not already there, so a repeated logout callback
		// does not restart the preload; subscribers are notified either way.
		if (ModelLocator.getInstance.CurState != State.StateLogin) {
			ModelLocator.getInstance.PreState = ModelLocator.getInstance.CurState;
			ModelLocator.getInstance.CurState = State.StateLogin;
			ModelLocator.getInstance.LoadName = "StateLogin";
			StartCoroutine(Preload.PreloadScene());
		}

		OnHandler(OnLogoutSuccessHandler, json);
	}

	public void OnLogoutError(string json) {
		OnHandler(OnLogoutErrorHandler, json);
	}

	public void OnLogoffSuccess(string json) {
		if (ModelLocator.getInstance.CurState != State.StateLogin) {
			bool isSwitchAccount = false, isLogout = false;
			// A null or empty payload leaves both flags false, so the platform state is left
			// unchanged but the return to login still happens.
			if (! string.IsNullOrEmpty(json)) {
				JsonData jsonData = JsonMapper.ToObject(json);
				isSwitchAccount = jsonData.ContainsKey("isSwitchAccount") ? jsonData["isSwitchAccount"].ToBoolean() : false;
				isLogout = jsonData.ContainsKey("isLogout") ? jsonData["isLogout"].ToBoolean() : false;
			}

			// When both flags are set, switching account wins over plain logout.
			if (isSwitchAccount) {
				Platform.instance.state = Platform.State.SwitchAccount;
			} else if (isLogout) {
				Platform.instance.state = Platform.State.Inited;
			}

			ModelLocator.getInstance.PreState = ModelLocator.getInstance.CurState;
			ModelLocator.getInstance.CurState = State.StateLogin;
			ModelLocator.getInstance.LoadName = "StateLogin";
			StartCoroutine(Preload.PreloadScene());
		}

		OnHandler(OnLogoffSuccessHandler, json);
	}

	public void OnLogoffError(string json) {
		OnHandler(OnLogoffErrorHandler, json);
	}

	public void OnAntiAddictionQuery(string json) {
		OnHandler(OnAntiAddictionQueryHandler, json);
	}

	public void OnAntiAddictionError(string json) {
		OnHandler(OnAntiAddictionErrorHandler, json);
	}

	public void OnVipViewBack(string json) {
		OnHandler(OnVipViewBackHandler, json);
	}

	public void OnTakePhotoSuccess(string json) {
		OnHandler(OnTakePhotoSuccessHandler, json);
	}
	
	public void OnTakePhotoError(string json) {
		OnHandler(OnTakePhotoErrorHandler, json);
	}

	/// <summary>
	/// Invoking a static event with no subscribers would throw, hence the null check.
	/// </summary>
	public void OnHandler(Handler handler, string json) {
		if (handler == null) {
			return;
		}
		
		handler(json);
	}

	/// <summary>
	/// Only the resume edge (pause == false) is handled; the background flag is cleared when the
	/// app returns to the foreground.
	/// </summary>
	private void OnApplicationPause(bool pause) {
		if (pause == false) {
			ClientSocket.instance.background = false;
		}
	}
	
	private void Update() {
		// Losing the connection or reaching the login state cancels any pending recharge poll and
		// zeroes the pending amount.
		if (!ClientSocket.instance.IsConnected() || ModelLocator.getInstance.CurState == State.StateLogin) {
			_request = false;
			UserMgr.getInstance.rechargeMoney = 0;
			if (rechargeTitle.activeInHierarchy) {
				RechargeSwitch();
			}
		}
		// Resends the status query at most once per five seconds of _realTime while a confirmation
		// is pending; _checkTime is reset by each send.
		if (_request && _realTime - _checkTime > 5f) {
			ClientSocket.instance.SendMessage(5000, 64, 0);
			_checkTime = _realTime;
		}
		
		DateTime dt = DateTime.UtcNow;
		// One tick is 100 ns, so dividing by 4,000,000 gives 0.4-second buckets; the hint text is
		// rebuilt once when the bucket changes.
		long ticks = dt.Ticks / 4000000L;
		if (rechargeTitle.activeInHierarchy && _ticks != ticks) {
			rechargeHint.text = _rechargeWord;
			for (int i = 0; i != _dot; ++i) {
				rechargeHint.text += ".";
			}
			
			// Cycles the dot count 0→1→2→3→1→2→3, so the hint shows the word with no dots on the
			// first frame, then one to three dots repeating.
			_dot = _dot % 3 + 1;
			_ticks = ticks;
		}
	}
	
	private void LateUpdate() {
		// The mask is shown only while connected, and its collider blocks input only while the
		// socket reports it is waiting.
		panelMask.SetActive(ClientSocket.instance.IsConnected());
		if (panelMask.activeInHierarchy) {
			panelMask.GetComponentInChildren<Collider>().enabled = ClientSocket.instance.waitingState;
		}

		// On Android, for one particular platform name, the back key hides the notice dialog if
		// one exists.
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape) && Platform.instance.platform.platformName == "YouKuGames" && NoticeDlg.instance != null) {
			NoticeDlg.instance.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// A zero result sends the pending recharge amount and starts the five-second polling in
	/// Update; any other result ends the recharge display flow instead.
	/// </summary>
	private void OnXGPayFinishACK(Message message) {
		message.Clear();
		int result = 0;
		message.Pop(ref result);
		if (result == 0) {
			ClientSocket.instance.SendMessage(5000, 64, UserMgr.getInstance.rechargeMoney);
			_checkTime = _realTime;
			_request = true;
		} else {
			RechargeSwitch();
		}
	}

	private void OnXGAppStorePayOKAck(Message message) {
		message.Clear();
		int result = 0;
		message.Pop(ref result);
		if (_request) {
			// Mathf.Clamp01 then the int cast map result 0 and negatives to RCHG_RES_0 and any
			// positive result to RCHG_RES_1; the prompt is shown only while a poll is pending.
			LanguageKey[] keys = { LanguageKey.RCHG_RES_0, LanguageKey.RCHG_RES_1 };
			PromptDlg.getInstance.initSimple(keys[(int)Mathf.Clamp01(result)], -250f);
		}
		if (result == 0) {
			int memberCash = 0, increase = 0;
			string transactionIdentifier = string.Empty;
			// The three fields must be popped in this order: member cash, increase, then
			// transaction identifier.
			message.Pop(ref memberCash).Pop(ref increase).Pop(ref transactionIdentifier);
			if (increase != 0) {
				// Only a nonzero increase is reported as a completed charge, labelled with the
				// platform name plus a localized suffix.
				DCVirtualCurrency.OnChargeOnlySuccess(increase, "CNY", Platform.instance.platform.platformName + UserMgr.getInstance.languageReader[LanguageKey.RECHARGE_APP_STORE_TIP8]);
			}

			// Success stores the new cash balance and stops polling, so Update sends no further
			// status queries.
			UserMgr.getInstance.MCash = memberCash;
			_request = false;
			RechargeSwitch();
		}
	}
	
	private void RechargeSwitch() {
	}

	public void RechargeStart() {
		if (rechargeTitle.activeInHierarchy) {
			RechargeSwitch();
		}
	}
}
