/*
 * Collects the UITweeners on this object whose tweenGroup matches its own, toggles them all on
 * enable, and toggles them again on close, waiting out the longest duration before decrementing
 * PopupMask.popupCount.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActiveTweener : MonoBehaviour {

	public int				tweenGroup	= 0;
	float					_duration	= 0;
	List<UITweener>			_tweens		= new List<UITweener>();
	
	void Awake () {
		foreach (UITweener tw in GetComponents<UITweener>()) {
			if (tw.tweenGroup != tweenGroup)
				continue;
			
			_tweens.Add(tw);
			_duration = Mathf.Max(_duration, tw.duration);
		}
	}
	
	void OnEnable () {
		foreach (UITweener tween in _tweens) tween.Toggle();
	}
	
	IEnumerator WaitForClose (bool popupMaskClose) {
		
		foreach (UITweener tween in _tweens) tween.Toggle();
		
		yield return new WaitForSeconds(_duration);
		
		if (popupMaskClose)
			PopupMask.popupCount--;
	}
	
	/// <summary>
	/// The coroutine is reached only by its name, so renaming WaitForClose silently breaks closing,
	/// and objects without this component ignore the message.
	/// </summary>
	public static void CloseAnimate (GameObject gameObject, bool popupMaskClose) {
		gameObject.SendMessage("WaitForClose", popupMaskClose, SendMessageOptions.DontRequireReceiver);
	}
}
