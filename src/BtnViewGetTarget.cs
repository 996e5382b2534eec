/*
 * Points this button's tween at the object four levels above it in the hierarchy.
 */
using UnityEngine;

public class BtnViewGetTarget : MonoBehaviour {
	UIButtonTween bt;

	void Start () {
		bt=gameObject.GetComponent<UIButtonTween>();
		bt.tweenTarget=transform.parent.parent.parent.parent.gameObject;
	}
	
	void Update () {
	
	}
}
