/*
 * Builds a dress-up avatar in stages. Create starts WaitForCreate on a shared coroutine host,
 * which waits until no other build is pending, copies the part codes into an array one slot longer
 * and broadcasts Attach down the hierarchy. Combine later merges the attached skinned meshes into
 * this object's renderer and clears the pending flag, letting the next queued build go ahead.
 * ShowWingMotion loads or removes a flying idle clip, and the high-heel coroutines shift the
 * figure by 0.03 units when heeled shoes are put on or taken off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Character/Character")]
public class Character : MonoBehaviour {

	public void Create(int[] attachmentPoints) {
		SingletonBehaviour<AssetUpdate>.instance.StartCoroutine(WaitForCreate(attachmentPoints));
	}

	public void Create(PlayerField playerField) {
		SingletonBehaviour<AssetUpdate>.instance.StartCoroutine(WaitForCreate(playerField));
	}

	public IEnumerator WaitForCreate(int[] attachmentPoints) {
		// Yields one frame at a time while another build holds the flag, which only Combine
		// clears.
		while(waitingCreateFinished) {
			yield return 1;
		}
			
		waitingCreateFinished = true;
		
		// The copy has one extra trailing slot left at 0, so seven part codes give an eight-entry
		// array whose last entry is 0.
		int[] param = new int[attachmentPoints.Length + 1];
		attachmentPoints.CopyTo(param, 0);
		gameObject.BroadcastMessage("Attach", param);
		
		// The wing motion is checked only when DoubleMotionAvatar returns null for these parts.
		if(Singleton<AvatarInformationManager>.instance.DoubleMotionAvatar(attachmentPoints) == null) {
			StartCoroutine(ShowWingMotion(param));
		}
	}

	public IEnumerator WaitForCreate(PlayerField playerField) {
		while(waitingCreateFinished) {
			yield return 1;
		}
	
		waitingCreateFinished = true;
		
		PlayerField playerFieldEft = new PlayerField();

		int[] param = new int[playerField.parts.Length + 1];
		playerField.parts.CopyTo(param, 0);
		playerFieldEft.parts = param;
		playerFieldEft.partsEft = playerField.partsEft;
		gameObject.BroadcastMessage("Attach", playerFieldEft);
		
		if(Singleton<AvatarInformationManager>.instance.DoubleMotionAvatar(playerField.parts) == null) {
			StartCoroutine(ShowWingMotion(param));
		}
	}

	IEnumerator ShowWingMotion(int[] param) {
		yield return 1;

		// In the marry state the current animation is left untouched.
		if(ModelLocator.getInstance.CurState == State.StateMarry) {
			yield break;
		}

		// The part code at index 6 decides the motion, so param needs at least seven entries.
		AvatarInformationManager.AvatarInformation avtInfo = Singleton<AvatarInformationManager>.instance[param[6]];
		
		// Branch order sets priority: a wing motion from the avatar information wins, then the
		// male fly check, then the female one.
		if(avtInfo != null && avtInfo.isAvatarWing) {
			motionName = avtInfo.motion;
			Singleton<AssetManager<AnimationClip>>.instance.folder = "Motion";
			Singleton<AssetManager<AnimationClip>>.instance.LoadAsset(this, motionName, OnAnimationClipLoadFinish);
		}
		else if(UserMgr.getInstance.IsFlyWingMale(param[6])) {
			motionName = "m_flystay";
			Singleton<AssetManager<AnimationClip>>.instance.folder = "Motion";
			Singleton<AssetManager<AnimationClip>>.instance.LoadAsset(this, "m_flystay", OnAnimationClipLoadFinish);
		}
		else if(UserMgr.getInstance.IsFlyWingFemale(param[6])) {
			motionName = "w_flystay";
			Singleton<AssetManager<AnimationClip>>.instance.folder = "Motion";
			Singleton<AssetManager<AnimationClip>>.instance.LoadAsset(this, "w_flystay", OnAnimationClipLoadFinish);
		}
		else if(!UserMgr.getInstance.IsFlyWingMale(param[6]) || !UserMgr.getInstance.IsFlyWingFemale(param[6])) {
			string clipName = null;
			
			if(GetComponent<Animation>().IsPlaying("m_flystay")) {
				clipName = "m_flystay";
			}
			else if(GetComponent<Animation>().IsPlaying("w_flystay")) {
				clipName = "w_flystay";
			}
			
			if(!string.IsNullOrEmpty(clipName)) {
				GetComponent<Animation>().Stop();
				GetComponent<Animation>().RemoveClip(clipName);
			}
			
			if(!string.IsNullOrEmpty(motionName)) {
				// The callback passed here is the same one given at load time.
				Singleton<AssetManager<AnimationClip>>.instance.Unload(motionName, OnAnimationClipLoadFinish);
				motionName = null;
			}
		}
	}

	void OnAnimationClipLoadFinish(AnimationClip asset, System.Object[] args) {
		// The frame range is the length rounded up times 30, so a 1.2 second clip spans frames 0
		// to 60; the clip is then cross-faded in and made the default.
		GetComponent<Animation>().AddClip(asset, asset.name, 0, Mathf.CeilToInt(asset.length) * 30);
		GetComponent<Animation>().CrossFade(asset.name);
		GetComponent<Animation>().clip = GetComponent<Animation>().GetClip(asset.name);
	}
	
	void OnDestroy() {
		// Releases the motion that is still recorded as loaded.
		if(!string.IsNullOrEmpty(motionName)) {
			Singleton<AssetManager<AnimationClip>>.instance.Unload(motionName, OnAnimationClipLoadFinish);
		}
	}

	/// <summary>
	/// True while the 0.03 heel lift is applied to this transform.
	/// </summary>
	bool 	firstHighHeel;
	
	IEnumerator ChangHighHeel(int[] param) {
		yield return 1;

		// The first call only records the state and lifts for heels; later calls move the figure
		// only when the heel state changes.
		if(first == true) {
			first = false;
			
			if(UserMgr.getInstance.IsHighHeel(param[4])) {
				firstHighHeel = true;
				transform.position = new Vector3(transform.position.x, transform.position.y + 0.03f, transform.position.z);
			}
			else {
				firstHighHeel = false;
			}
		}
		else {
			if(firstHighHeel) {
				if(UserMgr.getInstance.IsHighHeel(param[4])) {
					firstHighHeel = true;
				}
				else {
					transform.position = new Vector3(transform.position.x, transform.position.y - 0.03f, transform.position.z);
					firstHighHeel = false;
				}
			}
			else {
				if(UserMgr.getInstance.IsHighHeel(param[4])) {
					transform.position = new Vector3(transform.position.x, transform.position.y + 0.03f, transform.position.z);
					firstHighHeel = true;
				}
				else {
					firstHighHeel = false;
				}
			}
		}
	}

	IEnumerator LaterCreateShoes(int[] param) {
		yield return 1;

		// A shoes code of 0 means no earlier shoes, so the parent is only raised; otherwise it
		// moves by comparing the old and new heel states.
		if(PlayerControl.shoesItemcode == 0) {
			if(UserMgr.getInstance.IsHighHeel(param[4])) {
				transform.parent.position = new Vector3(transform.parent.position.x, transform.parent.position.y + 0.03f, transform.parent.position.z);
			}
		}
		else {
			if(UserMgr.getInstance.IsHighHeel(PlayerControl.shoesItemcode)) {
				if(!UserMgr.getInstance.IsHighHeel(param[4])) {
					transform.parent.position = new Vector3(transform.parent.position.x, transform.parent.position.y - 0.03f, transform.parent.position.z);
				}
			}
			else {
				if(UserMgr.getInstance.IsHighHeel(param[4])) {
					transform.parent.position = new Vector3(transform.parent.position.x, transform.parent.position.y + 0.03f, transform.parent.position.z);
				}
			}
		}
	}

	public void Combine() {
		List<CombineInstance> combines = new List<CombineInstance>();
		List<Material> materials = new List<Material>();
		List<Transform> bones = new List<Transform>();
		
		foreach(Attachment attachment in base.gameObject.GetComponentsInChildren(typeof(Attachment))) {
			SkinnedMeshRenderer smr = attachment.GetComponentInChildren<SkinnedMeshRenderer>();
			
			// Skips a renderer that sits on this object itself, since that one receives the merged
			// mesh.
			if(smr == null || smr.gameObject == base.gameObject) {
				continue;
			}
			
			materials.AddRange(smr.materials);
			
			// Each submesh becomes its own combine entry, in the same order as the materials added
			// above.
			for(int i = 0; i != smr.sharedMesh.subMeshCount; i++) {
				CombineInstance combine = new CombineInstance();
				combine.mesh = smr.sharedMesh;
				combine.subMeshIndex = i;
				combines.Add(combine);
				bones.AddRange(smr.bones);
			}
			
			// Destroys the source object at once so it is not rendered alongside the merged mesh.
			Object.DestroyImmediate(smr.gameObject);
		}
		
		SkinnedMeshRenderer c = gameObject.GetComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
		
		if(combinedMesh != null) {
			Object.Destroy(combinedMesh);
		}
		combinedMesh = new Mesh();
		c.sharedMesh = combinedMesh;
		// Submeshes stay separate so each keeps its own material slot, and transform matrices are
		// ignored.
		c.sharedMesh.CombineMeshes(combines.ToArray(), false, false);
		
		c.bones = bones.ToArray();
		
		c.materials = materials.ToArray();
		c.updateWhenOffscreen = true;
		BroadcastMessage("Unload");
		// Clearing the flag releases any WaitForCreate that is still waiting.
		waitingCreateFinished = false;
	}

	bool	first = true;
	
	bool	waitingCreateFinished;
	
	string motionName;
	
	Mesh combinedMesh;
}
