/*
 * Scene controller that, on start, turns off the notice dialog and makes its own popupParent the
 * parent for popups, then updates background music every frame. When a star-fashion reply reports
 * a higher star count, it records the gains, updates the user's totals and, if no effect is
 * running, loads the star effect after a short delay. StarEftFinish destroys that effect, unloads
 * its asset and clears the busy flag so the next gain can show it again.
 */
using UnityEngine;
using System.Collections;
using FennelorFramework;

public class StateAchievement : EventBehaviour {
    public GameObject popupParent;
    GameObject PanelStarEftGo;
    void Start() {
        NoticeDlg.instance.actived = false;

        Popup.popupParent = popupParent;

        HideSceneLoad.ShowScene = true;
    }

    void Update() {
        AssetUpdate.instance.UpdateBGMusic();
    }

    void OnPanelStarEft(GameObject asset, params object[] args) {
        PanelStarEftGo = Instantiate(asset) as GameObject;
        PanelStarEftGo.transform.parent = Popup.popupParent.transform;

        foreach (Transform t in PanelStarEftGo.GetComponentsInChildren<Transform>())
            t.gameObject.layer = Popup.popupParent.gameObject.layer;

        PanelStarEftGo.transform.localPosition = new Vector3(0, 0, -400);
        PanelStarEftGo.transform.localEulerAngles = new Vector3(0, 0);
        PanelStarEftGo.transform.localScale = new Vector3(1,1,1);
    }


    /// <summary>
    /// Star is read before rank, and the gains are computed before UserMgr is overwritten: with 10
    /// stored and 13 received, StarAdd is 3.
    /// </summary>
    void SH_GET_STARFAHSION_ACK(Message msg) {
        msg.Clear();
        int star = 0, startRank = 0;
        msg.Pop(ref star).Pop(ref startRank);
        if (star > UserMgr.getInstance.StarFashion) {
            PanelStarEft.StarAdd = star - UserMgr.getInstance.StarFashion;
            PanelStarEft.StarRankAdd = startRank - UserMgr.getInstance.StarFashionRank;
            PanelStarEft.StarRank = startRank;
            UserMgr.getInstance.StarFashion = star;
            UserMgr.getInstance.StarFashionRank = startRank;

            // Acts as a one-at-a-time guard; while it is false, later gains still update the
            // totals but start no new effect.
            if (ModelLocator.getInstance.isStarEftFinish) {
                StartCoroutine(obtain());
                ModelLocator.getInstance.isStarEftFinish = false;
            }
        }
    }

    IEnumerator obtain() {
        yield return new WaitForSeconds(0.8f);
        Singleton<AssetManager<GameObject>>.instance.folder = "Data";
        Singleton<AssetManager<GameObject>>.instance.LoadAsset(this, "SystemOpen/PanelStarEft", "PanelStarEft", this.OnPanelStarEft);
    }
    void StarEftFinish() {
        ModelLocator.getInstance.isStarEftFinish = true;
        // Clears the guard first, so a new gain may start the effect again even if no instance had
        // been created yet.
        if (PanelStarEftGo != null) DestroyImmediate(PanelStarEftGo);
        Singleton<AssetManager<GameObject>>.instance.Unload("SystemOpen/PanelStarEft", "PanelStarEft", this.OnPanelStarEft);
    }
}
