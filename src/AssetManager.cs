/*
 * Caches asset bundles for one asset type T in a singleton, keyed as "bundle+asset", and hands
 * loaded assets to callbacks. LoadAsset creates the entry and starts LoadAsync once per key, then
 * for every caller starts a waiting coroutine that registers the callback and invokes it when the
 * entry is done. Each Asset keeps its callbacks in a multicast delegate that acts as a reference
 * count: Unload removes one and frees the bundle only when none remain, deferring while a level or
 * the bundle is still loading. AssetUpdate's waitingLoad rises for each LoadAsync and falls when
 * it ends, and LoadFont waits for it to reach zero.
 */
using System;
using System.IO;
using UnityEngine;
using System.Linq;
using System.Collections;
using Object = UnityEngine.Object;
using System.Collections.Generic;

public class AssetManager<T> : Singleton<AssetManager<T>> where T : Object
{
    public delegate void OnLoadFinish(T asset, params object[] args);
    public class Asset
    {
        public string name;
        public T asset;
        public AssetBundle assetBundle;
        public bool isDone;
        public OnLoadFinish onLoadFinishs;

        /// <summary>
        /// 移除自己的回调方法。如果可以的话则卸载资源
        /// </summary>
        /// <param name="onLoadFinish">移除回调方法与资源</param>
        public void Unload(OnLoadFinish onLoadFinish)
        {
            // With no callbacks registered this returns without unloading; removing a callback
            // that was never added leaves the list unchanged but still reaches Unload().
            if (onLoadFinishs == null || onLoadFinishs.GetInvocationList().Length == 0) return;
            onLoadFinishs -= onLoadFinish;
            Unload();
        }

        public void Unload()
        {
            if (onLoadFinishs == null || onLoadFinishs.GetInvocationList().Length == 0)
            {
                // Freeing waits while a level loads or the bundle is still loading; WaitForUnload
                // polls each frame and then retries, rechecking the callbacks in case a new caller
                // registered in the meantime.
                if ((ModelLocator.getInstance.isLoadingLevel || !isDone) && SingletonBehaviour<AssetUpdate>.instance != null && SingletonBehaviour<AssetUpdate>.instance.gameObject.activeInHierarchy)
                {
                    SingletonBehaviour<AssetUpdate>.instance.StartCoroutine(WaitForUnload());
                }
                else
                {
                    Singleton<AssetManager<T>>.instance._assets.Remove(name);

                    if (assetBundle != null)
                    {
                        // Passing true also destroys objects loaded from the bundle; UIFont assets
                        // pass false so they stay alive.
                        bool bounds = !(asset is UIFont);

                        assetBundle.Unload(bounds);
                        assetBundle = null;
                        asset = null;
                    }
                    else
                    {
                        if (SingletonBehaviour<AssetUpdate>.instance != null && SingletonBehaviour<AssetUpdate>.instance.gameObject.activeInHierarchy)
                        {
                            // For entries without a bundle, AssetUpdate's waitingUnload is held
                            // raised for one frame when AssetUpdate is active; otherwise
                            // Resources.UnloadUnusedAssets runs directly.
                            SingletonBehaviour<AssetUpdate>.instance.StartCoroutine(UnloadUnusedAssets());
                        }
                        else
                        {
                            Resources.UnloadUnusedAssets();
                        }
                    }
                }
            }
        }

        private IEnumerator WaitForUnload()
        {
            while (ModelLocator.getInstance.isLoadingLevel || !isDone)
            {
                yield return 1;
            }
            Unload();
        }

        private IEnumerator UnloadUnusedAssets()
        {
            SingletonBehaviour<AssetUpdate>.instance.waitingUnload++;
            yield return 1;
            SingletonBehaviour<AssetUpdate>.instance.waitingUnload--;
        }

        /// <summary>
        /// 无条件卸载资源
        /// </summary>
        public void UnloadImmediately()
        {
            onLoadFinishs = null;
            Unload();
        }
    }

    public string folder;

    private Dictionary<string, Asset> _assets = new Dictionary<string, Asset>();

    /// <summary>
    /// 获取已加载的Asset
    /// </summary>
    public Asset this[string name]
    {
        get
        {
            // Keys always contain '+', so a bare name maps to the single-name form: "Icons"
            // becomes "Icons+Icons", matching the two-name LoadAsset called with the same name
            // twice.
            name = name.Contains("+") ? name : name + "+" + name;
            return _assets.ContainsKey(name) ? _assets[name] : null;
        }
    }


    public void LoadAsset(MonoBehaviour monoBehaviour, string name, OnLoadFinish onLoadFinish, params object[] args)
    {
        LoadAsset(monoBehaviour, name, name, onLoadFinish, args);
    }

    /// <summary>
    /// 加载资源对象
    /// </summary>
    /// <param name="bundleName">Bundle名</param>
    public void LoadAsset(MonoBehaviour monoBehaviour, string bundleName, string assetName, OnLoadFinish onLoadFinish, params object[] args)
    {
        // Coroutines run on AssetUpdate when it exists and on the caller otherwise.
        MonoBehaviour m = SingletonBehaviour<AssetUpdate>.instance == null ? monoBehaviour : SingletonBehaviour<AssetUpdate>.instance;

        // Fonts that AssetUpdate already holds skip bundle loading, and the callback receives a
        // null asset.
        if (folder == "Font" && SingletonBehaviour<AssetUpdate>.instance != null && SingletonBehaviour<AssetUpdate>.instance.fonts.ContainsKey(assetName))
        {
            m.StartCoroutine(LoadFont(monoBehaviour, onLoadFinish, args));
        }
        else
        {
            string name = bundleName + "+" + assetName;

            // Only the first request for a key starts LoadAsync; later callers wait on the same
            // entry.
            if (!_assets.ContainsKey(name))
            {
                _assets[name] = new Asset();
                _assets[name].name = name;
                _assets[name].isDone = false;

                if (SingletonBehaviour<AssetUpdate>.instance != null)
                {
                    SingletonBehaviour<AssetUpdate>.instance.waitingLoad++;
                }
                m.StartCoroutine(LoadAsync(bundleName, assetName));
            }
            m.StartCoroutine(LoadAsset(name, onLoadFinish, args));
        }
    }

