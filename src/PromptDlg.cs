/*
 * Shows floating prompt texts through a lazily created singleton that is not a component. Each
 * request loads the PanelReward prefab through AssetManager. Its callback instantiates the prefab
 * under a parent, sets the text, tween offsets and layer, and tracks the instance. A coroutine on
 * AssetUpdate waits for each instance to be destroyed, and when none remain the prefab is
 * released. A text matching a live prompt is not shown again, and each accepted request plays the
 * prompt sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 飘字弹框
/// </summary>
public class PromptDlg
{
#region 一般提示方法
    static PromptDlg instance = null;
    public static PromptDlg getInstance
    {
        get
        {
            if (instance == null)
            {
                instance = new PromptDlg();
            }
            return instance;
        }
    }

    /// <summary>
    /// Prompts requested and not yet destroyed: incremented per accepted request, decremented as
    /// each instance disappears; at zero the prefab is unloaded.
    /// </summary>
    int count = 0;
    /// <summary>
    /// Live prompt instances; destroyed ones compare equal to null and are pruned in
    /// UnloadWaitForDestory.
    /// </summary>
    public List<GameObject> gameObjects = new List<GameObject>();

    public void initSimple(LanguageKey key, float depth = -250)
    {
        initSimple(UserMgr.getInstance.languageReader[key], depth);
    }

    public void initSimple(string text, float depth = -250)
    {
        // Looks for the Prompt-tagged object first and falls back to the notice dialog's parent;
        // with neither, nothing is shown.
        GameObject Parent = GameObject.FindGameObjectWithTag("Prompt");
        if (Parent == null)
        {
            if (NoticeDlg.instance == null) return;
            Parent = NoticeDlg.instance.transform.parent.gameObject;
        }
        init(text, new Vector3(0, 90, depth), Parent);
    }

    public void initSimpleByTag(LanguageKey key, float depth = -250)
    {
        initSimpleByTag(UserMgr.getInstance.languageReader[key], depth);
    }

    public void initSimpleByTag(string text, float depth = -250)
    {
        // Unlike initSimple, no fallback parent is looked for.
        GameObject Parent = GameObject.FindGameObjectWithTag("Prompt");
        init(text, new Vector3(0, 90, depth), Parent);
    }

    public void init(LanguageKey key, GameObject node, float depth = -250)
    {
        init(UserMgr.getInstance.languageReader[key], node, depth);
    }

    public void init(string text, GameObject node, float depth = -250)
    {
        init(text, new Vector3(0, 90, depth), node);
    }


    /// <summary>
    /// 显示飘字弹窗
    /// </summary>
    /// <param name="text">弹窗内文</param>
    /// <param name="position"> 相对于父物体的坐标</param>
    /// <param name="Parent">父物体</param>
    /// <param name="tweenz">Z轴上的偏移量</param>
    /// <param name="tweenx">X轴上的偏移量</param>
    public void init(string text, Vector3 position, GameObject Parent, int tweenz = 0, int tweenx = 0, string layerName = null)
    {

        // A text already shown by a live prompt is ignored, so repeated calls do not stack
        // identical prompts.
        foreach (var go in gameObjects)
        {
            if (go != null
            && go.transform.Find("Label").GetComponent<UILabel>().text == text)
            {
                return;
            }
        }
        count++;

        Singleton<AssetManager<GameObject>>.instance.folder = "Data";
		// The trailing arguments travel as an object array and are read back by index in
		// OnPanelLoadFinish, so their order must match there.
		Singleton<AssetManager<GameObject>>.instance.LoadAsset(SingletonBehaviour<AssetUpdate>.instance, "Prefabs/PanelReward", "PanelReward", OnPanelLoadFinish,
		                                                       text, position, Parent, tweenz, tweenx, layerName);
		
		Singleton<AssetManager<AudioClip>>.instance.folder = "SoundEffect";
		Singleton<AssetManager<AudioClip>>.instance.LoadAsset(SingletonBehaviour<AssetUpdate>.instance, "arenagot", OnClipFinish);
		// Plays whatever clip the tagged audio source holds at this moment; OnClipFinish assigns
		// the loaded clip to it.
		GameObject.FindGameObjectWithTag("PromptAudioSource").GetComponent<AudioSource>().Play();
    }

    void OnClipFinish(AudioClip asset, object[] args)
    {
        GameObject.FindGameObjectWithTag("PromptAudioSource").GetComponent<AudioSource>().clip = asset;
    }

    public void OnPanelLoadFinish(GameObject asset, object[] args)
    {
        string _content = (string)args[0];
        Vector3 position = (Vector3)args[1];
        GameObject Parent = (GameObject)args[2];
        int tweenz = (int)args[3];
        int tweenx = (int)args[4];
        string layerName = (string)args[5];
        GameObject obj = GameObject.Instantiate(asset) as GameObject;
        obj.transform.parent = Parent.transform;
        obj.transform.localPosition = position;
        obj.transform.localScale = new Vector3(1, 1, 1);
        obj.transform.Find("Label").GetComponent<UILabel>().text = _content;

        // A non-zero offset pins that axis by setting both ends of the tween; zero keeps the
        // prefab's values.
        if (tweenz != 0)
        {
            obj.GetComponent<TweenPosition>().from.z = tweenz;
            obj.GetComponent<TweenPosition>().to.z = tweenz;
        }

        if (tweenx != 0)
        {
            obj.GetComponent<TweenPosition>().from.x = tweenx;
            obj.GetComponent<TweenPosition>().to.x = tweenx;
        }

        // GetComponentsInChildren includes the root, so the prompt and all its children take the
        // named layer, or the parent's layer when no name is given.
        var layer = string.IsNullOrEmpty(layerName) ? Parent.layer : LayerMask.NameToLayer(layerName); ;
        foreach (Transform child in obj.GetComponentsInChildren<Transform>())
        {
            child.gameObject.layer = layer;
        }

        gameObjects.Add(obj);

        SingletonBehaviour<AssetUpdate>.instance.StartCoroutine(UnloadWaitForDestory(obj));
    }
    /// <summary>
    /// Polls once per frame until the instance is destroyed; only then is the count lowered, so the
    /// prefab stays loaded while any prompt is alive.
    /// </summary>
    IEnumerator UnloadWaitForDestory(GameObject go)
    {
        while (go != null)
        {
            yield return 1;
        }
        gameObjects.RemoveAll(obj => obj == null);
		if (--count == 0) {
			Singleton<AssetManager<GameObject>>.instance.Unload("Prefabs/PanelReward", "PanelReward", OnPanelLoadFinish);
		}
    }

#endregion
}
