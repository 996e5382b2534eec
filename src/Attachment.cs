/*
 * Loads the prefab for one equipment slot of a character, using the item code stored at this
 * component's slot index. It rebinds the prefab's skinned mesh to bones found under root and moves
 * named effect children onto matching bones. Attach first clears the effects left by the previous
 * load. It then reads the code and either marks the slot done at once (code 0) or asks the
 * AssetManager singleton to load the item; the load callback waits one frame in a coroutine before
 * building. The slot array is shared: its last element counts finished slots, and when that count
 * reaches Length - 1 the root is sent Combine. Optional composite effects load through a second
 * callback and do not count toward that total.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Character/Attachment")]
public class Attachment : MonoBehaviour
{
    /// <summary>
    /// Folder handed to the AssetManager before each item load; the item code's text is the asset
    /// name within it.
    /// </summary>
    public string resourcePath;
    /// <summary>
    /// Supplies AllBones, is searched by name for the bones the loaded mesh needs, and receives the
    /// Combine message.
    /// </summary>
    public GameObject root;
    public AttachmentField attachmentField;
    /// <summary>
    /// Parent for prefab children whose names end in "eft"; when null, those children are not moved
    /// by the eft branch.
    /// </summary>
    public GameObject boneRoot;
    /// <summary>
    /// When set, receives a clone of AvatarEft with the same placement.
    /// </summary>
    public GameObject boneRootOther;
    private int itemCode;
    private int unloadItemcode;
    /// <summary>
    /// The same array instance that was passed to Attach, kept so the load callback can bump its
    /// last-element counter.
    /// </summary>
    private int[] _attachmentPoints;
    private AllBones allbones;
    private bool first=true;
	
	public Transform AvatarEft;
	private Transform AvatarEft2;
	private Transform AvatarEftOther;
	private string eftName;
	/// <summary>
	/// unloadItemcode and unloadEftName hold what Unload last recorded, so a later Unload can
	/// release them once the current values differ.
	/// </summary>
	private string unloadEftName;
	private Vector3 pos=Vector3.zero;
	
	/// <summary>
	/// Effect transforms moved onto bones by either load callback; Attach destroys all of them
	/// before the next load.
	/// </summary>
	private List<Transform> eft_tr=new List<Transform>();
	
    void Start()
    {
        if (null == allbones)
        {
            allbones = root.GetComponent<AllBones>();
        }
    }
	
    public void Attach(int[] attachmentPoints)
    {
		// Repeated here because Attach may run before Start on a newly added component.
		if (null == allbones)
        {
            allbones = root.GetComponent<AllBones>();
        }
        if(eft_tr.Count>0){
			for(int i=0;i<eft_tr.Count;i++){
                if (null != eft_tr[i])
                {
                    // DestroyImmediate removes the previous load's effects now rather than at the
                    // end of the frame.
                    DestroyImmediate(eft_tr[i].gameObject);
                }
			}
			eft_tr.Clear();
		}
		if(AvatarEft!=null)
			DestroyImmediate(AvatarEft.gameObject);
		if(AvatarEftOther!=null)
			DestroyImmediate(AvatarEftOther.gameObject);
		if(AvatarEft2!=null)
			DestroyImmediate(AvatarEft2.gameObject);
        // GetPoint gives this component's slot index, and that element holds the item code to
        // load.
        itemCode = attachmentPoints[attachmentField.GetPoint()];

        //処理なし
        if (itemCode == 0)
        {
            // Code 0 means nothing to wear, so the slot counts as done immediately. Example: with
            // a 5-element array, slots 0 to 3 hold codes and slot 4 counts; the fourth completion
            // makes it 4, equal to Length - 1, and Combine is sent once.
            if (++attachmentPoints[attachmentPoints.Length - 1] == attachmentPoints.Length - 1)
            {
                root.SendMessage("Combine");
            }
            return;
        }

        _attachmentPoints = attachmentPoints;
        //ロードしなおし
        AssetManager<GameObject>.instance.folder = resourcePath;
		AssetManager<GameObject>.instance.LoadAsset(this, itemCode.ToString(), new AssetManager<GameObject>.OnLoadFinish(OnLoadFinish));
    }
	
    public void Attach(PlayerField playerField)
    {
		if (null == allbones)
        {
            allbones = root.GetComponent<AllBones>();
        }
        if(eft_tr.Count>0){
			for(int i=0;i<eft_tr.Count;i++){
				if(null!=eft_tr[i])
				{
					DestroyImmediate(eft_tr[i].gameObject);
				}
			}
			eft_tr.Clear();
		}
		if(AvatarEft!=null)
			DestroyImmediate(AvatarEft.gameObject);
		
		if(AvatarEftOther!=null)
			DestroyImmediate(AvatarEftOther.gameObject);
		
		if(AvatarEft2!=null)
			DestroyImmediate(AvatarEft2.gameObject);
        // Same flow as the array overload, but codes come from playerField.parts and a composite
        // effect may also be loaded.
        itemCode = playerField.parts[attachmentField.GetPoint()];

        //処理なし
        if (itemCode == 0)
        {
            if (++playerField.parts[playerField.parts.Length - 1] == playerField.parts.Length - 1)
            {
                root.SendMessage("Combine");
            }
            return;
        }
        _attachmentPoints = playerField.parts;
		// An effect is loaded only when the item's info exists, its hasEffect is 0, and the effect
		// name chosen by partsEft for this slot is neither empty nor "0".
		if(ItemInformationManager.instance[itemCode]!=null && ItemInformationManager.instance[itemCode].hasEffect==0&&!string.IsNullOrEmpty(ItemInformationManager.instance.Eft(itemCode,playerField.partsEft[attachmentField.GetPoint()]))&&ItemInformationManager.instance.Eft(itemCode,playerField.partsEft[attachmentField.GetPoint()])!="0"){
			AttachEffect(itemCode,ItemInformationManager.instance.Eft(itemCode,playerField.partsEft[attachmentField.GetPoint()]));
		}
        //ロードしなおし
        AssetManager<GameObject>.instance.folder = resourcePath;
		AssetManager<GameObject>.instance.LoadAsset(this, itemCode.ToString(), new AssetManager<GameObject>.OnLoadFinish(OnLoadFinish));
    }

	void OnLoadFinish(GameObject asset,object[] args){
		// Building is deferred to a coroutine so it happens one frame after the load reports.
		StartCoroutine(OnLoadFinishWaitOneFrame(asset,args));
    }
	
	IEnumerator OnLoadFinishWaitOneFrame(GameObject asset, object[] args)
    {
		// Any non-null yield value makes Unity resume on the next frame.
		yield return 1;
		// A null asset ends the build here, and the slot counter is left unchanged.
		if(asset==null){
			yield break;	
		}
		GameObject prefab = Instantiate(asset) as GameObject;
		AttachmentField childField = prefab.GetComponentInChildren(typeof(AttachmentField)) as AttachmentField;
		// A prefab with no AttachmentField, or one made for another slot, is discarded but still
		// counts as a finished slot.
		if(childField==null||(attachmentField!=null&&attachmentField.GetPoint()!=childField.GetPoint())){
			Destroy( prefab );
			if (++_attachmentPoints[_attachmentPoints.Length - 1] == _attachmentPoints.Length - 1)
			{
				root.SendMessage("Combine");
			}
			yield break;
		}
		attachmentField.itemCode = childField!=null?childField.itemCode:attachmentField.itemCode;
		// Only the AttachmentField's object is copied and parented to this transform; the prefab
		// copy is only read from and is destroyed at the end.
		GameObject attachment = Instantiate(childField.gameObject) as GameObject;
		attachment.transform.parent = transform;
		attachment.transform.localScale = Vector3.one;
		for(int i=0;i<prefab.transform.GetChildCount();i++)
		{
			string temp=prefab.transform.GetChild(i).name;
            // Every child name needs at least three characters for this Substring.
            string titem = temp.Substring(temp.Length - 3, 3);
            if (titem == "eft" && boneRoot != null)
			{
                // Names beginning with "new" go to AvatarEft2, and all others go to AvatarEft.
                if (temp.Substring(0, 3) == "new")
                {
                    AvatarEft2 =prefab.transform.GetChild(i);
                }
                else
                {
                    AvatarEft = prefab.transform.GetChild(i);
                }
				// Reparenting removes the child from the prefab, so the next child slides into
				// index i; stepping back keeps it from being skipped.
				i--;
				if(AvatarEft!=null && boneRoot != null)
				{
					AvatarEft.gameObject.layer = gameObject.layer;
					AvatarEft.parent = boneRoot.transform;
					AvatarEft.localPosition = Vector3.zero;
					// Fixed local rotation applied to each eft object under its bone root.
					AvatarEft.localEulerAngles = new Vector3(90, 270, 0);
					foreach(Transform child in AvatarEft.GetComponentsInChildren<Transform>())
					{
						child.gameObject.layer = gameObject.layer;
					}

                    if (boneRootOther != null)
                    {
                        AvatarEftOther = (Transform)Instantiate(AvatarEft);
                        AvatarEftOther.gameObject.layer = gameObject.layer;
                        AvatarEftOther.parent = boneRootOther.transform;
                        AvatarEftOther.localPosition = Vector3.zero;
                        AvatarEftOther.localEulerAngles = new Vector3(90, 270, 0);
                        foreach (Transform child in AvatarEftOther.GetComponentsInChildren<Transform>())
                        {
                            child.gameObject.layer = gameObject.layer;
                        }
                    }
				}
                if (AvatarEft2 != null)
                {
                    AvatarEft2.gameObject.layer = gameObject.layer;
                    AvatarEft2.parent = boneRoot.transform;
                    AvatarEft2.localPosition = Vector3.zero;
                    AvatarEft2.localEulerAngles = new Vector3(90, 270, 0);
                    foreach (Transform child in AvatarEft2.GetComponentsInChildren<Transform>())
                    {
                        child.gameObject.layer = gameObject.layer;
                    }
                }
			}
			// Text after the last underscore names a bone; for example, a child called glow_Hand
			// goes to the bone named Hand if AllBones has one.
			int cut=temp.LastIndexOf("_");
			if (cut != -1)
			{
				string eftbonename = string.Empty;
				Transform eftbone = null;
				Transform eft = null;

				eftbonename = temp.Substring (cut + 1);
				foreach (Transform bone in this.allbones.bones) {
                    if (bone.name == eftbonename)
                    {
					
						eftbone = bone;
						break;
					}
				}
				if (null != eftbone) {
					eft=prefab.transform.GetChild(i);
					i--;
					eft.parent=eftbone;
					eft.localPosition = Vector3.zero;
                    // Slot 17 gets a 10 degree tilt about x in the lobby, room, community hall and
                    // shop states and no rotation elsewhere; every other slot gets no rotation.
                    if (attachmentField.GetPoint() == 17)
                    {
                        if (ModelLocator.getInstance.CurState == State.StateLobby || ModelLocator.getInstance.CurState == State.StateRoom || ModelLocator.getInstance.CurState == State.StateCommunityHall || ModelLocator.getInstance.CurState == State.StateShop)
                        {
                            eft.localEulerAngles = new Vector3(10, 0, 0);
                        }
                        else 
                        {
                            eft.localEulerAngles = Vector3.zero;
                        }
                    }
                    else
                    {
                        eft.localEulerAngles = Vector3.zero;
                    }
					eft.gameObject.layer = gameObject.layer;
					foreach(Transform child in eft.GetComponentsInChildren<Transform>())
					{
						child.gameObject.layer = gameObject.layer;
						
					}
					eft_tr.Add(eft);
				}
			}
		}
        // The renderer is disabled and its mesh rebuilt below; an attachment without a
        // SkinnedMeshRenderer is destroyed instead.
        SkinnedMeshRenderer skinnedMeshRenderer = attachment.GetComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
        if (skinnedMeshRenderer != null)
        {
        skinnedMeshRenderer.enabled = false;
        int meshCount = skinnedMeshRenderer.sharedMesh.subMeshCount;
        int boneCount = skinnedMeshRenderer.bones.Length;

        CombineInstance[] combineInstances = new CombineInstance[meshCount];
        // Holds one bone list per submesh, laid end to end. Example: 3 bones and 2 submeshes give
        // 6 entries, with bone 1 at indices 1 and 4.
        Transform[] bones = new Transform[boneCount * meshCount];

        for (int i = 0; i != boneCount; ++i)
        {
            // Matches by name against every Transform under root and takes the first hit; bones
            // with no match stay null.
            foreach (Transform boneTransform in root.GetComponentsInChildren(typeof(Transform)))
            {
                if (boneTransform.name == skinnedMeshRenderer.bones[i].name)
                {
                    for (int subindex = 0; subindex != meshCount; ++subindex)
                    {
                        bones[i + boneCount * subindex] = boneTransform;
                    }
                    break;
                }
            }
        }
        for (int index = 0; index != meshCount; ++index)
        {
            combineInstances[index].mesh = skinnedMeshRenderer.sharedMesh;
            combineInstances[index].subMeshIndex = index;
        }
        skinnedMeshRenderer.sharedMesh = new Mesh();
        // mergeSubMeshes false keeps each submesh separate, and useMatrices false leaves the
        // vertices untransformed.
        skinnedMeshRenderer.sharedMesh.CombineMeshes(combineInstances, false, false);
        skinnedMeshRenderer.bones = bones;
        }else{
        Destroy( attachment );
        }
        
        // The prefab copy is no longer needed once its pieces have been moved or cloned.
        Destroy( prefab );
		
        //終了フラグ（最後の部位まで読んだら完成宣言）
        if (++_attachmentPoints[_attachmentPoints.Length - 1] == _attachmentPoints.Length - 1)
        {
            root.SendMessage("Combine");
        }

    }
	void Update(){
	}

    void OnDestroy()
    {
        // Releases the loaded item and effect with the same callbacks used to load them.
        if (itemCode != 0)
        {
            AssetManager<GameObject>.instance.Unload(itemCode.ToString(),new AssetManager<GameObject>.OnLoadFinish(OnLoadFinish));
        }
		if(!string.IsNullOrEmpty(eftName)){
			AssetManager<GameObject>.instance.Unload(eftName,new AssetManager<GameObject>.OnLoadFinish(OnEftLoadFinish));
		}
	}
    void Unload()
    {
		// Releases the code recorded at the previous call only if it has changed, then records the
		// current one; the effect name follows the same rule.
		if (unloadItemcode != 0 && unloadItemcode != itemCode)
        {
            AssetManager<GameObject>.instance.Unload(unloadItemcode.ToString(),new AssetManager<GameObject>.OnLoadFinish(OnLoadFinish));
        }
		unloadItemcode = itemCode;
		if (!string.IsNullOrEmpty(unloadEftName)&&unloadEftName != eftName)
        {
            AssetManager<GameObject>.instance.Unload(unloadEftName,new AssetManager<GameObject>.OnLoadFinish(OnEftLoadFinish));
        }
		unloadEftName = eftName;
    }

	/// <summary>
	/// Records eftName so OnDestroy and Unload can release it, then loads the effect by name from
	/// the composite effect folder.
	/// </summary>
	private void AttachEffect(int itemcode,string eftname){
		this.eftName = eftname;
        AssetManager<GameObject>.instance.folder = "EffectPrefab/composite";
		AssetManager<GameObject>.instance.LoadAsset(this, eftname, new AssetManager<GameObject>.OnLoadFinish(OnEftLoadFinish));
	}

	void OnEftLoadFinish(GameObject asset,object[] args){
		// Uses the same one-frame deferral as item loads.
		StartCoroutine(OnEftLoadFinishWaitOneFrame(asset,args));
    }

	IEnumerator OnEftLoadFinishWaitOneFrame(GameObject asset, object[] args)
    {
		yield return 1;
		if(asset==null){
			yield break;	
		}
		GameObject prefab = Instantiate(asset) as GameObject;
		// Uses the same bone-suffix placement as item loads, with zero rotation for every slot;
		// these effects are not counted toward Combine.
		for(int i=0;i<prefab.transform.GetChildCount();i++){
			string temp=prefab.transform.GetChild(i).name;
			int cut=temp.LastIndexOf("_");
			if (cut != -1)
			{
				string eftbonename = string.Empty;
				Transform eftbone = null;
				Transform eft = null;
				
				eftbonename = prefab.transform.GetChild(i).name.Substring (cut + 1);
				foreach (Transform bone in this.allbones.bones) {
                    if (bone.name == eftbonename)
                    {
						eftbone = bone;
						break;
					}
				}
				if (null != eftbone) {
					eft=prefab.transform.GetChild(i);
					i--;
					eft.parent=eftbone;
					eft.localPosition = Vector3.zero;
					eft.localEulerAngles = Vector3.zero;
					eft.gameObject.layer = gameObject.layer;
					foreach(Transform child in eft.GetComponentsInChildren<Transform>())
					{
						child.gameObject.layer = gameObject.layer;
						
					}
					eft_tr.Add(eft);
				}
			}
		}
		// DestroyImmediate drops the leftover prefab copy together with any children that did not
		// match a bone.
		DestroyImmediate( prefab );
	}
}
