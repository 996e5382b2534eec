/*
 * Each time the object is enabled, and only when GlobalManager.waitingOpen is set, it moves itself
 * and all its children to the "Water" layer, then after 0.3 seconds moves them to "Recharge".
 * Disabling cancels a pending switch.
 */
using UnityEngine;
using System.Collections;

public class WaitingKit : MonoBehaviour
{
	private float time;
	
	// Use this for initialization
	void Start ()
	{
		time = Time.time;
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void OnEnable ()
	{
		time = Time.time;
		if (!Singleton<GlobalManager>.instance.waitingOpen) {
			return;
		}
		
		Transform[] trans = this.GetComponentsInChildren <Transform> ();
			
		foreach (Transform tran in trans) {// 将所有子节点层更改为特效忽略掉的层
			tran.gameObject.layer = LayerMask.NameToLayer ("Water");
		}
		
		StartCoroutine ("Show");
	}
		

	IEnumerator Show ()
	{
		yield return new WaitForSeconds (0.3f);
		Transform[] trans = this.GetComponentsInChildren <Transform> ();

		foreach (Transform tran in trans) {// 将所有子节点层更改为特效层
			tran.gameObject.layer = LayerMask.NameToLayer ("Recharge");
		}
	}

	void OnDisable ()
	{
		// Stopping by name matches the string form used at StartCoroutine, so the 0.3 second
		// switch does not fire after a disable.
		StopCoroutine ("Show");
	}

	void OnDestroy ()
	{
		OnDisable ();
	}
}
