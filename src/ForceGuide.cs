/*
 * Puts a guide object onto the GUIDE layer while it is enabled and sets up the popup mask, then
 * restores layers when it is disabled. OnEnable skips all of this in the NewDancer state;
 * otherwise the work runs one frame later in WaitSecond.
 */
using UnityEngine;
using System.Collections;

public class ForceGuide : MonoBehaviour
{
    void OnEnable()
    {
		if (ModelLocator.getInstance.CurState != State.NewDancer)
		{
			StartCoroutine(WaitSecond());
		}
    }

    IEnumerator WaitSecond()
    {
        // Yielding a plain value delays the rest by one frame.
        yield return (1);
        PopupMask.instance.gameObject.GetComponent<Resource>().resourcePath = "Popup Mask/Panel - Popup Guide.prefab";
        PopupMask.popupCount = 1;
        PopupMask.autoCheckUp = false;
		if (ModelLocator.getInstance.CurState != State.StateLobby && ModelLocator.getInstance.CurState != State.StateRoom && ModelLocator.getInstance.CurState != State.StateShop)
		{
			transform.parent.gameObject.layer = LayerMask.NameToLayer("GUIDE");
		}
        gameObject.layer = LayerMask.NameToLayer("GUIDE");

        // Only direct children move to GUIDE; deeper descendants keep their layer.
        foreach (Transform ts in transform)
        {
            ts.gameObject.layer = LayerMask.NameToLayer("GUIDE");
        }

        if (UserMgr.getInstance._nID == 2 || UserMgr.getInstance._nID == 6 || UserMgr.getInstance._nID == 8)
        {
            // For _nID 2, 6 and 8 the mask's first child is moved 100 units further along z.
            PopupMask.instance.transform.GetChild(0).localPosition = new Vector3(PopupMask.instance.transform.GetChild(0).localPosition.x, PopupMask.instance.transform.GetChild(0).localPosition.y, PopupMask.instance.transform.GetChild(0).localPosition.z - 100f);
        }
    }

    void Update()
    { }

    void OnDisable()
    {
		if(ModelLocator.getInstance.CurState == State.NewDancer)
		{
			gameObject.layer = LayerMask.NameToLayer("2D");
			transform.parent.gameObject.layer = LayerMask.NameToLayer("2D");
			return;
		}

        // This condition reduces to the lobby check, and there only this object returns to 2D.
        if (ModelLocator.getInstance.CurState != State.StateCommunityHall &&
            ModelLocator.getInstance.CurState == State.StateLobby)
        {
            gameObject.layer = LayerMask.NameToLayer("2D");
        }             
    }
}
