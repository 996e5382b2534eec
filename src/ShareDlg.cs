/*
 * Shows a freshly captured screenshot inside a share dialog and passes it to the platform share
 * call. Update polls the capture flag on UserMgr, and once Screenshot.png exists under
 * persistentDataPath it waits one second. It then loads the file through WWW into the photo
 * texture and hides any waiting panel. WeChatShare does nothing until that load has set
 * isLoadPhotoFinish.
 */
using UnityEngine;
using System.Collections;
using cn.sharesdk.unity3d;
using System;

public class ShareDlg : EventBehaviour
{
	public bool isShare = false;
	public bool isLoadPhotoFinish = false;
	public bool isStartLoad = false;
	public GameObject photo;
	
	void Start()
	{
	}
	
	void Update()
	{		
		// isStartLoad makes detection one-shot for this component: after the first hit no further
		// load starts, and the shared capture flag is reset.
		if(UserMgr.getInstance.isScreenshotFinish && !isStartLoad)
		{
			string path = UnityEngine.Application.persistentDataPath + "/Screenshot.png";
			if (System.IO.File.Exists(path))
			{
				isStartLoad = true ;
				StartCoroutine(WaitForTwoSecond1());
				UserMgr.getInstance.isScreenshotFinish = false;
			}
		}
		
		if(!PopupMask.selected)
		{
			return;
		}
		
		ClosePopup();
	}
	
	
	IEnumerator WaitForTwoSecond1()
	{
		// File.Exists can turn true before the capture has finished writing, so the load is
		// delayed by a second.
		yield return new WaitForSeconds(1.0f );
		StartCoroutine(loadPhoto());
	}
	
	//Private Methods
	private void ClosePopup()
	{
	}
	
	public void WeChatShare()
	{ 
		if(!isLoadPhotoFinish)
			return ;
		
		DateTime dt = DateTime.Now;
		string title = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_123];
		string imagePath = UnityEngine.Application.persistentDataPath + "/Screenshot.png";
		string content = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_124];
		Singleton<Platform>.instance.platform.faceBookShare(content,title,imagePath);
	}
	
	
	IEnumerator loadPhoto()
	{
		string pathName =  "file:///"+UnityEngine.Application.persistentDataPath + "/Screenshot.png";
		using (WWW www = new WWW(pathName))
		{	
			yield return www;
			if (www.error == null)
			{
				photo.GetComponent<UITexture>().mainTexture = www.texture;
				isLoadPhotoFinish = true;
				// The waiting panel is looked for under both the parent and the grandparent, and
				// each is hidden only if found.
				if(transform.parent.Find("PanelWaiting") != null)
				{ 
					transform.parent.Find("PanelWaiting").gameObject.SetActive(false) ;
				}
				
				if(transform.parent.parent.Find("PanelWaiting") != null)
				{
					transform.parent.parent.Find("PanelWaiting").gameObject.SetActive(false) ;
				}
				cn.sharesdk.unity3d.ShareSDK.savePNGToAlbum();
			}
		}
	}
	
	void OnApplicationPause(bool pause) {
		ShareSDKManger.getInstance.isPause(pause);
	}
}
