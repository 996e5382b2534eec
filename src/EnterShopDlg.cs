/*
 * Runs the shop-entry dialog. Start hides the close button for 0.2 seconds. For user _nID 12 in
 * the lobby it also shows a tip and disables the colliders of the VIP and close buttons, and they
 * stay disabled after the close button reappears. Each shop handler leaves the room if in one and
 * sets ShopType to 0, 1 or 2. It saves the current state as PreState, switches to StateShop, sends
 * message 5000/72 with argument 1, 3 or 1 respectively, and starts the scene preload.
 */
using UnityEngine;
using System.Collections;

public class EnterShopDlg : MonoBehaviour 
{
    public GameObject tipshow;
    public UIButton normalbtn;
    public UIButton vipbtn;
    public UIButton closebtn;

	// Use this for initialization
	IEnumerator Start ()
    {
        closebtn.gameObject.SetActive(false);

        if (12 == UserMgr.getInstance._nID && State.StateLobby == ModelLocator.getInstance.CurState)
        {
            tipshow.SetActive(true);
            vipbtn.GetComponent<BoxCollider>().enabled = false;
            closebtn.GetComponent<BoxCollider>().enabled = false;
        }

        yield return new WaitForSeconds(0.2f);

        closebtn.gameObject.SetActive(true);
	}

    void OnGotoNormalShop()
    {
        leaveRoom();

        ModelLocator.getInstance.ShopType = 0;
        ModelLocator.getInstance.PreState = ModelLocator.getInstance.CurState;
        ModelLocator.getInstance.CurState = State.StateShop;
        ModelLocator.getInstance.LoadName = "Shopping Mall";

        Singleton<ClientSocket>.instance.SendMessage(5000, 72, new object[]{1});

        StartCoroutine(Preload.PreloadScene());
    }

    void OnGotoVIPShop()
    {
        leaveRoom();

		ModelLocator.getInstance.ShopType = 1;
        ModelLocator.getInstance.PreState = ModelLocator.getInstance.CurState;
        ModelLocator.getInstance.CurState = State.StateShop;
        ModelLocator.getInstance.LoadName = "Shopping Mall";

        Singleton<ClientSocket>.instance.SendMessage(5000, 72, new object[] { 3 });

        StartCoroutine(Preload.PreloadScene());
    }

    void OnGotoRiftShop()
    {
        leaveRoom();

		ModelLocator.getInstance.ShopType = 2;
        ModelLocator.getInstance.PreState = ModelLocator.getInstance.CurState;
        ModelLocator.getInstance.CurState = State.StateShop;
        ModelLocator.getInstance.LoadName = "Shopping Mall";

        Singleton<ClientSocket>.instance.SendMessage(5000, 72, new object[]{1});

        StartCoroutine(Preload.PreloadScene());
    }

    /// <summary>
    /// Sends the leave request only when the current state is StateRoom; elsewhere it does nothing.
    /// </summary>
    void leaveRoom()
    {
        if (ModelLocator.getInstance.CurState == State.StateRoom)
        {
            Singleton<ClientSocket>.instance.SendMessage(1000, 3, new object[] { });
        }
    }
}
