/*
 * Makes its TweenPosition report events here; Close destroys this panel.
 */
using UnityEngine;

public class PanelReward : MonoBehaviour {
	
	void Start () {
	
		GetComponent<TweenPosition>().eventReceiver = gameObject;
	}

	void Update () {
	
	}

	void Close()
	{
		Destroy(gameObject);
	}
}
