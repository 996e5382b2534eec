/*
 * Instantiates an avatar part prefab (and an optional second copy) for one equipment slot, keeps
 * it pinned to configured bones, and loads optional effect prefabs whose pieces are spread onto
 * bones. Either Attach overload reads the slot's item code, then reuses or destroys the current
 * instance and asks the shared AssetManager to load the prefab; OnLoadFinish instantiates and
 * checks the result. Most paths through Attach and OnLoadFinish increment a counter kept in the
 * last element of the shared int array, including rejected loads. The call that brings the counter
 * to Length-1 sends "Combine" to root. Effects load through AttachEffect and are placed one frame
 * after they arrive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[AddComponentMenu("Character/Avatar Part Anim")]
public class AvatarPartAnim : MonoBehaviour
{
    /// <summary>
    /// Folder handed to AssetManager before the part prefab is requested by its item code as text.
    /// </summary>
    public string resourcePath;
    public GameObject root;
    /// <summary>
    /// Slot descriptor: GetPoint() indexes the item array, and its itemCode records what is
    /// attached now, so a repeated Attach with the same code can skip reloading.
    /// </summary>
    public AttachmentField attachmentField;
    /// <summary>
    /// Bone the main instance is parented to in Update; boneName only gates that step and is never
    /// used to look a bone up.
    /// </summary>
    public GameObject boneRoot;
    public string boneName;
    public Vector3 Angles;

    /// <summary>
    /// Optional second bone; when set, OnLoadFinish makes a second instance from the same prefab
    /// for it.
    /// </summary>
    public GameObject boneRootOther;
    public string boneNameOther;
    public Vector3 AnglesOther;

    public GameObject avatarPart
    {
        get { return attachment; }
    }

    GameObject attachment;
    GameObject attachmentOther;

    /// <summary>
    /// Item code from the latest Attach; OnDestroy uses it to release the loaded prefab.
    /// </summary>
    int itemCode;
    int unloadItemcode;

    string eftName;
    string unloadEftName;

    /// <summary>
    /// Item array from the latest Attach that started a load, kept so OnLoadFinish can bump the
    /// same counter after the asynchronous load.
    /// </summary>
    int[] _attachmentPoints;
    AllBones allbones;
    /// <summary>
    /// Effect transforms moved onto bones by the effect coroutine; the next Attach(PlayerField)
    /// destroys them.
    /// </summary>
    List<Transform> eft_tr = new List<Transform>();

    /// <summary>
    /// Caches AllBones from root; Attach(PlayerField) repeats this lookup in case it runs first.
    /// </summary>
    void Start()
    {
        if (null == allbones)
        {
            allbones = root.GetComponent<AllBones>();
        }
    }

    /// <summary>
    /// The last array element is the completion counter. Example: with 6 elements there are 5 item
    /// slots plus the counter; starting from 0, the fifth increment makes it 5 == Length-1 and root
    /// receives "Combine".
    /// </summary>
    public void Attach(int[] attachmentPoints)
    {
        itemCode = attachmentPoints[attachmentField.GetPoint()];

  
        if (attachment != null)
        {
            // Same code as already attached: nothing to load, so this slot is only counted as
            // done; when both codes are 0 the leftover instance is removed as well.
            if (itemCode == attachmentField.itemCode)
            {
                if (++attachmentPoints[attachmentPoints.Length - 1] == attachmentPoints.Length - 1)
                {
                    root.SendMessage("Combine");
                }
                if (itemCode == 0)
                {
                    DestroyImmediate(attachment);
                }
                return;
            }

            // A different item replaces the current one, so the old instance is destroyed before
            // loading.
            DestroyImmediate(attachment);

        }

        if (attachmentOther != null)
        {
            if (itemCode == attachmentField.itemCode)
            {
                if (++attachmentPoints[attachmentPoints.Length - 1] == attachmentPoints.Length - 1)
                {
                    root.SendMessage("Combine");
                }
                if (itemCode == 0)
                {
                    DestroyImmediate(attachmentOther);
                }
                return;
            }

            DestroyImmediate(attachmentOther);
        }

        // Code 0 marks an empty slot: count it and stop without loading.
        if (itemCode == 0)
        {
            if (++attachmentPoints[attachmentPoints.Length - 1] == attachmentPoints.Length - 1)
            {
                root.SendMessage("Combine");
            }
            if (attachment != null)
            {
                DestroyImmediate(attachment);
            }
            return;
        }
        // Remembered for OnLoadFinish, which runs once the asset arrives.
        _attachmentPoints = attachmentPoints;
        // folder is shared state on the AssetManager instance, so it is set right before each
        // load.
        AssetManager<GameObject>.instance.folder = resourcePath;
        AssetManager<GameObject>.instance.LoadAsset(this, itemCode.ToString(), OnLoadFinish);

    }

    public void Attach(PlayerField playerField)
    {
        if (null == allbones)
        {
            allbones = root.GetComponent<AllBones>();
        }

        // Effects from the previous attach are removed first; entries already destroyed elsewhere
        // compare equal to null and are skipped.
        if (eft_tr.Count > 0)
        {
            for (int i = 0; i < eft_tr.Count; ++i)
            {
                if (null != eft_tr[i])
                {
                    DestroyImmediate(eft_tr[i].gameObject);
                }
            }
            eft_tr.Clear();
        }

        // Same decision flow as Attach(int[]), but on playerField.parts, whose last element is the
        // counter.
        itemCode = playerField.parts[attachmentField.GetPoint()];
       
        if (attachment != null)
        {
            if (itemCode == attachmentField.itemCode)
            {
                if (++playerField.parts[playerField.parts.Length - 1] == playerField.parts.Length - 1)
                {
                    root.SendMessage("Combine");
                }
                if (itemCode == 0)
                {
                    DestroyImmediate(attachment);
                }
                return;
            }

            DestroyImmediate(attachment);

        }

        if (attachmentOther != null)
        {
            if (itemCode == attachmentField.itemCode)
            {
                if (++playerField.parts[playerField.parts.Length - 1] == playerField.parts.Length - 1)
                {
                    root.SendMessage("Combine");
                }
                if (itemCode == 0)
                {
                    DestroyImmediate(attachmentOther);
                }
                return;
            }

            DestroyImmediate(attachmentOther);
        }

        if (itemCode == 0)
        {
            if (++playerField.parts[playerField.parts.Length - 1] == playerField.parts.Length - 1)
            {
                root.SendMessage("Combine");
            }
            if (attachment != null)
            {
                DestroyImmediate(attachment);
            }
            return;
        }
        _attachmentPoints = playerField.parts;
        // An effect is loaded only when item info exists, its hasEffect is 0, and Eft for this
        // slot's partsEft value is neither empty nor "0".
        if (ItemInformationManager.instance[itemCode] != null && ItemInformationManager.instance[itemCode].hasEffect == 0 && !string.IsNullOrEmpty(ItemInformationManager.instance.Eft(itemCode, playerField.partsEft[attachmentField.GetPoint()])) && ItemInformationManager.instance.Eft(itemCode, playerField.partsEft[attachmentField.GetPoint()])!="0")
            AttachEffect(itemCode, ItemInformationManager.instance.Eft(itemCode, playerField.partsEft[attachmentField.GetPoint()]));
        // AttachEffect has just switched the shared folder to the effect folder, so it must be set
        // back before the part load.
        AssetManager<GameObject>.instance.folder = resourcePath;
        AssetManager<GameObject>.instance.LoadAsset(this, itemCode.ToString(), OnLoadFinish);

    }

    /// <summary>
    /// A null asset returns without counting. The prefab must hold an AttachmentField for the same
    /// slot point; otherwise the instance is dropped but the slot still counts toward Combine.
    /// </summary>
    void OnLoadFinish(GameObject asset, params object[] args)
    {
        if (asset == null) return;
        attachment = Instantiate(asset) as GameObject;
        var partField = attachment.GetComponentInChildren(typeof(AttachmentField)) as AttachmentField;
        if (partField == null || attachmentField.GetPoint() != partField.GetPoint())
        {
            DestroyImmediate(attachment);
            if (++_attachmentPoints[_attachmentPoints.Length - 1] == _attachmentPoints.Length - 1)
            {
                root.SendMessage("Combine");
            }
            return;
        }
        // Recording the code makes a later Attach with the same code take the already-attached
        // path.
        attachmentField.itemCode = partField.itemCode;
        // Assigning transform.parent keeps the world transform and rewrites localScale, so the
        // prefab's own local scale is restored afterwards.
        var oldScale2 = attachment.transform.localScale;
        attachment.transform.parent = transform;
        attachment.transform.localScale = oldScale2;


        if (boneRootOther != null)
        {
            attachmentOther = Instantiate(asset) as GameObject;
            var partField2 = attachmentOther.GetComponentInChildren(typeof(AttachmentField)) as AttachmentField;
            if (attachmentField.GetPoint() != partField2.GetPoint()) return;
            attachmentField.itemCode = partField2.itemCode;
            var oldScale = attachment.transform.localScale;
            attachmentOther.transform.parent = transform;
            attachmentOther.transform.localScale = oldScale;
        }

        // Every transform under this object, new instances included, takes root's layer so it
        // renders with the avatar.
        foreach (var t in GetComponentsInChildren<Transform>())
        {
            t.gameObject.layer = root.layer;
        }
        // Snaps to the bones now instead of waiting a frame, then counts this slot as done.
        Update();
        if (++_attachmentPoints[_attachmentPoints.Length - 1] == _attachmentPoints.Length - 1)
        {
            root.SendMessage("Combine");
        }

    }

    /// <summary>
    /// Each frame, reparents and moves each instance to its bone with fixed local angles; the
    /// second instance is handled only after the first one was placed.
    /// </summary>
    void Update()
    {
        if (boneRoot == null || string.IsNullOrEmpty(boneName) || attachment == null) return;
        attachment.transform.parent = boneRoot.transform;
        attachment.transform.position = boneRoot.transform.position;
        attachment.transform.localEulerAngles = Angles;

        if (boneRootOther == null || string.IsNullOrEmpty(boneNameOther) || attachmentOther == null) return;
        attachmentOther.transform.parent = boneRootOther.transform;
        attachmentOther.transform.position = boneRootOther.transform.position;
        attachmentOther.transform.localEulerAngles = AnglesOther;
                
    }

    void OnDestroy()
    {
        // Releases the part prefab through the callback it was loaded with; unloadEftName is
        // released here too, but only when itemCode is nonzero.
        if (itemCode != 0)
        {
            AssetManager<GameObject>.instance.Unload(itemCode.ToString(), OnLoadFinish);
            AssetManager<GameObject>.instance.Unload(unloadEftName, OnEftLoadFinish);
        }

        if (!string.IsNullOrEmpty(eftName))
        {
            AssetManager<GameObject>.instance.Unload(eftName, OnEftLoadFinish);
        }

    }

    /// <summary>
    /// Releases the previously recorded item and effect only when they differ from the current
    /// ones, then records the current ones for the next call.
    /// </summary>
    void Unload()
    {
        if (unloadItemcode != 0 && unloadItemcode != itemCode)
        {
            AssetManager<GameObject>.instance.Unload(unloadItemcode.ToString(), OnLoadFinish);
        }
        unloadItemcode = itemCode;

        if (!string.IsNullOrEmpty(unloadEftName) && unloadEftName != eftName)
        {
            AssetManager<GameObject>.instance.Unload(unloadEftName, OnEftLoadFinish);
        }
        unloadEftName = eftName;
    }

    void AttachEffect(int itemcode,string eftname)
    {
        // eftName is kept for OnDestroy; the shared folder now points at the effect folder, which
        // the caller resets.
        eftName = eftname;
        AssetManager<GameObject>.instance.folder="EffectPrefab/composite";
        AssetManager<GameObject>.instance.LoadAsset(this, eftname, OnEftLoadFinish);

    }

    void OnEftLoadFinish(GameObject asset, params object[] args)
    {
        StartCoroutine(OnEftLoadFinishWaitOneFrame(asset, args));
    }

    /// <summary>
    /// Yielding a plain value waits one frame before the effect pieces are placed.
    /// </summary>
    IEnumerator OnEftLoadFinishWaitOneFrame(GameObject asset, params object[] args)
    {
        yield return 1;
        if (asset == null) yield break;
        GameObject prefab = Instantiate(asset) as GameObject;
        for (int i = 0; i < prefab.transform.GetChildCount(); ++i)
        {
            // A child whose name has an underscore names its target bone after the last one, e.g.
            // "spark_Hand" goes to the bone named "Hand".
            int cut = prefab.transform.GetChild(i).name.LastIndexOf("_");
            if (cut != -1)
            {
                string eftbonename = string.Empty;
                Transform eftbone = null;

                Transform eft = null;

                eftbonename = prefab.transform.GetChild(i).name.Substring(cut + 1);

                // Linear search by exact name; the first matching bone wins, and unmatched
                // children stay in the prefab.
                foreach (var bone in allbones.bones)
                {
                    if (bone.name == eftbonename)
                    {
                        eftbone = bone;
                        break;
                    }

                }
                if (null != eftbone)
                {
                    eft = prefab.transform.GetChild(i);
                    // Reparenting removes the child from prefab, so the next child slides into
                    // index i; stepping back keeps it from being skipped.
                    i--;

                    eft.parent = eftbone;
                    eft.localPosition = Vector3.zero;
                    eft.localEulerAngles = Vector3.zero;
                    eft.gameObject.layer = gameObject.layer;
                    foreach (var t in eft.GetComponentsInChildren<Transform>())
                    {
                        t.gameObject.layer = gameObject.layer;
                    }

                    eft_tr.Add(eft);
                }

            }

        }


        // Destroys the emptied prefab root together with any children that matched no bone.
        DestroyImmediate(prefab);

    }
}
