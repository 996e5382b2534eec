/*
 * Spawns effect prefabs as children through AssetManager, keeps each asset path's live instances
 * in a list, and destroys each instance after a set lifetime. Update drops destroyed instances and
 * unloads an asset once its list has emptied. OnDestroy destroys whatever remains and unloads
 * every path.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Effect : MonoBehaviour
{


    public string m_sEftName;
    public float m_fOffsetZ = 0;
    Dictionary<string, List<GameObject>> effects = new Dictionary<string, List<GameObject>>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        foreach (string key in effects.Keys)
        {
            // Empty lists are skipped, so a path registered by LoadEffect survives until its load
            // callback adds an instance.
            if (effects[key] == null || effects[key].Count == 0)
                continue;

            effects[key].RemoveAll(delegate(GameObject obj) { return obj == null; });

            if (effects[key].Count == 0)
            {
                // The short asset name is the text after the last '/': "Effect/Spark" gives
                // "Spark", and a name without '/' is used whole.
                Singleton<AssetManager<GameObject>>.instance.Unload(key, key.Substring(key.LastIndexOf("/") + 1), OnEffectLoadFinish);
                effects.Remove(key);
                // Leaving the loop right after Remove avoids reusing the enumerator after the
                // dictionary changed, so at most one path is unloaded per frame.
                break;
            }
        }
    }

    void OnDestroy()
    {
        foreach (string key in effects.Keys)
        {
            if (effects[key] != null)
            {
                foreach (var eft in effects[key])
                {
                    if (eft != null)
                    {
                        DestroyImmediate(eft);
                    }
                }
            }
            Singleton<AssetManager<GameObject>>.instance.Unload(key, key.Substring(key.LastIndexOf("/") + 1), OnEffectLoadFinish);
        }
    }

    public void EffectStart()
    {
        LoadEffect(m_sEftName, 1f, new Vector3(0, 0, m_fOffsetZ));
    }

    public void EffectStartSecond(string EftName)
    {
        LoadEffect(EftName, 5f, Vector3.zero);
    }

    public void EffectStartInterval(string EftName)
    {
        LoadEffect("Effect/" + EftName, 2f, Vector3.zero);//一秒播一次时间不能超过一秒
    }

    private void LoadEffect(string eftName, float duration, Vector3 localPosition)
    {
        if (!effects.ContainsKey(eftName))
        {
            effects[eftName] = new List<GameObject>();
        }

        Singleton<AssetManager<GameObject>>.instance.folder = "Data";
        // The path, lifetime and local position travel in args and are read back in that order by
        // OnEffectLoadFinish.
        Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, eftName, eftName.Substring(eftName.LastIndexOf("/") + 1), OnEffectLoadFinish, new object[] { eftName, duration, localPosition });
    }

    private void OnEffectLoadFinish(GameObject asset, object[] args)
    {
        GameObject eft = (GameObject)Instantiate(asset);
        effects[(string)args[0]].Add(eft);

        // The delayed Destroy removes the instance after args[1] seconds, after which Update's
        // pruning sees it as null.
        Destroy(eft, (float)args[1]);

        // Parenting comes first so the local values below place the effect at the given offset
        // with the parent's rotation and unit scale.
        eft.transform.parent = transform;
        eft.transform.localPosition = (Vector3)args[2];
        eft.transform.localRotation = Quaternion.identity;
        eft.transform.localScale = Vector3.one;
    }
}
