/*
 * Spawns and cleans up visual effects requested through the PlayEffect event. Each request loads a
 * prefab through the shared AssetManager with a fresh load-finish handler, which is remembered per
 * effect name so it can later be passed to Unload. When the asset arrives, the handler
 * instantiates it under a parent, positions it, and applies an optional layer and callback. It
 * then schedules destruction after a fixed duration or once particles, tweens and animations
 * finish. Live instances are tracked so OnDestroy can remove any that remain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MyJSON;

public class DanceEffect : MonoBehaviour
{
    private class EffectData
    {
        /// <summary>
        /// Holds the instances still alive and, per effect name, the combined handlers of all its
        /// loads.
        /// </summary>
        public List<GameObject> effects = new List<GameObject>();
        public Dictionary<string, AssetManager<GameObject>.OnLoadFinish> assets = 
            new Dictionary<string, AssetManager<GameObject>.OnLoadFinish>();
    }

    [HideInInspector]
    public string[] extraFields;
    [HideInInspector]
    public GameObject[] extraItems;

    private EffectData _effectData = new EffectData();
    void OnEnable()
    {
        // Registration follows the enabled state, so a disabled component receives no effect
        // requests.
        EventControl<DanceControl, int>.instance.AddEventHanlder(
            DanceEvent.PlayEffect, PlayEffect);
    }
	
    void OnDisable()
    {
        EventControl<DanceControl, int>.instance.RemoveEventHandler(
            DanceEvent.PlayEffect, PlayEffect);
    }

	void OnDestroy () 
    {
        // Destroys leftover instances first, then releases every handler combined under each name.
        foreach(GameObject effect in _effectData.effects)
        {
            if(effect != null)    DestroyImmediate(effect);
        }
        _effectData.effects.Clear();

        foreach(string effectName in _effectData.assets.Keys)
        {
            // GetInvocationList splits the combined delegate so each load is unloaded with the
            // handler it was made with.
            foreach(AssetManager<GameObject>.OnLoadFinish handler in _effectData.assets[effectName].GetInvocationList())
            {
                string subName = effectName.Substring(effectName.LastIndexOf("/") + 1);
                Singleton<AssetManager<GameObject>>.instance.Unload(effectName, subName, handler);
            }
        }
	}

    private void PlayEffect(params object[] args)
    {
        string data = (string)args[0];
        JsonData json = JsonMapper.ToObject(data);

        string effectFolder = json["effectFolder"].ToString();
        string effectName = json["effectName"].ToString();
        // Takes the part after the last slash, so "fx/hit" gives "hit"; without a slash,
        // LastIndexOf returns -1 and the whole name is used.
        string subName = effectName.Substring(effectName.LastIndexOf("/") + 1);
        AssetManager<GameObject>.OnLoadFinish onEffectLoadFinish = CreateEffectLoadFinishHandler(effectName);
        if(_effectData.assets.ContainsKey(effectName))
        {
            // Loads of the same name stack their handlers into one multicast delegate.
            _effectData.assets[effectName] += onEffectLoadFinish;
        }
        else
        {
            _effectData.assets.Add(effectName, onEffectLoadFinish);
        }

        // The caller's arguments are copied with the handler appended last, so the handler can
        // find itself when called with them.
        object[] effectArgs = new object[args.Length + 1];
        System.Array.Copy(args, effectArgs, args.Length);
        effectArgs[args.Length] = onEffectLoadFinish;

        // The folder is set on the shared AssetManager just before loading, so every request sets
        // its own.
        Singleton<AssetManager<GameObject>>.instance.folder = effectFolder;
        Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, effectName, subName, onEffectLoadFinish, effectArgs);
    }

    private AssetManager<GameObject>.OnLoadFinish CreateEffectLoadFinishHandler(string effectName)
    {
        // Reads the same argument array: args[0] is the request JSON and the last element is this
        // handler.
        AssetManager<GameObject>.OnLoadFinish onEffectLoadFinish = (asset, args) =>
        {
            string effectData = (string)args[0];

            AssetManager<GameObject>.OnLoadFinish thisOnEffectLoadFinish = 
                (AssetManager<GameObject>.OnLoadFinish)args[args.Length - 1];
            
            JsonData json = JsonMapper.ToObject(effectData);
            
            // parent_index points into the caller's arguments; for example, 1 uses the first
            // object passed after the JSON string. Without it, the effect hangs under this
            // component's object.
            GameObject parent = json.ContainsKey("parent_index") ? 
                (GameObject)args[json["parent_index"].ToInt()] : this.gameObject;
            GameObject effect = json.ContainsKey("layer") ? 
                LoadEffect(asset, parent, json["layer"].ToInt()) : 
                    LoadEffect(asset, parent);
            // With a parent, offset is added to the prefab's own local position; without one, pos
            // sets an absolute world position.
            if(json.ContainsKey("parent_index"))
            {
                if(json.ContainsKey("offset"))
                {
                    float offsetX = json["offset"]["x"].ToFloat();
                    float offsetY = json["offset"]["y"].ToFloat();
                    float offsetZ = json["offset"]["z"].ToFloat();
                    effect.transform.localPosition += new Vector3(offsetX, offsetY, offsetZ);
                }
            }
            else if(json.ContainsKey("pos"))
            {
                float posX = json["pos"]["x"].ToFloat();
                float posY = json["pos"]["y"].ToFloat();
                float posZ = json["pos"]["z"].ToFloat();
                effect.transform.position = new Vector3(posX, posY, posZ);
            }
            _effectData.effects.Add(effect);

            // call_back also indexes the arguments and must name an EventCallBack, which receives
            // the new instance.
            if (json.ContainsKey("call_back"))
            {
                int callBackIndex = json["call_back"].ToInt();
                EventCallBack callBack = (EventCallBack)args[callBackIndex];
                callBack(effect);
            }

            // Unloading is on by default; only an explicit unload of false keeps the instance
            // alive.
            if (!json.ContainsKey("unload") || json["unload"].ToBoolean())
            {
                if(json.ContainsKey("duration"))
                {
                    float duration = json["duration"].ToFloat();
                    StartCoroutine(UnloadWairForSeconds(effect, effectName, thisOnEffectLoadFinish, duration));
                }
                else
                {
                    StartCoroutine(UnloadWhenPlayFinish(effect, effectName, thisOnEffectLoadFinish));
                }
            }
        };
        return onEffectLoadFinish;
    }
    
    /// <summary>
    /// Makes every particle system, tween and animation play once, then waits frame by frame for
    /// each in turn to finish; one already stopped adds no wait.
    /// </summary>
    private IEnumerator UnloadWhenPlayFinish(GameObject effect, string effectName, 
        AssetManager<GameObject>.OnLoadFinish onEffectLoadFinish)
    {
        ParticleSystem[] particleSystems = effect.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem effectSystem in particleSystems)
        {
            effectSystem.loop = false;
        }
        foreach (ParticleSystem effectSystem in particleSystems)
        {
            while (effectSystem.isPlaying)    yield return 1;
        }

        UITweener[] tweens = effect.GetComponentsInChildren<UITweener>();
        foreach (UITweener tween in tweens)
        {
            tween.style = UITweener.Style.Once;
        }
        foreach (UITweener tween in tweens)
        {
            while (tween.enabled)    yield return 1;
        }

        Animation[] animations = effect.GetComponentsInChildren<Animation>();
        foreach (Animation animation in animations)
        {
            animation.wrapMode = WrapMode.Once;
        }
        foreach (Animation animation in animations)
        {
            while (animation.isPlaying) yield return 1;
        }

        DestroyEffect(effect, effectName, onEffectLoadFinish);
    }

    private IEnumerator UnloadWairForSeconds(GameObject effect, string effectName, 
        AssetManager<GameObject>.OnLoadFinish onEffectLoadFinish, float duration)
    {
        yield return new WaitForSeconds(duration);
        DestroyEffect(effect, effectName, onEffectLoadFinish);
    }

    /// <summary>
    /// Same as the two-argument form, then sets the layer on the whole hierarchy.
    /// </summary>
    private GameObject LoadEffect(GameObject asset, GameObject parent, int layer)
    {
        GameObject effect = LoadEffect(asset, parent);
        AttachLayer(effect.transform, layer);
        return effect;
    }

    private GameObject LoadEffect(GameObject asset, GameObject parent)
    {
        Vector3 localPosition = asset.transform.localPosition;
        Vector3 localEulerAngle = asset.transform.localEulerAngles;
        Vector3 localScale = asset.transform.localScale;

        // The prefab's local transform is copied first and reapplied after parenting. Assigning a
        // parent keeps the world pose, which would otherwise change these local values.
        GameObject effect = Instantiate(asset) as GameObject;
        effect.transform.parent = parent.transform;

        effect.transform.localPosition = localPosition;
        effect.transform.localEulerAngles = localEulerAngle;
        effect.transform.localScale = localScale;
        return effect;
    }

    private void AttachLayer(Transform root, int layer)
    {
        root.gameObject.layer = layer;
        // Recurses into every child, so all descendants share the layer.
        for (int i = 0; i != root.childCount; i ++)
        {
            Transform child = root.GetChild(i);
            AttachLayer(child, layer);
        }
    }

    private void DestroyEffect(GameObject effect, string effectName, 
        AssetManager<GameObject>.OnLoadFinish onEffectLoadFinish)
    {
        // Destroys and untracks the instance, then releases the asset with the handler that loaded
        // it.
        DestroyImmediate(effect);
        _effectData.effects.Remove(effect);
        string subName = effectName.Substring(effectName.LastIndexOf("/") + 1);
        Singleton<AssetManager<GameObject>>.instance.Unload(effectName, subName, onEffectLoadFinish);
    }
}
