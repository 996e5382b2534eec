/*
 * Keeps the loaded fonts, atlases, prefabs and music for the current screen state in one
 * MonoBehaviour singleton. Per-state asset lists come from serialized arrays indexed by
 * ModelLocator's state, with paths separated by ';'. On a state change it diffs the previous and
 * current lists to decide what to unload and load. Load callbacks store results in dictionaries
 * keyed by asset path. Background and song clips are loaded one at a time, each guarded by its own
 * loading flag. OnDestroy releases everything the current state still holds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;



public class AssetUpdate : SingletonBehaviour<AssetUpdate>
{
	/// <summary>
	/// Returns the text before the first '.', so a version of "3.1.7" gives "3".
	/// </summary>
	public		string	versionCode{
		get{
			return version.Split('.')[0];
		}
	}

	[HideInInspector]
	public	string	version;
	
	[SerializeField]
	private	UIFont[]	preloadFonts;
	[HideInInspector]
	public	Dictionary<string, UIFont>		fonts = new Dictionary<string, UIFont>();
	[SerializeField]
	private string[] preloadFontNames;

	[HideInInspector]
	public	bool			preload;
	
	[HideInInspector]
	public	int				waitingLoad = 0;
	
	/// <summary>
	/// Set by the waitingUnload setter and read once by Update, which then clears it.
	/// </summary>
	private	bool			_unloadUnusedAssets;
	private	int				_waitingUnload;
	public	int				waitingUnload{
		get{
			return _waitingUnload;
		}
		// Requests an unload only when the count changes to zero. For example, 1→0 sets the flag,
		// while 2→1 and 0→0 do not.
		set{
			_unloadUnusedAssets = _waitingUnload != value && value == 0;
			_waitingUnload = value;
		}
	}
	
	/// <summary>
	/// One entry per state value of ModelLocator.CurState. An empty entry means that state has no
	/// loading mask.
	/// </summary>
	[SerializeField]
	private string[] loadingMasks= new string[23];

	public	string	bgMusicName{
		get{
			return _musicName;
		}
	}
	public	AudioSource	bgAudioSource{
		get{
			return _audioSource;
		}
	}

	// Use this for initialization
	void Start () 
	{
		// Builds the name lookup from inspector-assigned fonts. Fonts loaded later by Update's
		// preload add to or overwrite these keys.
		foreach(UIFont fnt in preloadFonts){
			fonts[fnt.name] = fnt;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The preload is one-shot: setting preload to true queues every named font once, and the
		// flag is then reset.
		if(preload){
			// The AssetManager singleton is shared, so its folder must be set right before each
			// LoadAsset call.
			Singleton<AssetManager<UIFont>>.instance.folder = "Font";
			foreach(string font in preloadFontNames)
			{
				Singleton<AssetManager<UIFont>>.instance.LoadAsset(this, font, 
					OnFontLoadFinish, font);
			}
			preload = false;
		}
		// Deferred to Update so that a whole batch of unloads ends before one UnloadUnusedAssets
		// and one GC pass.
		if(_unloadUnusedAssets){
			Resources.UnloadUnusedAssets();
			Singleton<LogManager>.instance.DebugLogWarning("UnloadUnusedAssets");
			_unloadUnusedAssets = false;
			System.GC.Collect();
		}
	}
	
	void OnGUI()
	{
	}
	
	/// <summary>
	/// Tear-down order: the prompt dialog's objects, then the fonts, then tracked instances, then
	/// the current state's dependency assets, and last the background music.
	/// </summary>
	void OnDestroy ()
	{
		if(PromptDlg.getInstance != null)
		{
			foreach(GameObject obj in PromptDlg.getInstance.gameObjects){
				if(obj != null){
					DestroyImmediate(obj);
				}
			}
			Singleton<AssetManager<GameObject>>.instance.Unload("Prefabs/PanelReward", 
				"PanelReward", PromptDlg.getInstance.OnPanelLoadFinish);
		}
		foreach(string font in preloadFontNames){
			Singleton<AssetManager<UIFont>>.instance.Unload(font, OnFontLoadFinish);
		}
		
		// Instances created through LoadGameoObject are destroyed here before their source prefabs
		// are released below.
		foreach (GameObject go in _gameObjectInstances)
		{
			if (go != null)
			{
				GameObject.DestroyImmediate(go);
			}
		}
		
		// Only the current state's entries are released; the previous state's were already
		// unloaded by LoadDependencies.
		UnloadDependencies<UIAtlas>(atlasDependencies, OnAtlasLoadFinish);
		UnloadDependencies<GameObject>(gameObjectDependencies, OnGameObjectLoadFinish);
		UnloadDependencies<GameObject>(effectDependencies, OnGameObjectLoadFinish);
		
		UnloadBGMusic();
	}
	
	/// <summary>
	/// args[0] is the font name passed to LoadAsset in Update, so the font is stored under the name
	/// it was requested by.
	/// </summary>
	private void OnFontLoadFinish(UIFont asset, object[] args){
		fonts[(string)args[0]] = asset;
	}
#region Atlas
	[HideInInspector]
	public	Dictionary<string, UIAtlas>		atlases = new Dictionary<string, UIAtlas>();
	/// <summary>
	/// Each entry is a ';'-separated list of asset paths for one state. The same layout is used by
	/// the two GameObject arrays below.
	/// </summary>
	[SerializeField]
	private string[] atlasDependencies= new string[23];
#endregion
#region GameObject
	/// <summary>
	/// Holds loaded prefabs keyed by full asset path. LoadGameoObject creates instances from these.
	/// </summary>
	private	Dictionary<string, GameObject>	_gameObjects = new Dictionary<string, GameObject>();
	[SerializeField]
	private string[] gameObjectDependencies= new string[23];
	[SerializeField]
	private string[] effectDependencies= new string[23];
	
	/// <summary>
	/// Every instance handed out by LoadGameoObject is kept here so OnDestroy can destroy it.
	/// </summary>
	private	List<GameObject>				_gameObjectInstances = new List<GameObject>();
#endregion
	/// <summary>
	/// args[0] is the full asset path given to LoadAsset, so atlases are keyed by path, not by
	/// their short name.
	/// </summary>
	private void OnAtlasLoadFinish(UIAtlas asset, object[] args){
		if(args != null && args.Length > 0)
		{
			atlases[(string)args[0]] = asset;
		}
	}
	private void OnGameObjectLoadFinish(GameObject asset, object[] args){
		if(args != null && args.Length > 0)
		{
			_gameObjects[(string)args[0]] = asset;
		}
	}
	/// <summary>
	/// assetName must be a full path already loaded through the dependency lists. The Dictionary
	/// indexer throws KeyNotFoundException otherwise.
	/// </summary>
	public	GameObject	LoadGameoObject(string assetName, GameObject parent, bool adjustDepth = false)
	{
		GameObject gameObject = Resource.LoadGameObject(_gameObjects[assetName], parent, adjustDepth);
		_gameObjectInstances.Add(gameObject);
		return gameObject;
	}
	public	void		LoadMask()
	{
		int index = (int) ModelLocator.getInstance.CurState;
		string mask = loadingMasks.Length > index ? loadingMasks[index] : null;
		if(!string.IsNullOrEmpty(mask))
		{
			Singleton<AssetManager<UIAtlas>>.instance.folder = "Atlas";
			// The short asset name is the text after the last '/'. "UI/Masks/Loading" gives
			// "Loading", and a path with no '/' is kept whole.
			string name = mask.Substring(mask.LastIndexOf("/") + 1);
			Singleton<AssetManager<UIAtlas>>.instance.LoadAsset(this, mask, name,
				OnAtlasLoadFinish, mask);
		}
	}
	public	void		UnloadMask()
	{
		int index = (int) ModelLocator.getInstance.CurState;
		string mask = loadingMasks.Length > index ? loadingMasks[index] : null;
		if(!string.IsNullOrEmpty(mask))
		{
			// Removes the cached atlas before unloading, so no lookup can find it after release.
			atlases.Remove(mask);
			string name = mask.Substring(mask.LastIndexOf("/") + 1);
			Singleton<AssetManager<UIAtlas>>.instance.Unload(mask, name, OnAtlasLoadFinish);
		}
	}
	public	void LoadDependencies()
	{
		LoadAtlasDependencies();
		LoadGameObjectDependencies();
	}
	public	void LoadAtlasDependencies()
	{
		LoadDependencies<UIAtlas>("Atlas", atlasDependencies, OnAtlasLoadFinish);
	}
	public	void LoadGameObjectDependencies()
	{
		LoadDependencies<GameObject>("Data", gameObjectDependencies, OnGameObjectLoadFinish);
		LoadDependencies<GameObject>("EffectPrefab", effectDependencies, OnGameObjectLoadFinish);
		// Drops entries for instances Unity has already destroyed, since destroyed objects compare
		// equal to null.
		_gameObjectInstances.RemoveAll(obj => obj == null);
	}
	/// <summary>
	/// Only the difference between the two states is acted on. With previous "A/x;A/y" and current
	/// "A/y;A/z", A/x is unloaded, A/z is loaded and A/y is left in place.
	/// </summary>
	private	void	LoadDependencies<T>(string foloder, string[] dependencies, 
		AssetManager<T>.OnLoadFinish onLoadFinish) where T: UnityEngine.Object
	{
		int preIndex = (int) ModelLocator.getInstance.PreState;
		int curIndex = (int) ModelLocator.getInstance.CurState;
		string preDependency = dependencies.Length > preIndex ? 
			dependencies[preIndex] : null;
		string curDependency = dependencies.Length > curIndex ? 
			dependencies[curIndex] : null;
		string[] preAssets = string.IsNullOrEmpty(preDependency) ? null :
			preDependency.Split(';');
		string[] curAssets = string.IsNullOrEmpty(curDependency) ? null :
			curDependency.Split(';');
		
		if(preAssets != null)
		{
			foreach(string asset in preAssets)
			{
				if (curAssets != null && curAssets.Contains(asset)) { 
					continue;
				}
				string name = asset.Substring(asset.LastIndexOf("/") + 1);
				Singleton<AssetManager<T>>.instance.Unload(asset, name, onLoadFinish);
			}
		}
		if(curAssets != null)
		{
			foreach(string asset in curAssets)
			{
				if (preAssets != null && preAssets.Contains(asset)) {
				  continue;
				}
				// The folder is set inside the loop because the shared manager's folder may have
				// been changed by other loads.
				Singleton<AssetManager<T>>.instance.folder = foloder;
				string name = asset.Substring(asset.LastIndexOf("/") + 1);
				Singleton<AssetManager<T>>.instance.LoadAsset(this, asset, name,
					onLoadFinish, asset);
			}
		}
	}
	private	void	UnloadDependencies<T>(string[] dependencies, 
		AssetManager<T>.OnLoadFinish onLoadFinish) where T: UnityEngine.Object
	{
		int index = (int) ModelLocator.getInstance.CurState;
		string curDependency = dependencies.Length > index ? 
			dependencies[index] : null;
		string[] curAssets = string.IsNullOrEmpty(curDependency) ? null :
			curDependency.Split(';');
		if(curAssets != null)
		{
			foreach(string asset in curAssets)
			{
				string name = asset.Substring(asset.LastIndexOf("/") + 1);
				Singleton<AssetManager<T>>.instance.Unload(asset, name, onLoadFinish);
			}
		}
	}
#region Background Music
	private	bool	_BGMusicLoading = false;
	private	GameObject	_BGMusic;
	/// <summary>
	/// Meant to be polled. Once the tagged BGMusic source is past 99% of its clip, it loads the
	/// song chosen by MusicInfoManager, not looping, into the same source.
	/// </summary>
	public	void	UpdateBGMusic()
	{	
		int num = Singleton<MusicInfoManager>.instance.BgmSongID();
		GameObject au =  GameObject.FindGameObjectWithTag("BGMusic");
		if( au != null)
		{
			AudioSource aus = au.GetComponent<AudioSource>() ;
			if( aus.clip != null && aus.clip.length > 0  && aus.time / aus.clip.length >0.99f )
			{
				SingletonBehaviour<AssetUpdate>.instance.LoadMusicByID(aus,num,false);	
			}
		}
	}
	public	void	LoadBGMusicByID(int ID, bool loop = true)
	{
		string musicName = Singleton<MusicInfoManager>.instance.GetSongNameByID(ID).ToString();
		LoadBGMusic(musicName, loop);
	}
	public	void	LoadBGMusicByIndex(int index, bool loop = true)
	{
		string musicName = Singleton<MusicInfoManager>.instance.GetSongNameByIndex(index).ToString();
		LoadBGMusic(musicName, loop);
	}
	/// <summary>
	/// Further calls are ignored until the "music" prefab has loaded. The song name and loop flag
	/// travel as callback arguments.
	/// </summary>
	public	void	LoadBGMusic(string musicName, bool loop = true)
	{
		if(_BGMusicLoading){
			return;
		}
		_BGMusicLoading = true;
		Singleton<AssetManager<GameObject>>.instance.folder = "Data";
		Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, "music", OnBGMusicLoadFinish,
			musicName, loop);
	}
	/// <summary>
	/// Unloading the current clip first stops playback before the objects holding the AudioSource
	/// are destroyed. Clearing the loading flag lets a later LoadBGMusic start again.
	/// </summary>
	public	void	UnloadBGMusic()
	{
		UnloadMusic();
		GameObject first = GameObject.FindGameObjectWithTag("BGMusic");
		if(first != null){
			DestroyImmediate(first);
		}
		if(_BGMusic != null){
			DestroyImmediate(_BGMusic);
		}
		Singleton<AssetManager<GameObject>>.instance.Unload("music", OnBGMusicLoadFinish);
		_BGMusicLoading = false;
	}
	private	void	OnBGMusicLoadFinish(GameObject asset, object[] args)
	{
		_BGMusicLoading = false;
		// The prefab copy survives scene loads, so the music keeps playing across scenes.
		_BGMusic = (GameObject)Instantiate(asset);
		DontDestroyOnLoad(_BGMusic);
		AudioSource audioSource = _BGMusic.GetComponent<AudioSource>();
		SingletonBehaviour<AssetUpdate>.instance.LoadMusic(audioSource, (string)args[0], 
			(bool)args[1]);
	}
#endregion
#region Music
	private	bool	_musicLoading = false;
	private	string	_musicName;
	private	AudioSource		_audioSource;
	public	void	LoadMusicByID(AudioSource audioSource, int ID, bool loop = true)
	{
		// Records the chosen song ID on the user manager before loading it.
		UserMgr.getInstance.nSongID = ID;
		string musicName = Singleton<MusicInfoManager>.instance.GetSongNameByID(ID).ToString();
		LoadMusic(audioSource, musicName, loop);
	}
	public	void	LoadMusicByIndex(AudioSource audioSource, int index, bool loop = true)
	{
		string musicName = Singleton<MusicInfoManager>.instance.GetSongNameByIndex(index).ToString();
		LoadMusic(audioSource, musicName, loop);
	}
	/// <summary>
	/// While a clip is loading, every call is ignored. The name is recorded at request time, so a
	/// repeat call for the same song later only reapplies loop and play/pause to the given source.
	/// </summary>
	public	void	LoadMusic(AudioSource audioSource, string musicName, bool loop = true)
	{
		if(_musicLoading){
			return;
		}
		if(_musicName != musicName){
			UnloadMusic();
			_musicLoading = true;
			Singleton<AssetManager<AudioClip>>.instance.folder = "Music";
			Singleton<AssetManager<AudioClip>>.instance.LoadAsset(this, musicName, 
				OnMusicLoadFinish, audioSource, loop);
			_musicName = musicName;
		}
		else{
			// The same clip is already assigned, so only the loop flag and the user's music
			// setting are reapplied.
			audioSource.loop = loop;
			if(UserMgr.getInstance.isMusicPlaying)
			{
				audioSource.Play();
			}
			else
			{
				audioSource.Pause();
			}
			_audioSource = audioSource;
		}
	}
	private void OnMusicLoadFinish(AudioClip asset, object[] args){
		// args are the AudioSource and loop flag passed in LoadMusic. The source becomes the one
		// tracked as current.
		_audioSource = (AudioSource)args[0];
		_audioSource.clip = asset;
		_audioSource.loop = (bool)args[1];
		if(UserMgr.getInstance.isMusicPlaying)
		{
			_audioSource.Play();
		}
		else
		{
			_audioSource.Pause();
		}
		_musicLoading = false;
	}
	private	void	UnloadMusic()
	{
		// The clip is stopped and cleared only while it is playing. A paused source keeps its clip
		// reference even though the asset is unloaded below.
		if(_audioSource != null && _audioSource.isPlaying){
			_audioSource.Stop();
			_audioSource.clip = null;
		}
		_audioSource = null;
		if(!string.IsNullOrEmpty(_musicName)){
			Singleton<AssetManager<AudioClip>>.instance.Unload(_musicName, 
				OnMusicLoadFinish);
			_musicName = null;
		}
	}
#endregion
}
