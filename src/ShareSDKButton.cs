/*
 * Drives a screenshot-share button whose behaviour depends on the platform name. Awake picks which
 * click component stays enabled, and hides the button when the shield flag is set or the platform
 * does not match. On the matching platform ShareScreenshot shares localized text directly.
 * Otherwise it replaces Screenshot.png with a new capture and raises the flag that ShareDlg polls.
 * It then shows the waiting panel outside the two game states and hands both panels to
 * ShareSDKManger, whose resume handling hides the waiting panel.
 */
using UnityEngine;
using System.Collections;
using cn.sharesdk.unity3d;
using System;

public class ShareSDKButton : MonoBehaviour
{
	public GameObject PanelNotice;
	public GameObject PanelWaiting;
	public DateTime lastTime;
	public float lastTimeSecond = 0.0f;
	public bool isShare=false;

	void Awake()
	{
		// Exactly one click component stays enabled: Popup is turned off on the named platform,
		// and UIButtonMessage on every other platform.
		if(Singleton<Platform>.instance.platform.platformName=="LANRARO_GOOGLE")
		{
			gameObject.GetComponent<Popup>().enabled=false;
		}else{
			gameObject.GetComponent<UIButtonMessage>().enabled=false;
		}

		// The shield flag takes precedence over the platform check; when it is set the button is
		// hidden on every platform.
		if(UserMgr.getInstance.isShieldSystem)
		{
			gameObject.SetActive(false);
			
			return ;
		}
		else if(Singleton<Platform>.instance.platform.platformName!="LANRARO_GOOGLE")
		{
			gameObject.SetActive(false);
		}

		return ;

	}

	public void ShareScreenshot()
	{ 
		if(Singleton<Platform>.instance.platform.platformName=="LANRARO_GOOGLE")
		{
			string title = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_ASIA_124];
			string imagePath = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_ASIA_123];
			string content = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_ASIA_136];
			Singleton<Platform>.instance.platform.faceBookShare(title,imagePath,content);
			return ;
		}
		// Deleting any old file first means File.Exists in ShareDlg becomes true only once the new
		// capture has been written, not for a leftover from an earlier share.
		string path = UnityEngine.Application.persistentDataPath + "/Screenshot.png";
		if (System.IO.File.Exists(path))
		{
			System.IO.File.Delete(path);
		}
		Application.CaptureScreenshot("Screenshot.png");
		UserMgr.getInstance.isScreenshotFinish = true;
		// The waiting panel is shown only when the current state is neither StateGame nor
		// StateRiftGame.
		if(ModelLocator.getInstance.CurState != State.StateGame && ModelLocator.getInstance.CurState != State.StateRiftGame)
		{
			PanelWaiting.SetActive(true);
			
		}
		ShareSDKManger.getInstance.PanelNotice = PanelNotice;
		ShareSDKManger.getInstance.PanelWaiting = PanelWaiting;
	}
	void Update () {
		// lastTimeSecond starts at 0, so the first branch runs only if it is set negative.
		// Otherwise, while isShare is set, the flag is cleared and the panel hidden once Time.time
		// minus lastTimeSecond is under 10. For example, 4.0 - 0 = 4 qualifies.
		if(isShare){
			if(lastTimeSecond < 0)
			{
				lastTimeSecond = Time.time;
			}
			else {
				if(Time.time- lastTimeSecond<10){
					isShare=false;
					PanelWaiting.SetActive(false);
					return ;
				}
			}
		}
	}
	
	/// <summary>
	/// The three result handlers only log. A state other than Success, Fail or Cancel produces no
	/// output, and on Fail the error_code and error_msg entries of the error table are printed.
	/// </summary>
	void AuthResultHandler(ResponseState state, PlatformType type, Hashtable error)
	{
		if (state == ResponseState.Success)
		{
			Singleton<LogManager>.instance.DebugLog ("success !");
		}
		else if (state == ResponseState.Fail)
		{
			Singleton<LogManager>.instance.DebugLog ("fail! error code = " + error["error_code"] + "; error msg = " + error["error_msg"]);
		}
		else if (state == ResponseState.Cancel) 
		{
			Singleton<LogManager>.instance.DebugLog ("cancel !");
		}
	}
	
	void GetUserInfoResultHandler (ResponseState state, PlatformType type, Hashtable user, Hashtable error)
	{
		if (state == ResponseState.Success)
		{
			Singleton<LogManager>.instance.DebugLog ("get user result :");
			Singleton<LogManager>.instance.DebugLog (MiniJSON.jsonEncode(user));
		}
		else if (state == ResponseState.Fail)
		{
			Singleton<LogManager>.instance.DebugLog ("fail! error code = " + error["error_code"] + "; error msg = " + error["error_msg"]);
		}
		else if (state == ResponseState.Cancel) 
		{
			Singleton<LogManager>.instance.DebugLog ("cancel !");
		}
	}
	
	void ShareResultHandler (ResponseState state, PlatformType type, Hashtable shareInfo, Hashtable error, bool end)
	{
		if (state == ResponseState.Success)
		{
			Singleton<LogManager>.instance.DebugLog ("share result :");
			Singleton<LogManager>.instance.DebugLog (MiniJSON.jsonEncode(shareInfo));
		}
		else if (state == ResponseState.Fail)
		{
			Singleton<LogManager>.instance.DebugLog ("fail! error code = " + error["error_code"] + "; error msg = " + error["error_msg"]);
		}
		else if (state == ResponseState.Cancel) 
		{
			Singleton<LogManager>.instance.DebugLog ("cancel !");
		}
	}
}
