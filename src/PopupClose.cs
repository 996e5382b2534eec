/*
 * Closes the popup this object was instantiated into and can forward the close to named methods on
 * a target. Popup sets popupParent on every PopupClose when it creates the popup, and trigger
 * decides whether forwarding happens on click or on destroy.
 */
using UnityEngine;

[AddComponentMenu("UI/Resource/Popup Close")]
public class PopupClose : MonoBehaviour
{
	public GameObject target = null;
	public string functionName = null;

	public enum Trigger { OnClick, OnDestroy }
	public Trigger trigger = Trigger.OnClick;

	public bool autoTrig = false;
    public bool PopupReset = false;

	void Start()
	{
		// With autoTrig and no target set, the nearest UIRoot ancestor receives the forwarded
		// messages.
		target = autoTrig && target == null ? NGUITools.FindInParents<UIRoot>(gameObject).gameObject : target;
	}

	[HideInInspector]
	public Popup popupParent = null;

	public void Close()
	{
		if (popupParent == null)	return;
		popupParent.ClosePopup();
	}

	void OnClick()
	{
		if (popupParent == null || !enabled)	return;

		if (trigger == Trigger.OnClick)	ForwardCloseEvent();
		popupParent.ClosePopup();
	}

	void OnDestroy()
	{
		if (trigger == Trigger.OnDestroy)	ForwardCloseEvent();
		if (PopupReset && PopupMask.instance.parent.GetComponent<UIAnchor>() != null) {
			PopupMask.instance.parent.GetComponent<UIAnchor>().depthOffset = -0.3f;
		}
	}

	void ForwardCloseEvent()
	{
		if (target != null && !string.IsNullOrEmpty(functionName))
		{
			// functionName may list several methods separated by semicolons; each one receives
			// this object, and a target without that method is ignored.
			string[] functions = functionName.Split(';');
			foreach (string function in functions)  target.SendMessage(function, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
