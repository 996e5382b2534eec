/*
 * Lazily created plain singleton that configures ShareSDK with the platform's WeChat app id and
 * shares the saved screenshot to WeChat Moments. ShareWechat uses isShare to block a second
 * request, shows the waiting panel, and then either shows a notice when the platform is
 * unavailable or sends the PNG with a generated title. ShareResultHandler sets isSuccessOpenWechat
 * on success or cancel, which makes initShareSDK skip reinitialising. OnApplicationPause, reached
 * through isPause from ShareDlg, clears isShare and hides the panel on resume. PanelNotice and
 * PanelWaiting are assigned from outside, as ShareSDKButton does.
 */
using UnityEngine;
using System.Collections;
using cn.sharesdk.unity3d;
using System;

public class ShareSDKManger
{
	public GameObject PanelNotice;
	public GameObject PanelWaiting;
	public DateTime lastTime;
	public float lastTimeSecond = 0.0f;
	public bool isShare=false;
	private string targetObjectName;
	public bool isSuccessOpenWechat;
	
	public static ShareSDKManger instance;
	/// <summary>
	/// The first read creates the instance and later reads return it; because the static field is
	/// public, assigning it directly replaces the shared instance.
	/// </summary>
	public static ShareSDKManger getInstance
	{
		get{
			if(instance==null)
				instance=new ShareSDKManger();
			return instance;
		}
	}
	
	public void ShareScreenshot()
	{ 
	}

	public void ShareWechat()
	{
		// dy is read once so the title below uses a single date; lastTime and lastTimeSecond are
		// stamped even when a share is already running and the call returns early.
		DateTime dy=DateTime.Now;
		lastTime=DateTime.Now;
		lastTimeSecond=Time.time;
		// isShare stays set until the unavailable-platform branch below or a resume in
		// OnApplicationPause clears it.
		if(isShare)
			return ;
		if(PanelWaiting!=null){
			PanelWaiting.SetActive(true);
		}else {
		}
		
		isShare=true;	
		
		// When WeChat Moments is unavailable the share is dropped: the flag and waiting panel are
		// reset, and PanelNotice's NoticeDlg becomes the shared instance showing a single-button
		// notice, so PanelNotice must be non-null on this path.
		if (ShareSDK.isPlatformValid(PlatformType.WeChatMoments))
		{	
		}
		else
		{
			isShare=false;
			if(PanelWaiting!=null)
				PanelWaiting.SetActive(false);
			NoticeDlg.instance=PanelNotice.GetComponent<NoticeDlg>();
			NoticeDlg.instance.actived = true;
			NoticeDlg.instance.text.text = UserMgr.getInstance.languageReader[LanguageKey.SHARE_SDK_MANGER_TIP1];
			NoticeDlg.instance.showDlgState(NoticeDlgState.STATE_OK_ONLY);
			
			return;
		}
		
		
		Hashtable content = new Hashtable();
        content["content"] = "分享";
        content["image"] = UnityEngine.Application.persistentDataPath + "/Screenshot.png";
		// The title joins the fixed text, year, month and day with no separators, followed by the
		// integer part of Time.time times 10000; a Time.time of 12.3456 adds 123456.
		content["title"] = "天天炫舞"+ dy.Date.Year + dy.Date.Month + dy.Date.Day + (int)(Time.time *10000);
        // ContentType and MediaType are passed as their integer codes converted to strings.
        content["type"] = Convert.ToString((int)ContentType.IMAGE);
        content["mediaType"] = Convert.ToString((int)MediaType.IMAGE);
        content["url"] = string.Empty;
        content["siteUrl"] = string.Empty;
        content["site"] = string.Empty;
		ShareResultEvent resultHandler = new ShareResultEvent(ShareResultHandler);
        ShareSDK.shareContent(PlatformType.WeChatMoments, content, resultHandler);
		// Cleared after each request, so the next initShareSDK call reinitialises unless a success
		// or cancel result sets the flag again.
		isSuccessOpenWechat = false;
	}
	
	
	public void openShareSDK()
	{
		ShareSDK.setCallbackObjectName("ShareSDK");
		ShareSDK.open("YOUR_SHARESDK_APP_KEY");	
		Hashtable wechatConf = new Hashtable();
        wechatConf.Add("app_id", Singleton<Platform>.instance.platform.weChatId);
        ShareSDK.setPlatformConfig(PlatformType.WeChatMoments, wechatConf);
	}
	/// <summary>
	/// Returns at once after a share has succeeded or been cancelled; otherwise the SDK is closed
	/// and prepared before being reopened, so later callbacks go to objectName.
	/// </summary>
	public void initShareSDK(string objectName)
	{
		if(isSuccessOpenWechat)
		{
			return ;
		}
		ShareSDK.close();
		ShareSDK.prepare();

		ShareSDK.setCallbackObjectName(objectName);
		ShareSDK.open("YOUR_SHARESDK_APP_KEY");	
		Hashtable wechatConf = new Hashtable();
        wechatConf.Add("app_id", Singleton<Platform>.instance.platform.weChatId);
        ShareSDK.setPlatformConfig(PlatformType.WeChatMoments, wechatConf);
		
		
		targetObjectName=objectName;
	}

	public void closeShareSDK()
	{
		ShareSDK.close();
	}
	public void isPause(bool pause)
	{
		OnApplicationPause(pause);
	}
	
	/// <summary>
	/// Only a resume, where pause is false, does any work: the pending share is treated as finished
	/// and the waiting panel hidden.
	/// </summary>
	void OnApplicationPause(bool pause) {
		if(pause)
		{
			return ;
		}
		
		isShare=false;
		if(PanelWaiting!=null){
			PanelWaiting.SetActive(false);
		}else {
		}
		
		TimeSpan stamp = (DateTime.Now - lastTime);
	}
	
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
	
	/// <summary>
	/// Success also sends a ClientSocket message with the arguments 1200 and 116; on Fail,
	/// isSuccessOpenWechat keeps the false value ShareWechat left.
	/// </summary>
	void ShareResultHandler (ResponseState state, PlatformType type, Hashtable shareInfo, Hashtable error, bool end)
	{
		if (state == ResponseState.Success)
		{
			Singleton<LogManager>.instance.DebugLog ("share result :");
			Singleton<LogManager>.instance.DebugLog (MiniJSON.jsonEncode(shareInfo));
			isSuccessOpenWechat = true;
			Singleton<ClientSocket>.instance.SendMessage(1200,116);
		}
		else if (state == ResponseState.Fail)
		{
			Singleton<LogManager>.instance.DebugLog ("fail! error code = " + error["error_code"] + "; error msg = " + error["error_msg"]);
		}
		else if (state == ResponseState.Cancel) 
		{
			Singleton<LogManager>.instance.DebugLog ("cancel !");
			isSuccessOpenWechat = true;
		}
	}
}
