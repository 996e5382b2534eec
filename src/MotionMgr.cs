/*
 * Keeps the animation clips for male and female player models in two nine-slot arrays and fills
 * them asynchronously. LoadMotion records each requested name, empties the slot and asks
 * AssetManager to load the clip; the load callback sends it by gender to a coroutine that stores
 * it, or, when the load gave null, waits for pending AssetUpdate loads to end and copies the first
 * loaded clip of that gender into the slot. The named loaders build their name lists by formatting
 * templates with a motion prefix. DestroyMotionAssets empties both arrays and unloads every name
 * recorded since its last call. SetPlayerMotion is a separate path that fills the first six slots
 * straight from a local asset bundle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MotionMgr
{
    private static MotionMgr instance;
    public bool loading = false;

    /// <summary>
    /// Slot i holds the clip for entry i of the last list loaded for that gender; no method checks
    /// bounds, so indexes must stay within 0 to 8.
    /// </summary>
    private AnimationClip[] _playerMaleMotion = new AnimationClip[9];
    private AnimationClip[] _playerFemaleMotion = new AnimationClip[9];

    private AnimationClip _playerMusicMotion = new AnimationClip();

    /// <summary>
    /// Every name passed to LoadMotion since the last DestroyMotionAssets, kept so each clip can be
    /// unloaded with the same folder and asset names it was loaded with.
    /// </summary>
    private List<string> _clipNames = new List<string>();

    readonly string[] danceMaleMotions = {"m_jieshu", "m_kaichang", "man_miss"};
    readonly string[] danceFemaleMotions = {"w_jieshu", "w_kaichang", "woman_miss"};

    /// <summary>
    /// The {0} entries are replaced with a motion prefix by ParseDajjiMotion; the fixed names after
    /// them are used as they are.
    /// </summary>
    readonly string[] waitMaleMotions = {"{0}_00", "{0}_01", "{0}_02", "{0}_03", "{0}_04", "{0}_05", "VIP_man", "man_miss"};
    readonly string[] waitFemaleMotions = {"{0}_00", "{0}_01", "{0}_02", "{0}_03", "{0}_04", "{0}_05", "VIP_woman", "woman_miss"};

    readonly string[] infoMaleMotions = { "{0}_00", "{0}_01", "{0}_02", "{0}_03", "{0}_04", "{0}_05", "pose_man_qing", "pose_MM_L", "pose_MM_R" };
    readonly string[] infoFemaleMotions = { "{0}_00", "{0}_01", "{0}_02", "{0}_03", "{0}_04", "{0}_05", "pose_woman_qing", "pose_WW_L", "pose_WW_R" };

    readonly string[] rankMaleMotions = { "{0}_00", "pose_man_qing_0", "pose_MM_L_0", "pose_MM_R_0" };
    readonly string[] rankFemaleMotions = { "{0}_00", "pose_woman_qing_0", "pose_WW_L_0", "pose_WW_R_0" };

    public static MotionMgr getInstance
    {
        get
        {
            if (instance == null)
            {
                instance = new MotionMgr();
            }
            return instance;
        }
    }

    public void loadMotion()
    {
    }

    public void SetMaleMotion(int idx, AnimationClip clip)
    {
        _playerMaleMotion[idx] = clip;
    }

    public void SetFemaleMotion(int idx, AnimationClip clip)
    {
        _playerFemaleMotion[idx] = clip;
    }

    public void SetMusicMotion(AnimationClip clip)
    {
        _playerMusicMotion = clip;
    }

    public AnimationClip GetMaleMotion(int idx)
    {
        return _playerMaleMotion[idx];
    }

    public AnimationClip GetFemaleMotion(int idx)
    {
        return _playerFemaleMotion[idx];
    }

    public AnimationClip GetMotion(int idx, Gender gender)
    {
        // Any gender other than Female reads the male array.
        return gender == Gender.Female ? _playerFemaleMotion[idx] : _playerMaleMotion[idx];
    }

    public IEnumerator SetPlayerMotion()
    {
        // Coroutine: yields until the bundle file under persistentDataPath has been read, then
        // fills slots 0 to 5 of each gender by clip name, leaving the other slots untouched.
        using (WWW www = new WWW("file:///" + Application.persistentDataPath + "/Motion/motion_android.unity3d"))
        {
            yield return www;
            if (www.error == null)
            {
                _playerMaleMotion[0] = www.assetBundle.Load("man_daiji_00", typeof(AnimationClip)) as AnimationClip;
                _playerMaleMotion[1] = www.assetBundle.Load("man_daiji_01", typeof(AnimationClip)) as AnimationClip;
                _playerMaleMotion[2] = www.assetBundle.Load("man_daiji_02", typeof(AnimationClip)) as AnimationClip;
                _playerMaleMotion[3] = www.assetBundle.Load("man_daiji_03", typeof(AnimationClip)) as AnimationClip;
                _playerMaleMotion[4] = www.assetBundle.Load("man_daiji_04", typeof(AnimationClip)) as AnimationClip;
                _playerMaleMotion[5] = www.assetBundle.Load("man_daiji_05", typeof(AnimationClip)) as AnimationClip;

                _playerFemaleMotion[0] = www.assetBundle.Load("woman_daiji_00", typeof(AnimationClip)) as AnimationClip;
                _playerFemaleMotion[1] = www.assetBundle.Load("woman_daiji_01", typeof(AnimationClip)) as AnimationClip;
                _playerFemaleMotion[2] = www.assetBundle.Load("woman_daiji_02", typeof(AnimationClip)) as AnimationClip;
                _playerFemaleMotion[3] = www.assetBundle.Load("woman_daiji_03", typeof(AnimationClip)) as AnimationClip;
                _playerFemaleMotion[4] = www.assetBundle.Load("woman_daiji_04", typeof(AnimationClip)) as AnimationClip;
                _playerFemaleMotion[5] = www.assetBundle.Load("woman_daiji_05", typeof(AnimationClip)) as AnimationClip;
            }

            // Unloading with false drops the bundle data but keeps the clips already loaded from
            // it, so the slots filled above stay usable.
            www.assetBundle.Unload(false);
        }
    }

    private void OnAnimationClipLoadFinish(AnimationClip asset, object[] args)
    {
        // args is the pair LoadMotion passed: the gender first, then the slot index.
        int idx = (int)args[1];
        if ((int)args[0] == (int)Gender.Female)
        {
            AssetUpdate.instance.StartCoroutine(WaitSetFemaleMotion(idx, asset));
        }
        else
        {
            AssetUpdate.instance.StartCoroutine(WaitSetMaleMotion(idx, asset));
        }
    }

    private IEnumerator WaitSetFemaleMotion(int idx, AnimationClip clip)
    {
        // A clip that loaded is stored at once and the coroutine ends.
        if(clip != null) {
            SetFemaleMotion(idx, clip);
            yield break;
        }

        // A null clip is not stored right away; the coroutine yields each frame until AssetUpdate
        // reports no pending loads, and then one more frame.
        while (AssetUpdate.instance.waitingLoad != 0) {
            yield return 1;
        }

        yield return 1;

        // The empty slot then takes the first non-null female clip in array order, which may be
        // another slot's clip; if every slot is empty it stays null.
        foreach (AnimationClip motion in _playerFemaleMotion) {
            if (motion != null) {
                SetFemaleMotion(idx, motion);
                break;
            }    
        }
    }

    /// <summary>
    /// Same flow as WaitSetFemaleMotion, using the male array as the fallback source.
    /// </summary>
    private IEnumerator WaitSetMaleMotion(int idx, AnimationClip clip) {

        if (clip != null) {
            SetMaleMotion(idx, clip);
            yield break;
        }

        while (AssetUpdate.instance.waitingLoad != 0)
        {
            yield return 1;
        }

        yield return 1;
      
        foreach (AnimationClip motion in _playerMaleMotion) {
            if (motion != null) {
                SetMaleMotion(idx, motion);
                break;
            }
        }
    }

    public void DestroyMotionAssets()
    {
        // Slots are cleared before the unload calls, so no getter hands out a clip whose asset is
        // being released.
        for (int i = 0; i != _playerMaleMotion.Length; ++i)
        {
            _playerMaleMotion[i] = null;
        }

        for (int i = 0; i != _playerFemaleMotion.Length; ++i)
        {
            _playerFemaleMotion[i] = null;
        }

        foreach (string name in _clipNames)
        {
            string folderName = name;
            // Everything after the first slash is the asset name: "Motion/man_daiji_00" gives
            // "man_daiji_00", and a name with no slash is used whole because IndexOf returns -1.
            string assetName = folderName.Substring(folderName.IndexOf("/") + 1);
            AssetManager<AnimationClip>.instance.Unload(folderName, assetName, OnAnimationClipLoadFinish);
        }

        // Clearing the list keeps a later call from unloading the same names again.
        _clipNames.Clear();
    }

    public void LoadMotion(MonoBehaviour monoBehaviour, string[] motions, Gender gender)
    {
        LoadMotion(monoBehaviour, motions, gender, motions.Length);
    }

    /// <summary>
    /// Only the first count names are loaded into slots 0 to count-1; count must not exceed
    /// motions.Length or nine, and later slots keep their old clips.
    /// </summary>
    public void LoadMotion(MonoBehaviour monoBehaviour, string[] motions, Gender gender, int count)
    {
        // Every clip is loaded from the Motion folder of AssetManager.
        AssetManager<AnimationClip>.instance.folder = "Motion";
        for (int i = 0; i != count; ++i)
        {
            if (gender == Gender.Male)
            {
                _playerMaleMotion[i] = null;
            }
            else
            {
                _playerFemaleMotion[i] = null;
            }
            // Each name is recorded before its load starts, so DestroyMotionAssets can release
            // loads that are still pending.
            _clipNames.Add(motions[i]);
            string folderName = motions[i];
            string assetName = folderName.Substring(folderName.IndexOf("/") + 1);
            // The gender and slot index travel with the request and come back to
            // OnAnimationClipLoadFinish as args.
            AssetManager<AnimationClip>.instance.LoadAsset(monoBehaviour, folderName, assetName, OnAnimationClipLoadFinish, new object[] { gender, i });
        }
    }

    public void loadDanceMaleMotionFromResources(MonoBehaviour monoBehaviour)
    {
        LoadMotion(monoBehaviour, danceMaleMotions, Gender.Male);
    }

    public void loadDanceFemaleMotionFromResources(MonoBehaviour monoBehaviour)
    {
        LoadMotion(monoBehaviour, danceFemaleMotions, Gender.Female);
    }

    public string[] ParseDajjiMotion(string[] waitMotions, string param)
    {
        return ParseDajjiMotion(waitMotions, param, waitMotions.Length);
    }

    /// <summary>
    /// Formats only the first count entries of a copy of the template list, leaving the input
    /// unchanged: with "man_daiji" and count 6, waitMaleMotions becomes "man_daiji_00" to
    /// "man_daiji_05", followed by "VIP_man" and "man_miss".
    /// </summary>
    public string[] ParseDajjiMotion(string[] waitMotions, string param, int count) {
        List<string> newMotions = new List<string>(waitMotions);

        for (int i = 0; i != count; ++i)
        {
            newMotions[i] = (string.Format(newMotions[i], param));
        }

        return newMotions.ToArray();
    }

    public void loadDaijiMaleMotionFromResources(MonoBehaviour monoBehaviour, string motion = "man_daiji")
    {
        // Loads eight names in the NewDancer state and seven otherwise, so the last list entry,
        // the miss motion, is only loaded for NewDancer.
        int count = (ModelLocator.getInstance.CurState == State.NewDancer ? 8 : 7);
        LoadMotion(monoBehaviour, ParseDajjiMotion(waitMaleMotions, motion, 6), Gender.Male, count);
    }

    public void loadDaijiFemaleMotionFromResources(MonoBehaviour monoBehaviour, string motion = "woman_daiji")
    {
        int count = (ModelLocator.getInstance.CurState == State.NewDancer ? 8 : 7);
        LoadMotion(monoBehaviour, ParseDajjiMotion(waitFemaleMotions, motion, 6), Gender.Female, count);
    }

    public void LoadInfoMaleMotionFromResources(MonoBehaviour monoBehaviour, string motion = "man_daiji")
    {
        // All nine names are loaded, the six formatted idle clips followed by the three fixed
        // poses.
        LoadMotion(monoBehaviour, ParseDajjiMotion(infoMaleMotions, motion, 6), Gender.Male);
    }

    public void LoadInfoFemaleMotionFromResources(MonoBehaviour monoBehaviour, string motion = "woman_daiji")
    {
        LoadMotion(monoBehaviour, ParseDajjiMotion(infoFemaleMotions, motion, 6), Gender.Female);
    }

    public void LoadTalentMaleMotionFromResources(MonoBehaviour monoBehaviour, string motion = "man_talent")
    {
        // Only the first template is formatted, so the default prefix yields "man_talent_00"
        // followed by the three fixed pose names.
        LoadMotion(monoBehaviour, ParseDajjiMotion(rankMaleMotions, motion, 1), Gender.Male);
    }

    public void LoadTalentFemaleMotionFromResources(MonoBehaviour monoBehaviour, string motion = "woman_talent")
    {
        LoadMotion(monoBehaviour, ParseDajjiMotion(rankFemaleMotions, motion, 1), Gender.Female);
    }
}
