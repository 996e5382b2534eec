/*
 * Caches the object's UIButtonTween on Start; the popup handler is empty.
 */
using UnityEngine;

public class MenuPopup : MonoBehaviour
{
    private UIButtonTween buttonTween;

	void Start()
    {
	    buttonTween = gameObject.GetComponent<UIButtonTween>();
	}

    void OnMenuPopup()
    {
    }
}
