/*
 * Holds fixed file names, folder names, server addresses and save-file paths for asset patching,
 * and builds full URLs and local paths from them on each access. Remote addresses come from patch
 * info or the user's cloud URLs, with the built-in base URL as fallback. Local paths hang off an
 * Android external-storage folder found through the Java Environment class.
 */
using System;

public class Config : Singleton<Config>
{
	public readonly UnityEngine.Vector2 layoutUIRelativeResolution = new UnityEngine.Vector2(800, 480);	
	public readonly string activitySaveFile = UnityEngine.Application.persistentDataPath + "/act.sav";
	public readonly string clubDanceSaveFile = UnityEngine.Application.persistentDataPath + "/club.sav";
  	public readonly int updateRequestVer;
	
	public readonly string baseVersion = "300";
	public readonly string suffixZip = ".zip";
	public readonly string suffixUnity = ".unity3d";
	public readonly string assetFolder = "ttxw";
	public readonly string version = "version.txt";
	public readonly string url = "http://203.0.113.41:8080/ttxw/Android/";
	public readonly string updateBaseURL = "http://updates.example:8080/";
	public readonly string fileInfo = "fileInfo.txt";
	public readonly string deleteFile = "delete.txt";
	public readonly string stateFolder = "/Scene/";
	public readonly string statePreload = "StatePreLoad";
	public readonly string photoTempFile = "targetPhoto.jpg";
	public readonly string streamingPath = "jar:file://" + UnityEngine.Application.dataPath + "!/assets/";
	
	public string updateURL
	{
		// For example, a request version of 12 yields the base URL followed by 12/.
		get { return updateBaseURL + updateRequestVer + "/"; }
	}
	
	public string urlPath
	{
		get
		{
			// Prefers the address from the current patch entry; a null or empty one falls back to
			// the built-in url field.
			string url = UserMgr.getInstance.ReadPatchInfo(PatchDlg.PatchIndex).updateAddress;
			return string.IsNullOrEmpty(url) ? this.url : url; 
		}
	}
	
	public string urlCloud
	{
		get {return UserMgr.getInstance.URL2_1;}
	}
	
	public string urlCloud1
	{
		get {return UserMgr.getInstance.URL1_1;}
	}
	
	public string configURL
	{
		// Configuration and assets sit in two subfolders under the cloud URL.
		get { return urlCloud + "dir0/"; }
	}
	
	public string assetURL
	{
		get { return urlCloud + "dir1/"; }
	}
	
	private string _assetRoot;
  	public string assetRoot
	{
		get
		{
			// Cached after the first mounted lookup; while external storage is not mounted nothing
			// is cached, the result stays null and the next call queries Android again.
			if (string.IsNullOrEmpty(_assetRoot))
			{
				UnityEngine.AndroidJavaClass javaClass = new UnityEngine.AndroidJavaClass("android.os.Environment");
				string status = javaClass.CallStatic<string>("getExternalStorageState");
				string mounted = javaClass.GetStatic<string>("MEDIA_MOUNTED");
				
				if (status == mounted)
				{
					_assetRoot = javaClass.CallStatic<UnityEngine.AndroidJavaObject>("getExternalStorageDirectory").Call<string>("toString") + "/" + assetFolder;
				}
			}
			return _assetRoot;
		}
	}
	
	private string _sdcardRoot;
  	public string sdcardRoot
	{
		get
		{
			// Builds the same path as assetRoot but queries Android on every access, keeping the
			// last mounted result if storage has since been removed.
			UnityEngine.AndroidJavaClass javaClass = new UnityEngine.AndroidJavaClass("android.os.Environment");
			string status = javaClass.CallStatic<string>("getExternalStorageState");
			string mounted = javaClass.GetStatic<string>("MEDIA_MOUNTED");
			
			if (status == mounted)
			{
				_sdcardRoot = javaClass.CallStatic<UnityEngine.AndroidJavaObject>("getExternalStorageDirectory").Call<string>("toString") + "/" + assetFolder;
			}
			return _sdcardRoot;
		}
	}
	
	public string fileInfoStreaming
	{
		get
		{
			return streamingPath + fileInfo;
		}
	}
	
	public string assetRootStreaming
	{
		get { return streamingPath + assetFolder; }
	}
	
	public string versionStreaming
	{
		get { return streamingPath + version; }
	}
	
	public string versionLocal
	{
		get { return "file:///" + assetRoot + "/" + version;}
	}
	
	public string versionRemote
	{
		get { return urlPath + version; }
	}
	
	public string versionFile
	{
		get { return assetRoot + "/" + version; }
	}
	
	public string stateRoot
	{
		get { return assetRoot + stateFolder; }
	}
		
	public string statePreloadPath
	{
		// Joins asset root, scene folder, preload name and bundle suffix into one bundle path.
		get { return assetRoot + stateFolder + statePreload + suffixUnity; }
	}
	
	public string photoTempPath
	{
		get { return UnityEngine.Application.persistentDataPath + "/" + photoTempFile; }
	}
}