    private IEnumerator LoadFont(MonoBehaviour monoBehaviour, OnLoadFinish onLoadFinish, params object[] args)
    {
        if (Singleton<GlobalManager>.instance.fontSync)
        {
            yield return 1;
        }

        while(SingletonBehaviour<AssetUpdate>.instance.waitingLoad != 0)
        {
            yield return 1;
        }

        // Unity's null check is true for a destroyed caller, so the callback is skipped then.
        if (monoBehaviour != null)
        {
            onLoadFinish(null, args);
        }
    }

    /// <summary>
    /// 异步加载资源
    /// </summary>
    /// <param name="name">Bundle名</param>
    private IEnumerator LoadAsset(string name, OnLoadFinish onLoadFinish, params object[] args)
    {
        // A callback is registered only once even if requested twice, so a single Unload with it
        // removes it fully.
        if (_assets[name].onLoadFinishs == null || !_assets[name].onLoadFinishs.GetInvocationList().Contains(onLoadFinish))
        {
            _assets[name].onLoadFinishs += onLoadFinish;
        }

        while (_assets.ContainsKey(name) && !_assets[name].isDone)
        {
            yield return 1;
        }

        // If the entry was removed while waiting, the callback never runs.
        if (!_assets.ContainsKey(name)) yield break;

        // A callback unloaded before completion is not called; exceptions it throws are logged so
        // the coroutine ends normally.
        if (_assets[name].onLoadFinishs != null && _assets[name].onLoadFinishs.GetInvocationList().Contains(onLoadFinish))
        {
            try
            {
                onLoadFinish(_assets[name].asset, args);
            }
            catch (Exception e)
            {
                Singleton<LogManager>.instance.DebugLogException(e);
            }
        }
    }

    private IEnumerator LoadAsync(string bundleName, string assetName)
    {
        string name = bundleName + "+" + assetName;
        Asset entry = _assets[name];

        string activityPath = Application.persistentDataPath;
        string relativePath = "/" + folder + "/" + bundleName + ".unity3d";
        // Collapses the double slash left by an empty folder: folder "" and bundle "UI" give
        // "/UI.unity3d".
        relativePath = relativePath.Replace("//", "/");

        string url = (folder == "Atlas" && bundleName.StartsWith("Activity_")) ? "file:///" + activityPath + relativePath :
            File.Exists(Singleton<Config>.instance.assetRoot + relativePath) ? "file:///" + Singleton<Config>.instance.assetRoot + relativePath : Singleton<Config>.instance.assetRootStreaming + relativePath;
        using (WWW www = new WWW(url))
        {
            yield return www;

            if (string.IsNullOrEmpty(www.error) && www.isDone && www.assetBundle != null)
            {
                if (folder == "Font")
                {
                    www.assetBundle.LoadAll();
                }
                entry.asset = www.assetBundle.mainAsset as T;
                entry.assetBundle = www.assetBundle;
            }
            else
            {
                Singleton<LogManager>.instance.DebugLogError(www.error);
            }
        }

        // isDone is set even on failure, so waiters are released and receive a null asset.
        entry.isDone = true;

        // If the entry was removed or replaced during the load, no entry owns the bundle any more,
        // so it is freed at once.
        if (entry.assetBundle != null && (!_assets.ContainsKey(name) || _assets[name] != entry))
        {
            entry.assetBundle.Unload(!(entry.asset is UIFont));
            entry.assetBundle = null;
            entry.asset = null;
        }

        if (SingletonBehaviour<AssetUpdate>.instance != null)
        {
            SingletonBehaviour<AssetUpdate>.instance.waitingLoad--;
        }
    }

    /// <summary>
    /// 根据名称、回调方法卸载资源
    /// </summary>
    public void Unload(string name, OnLoadFinish onLoadFinish)
    {
        Unload(name, name, onLoadFinish);
    }

    public void Unload(string bundleName, string assetName, OnLoadFinish onLoadFinish)
    {
        string name = bundleName + "+" + assetName;
        if (_assets.ContainsKey(name))
        {
            _assets[name].Unload(onLoadFinish);
        }
    }

    /// <summary>
    /// 卸载全部Asset
    /// </summary>
    public void UnloadAll()
    {
        // Keys are copied first because UnloadImmediately can remove entries during the loop;
        // Clear then drops entries whose unload was deferred.
        foreach (var key in _assets.Keys.ToList())
        {
            _assets[key].UnloadImmediately();
        }
        _assets.Clear();
    }

    public void DebugLog()
    {
        // Uses GUILayout, so it must be called from OnGUI.
        GUI.color = Color.red;

        GUILayout.Label(typeof(T).ToString() + ":" + _assets.Count);
        if (GUILayout.Button("Watch"))
        {

            foreach (var asset in _assets.Values)
            {
                Singleton<LogManager>.instance.DebugLogError(asset.name);
            }
        }
    }
}
