using UnityEngine;
using System.Collections;

public class SearchClientBehaviour : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartCoroutine (SearchTarget ());
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	IEnumerator SearchTarget()
	{
		//Before All trackables are found
		yield return new WaitForSeconds (5f);

		foreach (ClientBehaviour CB in gameObject.GetComponentsInChildren<ClientBehaviour>()) {
			Singleton<LogManager>.instance.DebugLog(
				"//////////////////////////////" + CB.name);
		}
	}
}
