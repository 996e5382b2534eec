/*
 * Drives the loading screen between scenes. The static PreloadScene overloads write the target
 * state and scene name into ModelLocator, then a coroutine hosted on AssetUpdate downloads the
 * preload bundle and loads the preload level by name. A Preload component's Start then runs
 * loadScene, which waits for pending asset loads, swaps the state bundle if the state changed, and
 * loads the target level asynchronously while OnGUI drives the progress slider.
 * ModelLocator.isLoadingLevel and wwwPreload act as busy flags, and static fields hold the loaded
 * bundles across scene changes. OnDestroy releases the preload bundle once the level load ends,
 * and Update restarts the letter and bubble tweens on timers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class Preload : MonoBehaviour
{
    #region 组件
    /// <summary>
    /// Async level load started at the end of loadScene; null before and after it, which OnGUI uses
    /// to choose its progress formula.
    /// </summary>
    AsyncOperation @async;
    public GameObject PanelNotice;
    public UILabel NoticeText;
    public UISprite Picture;
    int progress = 0;
    public UISlider _Progress;
    public UILabel tips;
    public GameObject LoadL;
    public GameObject LoadO;
    public GameObject LoadA;
    public GameObject LoadD;
    public GameObject LoadI;
    public GameObject LoadN;
    public GameObject LoadG;
    public GameObject LoadDian;
    public GameObject Bubble1;
    public GameObject Bubble2;
    public GameObject Bubble3;
    public GameObject Bubble4;
    public GameObject BubbleS1;
    public GameObject BubbleS2;
    public GameObject BubbleS3;
    public GameObject BubbleS4;
    /// <summary>
    /// Last restart times of the letter and bubble tweens, compared against wall-clock time in
    /// Update.
    /// </summary>
    public DateTime lastTime;
    public DateTime lastBubbleTime;
    /// <summary>
    /// Request for the target state's bundle; non-null only while loadScene downloads it, and
    /// disposed in OnDestroy if still set.
    /// </summary>
    WWW www;
    #endregion
    #region 方法
    void Start()
    {
        Singleton<LogManager>.instance.DebugLog("preload start");
        // The static PreloadScene coroutines set isLoadingLevel before calling
        // Application.LoadLevel; clearing it here at startup lets new preload calls and
        // UnloadPreload proceed.
        ModelLocator.getInstance.isLoadingLevel = false;
        // Integer Random.Range excludes the upper bound, so this yields 1 to 4; the login state
        // always uses 6.
        int nPreload = UnityEngine.Random.Range(1, 5);
        ModelLocator.getInstance._nPreload = nPreload;
        if (ModelLocator.getInstance.CurState == State.StateLogin)
        {
            nPreload = ModelLocator.getInstance._nPreload = 6;
        }

        // Draws a tip key from 1 to Count; when that key is absent the tip under key 1 is shown,
        // so the dictionary must then contain key 1. No tip is set in the login state.
        int nTips = UnityEngine.Random.Range(1, TaskMgr.getInstance._discreteTips.Count + 1);
        if (ModelLocator.getInstance.CurState != State.StateLogin)
        {
            if (TaskMgr.getInstance._discreteTips.ContainsKey(nTips))
            {
                tips.text = TaskMgr.getInstance._discreteTips[nTips];
            }
            else
            {
                tips.text = TaskMgr.getInstance._discreteTips[1];
            }
        }

        Singleton<LogManager>.instance.DebugLog("preload start 1");
        SingletonBehaviour<AssetUpdate>.instance.LoadMask();
        SingletonBehaviour<AssetUpdate>.instance.LoadDependencies();
        MotionMgr.getInstance.DestroyMotionAssets();
        // Hosted on the AssetUpdate singleton so the coroutine does not depend on this component
        // surviving the level load it starts.
        SingletonBehaviour<AssetUpdate>.instance.StartCoroutine(loadScene());
        lastTime = DateTime.Now;
        lastBubbleTime = DateTime.Now;

        NoticeDlg.instance = PanelNotice.GetComponent<NoticeDlg>();

    }
    void Update()
    {
        // Reassigned in Awake, Start and every Update, so the notice dialog used is the one in
        // this scene while it is loaded.
        NoticeDlg.instance = PanelNotice.GetComponent<NoticeDlg>();
        // The Android back key opens the notice panel with the function name ExitGame, matching
        // the method below that quits the application.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            PanelNotice.SetActive(true);
            PanelNotice.SendMessage("SetFunctionName", "ExitGame");
            NoticeText.text = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_309];
        }

        // Each group of tweens is restarted once its interval has elapsed, and its timer is then
        // reset.
        if ((DateTime.Now - lastTime).TotalSeconds > 2.866667)
        {
            LoadResetFinish();
            lastTime = DateTime.Now;
        }

        if ((DateTime.Now - lastBubbleTime).TotalSeconds > 3.1)
        {
            LoadBubbleReset();
            lastBubbleTime = DateTime.Now;
        }
    }
    void Awake()
    {
        NoticeDlg.instance = PanelNotice.GetComponent<NoticeDlg>();
    }
    void OnGUI()
    {
        // While only the level is loading the slider shows level progress; otherwise the download
        // weighs 80% and the level 20%, e.g. a half-done download with no level load gives 0.5*0.8
        // = 0.4.
        float www_progress = (www == null ? 0 : www.progress);
        float operator_progress = (@async == null ? 0 : @async.progress);

        if (www == null && @async != null)
        {
            _Progress.sliderValue = operator_progress;
        }
        else
        {
            _Progress.sliderValue = www_progress * 0.8f + operator_progress * 0.2f;
        }
    }
    /// <summary>
    /// UnloadPreload runs on AssetUpdate because this component is going away; it waits for the
    /// level load to finish before releasing the preload bundle.
    /// </summary>
    void OnDestroy()
    {
        SingletonBehaviour<AssetUpdate>.instance.UnloadMask();
        SingletonBehaviour<AssetUpdate>.instance.StartCoroutine(UnloadPreload());
        if (www != null)
            www.Dispose();
    }
    IEnumerator loadScene()
    {
        // Waits one frame at a time until AssetUpdate reports no pending loads.
        while (SingletonBehaviour<AssetUpdate>.instance != null && SingletonBehaviour<AssetUpdate>.instance.waitingLoad > 0)
        {
            Singleton<LogManager>.instance.DebugLog("1111111111 - > " + SingletonBehaviour<AssetUpdate>.instance.waitingLoad);
            yield return 1;
        }

        if (ModelLocator.getInstance.LoadName == "StateRoom")
        {
            // For the room scene, requests profile and rank data from the server, then waits a
            // fixed three seconds before loading.
            Singleton<ClientSocket>.instance.SendMessage((ushort)CMD.Main.User, (ushort)CMD.User.ProfileRequest);
            Singleton<ClientSocket>.instance.SendMessage((ushort)CMD.Main.Rank, (ushort)CMD.Rank.AngryBirdRankRequest);
            yield return new WaitForSeconds(3f);           
        }

        Resources.UnloadUnusedAssets();
        // The static state records whose bundle is held, and the bundle is swapped only when the
        // target state differs. The old bundle is unloaded with its loaded objects before the new
        // one is fetched.
        if (state != ModelLocator.getInstance.CurState)
        {
            if (bundle != null)
            {
                bundle.Unload(true);
                bundle = null;
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
            }
            string varation = ModelLocator.getInstance.LoadName;
            // The path is the state folder, the scene name and .unity3d, resolved to a URL by
            // CreateAssetURL.
            string relativePath = Singleton<Config>.instance.stateFolder + varation + ".unity3d";
            string url = CreateAssetURL(relativePath);
            using (www = new WWW(url))
            {
                yield return www;

                // On failure the error is logged and loading goes on without a bundle; state is
                // still updated, so a later load of the same state does not fetch it again.
                if (www.isDone && string.IsNullOrEmpty(www.error) && www.assetBundle != null)
                {
                    bundle = www.assetBundle;
                }
                else
                {
                    Singleton<LogManager>.instance.DebugLog(www.error);
                }
                state = ModelLocator.getInstance.CurState;
            }
            // Clearing www switches OnGUI to showing level progress alone.
            www = null;

            state = ModelLocator.getInstance.CurState;
        }
        // The logo sprite's world position and scale are kept in static fields, which outlive this
        // scene.
        UISprite logo = tips.transform.parent.GetComponentInChildren<UISprite>();
        logoPosition = logo.transform.position;
        logoScale = logo.transform.lossyScale;
        // Stays true for the whole async load; the static PreloadScene coroutines drop requests
        // and UnloadPreload waits while it is set.
        ModelLocator.getInstance.isLoadingLevel = true;
        @async = Application.LoadLevelAsync(ModelLocator.getInstance.LoadName);
        PopupMask.popupCount = 0;
        yield return @async;
        @async = null;
        ModelLocator.getInstance.isLoadingLevel = false;
    }

    /// <summary>
    /// Static, so the held state and bundle persist across scenes and across Preload instances.
    /// </summary>
    static State state = State.StateUpdate;
    static AssetBundle bundle = null;
    public static Vector3 logoPosition;
    public static Vector3 logoScale;

    void ExitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Restarts each bubble's tweens; each of the eight bubbles must carry a TweenPosition and at
    /// least two TweenAlpha components, since both alpha indexes are used.
    /// </summary>
    public void LoadBubbleReset()
    {
        TweenPosition position = Bubble1.GetComponent<TweenPosition>();
        position.Reset();
        position.Play(true);
        TweenAlpha[] alphaArr = Bubble1.GetComponents<TweenAlpha>();
        alphaArr[1].Reset();
        alphaArr[1].Play(true);
        alphaArr[0].Reset();
        alphaArr[0].Play(true);

        TweenPosition position2 = Bubble2.GetComponent<TweenPosition>();
        position2.Reset();
        position2.Play(true);
        TweenAlpha[] alphaArr2 = Bubble2.GetComponents<TweenAlpha>();
        alphaArr2[1].Reset();
        alphaArr2[1].Play(true);
        alphaArr2[0].Reset();
        alphaArr2[0].Play(true);

        TweenPosition position3 = Bubble3.GetComponent<TweenPosition>();
        position3.Reset();
        position3.Play(true);
        TweenAlpha[] alphaArr3 = Bubble3.GetComponents<TweenAlpha>();
        alphaArr3[1].Reset();
        alphaArr3[1].Play(true);
        alphaArr3[0].Reset();
        alphaArr3[0].Play(true);

        TweenPosition position4 = Bubble4.GetComponent<TweenPosition>();
        position4.Reset();
        position4.Play(true);
        TweenAlpha[] alphaArr4 = Bubble4.GetComponents<TweenAlpha>();
        alphaArr4[1].Reset();
        alphaArr4[1].Play(true);
        alphaArr4[0].Reset();
        alphaArr4[0].Play(true);


        TweenPosition positionN5 = BubbleS1.GetComponent<TweenPosition>();
        positionN5.Reset();
        positionN5.Play(true);
        TweenAlpha[] alphaArrN5 = BubbleS1.GetComponents<TweenAlpha>();
        alphaArrN5[1].Reset();
        alphaArrN5[1].Play(true);
        alphaArrN5[0].Reset();
        alphaArrN5[0].Play(true);

        TweenPosition positionN6 = BubbleS2.GetComponent<TweenPosition>();
        positionN6.Reset();
        positionN6.Play(true);
        TweenAlpha[] alphaArrN6 = BubbleS2.GetComponents<TweenAlpha>();
        alphaArrN6[1].Reset();
        alphaArrN6[1].Play(true);
        alphaArrN6[0].Reset();
        alphaArrN6[0].Play(true);

        TweenPosition positionN7 = BubbleS3.GetComponent<TweenPosition>();
        positionN7.Reset();
        positionN7.Play(true);
        TweenAlpha[] alphaArrN7 = BubbleS3.GetComponents<TweenAlpha>();
        alphaArrN7[1].Reset();
        alphaArrN7[1].Play(true);
        alphaArrN7[0].Reset();
        alphaArrN7[0].Play(true);

        TweenPosition positionN8 = BubbleS4.GetComponent<TweenPosition>();
        positionN8.Reset();
        positionN8.Play(true);
        TweenAlpha[] alphaArrN8 = BubbleS4.GetComponents<TweenAlpha>();
        alphaArrN8[1].Reset();
        alphaArrN8[1].Play(true);
        alphaArrN8[0].Reset();
        alphaArrN8[0].Play(true);
    }

    /// <summary>
    /// Restarts both TweenPosition components on each letter object; every one must carry at least
    /// two, since both indexes are used.
    /// </summary>
    public void LoadResetFinish()
    {
        TweenPosition[] positionL = LoadL.GetComponents<TweenPosition>();
        positionL[1].Reset();
        positionL[1].Play(true);
        positionL[0].Reset();
        positionL[0].Play(true);

        TweenPosition[] positionO = LoadO.GetComponents<TweenPosition>();
        positionO[1].Reset();
        positionO[1].Play(true);
        positionO[0].Reset();
        positionO[0].Play(true);

        TweenPosition[] positionA = LoadA.GetComponents<TweenPosition>();
        positionA[1].Reset();
        positionA[1].Play(true);
        positionA[0].Reset();
        positionA[0].Play(true);

        TweenPosition[] positionD = LoadD.GetComponents<TweenPosition>();
        positionD[1].Reset();
        positionD[1].Play(true);
        positionD[0].Reset();
        positionD[0].Play(true);

        TweenPosition[] positionI = LoadI.GetComponents<TweenPosition>();
        positionI[1].Reset();
        positionI[1].Play(true);
        positionI[0].Reset();
        positionI[0].Play(true);

        TweenPosition[] positionN = LoadN.GetComponents<TweenPosition>();
        positionN[1].Reset();
        positionN[0].Reset();
        positionN[0].Play(true);
        positionN[1].Play(true);

        TweenPosition[] positionG = LoadG.GetComponents<TweenPosition>();
        positionG[1].Reset();
        positionG[1].Play(true);
        positionG[0].Reset();
        positionG[0].Play(true);

        TweenPosition[] positionDian = LoadDian.GetComponents<TweenPosition>();
        positionDian[1].Reset();
        positionDian[0].Reset();
        positionDian[1].Play(true);
        positionDian[0].Play(true);
    }

    #region 预加载
    /// <summary>
    /// 根据状态预加载
    /// </summary>
    /// <param name='loadedName'>
    /// 状态名称
    /// </param>
    public static void PreloadScene(string loadedName)
    {
        // Maps a scene name to its enum name: "Shopping Mall" is parsed as State.StateShop while
        // "Shopping Mall" is still passed on as the scene to load. Enum.Parse throws for a name
        // that is not a State after mapping.
        string name = specialStateName.ContainsKey(loadedName) ? specialStateName[loadedName] : loadedName;
        PreloadScene((State)Enum.Parse(typeof(State), name), loadedName);
    }



    /// <summary>
    /// 根据状态预加载
    /// </summary>
    /// <param name='state'></param>
    public static void PreloadScene(State state)
    {
        // The reverse mapping: State.StateShop loads the scene "Shopping Mall"; other states use
        // their enum name as the scene name.
        PreloadScene(state, specialStateName.ContainsKey(state.ToString()) ? specialStateName[state.ToString()] : state.ToString());
    }

    /// <summary>
    /// 根据状态预加载
    /// <param name='state'>
    /// 状态枚举.
    /// </param>
    /// <param name="loadedName">
    /// 状态名称，要和unity中的字符串一样.
    /// </param>
    /// </summary>
    public static void PreloadScene(State state, string loadedName)
    {
        // The target is written before the coroutine starts; if a preload is already running,
        // PreloadScene() writes back the target it captured, so this request is dropped.
        ModelLocator.getInstance.CurState = state;
        ModelLocator.getInstance.LoadName = loadedName;
        SingletonBehaviour<AssetUpdate>.instance.StartCoroutine(PreloadScene());
    }

    // specail state
    static Dictionary<string, string> specialStateName = new Dictionary<string, string>()
    {
        {"StateShop","Shopping Mall"},
        {"Shopping Mall","StateShop"},
    };

#region
    /// <summary>
    /// Non-null only while the preload bundle downloads, which makes it a busy flag next to
    /// isLoadingLevel.
    /// </summary>
    static WWW wwwPreload = null;
    static AssetBundle bundlePreload = null;
    /// <summary>
    /// 开始预加载场景，完成后加入预加载组件
    /// </summary>
    /// <returns>The scene.返回IEnumerator供协程调用</returns>
    public static IEnumerator PreloadScene()
    {
        // While a download or level load is running, the request is dropped and ModelLocator is
        // reset to the target captured by the running preload; before any preload has captured
        // one, loadedName is null and the new values stay.
        if (wwwPreload != null || ModelLocator.getInstance.isLoadingLevel)
        {
            if (!string.IsNullOrEmpty(loadedName))
            {
                ModelLocator.getInstance.CurState = currentState;
                ModelLocator.getInstance.LoadName = loadedName;
            }
            yield break;
        }

        // Removes every clip from each Animation found in the scene before the scene changes.
        Unity5GCBug();

        // Captured so that requests arriving while this preload is busy can be reset back to this
        // target.
        currentState = ModelLocator.getInstance.CurState;
        loadedName = ModelLocator.getInstance.LoadName;
        string relativePath = Singleton<Config>.instance.stateFolder + Singleton<Config>.instance.statePreload + Singleton<Config>.instance.suffixUnity;
        string url = CreateAssetURL(relativePath);

        wwwPreload = new WWW(url);

        yield return wwwPreload;

        // On failure the error is logged but the preload level is still loaded by name.
        if (wwwPreload.isDone && string.IsNullOrEmpty(wwwPreload.error) && wwwPreload.assetBundle != null)
        {
            bundlePreload = wwwPreload.assetBundle;
        }
        else
        {
            Singleton<LogManager>.instance.DebugLog(wwwPreload.error);
        }

        // The request is disposed and cleared before loading, so from here isLoadingLevel alone
        // marks the load as busy until Start clears it.
        wwwPreload.Dispose();
        wwwPreload = null;
        ModelLocator.getInstance.isLoadingLevel = true;
        Application.LoadLevel(Singleton<Config>.instance.statePreload);
    }

    /// <summary>
    /// 预加载完成，释放预加载组件
    /// </summary>
    /// <returns>The preload.</returns>
    public static IEnumerator UnloadPreload()
    {
        // Acts only when a preload bundle is held, then waits one frame at a time for the level
        // load to finish.
        if (bundlePreload != null)
        {
            while (ModelLocator.getInstance.isLoadingLevel)//判断是否正在读取场景
            {
                yield return 1;
            }
            // Checked again because another UnloadPreload may have released the bundle during the
            // wait.
            if (bundlePreload == null)
            {
                yield break;
            }
            Singleton<LogManager>.instance.DebugLog("Unload bundle --------------->");
            // Unload(true) also destroys objects loaded from the bundle; unused-asset cleanup and
            // a garbage collection follow.
            bundlePreload.Unload(true);
            bundlePreload = null;
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }
#endregion
    static string CreateAssetURL(string relativePath)
    {
        return (File.Exists(Singleton<Config>.instance.assetRoot + relativePath) ? "file:///" + Singleton<Config>.instance.assetRoot : Singleton<Config>.instance.assetRootStreaming) + relativePath;
    }

    static string loadedName = null;

    static State currentState = State.StateUpdate;
#endregion

    /// <summary>
    /// 根据状态做动画过渡场景预加载
    /// </summary>
    /// <param name="cameraAnim">camera自身带的动画系统组件</param>
    /// <param name="type">动画Clip的名字</param>
    /// <param name="mask">对应的加载界面</param>
    public static void PreloadScene(State state, Animation cameraAnim, string type, GameObject mask)
    {
        // Same enum-to-scene-name mapping as PreloadScene(State), with a camera clip played first.
        PreloadScene(mask, cameraAnim, type, state, specialStateName.ContainsKey(state.ToString()) ? specialStateName[state.ToString()] : state.ToString());
    }

    public static void PreloadScene(GameObject mask, Animation cameraAnim, string type, State state, string loadedName)
    {
        ModelLocator.getInstance.CurState = state;
        ModelLocator.getInstance.LoadName = loadedName;
        SingletonBehaviour<AssetUpdate>.instance.StartCoroutine(PreloadScene(cameraAnim, type, mask));
    }

    /// <summary>
    /// 开始预加载场景，完成后加入预加载组件
    /// </summary>
    /// <returns>The scene.返回IEnumerator供协程调用</returns>
    /// <param name="cameraAnim">camera自身带的动画系统组件</param>
    /// <param name="type">动画Clip的名字</param>
    /// <param name="mask">对应的加载界面</param>
    public static IEnumerator PreloadScene(Animation cameraAnim, string type, GameObject mask)
    {
        // With a camera animation, the clip plays and the mask is shown, and the preload starts
        // only after the clip stops; with a null animation the mask is not activated and the
        // preload starts at once. The rest matches PreloadScene().
        if (cameraAnim != null)
        {
            cameraAnim.Play(type);
            mask.SetActive(true);
            while (cameraAnim.isPlaying)
            {
                yield return 1;
            }
        }

        if (wwwPreload != null || ModelLocator.getInstance.isLoadingLevel)
        {
            if (!string.IsNullOrEmpty(loadedName))
            {
                ModelLocator.getInstance.CurState = currentState;
                ModelLocator.getInstance.LoadName = loadedName;
            }
            yield break;
        }

        Unity5GCBug();

        currentState = ModelLocator.getInstance.CurState;
        loadedName = ModelLocator.getInstance.LoadName;
        string relativePath = Singleton<Config>.instance.stateFolder + Singleton<Config>.instance.statePreload + Singleton<Config>.instance.suffixUnity;
        string url = CreateAssetURL(relativePath);

        wwwPreload = new WWW(url);

        yield return wwwPreload;

        if (wwwPreload.isDone && string.IsNullOrEmpty(wwwPreload.error) && wwwPreload.assetBundle != null)
        {
            bundlePreload = wwwPreload.assetBundle;
        }
        else
        {
            Singleton<LogManager>.instance.DebugLog(wwwPreload.error);
        }

        wwwPreload.Dispose();
        wwwPreload = null;
        ModelLocator.getInstance.isLoadingLevel = true;
        Application.LoadLevel(Singleton<Config>.instance.statePreload);
    }

    private static void Unity5GCBug()
    {
        // Clip names are gathered first because removing clips while enumerating an Animation
        // would change the collection being iterated; FindObjectsOfType returns only active
        // objects.
        Animation[] anims = UnityEngine.Object.FindObjectsOfType(typeof(Animation)) as Animation[];
        foreach (Animation anim in anims)
        {
            List<string> clipNames = new List<string>();
            foreach (AnimationState clip in anim)
            {
                clipNames.Add(clip.name);
            }
            foreach (string name in clipNames)
            {
                anim.RemoveClip(name);
            }
        }
    }
    #endregion
}
